namespace TTDotNet.Util
{
    /// <summary>
    /// A footprint in tiles, width by height.
    /// </summary>
    public struct Dimension
    {
        private int width;
        private int height;

        public Dimension(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }
}
