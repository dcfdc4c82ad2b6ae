/*
 * Lists the texture kinds: grass and three road shapes.
 */
namespace TTDotNet.Util
{
    public enum TextureType
    {
        Grass,
        Road_Straight,
        Road_Corner,
        Road_Junction
    }
}
