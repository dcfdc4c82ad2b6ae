/*
 * Lists the shape kinds: cube, sphere and cylinder.
 */
namespace TTDotNet.Util
{
    public enum ShapeType
    {
        Cube,
        Sphere,
        Cylinder
    }
}
