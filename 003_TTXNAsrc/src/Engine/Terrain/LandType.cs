/*
 * Seven land kinds for terrain; Grass is zero and the default.
 */
namespace TTXNA.src.Engine.Terrain {
    public enum LandType {
        Grass, Farmland, Water, Road, Rail, Canal, Building
    }
}
