/*
 * Describes one vehicle model: its type, name, date invented, speed, power, costs, lifetimes and
 * mesh paths. The constructor turns the list of cargo entries into a dictionary that maps each
 * cargo type to its capacity. The properties read back these stored values, except MaxReliability,
 * which is computed from the current date. CapacityInfo formats all the capacities as one string
 * of comma-separated entries.
 */
using System;
using System.Collections.Generic;

namespace TTDotNet.Engine.Vehicles
{
    public class VehicleInfo
    {
        private VehicleType vehicleType;
        private string vehicleModel;
        private DateTime yearInvented;
        private int maxSpeed;
        private int horsepower;
        private Dictionary<CargoType, int> cargoes;
        private List<string> meshPaths;
        private decimal baseCost;
        private decimal baseMaintenanceCost;
        private int lifeLength;
        private int modelLife;

        public VehicleInfo(VehicleType vType, string model, DateTime yearInvented, int speed, int horsepower,
            decimal unitCost, decimal mCost, List<CargoInfo> cargoes, List<string> meshPaths, int lifeLength, int modelLife)
        {
            vehicleType = vType;
            vehicleModel = model;
            this.yearInvented = yearInvented;
            this.maxSpeed = speed;
            this.horsepower = horsepower;
            this.meshPaths = meshPaths;
            this.cargoes = new Dictionary<CargoType, int>();
            baseCost = unitCost;
            baseMaintenanceCost = mCost;
            this.lifeLength = lifeLength;
            this.modelLife = modelLife;

            foreach (CargoInfo ci in cargoes)
            {
                // Amounts are cast to int. If a cargo type appears twice, the later entry
                // overwrites the earlier one.
                this.cargoes[ci.Cargo] = (int)ci.Amount;
            }
        }

        public CargoType[] CargoList
        {
            get
            {
                // Copies the keys into a new array, so callers cannot change the dictionary
                // through it.
                CargoType[] currentCargoes = new CargoType[cargoes.Keys.Count];
                cargoes.Keys.CopyTo(currentCargoes, 0);
                
                return currentCargoes;
            }
        }

        public VehicleType VehicleType { get { return vehicleType; } }
        public string ModelName { get { return vehicleModel; } }
        public DateTime YearInvented { get { return yearInvented; } }
        public int MaxSpeed { get { return maxSpeed; } }
        public int Horsepower { get { return horsepower; } }
        public decimal Cost { get { return baseCost; } }
        public int LifeLength { get { return lifeLength; } }
        public int ModelLife { get { return modelLife; } }
        /// <summary>
        /// This value is not stored but computed from today's day of the month, so it changes
        /// daily; on the 10th it is 30.
        /// </summary>
        public int MaxReliability { get { return DateTime.Now.Day * 3; } }
        public decimal MaintenanceCost { get { return baseMaintenanceCost; } }
        /// <summary>
        /// Dictionary indexing throws KeyNotFoundException for a cargo type this vehicle does not
        /// carry.
        /// </summary>
        public int GetCapacityOf(CargoType type) { return cargoes[type]; }
        public string CapacityInfo
        {
            get
            {
                string capacityInfo = "";
                foreach (CargoType type in cargoes.Keys)
                {
                    // Each cargo adds "amount unit, ", with the unit text supplied by
                    // Cargo.GetQuantityAndUnit.
                    capacityInfo += "" + cargoes[type] + " "+Cargo.GetQuantityAndUnit(type)+", ";
                }

                // With no cargoes the string is empty and returned unchanged. Otherwise the
                // trailing ", " is cut off, so two cargoes give "30 unit, 10 unit".
                if (capacityInfo.Length < 2)
                    return capacityInfo;

                return capacityInfo.Substring(0, capacityInfo.Length-2);
            }
        }

        /// <summary>
        /// Only the first mesh path is exposed, and an empty list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public string MeshPath { get { return meshPaths[0]; } }
        public override string ToString()
        {
            return vehicleModel;
        }
    }
}
