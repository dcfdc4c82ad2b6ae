/*
 * Lists the ways a control's selection state can change.
 */
namespace TTDotNet.Engine.GUI
{
    public enum ControlStateChange
    {
        Selected,
        Deselected,
        DeselectedByOther
    }
}
