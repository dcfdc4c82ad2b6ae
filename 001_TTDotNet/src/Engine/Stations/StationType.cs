/*
 * Lists the kinds of station. Bus_Station comes first, so it is the default.
 */
namespace TTDotNet.Engine.Stations
{
    public enum StationType
    {
        Bus_Station,
        Lorry_Station,
        Road_Depot,
        Dock,
        Train,
        Airport
    }
}
