/*
 * Pairs a map coordinate with a rotation type so the two can be handled as a single value.
 */
using System;
using TTDotNet.Util;

namespace TTDotNet.Engine.Terrain
{
    public class Sector
    {
        public Coordinate coord;
        public RotateType rotType;
        public Sector(Coordinate coord, RotateType rotType)
        {
            this.coord = coord;
            this.rotType = rotType;
        }
        public override bool Equals(object obj)
        {
            Sector other = (Sector)obj;
            // Two sectors are equal only when both the coordinate and the rotation type match.
            return coord.Equals(other.coord) && rotType == other.rotType;
        }
    }
}
