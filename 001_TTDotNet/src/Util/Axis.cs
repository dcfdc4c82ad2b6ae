/*
 * Lists the three axes X, Y and Z.
 */
namespace TTDotNet.Util
{
    public enum Axis
    {
        X,
        Y,
        Z
    }
}
