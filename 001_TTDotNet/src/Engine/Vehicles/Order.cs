namespace TTDotNet.Engine.Vehicles
{
    using TTDotNet.Engine.Stations;
    using TTDotNet.Util;

    /// <summary>
    /// An order pairs a destination station with what the vehicle should do there.
    /// </summary>
    public class Order
    {
        Station destination;
        OrderType orderType;

        public Order(Station station, OrderType type) 
        {
            destination = station;
            orderType = type;
        }

        /// <summary>
        /// The destination station's tile and height, by the rule vehicles use for their own
        /// position (Y times 4, rounded), so a vehicle arriving there matches it on raised land.
        /// </summary>
        public DDDCoordinate GetOrderCoord()
        {
            return destination.ObjectDDDCoordinate;
        }

        public Station DestinationStation
        {
            get { return destination; }
        }
    }
}
