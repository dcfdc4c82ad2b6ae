/*
 * Lists the kinds of control, with None first as the default value.
 */
namespace TTDotNet.Engine.GUI
{
    public enum ControlType
    {
        None,
        MoveCamera,
        Close
    }
}
