/*
 * Holds small lookup helpers: combining two tile corners into a slope axis, giving an airport
 * type's footprint, and turning a RotateType into degrees.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TTDotNet.Util
{
    class Misc
    {
        /// <summary>
        /// The order of the two arguments does not matter. NE with SE, or SW with NW, gives EW. SE
        /// with SW, or NW with NE, gives NS. Any other pair, such as opposite corners or one corner
        /// twice, gives None, which Tile turns into DoubleCornerSlope.
        /// </summary>
        public Direction Combine(Direction dir1, Direction dir2)
        {
            List<Direction> dirs = new List<Direction>();
            dirs.Add(dir1);
            dirs.Add(dir2);

            if (dirs.Contains(Direction.NE) && dirs.Contains(Direction.SE))
            {
                return Direction.EW;
            }
            else if (dirs.Contains(Direction.SE) && dirs.Contains(Direction.SW))
            {
                return Direction.NS;
            }
            else if (dirs.Contains(Direction.SW) && dirs.Contains(Direction.NW))
            {
                return Direction.EW;
            }
            else if (dirs.Contains(Direction.NW) && dirs.Contains(Direction.NE))
            {
                return Direction.NS;
            }
            else
            {

                return Direction.None;
            }


        }

        /// <summary>
        /// City and Metropolitan share a 6 by 6 footprint, and any other unlisted type falls back
        /// to 1 by 1.
        /// </summary>
        public Dimension airportSize(AirportType type)
        {
            if (type == AirportType.Small)
            {
                return new Dimension(4, 3);
            }
            else if (type == AirportType.City)
            {
                return new Dimension(6, 6);
            }
            else if (type == AirportType.Metropolitan)
            {
                return new Dimension(6, 6);
            }
            else if (type == AirportType.International)
            {
                return new Dimension(7, 7);
            }
            else
            {
                return new Dimension(1, 1);
            }

        }

        /// <summary>
        /// Any value besides Zero, Ninety and OneEighty returns 270.
        /// </summary>
        public int rotInDegrees(RotateType rotType)
        {

            if (rotType == RotateType.Zero)
            {
                return 0;
            }
            else if (rotType == RotateType.Ninety)
            {
                return 90;
            }
            else if (rotType == RotateType.OneEighty)
            {
                return 180;
            }
            else
            {
                return 270;
            }

        }

    }
}
