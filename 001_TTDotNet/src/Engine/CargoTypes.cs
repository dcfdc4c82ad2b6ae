using System;
using System.Collections.Generic;

using TTDotNet.Engine.Vehicles;
using TTDotNet.Engine.Stations;
using TTDotNet.Engine.Industries;

namespace TTDotNet.Engine
{
    public static class Cargo
    {
        private static Dictionary<CargoType, String> units;

        /// <summary>
        /// Static constructor.
        /// </summary>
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
            // None has an entry so that lookups for it do not throw. Any CargoType without an
            // entry here makes GetUnitName throw.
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
        /// Gets the unit of measure used for a <code>CargoType</code>
        /// </summary>
        /// <param name="type">The cargo to query</param>
        /// <returns>The relative unit of measurement</returns>
        public static string GetUnitName(CargoType type)
        {
            return units[type];
        }

        /// <summary>
        /// Gets the measure and name of a particular <code>CargoType</code>.
        /// </summary>
        /// <param name="type">The <codeCargoType> to find the name of.</param>
        /// <returns>The name of the cargo string</returns>
        public static string GetQuantityAndUnit(CargoType type)
        {
            // Passengers are special-cased, because the general form would read "passengers of
            // Passengers".
            if (type != CargoType.Passengers)
            {
                // Underscores in enum names become spaces. Example: Iron_Ore gives "tonnes of Iron
                // Ore".
                return units[type] + " of " + type.ToString().Replace("_"," ");
            }
            else
            {
                return "passengers";
            }
        }
    }

    /// <summary>
    /// Stores knowledge about a quantity of a <code>CargoType</code>.
    /// </summary>
    public struct CargoInfo
    {
        private CargoType cargo;
        /// <summary>
        /// Amounts are floats, while Vehicle.CarryingAmount truncates them to int for each packet.
        /// </summary>
        private float amount;

        /// <summary>
        /// Construct a <code>CargoInfo</code> object.
        /// </summary>
        /// <param name="cargo">The <code>CargoType</code></param>
        /// <param name="amount">The amount of cargo to carry</param>
        public CargoInfo(CargoType cargo, float amount)
        {
            this.cargo = cargo;
            this.amount = amount;
        }

        /// <summary>
        /// Gets the <code>CargoType</code>.
        /// </summary>
        public CargoType Cargo
        {
            get { return cargo; }
        }

        /// <summary>
        /// Gets the amount of cargo.
        /// </summary>
        public float Amount
        {
            get { return amount; }
        }
    }

    /// <summary>
    /// This holds an individual "packet" of
    /// cargo, which is what is held by graphs,
    /// vehicles, and so forth.  It is nothing
    /// more than a struct full of information
    /// we want to carry together.
    /// </summary>
    public struct CargoPacket
    {
        /// <summary>
        /// A value type, so a copied packet is separate from the original and changes to one do not
        /// affect the other.
        /// </summary>
        private CargoInfo packet;
        private DateTime datePickedUp;
        private Industry sourceIndustry;

        /// <summary>
        /// Constructor.  Simply sets instance
        /// variables.
        /// </summary>
        /// <param name="packet">What the packet contains</param>
        /// <param name="pickedUp">When it was picked up</param>
        /// <param name="source">The industry it was picked up from</param>
        public CargoPacket(CargoInfo packet, DateTime pickedUp, Industry source)
        {
            this.packet = packet;
            this.datePickedUp = pickedUp;
            this.sourceIndustry = source;
        }

        /// <summary>
        /// Gets the <code>CargoType</code>.
        /// </summary>
        public CargoType CargoType
        {
            get
            {
                return packet.Cargo;
            }
        }

        /// <summary>
        /// Gets the amount of cargo.
        /// </summary>
        public float CargoAmount
        {
            get { return packet.Amount; }
        }

        /// <summary>
        /// Gets the date of the pickup.
        /// </summary>
        public DateTime DatePickedUp
        {
            get { return datePickedUp; }
        }

        /// <summary>
        /// Gets the industry the cargo was picked up from.
        /// </summary>
        public Industry SourceIndustry
        {
            get { return sourceIndustry; }
        }

        /// <summary>
        /// Determines the waiting amount of cargo in a quantity of packets.
        /// </summary>
        /// <param name="list">The list to monitor</param>
        /// <returns>The amount of cargo waiting</returns>
        public static float WaitingAmount(List<CargoPacket> list)
        {
            // Sums the amounts without truncating, so the result can differ from
            // Vehicle.CarryingAmount for the same packets.
            float amount = 0;
            foreach ( CargoPacket packet in list)
            {
                amount += packet.CargoAmount;
            }
            return amount;
        }
    }
}
