/*
 * Lists the kinds of object. Building comes first, so it is the default.
 */
namespace TTDotNet.Util
{
    public enum ObjectType
    {
        Building,
        Industry,
        Landscape,
        Station,
        Track,
        Tree,
        Vehicle
    }
}
