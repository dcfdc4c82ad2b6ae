/*
 * Keeps road vehicles keyed by mesh GUID and advances them on each update. Vehicles that need a
 * new interim destination and are not stopped get a fresh route from the road network, then move
 * by the elapsed real time. Afterwards the player company is charged a prorated share of each
 * vehicle's maintenance.
 */
using System;
using System.Collections.Generic;
using TTDotNet.Engine.Networks;

namespace TTDotNet.Engine.Vehicles
{
    public class Fleet
    {
        private List<Vehicle> trainVehicles, airVehicles, seaVehicles;
        private Dictionary<Guid, RoadVehicle> roadVehicles;

        public Fleet()
        {
            roadVehicles = new Dictionary<Guid, RoadVehicle>();
        }

        public void Add(Vehicle vehicle, VehicleType type)
        {
            // Only buses and lorries are stored; other vehicle types are ignored, and a vehicle
            // with the same GUID replaces the earlier entry.
            if (type == VehicleType.Bus || type == VehicleType.Lorry)
                roadVehicles[vehicle.IMesh.GUID] = vehicle as RoadVehicle;
        }

        public Vehicle GetVehicle(Guid guid)
        {
            if (roadVehicles.ContainsKey(guid))
                return roadVehicles[guid];
            else
                return null;
        }

        private void MoveVehicles(DDDRoadNetwork rn, float fractionElapsed)
        {
            try
            {

                foreach (RoadVehicle rv in roadVehicles.Values)
                {
                    if ((rv.NeedNewInterimDestination && !rv.IsStopped))
                    {
                        RoadPath path = rn.AStarPathFind(rv.ObjectDDDCoordinate,
                            rv.GetFinalDestination());
                        rv.SetNewRoadPath(path);
                    }
                    // A stopped vehicle holds where it is.
                    if (!rv.IsStopped)
                        rv.DoMove(fractionElapsed);
                }
            }
            catch (Exception e)
            {
                // Any failure while routing or moving is logged and ends the process with exit
                // code 1.
                Debug.GameLogger l = new Debug.GameLogger(e);
                Environment.Exit(1);
            }
        }

        private void PayVehicleMaintenance(TimeSpan timePassed)
        {
            float daysInYear = 365;
            if (DateTime.IsLeapYear(Game.gameWorld.CurrentDate.Year))
                daysInYear = 366;

            // The annual maintenance cost is prorated by the fraction of the year elapsed: 12 game
            // hours in a 365-day year give 0.5 / 365 ≈ 0.00137, so a cost of 1000 removes about
            // 1.37.
            float dayFract = (float)timePassed.TotalDays / daysInYear;

            foreach (RoadVehicle rv in roadVehicles.Values)
                Game.gameWorld.GetCompany(Game.playerNumber)
                    .RemoveFunds(rv.VehicleInformation.MaintenanceCost * (decimal)dayFract, true);
        }

        public void Update(float elapsedRealTime, TimeSpan elapsedGameTime)
        {
            MoveVehicles(World.roadNetwork, elapsedRealTime);
            PayVehicleMaintenance(elapsedGameTime);
        }

        public IEnumerator<Vehicle> GetEnumerator()
        {
            foreach (RoadVehicle rv in roadVehicles.Values)
            {
                yield return rv;
            }
        }
    }
}
