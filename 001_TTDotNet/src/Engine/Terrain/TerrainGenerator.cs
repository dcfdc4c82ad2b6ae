/*
 * Declares an empty terrain generator class with only a default constructor.
 */
namespace TTDotNet.Engine.Terrain
{
    public class TerrainGenerator
    {
        public TerrainGenerator()
        {
        }
    }
}
