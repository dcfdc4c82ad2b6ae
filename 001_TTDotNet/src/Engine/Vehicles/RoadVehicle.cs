/*
 * Moves a road vehicle along a RoadPath, one straight segment at a time. The static constructor
 * loads every road vehicle type once, before the class is first used. Each DoMove picks the axis
 * and direction from the segment ends and steps by speed times elapsed fraction. It keeps to a
 * lane offset from the centre and tilts the model on slopes.
 */
using System;
using System.Collections.Generic;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using System.Runtime.CompilerServices;
using TTDotNet.Engine.Networks;
using TTDotNet.Engine.Companies;
using TTDotNet.Engine.Files;
using TTDotNet.Util;

namespace TTDotNet.Engine.Vehicles
{
    public class RoadVehicle : Vehicle
    {
        public float xMod;
        public float zMod;
        private float lastYHeight;
        private float yHeight;

        private bool userControlled;

        private int currentStep;

        private RoadPath following;

        private static List<VehicleInfo> info;
        static RoadVehicle()
        {
            RoadVehicleLoader rvL = new RoadVehicleLoader();
            info = rvL.GetVehicleInfo();
        }

        public static List<VehicleInfo> VehicleInfos
        {
            get { return info; }
        }

        public RoadVehicle(String name, VehicleInfo info, Company company, DateTime date, Vector3 location)
            :base(name, info, company, date, location)
        {
            xMod = 0.0f;
            zMod = 0.0f;
        }

        public void SetNewRoadPath(RoadPath path)
        {
            following = path;
        }

        public override void DoMove(float fractionElapsed)
        {
            float x = 0;
            float y = 0;
            float z = 0;
            float xRot = 0;
            float yRot = 0;
            float zRot = 0;

            // Tilt for a slope rising 1 over 2, about 26.6 degrees.
            float angle = Geometry.RadianToDegree((float)Math.Atan(0.5));

            needNewInterimDestination = false;

            if (following != null)
            {
                // The segment is taken as straight: differing X coordinates mean travel along X,
                // otherwise along Z. The step is negated when the destination lies at the lower
                // coordinate.
                if (following.Source.Coordinate.X != following.Destination.Coordinate.X)
                    x = vehicleInfo.MaxSpeed * fractionElapsed * roadSpeedScale;
                else 
                    z = vehicleInfo.MaxSpeed * fractionElapsed * roadSpeedScale;

                if (x != 0 && following.Source.Coordinate.X > following.Destination.Coordinate.X)
                    x *= -1;
                if (z != 0 && following.Source.Coordinate.Z > following.Destination.Coordinate.Z)
                    z *= -1;

                // The current height is scaled into path units to compare with pathHeight, which
                // is -1 where the path has no height.
                y = Location.Y * Game.heightScale;
                float pathHeight = following.GetPathHeightAt(Location.X, Location.Z);

                if (x > 0)
                {
                    x = Location.X + x;
                    // Each heading keeps a fixed lane 0.25 off the tile coordinate: +X uses Z +
                    // 0.25, -X uses Z - 0.25, +Z uses X - 0.25 and -Z uses X + 0.25.
                    z = ObjectCoordinate.Z + 0.25f;
                    yRot = 90;

                    // The path being higher than the vehicle means uphill. The tilt sign depends
                    // on both the slope direction and the heading.
                    if (pathHeight - y > 0)
                    {
                        zRot = -angle;
                    }
                    else if (pathHeight - y < 0 && pathHeight != -1)
                    {
                        zRot = angle;
                    }
                }
                else if (x < 0)
                {
                    x = Location.X + x;
                    z = ObjectCoordinate.Z - 0.25f;
                    yRot = 270;

                    if (pathHeight - y > 0)
                    {
                        zRot = angle;
                    }
                    else if (pathHeight - y < 0 && pathHeight != -1)
                    {
                        zRot = -angle;
                    }
                }
                else if (z > 0)
                {
                    x = ObjectCoordinate.X - 0.25f;
                    z = Location.Z + z;
                    yRot = 0;

                    if (pathHeight - y > 0)
                    {
                        xRot = angle;
                    }
                    else if (pathHeight - y < 0 && pathHeight != -1)
                    {
                        xRot = -angle;
                    }
                }
                else if (z < 0)
                {
                    x = ObjectCoordinate.X + 0.25f;
                    z = Location.Z + z;
                    yRot = 180;

                    if (pathHeight - y > 0)
                    {
                        xRot = -angle;
                    }
                    else if (pathHeight - y < 0 && pathHeight != -1)
                    {
                        xRot = angle;
                    }
                }

                Vector3 loc = Location;
                loc.X = x;

                // Without a path height the previous Y is kept; otherwise the height is stored
                // back in unscaled units.
                if (pathHeight != -1)
                    loc.Y = pathHeight / Game.heightScale;

                loc.Z = z;

                Location = loc;

                // Reaching the segment's destination tile asks for the next segment; with no path
                // at all the same flag is set below.
                if (ObjectDDDCoordinate.Equals(following.Destination.Coordinate))
                    needNewInterimDestination = true;

                Vector3 rot = Rotation;
                rot.X = xRot;
                rot.Y = yRot;
                rot.Z = zRot;
                Rotation = rot;
            }
            else
            {
                needNewInterimDestination = true;
            }
            // This is checked whether or not a path exists, so a vehicle already on its final tile
            // arrives even without a route.
            if (ObjectDDDCoordinate.Equals(GetFinalDestination()))
                ArrivedAtFinalDestination();

        }

        public void TakeControl(bool value)
        {
            userControlled = value;
        }
    }
}
