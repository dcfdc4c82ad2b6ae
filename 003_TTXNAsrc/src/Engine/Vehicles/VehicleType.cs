/*
 * Five vehicle kinds, numbered Bus zero through Air four.
 */
namespace TTXNA.src.Engine.Vehicles {
    public enum VehicleType {
        Bus, Lorry, Rail, Sea, Air
    }
}
