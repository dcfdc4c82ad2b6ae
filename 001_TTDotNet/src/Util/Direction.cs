namespace TTDotNet.Util
{
    // Doc: Directions are relative to the viewer (i.e. who is facing South- so the 'top' of the screen).
    public enum Direction
    {
        /// <summary>
        /// The diagonals take 0 to 3 and the straight compass points 4 to 7. None is 8.
        /// </summary>
        NE,
        SE,
        SW,
        NW,
        N,
        E,
        S,
        W,
        None,
        NS,
        EW
    }
}
