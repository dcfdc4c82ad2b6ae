/*
 * A text-less GameButton that closes the window it belongs to when a click is released over it.
 */
using TTDotNet.Engine.GUI;
using TTDotNet.Engine.GUI.Windows;
using TTDotNet.Engine.ThreeDEngine;
using System.Drawing;

namespace TTDotNet.Engine.GUI.Buttons
{
    public class CloseButton : GUI.GameButton
    {
        private Window parentWindow;

        public CloseButton(RectangleF screenRect, GameTexture up, GameTexture down, Window window)
            : base(screenRect, "", 1.0f, System.Drawing.Color.Black, "Arial", up, down)
        {
            this.parentWindow = window;
        }

        protected override void OnMouseRelease(System.Drawing.Point cursor)
        {
            // The base mouse handler also reports a release when a press ends outside the control,
            // so the cursor is checked again here.
            if (Contains(cursor))
                parentWindow.Close();
        }
    }
}
