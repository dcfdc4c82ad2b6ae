using System;
using System.Collections.Generic;
using Microsoft.DirectX;
using TTDotNet.Util;
using TTDotNet.Engine.ThreeDEngine;
using TTDotNet.Engine.Files;
using TTDotNet.Engine.Industries;
using TTDotNet.Engine.Exceptions;

namespace TTDotNet.Engine.Stations
{
    //////////////////////////////////////////////////////
    //
    //  Station
    //  Defines the general functionality of a station
    //  and is used to construct the various types of stations
    //
    //////////////////////////////////////////////////////
    public class Station : Building
    {
        /// <summary>
        /// Per-type station data, loaded once by the static constructor and shared by every
        /// station.
        /// </summary>
        private static Dictionary<StationType, StationInfo> info;
        // One generator for all, so stations built in quick succession do not share a seed.
        private static Random rand = new Random();

        protected StationType stationType;
        protected Companies.Company companyOwnedBy;
        protected int catchmentArea;
        private List<CargoType> accepts;

        //////////////////////////////////////////////////////
        //
        //  HASH: 
        //
        //  CargoType -> HASH 2:
        //      Industry -> Amount (float) -- Amount of this carg that the industry send to the station
        //
        //  to traverse all cargo at the station:
        //      loop until done CargoType[]
        //          loop until done Industry[]
        //              Amount for the CargoType and every source industry
        //
        //////////////////////////////////////////////////////
        protected Dictionary<CargoType, Dictionary<Industry, float>> cargoAtStation;
        protected Dictionary<CargoType, List<Industry>> industriesInCatchment;

        private List<Coordinate> areaCovered;

        static Station()
        {
            // Load station information from the Files
            StationLoader loader = new StationLoader();
            // An exception here surfaces as a TypeInitializationException and leaves Station
            // unusable for the rest of the run.
            info = loader.GetStationInfo();
        }

        public Station(string name, Companies.Company company, Coordinate coord, RotateType rotType, StationType type)
            : base(new Vector3(coord.X, (float)Game.gameWorld.Map.GetTileMaxHeight(coord.X, coord.Z) / Game.heightScale, coord.Z))
        {
            this.stationType = type;
            this.companyOwnedBy = company;
            this.accepts = new List<CargoType>();

            industriesInCatchment = new Dictionary<CargoType, List<Industry>>();
            cargoAtStation = new Dictionary<CargoType, Dictionary<Industry, float>>();

            this.Name = name;
            Int32 buildingVariation = rand.Next(info[type].MeshesAvailable);

            // buildingInfo must be set before NotifyTiles, which reads its dimensions and occupied
            // squares.
            buildingInfo = info[type].GetBuildingInfo(buildingVariation);

            // If any tile refuses the building, no area, industries or mesh are set up and IsBuilt
            // stays false.
            bool canBuild = NotifyTiles();

            if (canBuild)
            {
                // Setup computes the coordinates the station covers
                SetupAreaCoverage(coord);
                // Runs after SetupAreaCoverage because subclasses search around the area it
                // records.
                FindIndustries();
                SetupMesh(coord, rotType, ObjectType.Station);
                // The station is a road node facing rotType, so a road that leaves the next tile
                // towards it, built before or after, joins it to the network.
                World.roadNetwork.AddRoad(new Networks.RoadStrip(new List<DDDCoordinate>(new DDDCoordinate[] { ObjectDDDCoordinate }), rotType));
            }
        }

        //////////////////////////////////////////////////////
        //
        //  SetupAreaCoverage
        //  Determines the area covered by the station
        //  (not used with dock station, since it is only effective
        //   in one single coordinate)
        //
        //////////////////////////////////////////////////////
        protected virtual void SetupAreaCoverage(Coordinate coord)
        {
        }

        protected virtual void FindIndustries()
        {
        }

        /*****************************************************************
            Stations continuously accept all cargo types that could be
            accepted by the industries they are servicing.  As there could
            be industries that provide the same cargo but cease to exist,
            station need to remove Accepted cargo and industries providing
            the accepted cargo independently.
         *****************************************************************/

        public List<CargoType> Accepts
        {
            get
            {
                return accepts;
            }
        }

        public void AddAcceptingCargo(CargoType cargoType)
        {
            bool alreadyAccepts = false;

            foreach (CargoType ct in accepts)
            {
                if (ct == cargoType)
                    alreadyAccepts = true;
            }

            if (!alreadyAccepts)
                accepts.Add(cargoType);
        }

        public List<CargoPacket> SendOutCargo(CargoType type, Int32 maxAmount)
        {
            // A cargo type the station never registered yields an empty list rather than an
            // exception.
            if ( cargoAtStation.ContainsKey(type) )
            {
                return GetCargoFromStorage(type, maxAmount);
            }

            return new List<CargoPacket>();
        }

        public Single CargoAvailable(CargoType type)
        {
            Single amount = 0;
            // Throws KeyNotFoundException for a cargo type with no entry in cargoAtStation.
            foreach (Industry indust in cargoAtStation[type].Keys)
            {
                amount += cargoAtStation[type][indust];
            }

            return amount;
        }

        /// <summary>
        /// Takes cargo from sources in enumeration order until maxAmount is reached. With maxAmount
        /// 10 and sources holding 4 and 8, it returns packets of 4 and 6, zeroes the first source
        /// and leaves 2 on the second.
        /// </summary>
        public List<CargoPacket> GetCargoFromStorage(CargoType type, Int32 maxAmount)
        {
            // Return a list of all sources and amounts since they should be removed
            Single sum = 0;
            List<CargoPacket> packetList = new List<CargoPacket>();
            List<Industry> toRemove = new List<Industry>();
            foreach (Industry indust in cargoAtStation[type].Keys)
            {
                if (cargoAtStation[type][indust] > maxAmount - sum)
                {
                    packetList.Add(new CargoPacket(new CargoInfo(type, maxAmount - sum), Game.gameWorld.CurrentDate, indust));

                    // Set amount to the difference of how much we wanted to remove
                    cargoAtStation[type][indust] -= (maxAmount - sum);
                    // Enumeration stops right after the write, since moving on in a Dictionary
                    // after changing a value throws InvalidOperationException.
                    break;
                }
                else
                {
                    packetList.Add(new CargoPacket(new CargoInfo(type, cargoAtStation[type][indust]), Game.gameWorld.CurrentDate, indust));
                    sum += cargoAtStation[type][indust];
                    toRemove.Add(indust);
                }
            }

            // Emptied sources are zeroed after the loop for the same reason; their keys stay in
            // the dictionary.
            foreach (Industry rem in toRemove)
            {
                cargoAtStation[type][rem] = 0;
            }

            return packetList;
        }

        public void ReceiveCargoFromIndustry(Industry from, CargoInfo packet)
        {
            // Requires an entry for the cargo type, created when an industry dealing in it was
            // found in the catchment.
            if ( cargoAtStation[packet.Cargo].ContainsKey(from) )
            {
                cargoAtStation[packet.Cargo][from] += packet.Amount;
            }
            else
            {
                cargoAtStation[packet.Cargo][from] = packet.Amount;
            }
        }

        public Decimal ReceiveCargoFromVehicle(List<CargoPacket> packetList)
        {
            return DeliverToIndustry(packetList);
        }

        private Decimal DeliverToIndustry(List<CargoPacket> packetList)
        {
            Decimal dayEarnings = 0.0m;
            // An empty packet list or a cargo type missing from industriesInCatchment throws,
            // which is caught and yields earnings of zero.
            try
            {
                // The count comes from the first packet's cargo type and is the divisor for every
                // packet.
                Int32 amtInds = industriesInCatchment[packetList[0].CargoType].Count;

                // Deliver cargo equally to all industries
                foreach (CargoPacket cp in packetList)
                {
                    foreach (Industry indust in industriesInCatchment[cp.CargoType])
                    {
                        // Each industry gets an equal share: 12 units across 3 industries gives
                        // each 4.
                        dayEarnings += indust.ReceiveCargo(new CargoPacket(
                            new CargoInfo(cp.CargoType, cp.CargoAmount / amtInds), cp.DatePickedUp, cp.SourceIndustry));
                    }
                }
            }
            catch (Exception)
            {
                // No industries receiving this type of cargo
            }

            return dayEarnings;
        }

        public void RemoveAcceptingCargo(CargoType cargoType)
        {
            this.accepts.Remove(cargoType);
        }

        public Single GetAmountWaiting(CargoType type)
        {
            Single amount = 0.0f;
            foreach (Industry source in cargoAtStation[type].Keys)
            {
                amount += cargoAtStation[type][source];
            }
            return amount;
        }

        public Dictionary<CargoType, Dictionary<Industry, float>> CargoWaiting
        {
            get
            {
                return cargoAtStation;
            }
        }
    }
}
