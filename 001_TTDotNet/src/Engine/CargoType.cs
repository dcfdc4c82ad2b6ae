/*
 * Lists the kinds of cargo. None comes first, so it is the default value.
 */
namespace TTDotNet.Engine
{
    public enum CargoType
    {
        None,
        Passengers,
        Coal,
        Mail,
        Oil,
        Livestock,
        Goods,
        Grain,
        Wood,
        Iron_Ore,
        Steel,
        Valuables,
        Copper_Ore,
        Food,
        Water,
        Fruit,
        Rubber
    }
}
