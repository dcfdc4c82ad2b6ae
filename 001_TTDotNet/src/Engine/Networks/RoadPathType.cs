/*
 * Lists the kinds of road path: road, tunnel or bridge.
 */
namespace TTDotNet.Engine.Networks
{
    public enum RoadPathType
    {
        Road,
        Tunnel,
        Bridge
    }
}
