/*
 * A list row that holds child controls, draws them offset by its own location and passes mouse
 * input on to them in row-relative coordinates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using TTDotNet.Engine;

namespace TTDotNet.Engine.GUI
{
    public class ListableItem : Control
    {
        private Boolean _selected;
        /// <summary>
        /// Children are kept in the order they were added. GetControl indexes into this list, so an
        /// out-of-range number throws.
        /// </summary>
        private List<Control> parts;

        public ListableItem() : base()
        {
            parts = new List<Control>();
        }

        public void AddControl(Control c)
        {
            parts.Add(c);
        }

        public override void Render(PointF location)
        {
            foreach (Control c in parts)
            {
              // Adds the row's X and Y to the given location. For example, a row at (0, 24) drawn
              // at (10, 10) draws its children at (10, 34).
              c.Render(PointF.Add(location, new SizeF(this._size.X, this._size.Y)));
            }        
        }

        public Control GetControl(int num)
        {
            return parts[num];
        }

        /// <summary>
        /// A press over the row sets _mouseDown and reaches the children. The next call over the
        /// row without a press clears the flag, releases the children and runs DoControl once. The
        /// method returns true whenever the cursor is over the row.
        /// </summary>
        public override bool MouseHandler(Point cursor, bool[] buttons, float zDelta)
        {
            if (Contains(cursor))
            {
                // If the mouse button isn't pressed
                if (!buttons[0])
                {
                    if (_mouseDown)
                    {
                        _mouseDown = false;
                        OnMouseRelease(cursor);
                        DoControl();
                    }
                }
                // If the mouse button is pressed
                else if (buttons[0])
                {
                    _mouseDown = true;
                    OnMouseDown(cursor, buttons);
                }
                return true;
            }
            else
                return false;
        }

        protected override void OnMouseDown(Point cursor, bool[] buttons)
        {
            foreach (Control c in parts)
            {
                // Subtracts the row's X and Y. With the row at (0, 24), a cursor at (10, 30)
                // reaches the children as (10, 6).
                c.MouseHandler(Point.Subtract(cursor, new Size((int)_size.X, (int)_size.Y)), buttons, 0);
            }
        }

        protected override void OnMouseRelease(Point cursor)
        {
            foreach (Control c in parts)
            {
             // Children get an all-false button array, so they see a release.
             c.MouseHandler(Point.Subtract(cursor, new Size((int)_size.X, (int)_size.Y)), new Boolean[] { false, false, false }, 0);
            }
        }

        public bool Selected
        {
            get
            {
                return _selected;
            }

            set
            {
                _selected = value;   
            }
        }

        public override void SetSize(float newWidth, float newHeight)
        {
            // Only the size changes; the location and the children are left as they are.
            _size.Width = newWidth;
            _size.Height = newHeight;
        }

        public override PointF Position
        {
            get { return _size.Location; }
            set { _size.Location = value; }
        }
    }
}
