/*
 * Defines value types that record an amount of one cargo, and a packet that wraps that amount with
 * its pickup date and source industry. WaitingAmount totals the amounts across a list of packets.
 */
using System;
using System.Collections.Generic;
using TTXNA.src.Engine.Industries;
using TTXNA.src.Engine.Vehicles;
using TTXNA.src.Engine.World;

namespace TTXNA.src.Engine
{
	public struct CargoInfo
	{
		private CargoType cargo;
		private float amount;
		public CargoInfo(CargoType cargo, float amount)
		{
			this.cargo = cargo;
			this.amount = amount;
		}
		public CargoType Cargo { get { return cargo; } }
		public float Amount { get { return amount; } }
	}
	public struct CargoPacket
	{
		private CargoInfo packet;
		private DateTime datePickedUp;
		/// <summary>
		/// Industry is a reference type, so every copy of this struct refers to the same industry
		/// object.
		/// </summary>
		private Industry sourceIndustry;

		public CargoPacket(CargoInfo packet, DateTime pickedUp, Industry source)
		{
			this.packet = packet;
			this.datePickedUp = pickedUp;
			this.sourceIndustry = source;
		}

		public CargoType CargoType { get { return packet.Cargo; } }
		public float CargoAmount { get { return packet.Amount; } }

		public DateTime DatePickedUp { get { return datePickedUp; } }
		public Industry SourceIndustry { get { return sourceIndustry; } }

		/// <summary>
		/// Amount of the given cargo waiting for transport
		/// </summary>
		/// <param name="list"></param>
		/// <returns></returns>
		public static float WaitingAmount(List<CargoPacket> list)
		{
			// Adds the amount of every packet without filtering by CargoType, so a list that mixes
			// cargoes gives one combined figure. An empty list returns 0. A null list throws when
			// the foreach starts.
			float total = 0;

			foreach (CargoPacket pack in list)
				total += pack.CargoAmount;

			return total;
		}
	}
}
