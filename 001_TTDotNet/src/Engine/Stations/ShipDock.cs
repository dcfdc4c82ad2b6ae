using TTDotNet.Util;

namespace TTDotNet.Engine.Stations
{
    //////////////////////////////////////////////////////
    //
    //  ShipDock: Inherits Station
    //  An object rendered to resemble a ship dock, allows
    //  players to build tile based docks to create small ports
    //
    //////////////////////////////////////////////////////
    public class ShipDock : Station
    {
        /// <summary>
        /// Overrides neither SetupAreaCoverage nor FindIndustries, so a dock finds no industries
        /// and holds no cargo entries.
        /// </summary>
        public ShipDock(Companies.Company company, string name, Coordinate coord, RotateType rotType)
            : base(name, company, coord, rotType, StationType.Dock)
        {
        }
    }
}
