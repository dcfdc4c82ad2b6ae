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
        /// Converts the destination station's location to integer coordinates by casting each
        /// component, which truncates any fractional part toward zero.
        /// </summary>
        public DDDCoordinate GetOrderCoord()
        {
            return new DDDCoordinate((int)destination.Location.X, (int)destination.Location.Y, (int)destination.Location.Z);
        }

        public Station DestinationStation
        {
            get { return destination; }
        }
    }
}
