/*
 * Lists the kinds of land. Grass comes first, so it is the default value.
 */
namespace TTDotNet.Util
{
    public enum LandType
    {
        Grass,
        Farmland,
        Water,
        Road,
        Rail,
        Canal,
        Building
    }
}
