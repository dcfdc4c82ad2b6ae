/*
 * Six station kinds, numbered from zero in the order listed here.
 */
namespace TTXNA.src.Engine.Stations {
    public enum StationType {
        Bus_Station, Lorry_Station, Road_Depot, Dock, Train, Airport
    }
}
