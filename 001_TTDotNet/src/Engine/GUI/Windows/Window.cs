/*
 * Base for on-screen windows: it holds a screen rectangle and a dictionary of controls positioned
 * relative to that rectangle's origin. Rendering passes the origin to each control and mouse
 * handling subtracts it from the cursor, so moving the window only changes the rectangle. Resizing
 * scales every control by the ratio of new to old size, bounded by a minimum size. Closing
 * disposes the controls before removing the window from the GUI.
 */
using System;
using System.Collections.Generic;
using Microsoft.DirectX;
using System.Drawing;
using System.Windows.Forms;
using TTDotNet.Engine.GUI.Buttons;
using DX = Microsoft.DirectX;
namespace TTDotNet.Engine.GUI.Windows
{
    public class Window
    {
        protected System.Drawing.RectangleF screenRectangle;
        protected SizeF minimumSize;
        protected Dictionary<Int32, Control> windowControls;
        protected Boolean isHidden;
        private Boolean alwaysOnTop;

        public Window()
        {
            windowControls = new Dictionary<int, Control>();
            screenRectangle = new RectangleF();
            // MinValue in both dimensions lets any size pass the minimum checks in ResizeTo until
            // a subclass sets MinimumSize.
            minimumSize = new SizeF(Single.MinValue, Single.MinValue);
        }

        public RectangleF Area
        {
            get
            {
                return screenRectangle;
            }
        }

        public SizeF MinimumSize
        {
            get
            {
                return minimumSize;
            }
            set
            {
                minimumSize = value;
            }
        }

        public virtual void ResizeByFactor(float widthScale, float heightScale)
        {
        }

        /// <summary>
        /// Factors are computed before the minimum check; a dimension below the minimum falls back
        /// to a factor of 1 and keeps its current size. Example: a 439 by 295 window with minimum
        /// 438 by 294 asked for 878 by 200 scales its controls by (2, 1) and becomes 878 by 295.
        /// Always returns true.
        /// </summary>
        public virtual bool ResizeTo(float width, float height)
        {
            // Provide the windows with a new scale factor
            float widthFactor = width / screenRectangle.Width;
            float heightFactor = height / screenRectangle.Height;

            if (width < MinimumSize.Width)
            {
                // Below the minimum a factor of 1 leaves the controls, and the window, at their
                // current size.
                widthFactor = 1.0f;
                width = screenRectangle.Width;
            }

            if (height < MinimumSize.Height)
            {
                heightFactor = 1.0f;
                height = screenRectangle.Height;
            }

            foreach (Control ctrl in windowControls.Values)
            {
                ctrl.ResizeBy(widthFactor, heightFactor);
            }

            screenRectangle.Width = width;
            screenRectangle.Height = height;


            return true;
        }

        public virtual void MoveBy(float right, float down)
        {
            screenRectangle.X += right;
            screenRectangle.Y += down;
        }

        protected void SetScreenRectangle(RectangleF rect)
        {
            screenRectangle = rect;
        }
        
        public bool Contains(Point cursor)
        {
            return screenRectangle.Contains(cursor);
        }

        public virtual void Render()
        {
            // Within this class only Render reads isHidden, so a hidden window draws nothing.
            if (!isHidden)
            {
                foreach (Control ctrl in windowControls.Values)
                {
                    ctrl.Render(screenRectangle.Location);
                }
            }
        }

        public bool MouseHandler(Point cursor, Boolean[] buttons, float zDelta)
        {
            Boolean result = false;
            if (Contains(cursor))
            {
                foreach (Control ctrl in windowControls.Values)
                {
                    // The control's handler is called before the OR, so every control sees the
                    // event even after another has handled it.
                    result = ctrl.MouseHandler(Point.Subtract(cursor, new Size((int)screenRectangle.X, (int)screenRectangle.Y)), buttons, zDelta) || result;
                }

                // A cursor inside the window claims the event whatever the controls returned.
                return true;
            }

            // Outside the window the controls still receive the translated cursor, but returning
            // false tells the caller the window did not take the event.
            foreach (Control ctrl in windowControls.Values)
            {
                ctrl.MouseHandler(Point.Subtract(cursor, new Size((int) screenRectangle.X, (int) screenRectangle.Y)), buttons, zDelta);
            }

            return false;
        }

        public virtual void Close()
        {
            foreach (Control ctrl in windowControls.Values)
            {
                ctrl.Dispose();
            }

            Game.newGUI.CloseWindow(this);
        }

        public void Hide()
        {
            isHidden = true;
        }

        public void Show()
        {
            isHidden = false;
        }

        public virtual void Update()
        {
        }

        public bool AlwaysOnTop
        {
            get
            {
                return alwaysOnTop;
            }
            set
            {
                alwaysOnTop = value;
            }

        }
    }
}
