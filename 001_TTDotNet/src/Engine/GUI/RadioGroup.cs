/*
 * Groups radio buttons under caller-chosen integer keys and registers itself as each button's
 * parent, so a selection can clear its siblings. Rendering, mouse input, hit testing and disposal
 * are all forwarded to every member button.
 */
using System;
using System.Drawing;
using TTDotNet.Engine.ThreeDEngine;
using System.Collections.Generic;

namespace TTDotNet.Engine.GUI
{
    public class RadioGroup : Control
    {
        private Dictionary<int, RadioButton> buttons;

        private bool drawGroup = true;

        public RadioGroup()
        {
            buttons = new Dictionary<int, RadioButton>();
        }

        public void Add(int num, RadioButton button)
        {
            button.SetParentGroup(this);
            // Reusing a key replaces the earlier button in the dictionary without disposing it.
            buttons[num] = button;
        }

        public void Remove(int num)
        {
            buttons.Remove(num);
        }

        public void Select(int num)
        {
            buttons[num].Select();
            // Only a deselectable button clears its siblings here; selecting a non-deselectable
            // one leaves the other buttons' states as they are.
            if (buttons[num].Deselectable == true)
                DeselectOthers(buttons[num]);
        }

        public void Deselect(int num)
        {
            buttons[num].Deselect();
        }

        public void Clear()
        {
            buttons.Clear();
        }

        public void SetDraw(bool value)
        {
            drawGroup = value;
        }

        public void DeselectOthers(RadioButton button)
        {
            foreach (RadioButton b in buttons.Values)
            {
                if (b != button)
                    b.Deselect();
            }
        }

        public override void Render(PointF location)
        {
            if (drawGroup)
            {
                foreach (RadioButton b in buttons.Values)
                    b.Render(location);
            }
        }

        protected override void OnMouseDown(Point cursor, bool[] buttons)
        {
            foreach (RadioButton b in this.buttons.Values)
                b.MouseHandler(cursor, buttons, 0);
        }

        protected override void OnMouseRelease(Point cursor)
        {
            // The release is forwarded with a new bool[3] whose entries are all false, reporting
            // that no mouse button is held.
            foreach (RadioButton b in buttons.Values)
                b.MouseHandler(cursor, new Boolean[3], 0);
        }

        public override bool Contains(Point cursor)
        {
            // The group counts as hit when any member contains the cursor; an empty group never
            // does.
            foreach (RadioButton button in buttons.Values)
            {
                if (button.Contains(cursor))
                    return true;
            }
            return false;
        }

        public override void Dispose()
        {
            foreach (RadioButton button in buttons.Values)
            {
                button.Dispose();
            }
        }

    }
}
