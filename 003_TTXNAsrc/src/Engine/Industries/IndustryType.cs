/*
 * Twelve industry kinds; values number from zero in declaration order, so reordering renumbers
 * them.
 */
namespace TTXNA.src.Engine.Industries {
    public enum IndustryType {
        Coal_Mine, Power_Station, Sawmill, Forest, Iron_Ore_Mine, Oil_Refinery, Oil_Rig, Factory, Steel_Mill, Farm, Oil_Wells, Bank
    }
}
