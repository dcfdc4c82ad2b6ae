/*
 * Holds a tile's four corners in the fixed order NE, SE, SW, NW at indices 0 to 3, and the named
 * properties and SetHeight all depend on that order. The constructors build the set from four
 * heights, from four Corner values, or from an array copied in its own order.
 */
using TTDotNet.Util;
using System.Collections.Generic;

namespace TTDotNet.Engine.Terrain
{
    public class CornerSet
    {
        private Corner[] corners;

        public CornerSet()
        {
            // Four slots are allocated but not filled.
            corners = new Corner[4];
        }
        public CornerSet( int neCorner, int seCorner, int swCorner,
            int nwCorner )
        {
            corners = new Corner[4];
            corners[0] = new Corner( neCorner, Direction.NE );
            corners[1] = new Corner( seCorner, Direction.SE );
            corners[2] = new Corner( swCorner, Direction.SW );
            corners[3] = new Corner( nwCorner, Direction.NW );
        }
        public CornerSet( Corner neCorner, Corner seCorner, Corner swCorner,
            Corner nwCorner )
        {
            corners = new Corner[4];
            corners[0] = neCorner;
            corners[1] = seCorner;
            corners[2] = swCorner;
            corners[3] = nwCorner;
        }
        /// <summary>
        /// Elements are copied in the array's own order, so they must run NE, SE, SW, NW, and there
        /// must be at least four of them for the named properties to work.
        /// </summary>
        public CornerSet( Corner[] heights )
        {
            corners = new Corner[heights.Length];
            for ( int i = 0; i < heights.Length; i++ )
            {
                corners[i] = heights[i];
            }
        }

        public void SetHeight( Direction dir, int height )
        {
            // Any direction other than the four corners leaves every height unchanged.
            switch ( dir )
            {
                case Direction.NE:
                    corners[0].Height = height;
                    break;
                case Direction.SE:
                    corners[1].Height = height;
                    break;
                case Direction.SW:
                    corners[2].Height = height;
                    break;
                case Direction.NW:
                    corners[3].Height = height;
                    break;
            }
        }

        public Corner NorthEast
        {
            get { return corners[0]; }
        }
        public Corner SouthEast
        {
            get { return corners[1]; }
        }
        public Corner SouthWest
        {
            get { return corners[2]; }
        }
        public Corner NorthWest
        {
            get { return corners[3]; }
        }

        /// <summary>
        /// This method lets foreach walk a CornerSet directly, yielding the corners in index order.
        /// </summary>
        public IEnumerator<Corner> GetEnumerator()
        {
            foreach ( Corner corner in corners )
                yield return corner;
        }
    }
}
