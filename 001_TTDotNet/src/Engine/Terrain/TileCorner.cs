using TTDotNet.Util;

namespace TTDotNet.Engine.Terrain
{
    /// <summary>
    /// One corner of one tile: the corner with its height and direction, and the tile it is on.
    /// </summary>
    public class TileCorner
    {
        private Corner corner;
        private Coordinate coord;

        public TileCorner(Corner corner, Coordinate coord)
        {
            this.corner = corner;
            this.coord = coord;
        }

        public Corner Corner
        {
            get { return corner; }
        }

        public Coordinate Coord
        {
            get { return coord; }
        }
    }
}
