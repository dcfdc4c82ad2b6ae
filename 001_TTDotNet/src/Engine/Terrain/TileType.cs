/*
 * Lists the tile kinds: grass, highlight and five road tile shapes.
 */
namespace TTDotNet.Engine.Terrain
{
    public enum TileType
    {
        Grass,
        Highlight,
        RoadHalf,
        RoadStraight,
        RoadCorner,
        RoadCrossroads,
        RoadJunction
    }
}
