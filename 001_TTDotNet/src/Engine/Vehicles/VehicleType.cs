/*
 * Lists the kinds of vehicle. Bus comes first, so it is the default value.
 */
namespace TTDotNet.Engine.Vehicles
{
    public enum VehicleType
    {
        Bus,
        Lorry,
        Rail,
        Sea,
        Air
    }
}
