/*
 * Holds the height of one grid corner at (x, z) and can list the corners directly next to it. The
 * neighbour lookup reads each neighbour's current height from the shared world map. A returned
 * corner is a struct value, so changing its Height alters only that copy and not the map.
 */
using System.Collections.Generic;

namespace TTDotNet.Engine.Terrain
{
    public struct CornerHeight
    {
        int _x, _z, _height;

        public CornerHeight(int x, int z, int height)
        {
            _x = x;
            _z = z;
            _height = height;
        }

        public int X { get { return _x; } }
        public int Z { get { return _z; } }
        public void SetHeight(int height) { _height = height; }
        public int Height { get { return _height; } set { _height = value; } }

        /// <summary>
        /// Returns up to four neighbours in the order +z, +x, -z, -x, and skips any neighbour that
        /// would fall off the map; for example, corner (0,0) yields only (0,1) and (1,0).
        /// </summary>
        internal static List<CornerHeight> GetVertexNeighbours(CornerHeight source)
        {
            List<CornerHeight> cornerList = new List<CornerHeight>();
            int x = source._x;
            int z = source._z;
            // The upper bounds are Length - 1 and Width - 1, so a neighbour at index Length or
            // Width is never requested from the map.
            if (z < Game.gameWorld.Length - 1)
                cornerList.Add(new CornerHeight(x, z + 1, Game.gameWorld.Map.GetCornerHeight(x, z + 1)));
            if (x < Game.gameWorld.Width - 1)
                cornerList.Add(new CornerHeight(x + 1, z, Game.gameWorld.Map.GetCornerHeight(x + 1, z)));
            if (z > 0)
                cornerList.Add(new CornerHeight(x, z - 1, Game.gameWorld.Map.GetCornerHeight(x, z - 1)));
            if (x > 0)
                cornerList.Add(new CornerHeight(x - 1, z, Game.gameWorld.Map.GetCornerHeight(x - 1, z)));

            return cornerList;
        }
    }
}
