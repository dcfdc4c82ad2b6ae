/*
 * Lists the slope kinds from Flat to DoubleCornerSlope, plus an Invalid value.
 */
namespace TTDotNet.Util
{
    public enum SlopeType
    {
        Flat,
        FlatSlope,
        SlantSlope,
        CornerSlope,
        DoubleCornerSlope,
        Invalid
    }
}
