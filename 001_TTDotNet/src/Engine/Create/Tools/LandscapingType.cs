/*
 * Lists the landscaping modes raise, lower and level, with None as the default.
 */
namespace TTDotNet.Engine.Create.Tools
{
    public enum LandscapingType
    {
        None,
        Raise,
        Lower,
        Level
    }
}
