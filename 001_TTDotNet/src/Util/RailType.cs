namespace TTDotNet.Util
{
    // Doc: Directions are relative to the viewer (i.e. who is facing South- so the 'top' of the screen).
    public enum RailType
    {
        /// <summary>
        /// Straight is zero, so an unset rail type reads as Straight.
        /// </summary>
        Straight,
        Edge
    }
}
