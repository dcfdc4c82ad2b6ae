/*
 * Lets the user drag this button to resize its parent window. A press that starts inside the
 * button begins a drag, each later mouse-down event changes the window by the cursor's movement,
 * and release ends it.
 */
using System.Windows.Forms;

using System.Drawing;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using TTDotNet.Util;
using TTDotNet.Engine.ThreeDEngine;
using TTDotNet.Engine.GUI.Windows;

namespace TTDotNet.Engine.GUI
{
    public class ResizeButton : GameButton
    {
        private Window parentWindow;

        private int _xOffset;
        private int _yOffset;

        private bool downInRange;

        public ResizeButton(RectangleF screenRect, GameTexture up, GameTexture down, Window window)
            : base(screenRect, "", 1f, Color.Black, "Arial", up, down)
        {
            parentWindow = window;
        }

        protected override void OnMouseDown(System.Drawing.Point cursor, bool[] buttons)
        {
            Point pos = Cursor.Position;
            // Only the first press must land on the button; after that the drag continues even
            // when the cursor leaves it.
            if (!downInRange)
            {
                if (Contains(cursor))
                    downInRange = true;
                else
                    downInRange = false;
            }

            if (downInRange)
            {
                // Example: reference point (100, 50) and cursor (110, 45) give offsets 10 and -5,
                // so the width grows by 10 and the height shrinks by 5.
                _xOffset = cursor.X - _touchDownPoint.X;
                _yOffset = cursor.Y - _touchDownPoint.Y;

                // Moving the reference point to the cursor makes the next event measure only new
                // movement.
                _touchDownPoint.X = _touchDownPoint.X + _xOffset;
                _touchDownPoint.Y = _touchDownPoint.Y + _yOffset;
                parentWindow.ResizeTo(parentWindow.Area.Width + _xOffset, parentWindow.Area.Height + _yOffset);
            }
        }

        protected override void OnMouseRelease(System.Drawing.Point cursor)
        {
            downInRange = false;
        }
    }
}
