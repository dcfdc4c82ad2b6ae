/*
 * Seven object kinds; Building is zero and the default value.
 */
namespace TTXNA.src.Util {
    public enum ObjectType {
        Building, Industry, Terrain, Station, Track, Tree, Vehicle
    }
}
