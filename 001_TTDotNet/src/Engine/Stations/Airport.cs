/*
 * A Station of type Airport owned by a company, which also records the AirportType it was built
 * as.
 */
using TTDotNet.Engine.Industries;
using TTDotNet.Engine.Companies;
using TTDotNet.Engine.Networks;
using TTDotNet.Engine.Files;
using TTDotNet.Util;

namespace TTDotNet.Engine.Stations
{
    public class Airport : Station
    {
        private AirportType airportType;

        public Airport(Company company, string name, Coordinate coord, AirportType type, RotateType rotType)
            : base(name, company, coord, rotType, StationType.Airport)
        {
            airportType = type;
        }
    }
}
