using TTDotNet.Util;

namespace TTDotNet.Engine
{
    /// <summary>
    /// Represents an area on a grid
    /// </summary>
    public class CatchmentArea
    {
        Coordinate start;
        Coordinate end;

        int catchmentSize;

        Coordinate catchmentStart;
        Coordinate catchmentEnd;

        /// <summary>
        /// Constructs a new area for the given start and end coordinates
        /// </summary>
        /// <param name="start">The initial coordinate</param>
        /// <param name="end">The final coordinate</param>
        /// <param name="size">The catchment size</param>
        public CatchmentArea(Coordinate start, Coordinate end, int size)
        {
            this.catchmentSize = size;
            // The ends are ordered by X here; the Z bounds are ordered in AdjustCatchmentSize.
            if (start.X <= end.X)
            {
                this.start = start;
                this.end = end;
            }
            else
            {
                this.start = end;
                this.end = start;
            }

            AdjustCatchmentSize(size);
        }

        /// <summary>
        /// Changes the size of the catchment area
        /// </summary>
        /// <param name="size"></param>
        void AdjustCatchmentSize(int size)
        {
            // Grows the area by size tiles on every side; start (3,4) and end (5,6) with size 2
            // give (1,2) to (7,8).
            catchmentStart = new Coordinate(start.X - size, System.Math.Min(start.Z, end.Z) - size);
            catchmentEnd = new Coordinate(end.X + size, System.Math.Max(start.Z, end.Z) + size);
        }

        /// <summary>
        /// Checks if a given coordinate is contained within the Catchment area
        /// </summary>
        /// <param name="coord">The coordinate to check</param>
        /// <returns>If contains coordinate</returns>
        public bool Contains(Coordinate coord)
        {
            // Both bounds are inclusive.
            return coord.X >= catchmentStart.X
                && coord.X <= catchmentEnd.X
                && coord.Z >= catchmentStart.Z
                && coord.Z <= catchmentEnd.Z;
        }

        /// <summary>
        /// Returns a string representation of this area
        /// </summary>
        /// <returns>A string rep of the area</returns>
        public override string ToString()
        {
            return "Start: " + catchmentStart.ToString() + " to End: " + catchmentEnd.ToString();
        }
    }
}
