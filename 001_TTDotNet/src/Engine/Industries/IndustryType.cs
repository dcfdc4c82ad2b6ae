/*
 * Lists the kinds of industry. Coal_Mine comes first, so it is the default value.
 */
namespace TTDotNet.Engine.Industries
{
    public enum IndustryType
    {
        Coal_Mine,
        Power_Station,
        Sawmill,
        Forest,
        Iron_Ore_Mine,
        Oil_Refinery,
        Oil_Rig,
        Factory,
        Steel_Mill,
        Farm,
        Oil_Wells,
        Bank
    }
}
