namespace TTDotNet.Engine.GUI
{
    /// <summary>
    /// A text entry control. Control.MouseHandler keeps an EditBox focused when the mouse is
    /// released outside it, so typing can go on.
    /// </summary>
    public class EditBox : Control
    {
    }
}
