/*
 * Eleven directions: NE to NW are zero to three, then N to W, None, NS and EW.
 */
namespace TTXNA.src.Util {
    public enum Direction {
        NE, SE, SW, NW, N, E, S, W, None, NS, EW
    }
}
