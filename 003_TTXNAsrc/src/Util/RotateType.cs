/*
 * Quarter-turn rotations map to zero through three, and Invalid is four.
 */
namespace TTXNA.src.Util {
    public enum RotateType {
        Zero, Ninety, OneEighty, TwoSeventy, Invalid
    }
}
