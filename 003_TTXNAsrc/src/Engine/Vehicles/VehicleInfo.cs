/*
 * Holds the fixed specification of a vehicle model: its type, speed, power, costs, lifetimes, mesh
 * paths and what it can carry. The constructor turns the list of CargoInfo into a dictionary keyed
 * by cargo type. CargoList, GetCapacityOf and CapacityInfo all read from that dictionary.
 */
using System;
using System.Collections.Generic;

namespace TTXNA.src.Engine.Vehicles
{
	public class VehicleInfo
	{
		private VehicleType vehicleType;
		private string vehicleModel;
		private DateTime yearInvented;
		private int maxSpeed; //km/h
		private int horsepower;
		private Dictionary<CargoType, int> cargoes;
		private List<string> meshPaths;
		private decimal baseCost;
		private decimal baseMaintenanceCost;
		private int lifeLength;    //in game days that the vehicle will last
		private int modelLife;    //in game days that the model will continue being buildable

		public VehicleInfo(VehicleType vType, string model, DateTime yearInvented, int speed, int horsepower, decimal unitCost,
							decimal mCost, List<CargoInfo> cargoes, List<string> meshPaths, int lifeLength, int modelLife)
		{
			this.vehicleType = vType;
			this.vehicleModel = model;
			this.yearInvented = yearInvented;
			this.maxSpeed = speed;
			this.horsepower = horsepower;
			// Stores the caller's list reference, so later changes to that list show up in
			// MeshPath.
			this.meshPaths = meshPaths;

			this.cargoes = new Dictionary<CargoType, int>();
			this.baseCost = unitCost;
			this.baseMaintenanceCost = mCost;
			this.lifeLength = lifeLength;
			this.modelLife = modelLife;


			// Each amount is truncated to an int, so 30.7 becomes 30. If a cargo type appears
			// twice, the later entry overwrites the earlier one.
			foreach (CargoInfo cargo in cargoes)
				this.cargoes[cargo.Cargo] = (int)cargo.Amount;
		}

		/// <summary>
		/// Returns a list of all cargoes that the vehicle can transport
		/// </summary>
		public CargoType[] CargoList
		{
			get
			{
				// Builds a fresh array on each call, so changing the returned array doesn't affect
				// the capacities. The order follows the dictionary's enumeration.
				CargoType[] list = new CargoType[cargoes.Keys.Count];
				cargoes.Keys.CopyTo(list, 0);
				return list;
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
		/// Derived from today's calendar day of the month times 3. For example, the 15th gives 45,
		/// and the range is 3 to 93.
		/// </summary>
		public int MaxReliability { get { return (DateTime.Now.Day * 3); } }

		public decimal MaintenanceCost { get { return baseMaintenanceCost; } }

		public int GetCapacityOf(CargoType type)
		{
			// Throws KeyNotFoundException for a cargo type this vehicle has no entry for.
			return cargoes[type];
		}

		public string CapacityInfo
		{
			get
			{
				// For capacities {Coal: 20, Mail: 5}, the loop builds "20 tonnes of Coal, 5 bags
				// of Mail, ". The Substring then drops the last two characters to remove the
				// trailing comma and space.
				string s = "";
				foreach (CargoType cargo in cargoes.Keys)
				{
					s += cargoes[cargo] + " " + Cargo.GetQuantityAndUnit(cargo) + ", ";
				}

				return s.Substring(0, s.Length - 2);
			}
		}

		/// <summary>
		/// Returns the first entry of the list given at construction.
		/// </summary>
		public string MeshPath { get { return meshPaths[0]; } }

		public override string ToString()
		{
			return vehicleModel;
		}
	}
}
