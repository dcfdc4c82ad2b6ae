/*
 * Lists the ZoomIn and ZoomOut actions, with None as the default.
 */
namespace TTDotNet.Engine.Create.Actions
{
    public enum ActionType
    {
        None,
        ZoomIn,
        ZoomOut
    }
}
