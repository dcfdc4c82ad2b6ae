/*
 * Models a road segment between two RoadNodes together with its list of 3D step points, and looks
 * up the road's height at a given position. The constructor decides which axis the path runs
 * along: if source and destination share the same X, the path runs along Z, and otherwise along X.
 * GetPathHeightAt finds the pair of steps that brackets the coordinate on that axis and
 * interpolates Y linearly between them. IsBetween is a static test of whether a coordinate lies
 * within two corners on X and Z.
 */
using System;
using System.Collections.Generic;
using TTDotNet.Util;
using MsDxVector=Microsoft.DirectX.Vector3;


namespace TTDotNet.Engine.Networks
{
    public class RoadPath
    {
        RoadNode source, destination;
        RoadPathType type;

        private int roadLength;

        bool alongX = true;
        private List<MsDxVector> pathSteps;

        public RoadPath( RoadNode src, RoadPathType type, RoadNode dest,
            List<MsDxVector> path )
        {
            this.type = type;
            this.source = src;
            this.destination = dest;
            // Here the length is the straight-line distance between the coordinates; SetDest
            // recomputes it with GridDistanceTo instead.
            this.roadLength = src.Coordinate.StraightLineDistanceTo( dest.Coordinate );

            pathSteps = path;
            // Equal X at both ends means the path runs along Z, so height lookups use z instead of
            // x.
            if ( source.Coordinate.X == destination.Coordinate.X )
                alongX = false;
        }

        public List<MsDxVector> PathSteps
        {
            get { return pathSteps; }
        }

        public RoadNode Source
        {
            get { return source; }
        }

        public RoadNode Destination
        {
            get { return destination; }
        }

        public RoadPathType RoadPathType
        {
            get { return type; }
        }

        public void SetDest( RoadNode node )
        {
            destination = node;
            this.roadLength = source.Coordinate.GridDistanceTo( node.Coordinate ); 
        }

        public int GetPathLength()
        {
            return roadLength;
        }

        public override String ToString()
        {
            return "Path runs from " + source.Coordinate + " to " +
                destination.Coordinate + " , a distance of " + roadLength + " tiles!";
        }

        /// <summary>
        /// A product of the two differences that is zero or below means coord lies between start
        /// and finish on that axis, ends included. For example, X 2 to 5 with coord 3 gives 1 * -2
        /// = -2. Only X and Z are tested, so Y is ignored.
        /// </summary>
        static public bool IsBetween( DDDCoordinate start,
            DDDCoordinate finish, DDDCoordinate coord )
        {
            MsDxVector origin = new MsDxVector( start.X, start.Y, start.Z );
            MsDxVector dest = new MsDxVector( finish.X, finish.Y, finish.Z );
            MsDxVector test = new MsDxVector( coord.X, coord.Y, coord.Z );

            MsDxVector startToTest = MsDxVector.Normalize( MsDxVector.Subtract( test, origin ) );
            MsDxVector startToDest = MsDxVector.Normalize( MsDxVector.Subtract( dest, origin ) );

            if ( ( ( coord.X - start.X ) * ( coord.X - finish.X ) ) <= 0 )
            {
                if ( ( ( coord.Z - start.Z ) * ( coord.Z - finish.Z ) ) <= 0 )
                {
                    return true;
                }
                else
                    return false;
            }
            else return false;
        }

        public float GetPathHeightAt( float x, float z )
        {
            int i;
            float ratio;

            if( alongX )
            {
                for ( i = 0; i < pathSteps.Count - 1; i++ )
                {
                    // The bracket test accepts steps in either direction, so a path may run toward
                    // increasing or decreasing X.
                    if ( ( x >= pathSteps[i].X && x <= pathSteps[i + 1].X ) ||
                        ( x <= pathSteps[i].X && x >= pathSteps[i + 1].X ) )
                    {
                        // For steps at X 4 then 2 with Y 1 then 3 and x = 3, ratio = -1 / 2, its
                        // absolute value is 0.5, and the height is 1 + 0.5 * 2 = 2.
                        ratio = ( x - pathSteps[i].X ) / Math.Abs( pathSteps[i].X - pathSteps[i + 1].X );

                        return pathSteps[i].Y + (Math.Abs( ratio ) * ( pathSteps[i + 1].Y - pathSteps[i].Y ));
                    }
                }
            }
            else
            {
                for ( i = 0; i < pathSteps.Count - 1; i++ )
                {
                    if ( ( z >= pathSteps[i].Z && z <= pathSteps[i + 1].Z ) ||
                        ( z <= pathSteps[i].Z && z >= pathSteps[i + 1].Z ) )
                    {
                        ratio = ( z - pathSteps[i].Z ) / Math.Abs( pathSteps[i].Z - pathSteps[i + 1].Z );

                        return pathSteps[i].Y + ( Math.Abs( ratio ) * ( pathSteps[i + 1].Y - pathSteps[i].Y ) );
                    }
                }
            }
            // -1 means no pair of steps brackets the position, which is always the case when the
            // path has fewer than two points.
            return -1;
        }
    }
}
