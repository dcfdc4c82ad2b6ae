/*
 * Turns a centred label into a drag handle. While a press that began inside the bar continues,
 * each OnMouseDown call moves the owning window by the cursor's offset from the touch-down point.
 */
using System.Drawing;
using Microsoft.DirectX.Direct3D;
using TTDotNet.Engine.ThreeDEngine;

namespace TTDotNet.Engine.GUI
{
    // a titlebar for a window. will be attached to the top of the window
    // when the window is dragged, move the window as well
    public class TitleBar : Label
    {
        private Windows.Window parentWindow;

        private int _xOffset, _yOffset;

        private bool downInRange;

        public TitleBar(RectangleF screenRect, string text, float fontSize, Color textColor, string fontName,
            GameTexture up, Windows.Window window)
            : base(screenRect, text, fontSize, textColor, fontName, up, DrawTextFormat.Center | DrawTextFormat.VerticalCenter)
        {
            parentWindow = window;
        }

        protected override void OnMouseDown(Point cursor, bool[] buttons)
        {
            // The in-range flag latches at the first press inside the bar. Drags that leave its
            // bounds keep moving the window until a release clears the flag.
            if (!downInRange)
                if (Contains(cursor))
                    downInRange = true;
                else
                    downInRange = false;

            if (downInRange)
            {
                _xOffset = cursor.X - _touchDownPoint.X;
                _yOffset = cursor.Y - _touchDownPoint.Y;
                parentWindow.MoveBy(_xOffset, _yOffset);
            }
        }

        protected override void OnMouseRelease(Point cursor)
        {
            downInRange = false;
        }
    }
}
