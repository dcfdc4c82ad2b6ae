/*
 * Pairs a tile's x and z grid coordinates with a Direction naming one of its sides; a mutable
 * value type whose properties simply read and write the three fields.
 */
using TTDotNet.Util;
using TTDotNet.Engine.Terrain;

namespace TTDotNet.Engine.ThreeDEngine
{
    public struct TileSide
    {
        int x, z;
        TTDotNet.Util.Direction side;

        public TileSide(int x, int z, Direction side)
        {
            this.x = x;
            this.z = z;
            this.side = side;
        }

        public int X
        {
            get { return x;  }
            set { x = value;  }
        }

        public int Z
        {
            get { return z; }
            set { z = value; }
        }

        public Direction Side
        {
            get { return side; }
            set { side = value; }
        }
    }
}
