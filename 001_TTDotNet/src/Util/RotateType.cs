/*
 * Lists the four quarter-turn rotations, plus an Invalid value.
 */
namespace TTDotNet.Util
{
    public enum RotateType
    {
        Zero,
        Ninety,
        OneEighty,
        TwoSeventy,
        Invalid
    }
}
