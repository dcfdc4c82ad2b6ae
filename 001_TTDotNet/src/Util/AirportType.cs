/*
 * Lists the kinds of airport. Small comes first, so it is the default.
 */
namespace TTDotNet.Util
{
    public enum AirportType
    {
        Small,
        City,
        Metropolitan,
        International,
        Heliport
    }
}
