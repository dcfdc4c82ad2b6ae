using System;
using System.Collections.Generic;

using Microsoft.DirectX;

using TTDotNet.Engine.Files;
using TTDotNet.Engine.Stations;
using TTDotNet.Util;

namespace TTDotNet.Engine.Industries
{
    /// <summary>
    /// Building that produces cargo at a monthly rate and hands it to every station in range.
    /// </summary>
    public class Industry : Building
    {
        private static Dictionary<IndustryType, IndustryInfo> info;
        // One generator for all, so industries made in quick succession do not share a seed.
        private static Random rand = new Random();

        private IndustryType industryType;
        
        // how much is produced by the industry
        private Dictionary<CargoType, int> productionPerMonth;

        // how much is stored in the industry ready for collection
        private Dictionary<CargoType, float> cargoInStorage;
        
        // list of stations that can receive cargo from here
        private List<Station> stationsInRange;

        /// <summary>
        /// Industry info is loaded once per type and shared by all instances; a lookup of a type
        /// missing from it throws.
        /// </summary>
        static Industry()
        {
            // load the industry loaders info
            IndustryLoader loader = new IndustryLoader();
            info = loader.GetIndustryInfo();
        }
        
        /// <summary>
        /// The model is placed at the highest point of its tile, with tile height scaled down by
        /// four.
        /// </summary>
        public Industry(Coordinate coord, RotateType rotType, IndustryType type) 
            : base(new Vector3(coord.X, Game.gameWorld.Map.GetTileMaxHeight(coord.X, coord.Z) / Game.heightScale, coord.Z))
        {
            this.industryType = type;
            productionPerMonth = new Dictionary<CargoType, int>();
            cargoInStorage = new Dictionary<CargoType, float>();
            stationsInRange = new List<Station>();

            // get the building (mesh) info for this one
            // Picks one of the meshes for the type at random; a type with no meshes makes Next(0)
            // return 0 and the lookup throw.
            int index = rand.Next(info[type].MeshesAvailable);
            buildingInfo = info[type].GetBuildingInfo(index);

            // Production is set before the mesh is built and the tiles are notified.
            SetupProduction();
            SetupMesh(coord, rotType, ObjectType.Industry);
            NotifyTiles();
        }
        
        /// <summary>
        /// Every produced cargo starts at 30 per month; accepted cargo only gets an empty store, so
        /// Update never produces it.
        /// </summary>
        private void SetupProduction()
        {
            IndustryInfo inf = info[industryType];
            // create storage for produced cargo
            foreach (CargoType type in inf.Produces)
            {
                // A cargo both produced and accepted shares one store, reset to zero again here.
                cargoInStorage[type] = 0;
                SetProductionAmount(type, 30);
            }
            // create storage for accepted cargo
            foreach (CargoType type in inf.Accepts)
            {
                cargoInStorage[type] = 0;
            }
        }

        public void SetProductionAmount(CargoType type, int amount)
        {
            productionPerMonth[type] = amount;
        }

        /// <summary>
        /// Throws for a cargo this industry does not produce.
        /// </summary>
        public int GetProductionAmount(CargoType type)
        {
            return productionPerMonth[type];
        }

        /// <summary>
        /// Returns false when the station is already listed, so no station gets a double share.
        /// </summary>
        public bool AddStationForDelivery(Station station)
        {
            if (!stationsInRange.Contains(station))
            {
                stationsInRange.Add(station);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called by a station to deliver the cargo from the cargo packet to
        /// the industry.
        /// </summary>
        /// <param name="packet">The packet of cargo</param>
        /// <returns>The monetary value of the cargo received</returns>
        public decimal ReceiveCargo(CargoPacket packet)
        {
            // Throws when the cargo is neither produced nor accepted here.
            cargoInStorage[packet.CargoType] += packet.CargoAmount;
            // Value is a flat 200 per unit, e.g. 12 units pay 2400.
            return (decimal)packet.CargoAmount * 200;
        }

        /// <summary>
        /// Produces cargo for the elapsed time and gives all of it away in the same call.
        /// </summary>
        public void Update(TimeSpan timePassed)
        {
            // Part of the current month that passed, e.g. 3 days in a 30-day month gives 0.1, so
            // 30 per month adds 3.
            float monthlyFraction = (float)timePassed.TotalDays / DateTime.DaysInMonth(Game.gameWorld.CurrentDate.Year, Game.gameWorld.CurrentDate.Month);
            foreach (CargoType type in productionPerMonth.Keys)
            {
                // add the produced cargo, at a constant rate throughout the month
                cargoInStorage[type] += productionPerMonth[type] * monthlyFraction;

                // distribute the cargo evenly between all stations in range
                float share = cargoInStorage[type] / stationsInRange.Count;
                foreach (Station s in stationsInRange)
                {
                    // Each station gets the store divided by the station count, so with 2
                    // stations and 10 units each gets 5.
                    s.ReceiveCargoFromIndustry(this, new CargoInfo(type, share));
                }
                // With no station in range nothing was handed out, and it is thrown away.
                cargoInStorage[type] = 0;
            }
        }
        
        public IndustryType IndustryType { get { return this.industryType; } }
        public IndustryInfo Info { get { return info[this.IndustryType]; } }
    }

    /// <summary>
    /// Shared per-type description: name, accepted and produced cargo, and the meshes to choose
    /// from.
    /// </summary>
    public struct IndustryInfo
    {
        private String industryName;
        private List<CargoType> accepts;
        private List<CargoType> produces;
        private List<BuildingInfo> meshTypes;

        public IndustryInfo(string name)
        {
            industryName = name;
            accepts = new List<CargoType>();
            produces = new List<CargoType>();
            meshTypes = new List<BuildingInfo>();
        }

        public void AddAcceptingCargo(CargoType type)
        {
            accepts.Add(type);
        }

        public void AddProducingCargo(CargoType type)
        {
            produces.Add(type);
        }

        public void AddBuildingInfo(BuildingInfo info)
        {
            meshTypes.Add(info);
        }

        public BuildingInfo GetBuildingInfo(int num)
        {
            return meshTypes[num];
        }
 
        public List<CargoType> Accepts { get { return this.accepts; } }
        public List<CargoType> Produces { get { return this.produces; } }
        public int MeshesAvailable { get { return this.meshTypes.Count; } }
        public string Name { get { return industryName; } }
    }
}
