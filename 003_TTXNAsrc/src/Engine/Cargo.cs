/*
 * Maps each cargo type to the unit word used when displaying amounts of it. The table is filled
 * once in the static constructor, and both lookups read it to build display text.
 */
using System;
using System.Collections.Generic;

namespace TTXNA.src.Engine
{
	public static class Cargo
	{
		private static Dictionary<CargoType, string> units;

		static Cargo()
		{
			units = new Dictionary<CargoType, string>();
			units[CargoType.Coal] = "tonnes";
			units[CargoType.Copper_Ore] = "tonnes";
			units[CargoType.Food] = "tonnes";
			units[CargoType.Fruit] = "tonnes";
			units[CargoType.Goods] = "crates";
			units[CargoType.Grain] = "tonnes";
			units[CargoType.Iron_Ore] = "tonnes";
			units[CargoType.Livestock] = "items";
			units[CargoType.Mail] = "bags";
			// None maps to an empty unit, so it still has an entry and lookups on it don't fail.
			units[CargoType.None] = "";
			units[CargoType.Oil] = "litres";
			units[CargoType.Passengers] = "passengers";
			units[CargoType.Rubber] = "litres";
			units[CargoType.Steel] = "tonnes";
			units[CargoType.Valuables] = "bags";
			units[CargoType.Water] = "litres";
			units[CargoType.Wood] = "tonnes";
		}

		/// <summary>
		/// Fetches the unit name for a cargo type
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public static string GetUnitName(CargoType type)
		{
			// Any type without an entry in the table makes the dictionary indexer throw
			// KeyNotFoundException.
			return units[type];
		}
		/// <summary>
		/// Returns the quantity and the unit with formatting
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public static string GetQuantityAndUnit(CargoType type)
		{
			// For example, Iron_Ore gives "tonnes of Iron Ore", with underscores turned into
			// spaces. Passengers is handled separately so the text reads "passengers" instead of
			// "passengers of Passengers".
			if (type != CargoType.Passengers)
				return units[type] + " of " + type.ToString().Replace("_", " ");

			return "passengers";
		}
	}
}
