using System;

namespace TTDotNet.Util
{
    /// <summary>
    /// A tile on the map with a height: X and Z of the tile, Y in tile-height units. A class, so
    /// null can stand for no coordinate; two coordinates are equal when X, Y and Z are. An X of -1
    /// marks the coordinate as no tile.
    /// </summary>
    public class DDDCoordinate
    {
        private int x;
        private int y;
        private int z;

        public DDDCoordinate(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public DDDCoordinate(Coordinate xz, int y)
            : this(xz.X, y, xz.Z)
        {
        }

        public int X
        {
            get { return x; }
            set { x = value; }
        }

        public int Y
        {
            get { return y; }
            set { y = value; }
        }

        public int Z
        {
            get { return z; }
            set { z = value; }
        }

        public bool IsInvalid
        {
            get { return x == -1; }
        }

        /// <summary>
        /// Tiles walked along X and Z, as a road runs: |dx| + |dz|. Height is left out.
        /// </summary>
        public int GridDistanceTo(DDDCoordinate other)
        {
            return Math.Abs(other.x - x) + Math.Abs(other.z - z);
        }

        /// <summary>
        /// The straight-line distance on X and Z, rounded. Height is left out, so along a straight
        /// road this equals GridDistanceTo.
        /// </summary>
        public int StraightLineDistanceTo(DDDCoordinate other)
        {
            int dx = other.x - x;
            int dz = other.z - z;
            return (int)Math.Round(Math.Sqrt(dx * dx + dz * dz));
        }

        public override bool Equals(object obj)
        {
            DDDCoordinate other = obj as DDDCoordinate;
            if (other == null) return false;
            return x == other.x && y == other.y && z == other.z;
        }

        public override int GetHashCode()
        {
            return (x * 397 ^ y) * 397 ^ z;
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ", " + z + ")";
        }
    }
}
