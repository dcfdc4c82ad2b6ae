/*
 * Lists the kinds of tool. OrdersWindow passes StationSelect to Game.toolbox to query that tool
 * and to fetch it.
 */
namespace TTDotNet.Engine.Create.Tools
{
    public enum ToolType
    {
        None,
        Dynamite,
        Landscaping,
        Road,
        RoadDepot,
        BusStation,
        LorryStation,
        RoadBridge,
        RoadTunnel,
        StationSelect,
        VehicleSelect
    }
}
