/*
 * A value type holding one grid pick: the tile coordinate, a corner vertex and a tile side. All
 * three are set only by the constructor and exposed through read-only properties.
 */
using TTDotNet.Util;

namespace TTDotNet.Engine.ThreeDEngine
{
    public struct GridPickData
    {
        private Coordinate coordinate;
        private Coordinate vertex;
        private RotateType side;

        public GridPickData(Coordinate coordinate, Coordinate vertex, RotateType side)
		{
			this.coordinate = coordinate;
			this.vertex = vertex;
			this.side = side;
		}

		public Coordinate Coord { get { return this.coordinate; } }
		public Coordinate CornerVertex { get { return this.vertex; } }
		public RotateType TileSide { get { return this.side; } }
    }
}
