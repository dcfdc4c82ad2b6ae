/*
 * Six slope shapes; Flat is the default and Invalid comes last.
 */
namespace TTXNA.src.Engine.Terrain {
    public enum SlopeType {
        Flat, FlatSlope, SlantSlope, CornerSlope, DoubleCornerSlope, Invalid
    }
}
