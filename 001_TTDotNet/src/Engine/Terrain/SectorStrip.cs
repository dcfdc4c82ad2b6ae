using System;
using System.Collections.Generic;

using TTDotNet.Util;

namespace TTDotNet.Engine.Terrain
{
    /// <summary>
    /// A <code>SectorStrip</code> is a collection of <code>Sector</code>s in
    /// a straight vertical or horizontal line.
    /// </summary>
    public class SectorStrip
    {
        /// <summary>
        /// <code>List</code> of all the <code>Sector</code>s in the 
        /// <code>SectorStrip</code>.
        /// </summary>
        private List<Sector> sectorList;

        /// <summary>
        /// States if the <code>SectorStrip</code> is a complete
        /// straight line.
        /// </summary>
        private bool valid;

        /// <summary>
        /// Construct the <code>SectorStrip</code>.
        /// </summary>
        /// <param name="start">The <code>Sector</code> to start from</param>
        /// <param name="finish">The <code>Sector</code> to finish from</param>
        public SectorStrip(Sector start, Sector finish)
        {
            this.sectorList = new List<Sector>();
			// Stays false when the ends are diagonal to each other or their rotations are
			// incompatible, and then the list stays empty.
			valid = false;
            PopulateList(start, finish);
        }

        /// <summary>
        /// Checks if the <code>SectorStrip</code> is straight and non-diagonal.
        /// </summary>
        /// <returns>true if it's straight, false if it's diagonal</returns>
        public bool IsValid()
        {
            return valid;
        }

        public void PopulateList(Sector start, Sector finish)
        {
           // find out which way the strip runs
			if (start.coord.X == finish.coord.X || start.coord.Z == finish.coord.Z)
			{
                RotateType change = RotateType.Zero;
				// The rotation opposite to the start, modulo 4. Example: Ninety (1) gives
				// TwoSeventy (3), assuming the enum runs 0 to 3 in ninety-degree steps.
				RotateType oppositeToStart = (RotateType)((int)(start.rotType + 2) % 4);

                // There's no way to make a
                // diagonally joined bridge
                if (start.rotType != finish.rotType &&
                    finish.rotType != oppositeToStart)
                {
                    return;
                }

				Axis moveAxis = Axis.X;
                int moveBy = 0;

                // Find out which way the X cursor moves
                if (start.coord.Get(Axis.X) < finish.coord.Get(Axis.X))
                {
                    change = RotateType.Ninety;
                    moveBy = 1;
                }
                else if (start.coord.Get(Axis.X) > finish.coord.Get(Axis.X))
                {
                    change = RotateType.TwoSeventy;
                    moveBy = -1;
                }
                // Find out which way the Z cursor moves.  Note,
                // a bridge can only travel either X or Z not both.
                else if (start.coord.Get(Axis.Z) < finish.coord.Get(Axis.Z))
                {
                    change = RotateType.Zero;
                    moveAxis = Axis.Z;
                    moveBy = 1;
                }
                else if (start.coord.Get(Axis.Z) > finish.coord.Get(Axis.Z))
                {
                    change = RotateType.OneEighty;
                    moveAxis = Axis.Z;
                    moveBy = -1;
                }

                // prepare to populate the list if the
                // start and finish are not the same
                if (!start.Equals(finish))
                {
                    // end with the mismatched rotated sector if compatible
                    if (!(((int)change + (int)start.rotType) % 2 != 1 &&
                        !(((int)change + (int)finish.rotType) % 2 == 1)))
                        return;
                }

				// Set only once the parity check above has passed, so a valid strip is never empty.
				valid = true;

                // A dummy sector at (-1, -1) guarantees the loop runs at least once, even when
                // start equals finish.
                Sector current = new Sector(new Coordinate(-1, -1), RotateType.Zero);
                Coordinate pos = new Coordinate(start.coord.X, start.coord.Z);
                RotateType rot = start.rotType;
                bool flipflop = true;

                // When the start already faces the direction of travel, the first step moves at
                // once. Otherwise the first sector is paired with a rotated copy on the same tile.
                if (start.rotType == change)
                {
                    flipflop = false;
                }

                // Populate list with sectors that join the start
                // to the end.  Note%2 lets us detect whether
                // the sectors are lined up correctly.
                while (!(current.Equals(finish)))
                {
                    current = new Sector(pos, rot);
                    sectorList.Add(current);

                    // Each step flips the rotation by 180 degrees, so consecutive sectors face
                    // each other.
                    rot = (RotateType)(((int)rot + 2) % 4);

                    // Flip flopping makes sure that if the
                    // rotations are perpendicular, we move
                    // alternately in X or Z directions.
                    // This is important because otherwise the
                    // gate code won't work.
                    if ( !flipflop )
                    {
                        if ( moveAxis == Axis.X )
                        {
                            pos = new Coordinate(pos.X + moveBy, pos.Z);
                        }
                        else
                        {
                            pos = new Coordinate(pos.X, pos.Z +moveBy);
                        }
                    }
                    flipflop = !flipflop;
                }                
			}       
        }

        #region IEnumerable Members

        /// <summary>
        /// Gets an <code>Enumerator</code> for the <code>SectorStrip</code>.
        /// </summary>
        /// <returns>An Enumerator</returns>
        public IEnumerator<Sector> GetEnumerator()
        {
            foreach (Sector s in sectorList)
            {
                yield return s;
            }
        }

        #endregion
    }
}
