using System.Collections.Generic;
using TTDotNet.Util;
using TTDotNet.Engine.Industries;
using TTDotNet.Engine.Exceptions;

namespace TTDotNet.Engine.Stations
{
    /////////////////////////////////////////////////////////////
    //
    //  BusStation: Inherits Station
    //  An object rendered to resemble a car station with two
    //  arrows, least requirements on the player
    //  Default catch area of 3 squares in eight contour directions
    //
    /////////////////////////////////////////////////////////////
    public class BusStation : Station
    {
        public BusStation(Companies.Company company, string name, Coordinate coord, RotateType rotType)
            : base(name, company, coord, rotType, StationType.Bus_Station)
        {
        }

        protected override void SetupAreaCoverage(Coordinate coord)
        {
            // The catchment reaches 3 tiles each way, a 7x7 square around each covered tile.
            this.catchmentArea = 3;
            List<Coordinate> area = new List<Coordinate>();
            // The covered area is only the station's first tile.
            area.Add(coord);
            SetBuildingArea(area);
        }

        protected override void FindIndustries()
        {
            Coordinate cSearch = new Coordinate();

            foreach (Coordinate coord in buildingArea)
            {
                for (int z = coord.Z - catchmentArea; z <= coord.Z + catchmentArea; z++)
                {
                    for (int x = coord.X - catchmentArea; x <= coord.X + catchmentArea; x++)
                    {
                        cSearch.X = x;
                        cSearch.Z = z;

                        // Tiles past the map edge throw CoordinateOutOfBoundsException and are
                        // skipped, so stations near the edge search a clipped square.
                        try
                        {  
                            Industry indust = Game.gameWorld.Map.GetIndustryOnTile(x, z);
                            if (indust != null)
                            {
                                // Registration below happens only when the industry reports the
                                // station was added.
                                bool added = indust.AddStationForDelivery(this);
                                if (added)
                                {
                                    IndustryInfo ii = indust.Info;
                                    // For each cargo type, create a hash of sources which shows what
                                    // sources deliver what cargo
                                    foreach (CargoType ct in ii.Produces)
                                    {
                                        // Only the cargo an industry takes lists it for delivery
                                        // below; what it makes gets a store here.
                                        cargoAtStation[ct] = new Dictionary<Industry, float>();
                                    }

                                    foreach (CargoType ct in ii.Accepts)
                                    {
                                        if (!industriesInCatchment.ContainsKey(ct))
                                        {
                                            industriesInCatchment[ct] = new List<Industry>();
                                        }
                                        industriesInCatchment[ct].Add(indust);
                                        AddAcceptingCargo(ct);

                                        cargoAtStation[ct] = new Dictionary<Industry, float>();
                                    }
                                } // end if ind added
                            }
                        } catch (CoordinateOutOfBoundsException)
                        {
                            // coordinate is out of bounds of map
                        }
                    }
                }
            }
        }
    }
}
