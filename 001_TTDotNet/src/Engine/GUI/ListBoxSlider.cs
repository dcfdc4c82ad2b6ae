/*
 * A vertical scroll bar made of an up button, a down button, a channel between them and a slider
 * label inside the channel. The slider's height reflects the fraction of items shown. Its offset
 * in the channel is turned back into a first-item index through TopItem. The buttons, clicks in
 * the channel above or below the slider, and the mouse wheel all move the slider by one item step.
 * The owning list sets NumberOfItems and ItemsShown and reads TopItem.
 */
using System;
using System.Drawing;

namespace TTDotNet.Engine.GUI
{
    public class ListBoxSlider : Control
    {
        // Buttons 'n' things
        GameButton negative;
        GameButton positive;

        /// <summary>
        /// The draggable thumb. Its Y offset within slideChannel is the scroll state itself.
        /// </summary>
        Label slider;
        Label slideChannel;

        int numItems;
        int itemsShown;

        public ListBoxSlider(RectangleF slideBar, bool vertical, ThreeDEngine.GameTexture slideTex, ThreeDEngine.GameTexture channelTex)
        {
            // Square buttons of side slideBar.Width sit at both ends, so the channel and slider
            // take the height between them. The slider is inset 2 pixels on each side.
            slider = new Label(new RectangleF(slideBar.X + 2, slideBar.Y + slideBar.Width, slideBar.Width - 4, slideBar.Height - 2 * slideBar.Width), "", 10, Color.Yellow, "Arial", slideTex, Microsoft.DirectX.Direct3D.DrawTextFormat.Top);
            slideChannel = new Label(new RectangleF(slideBar.X, slideBar.Y + slideBar.Width, slideBar.Width, slideBar.Height - 2 * slideBar.Width), "", 10, Color.White, "Arial", channelTex, Microsoft.DirectX.Direct3D.DrawTextFormat.Top);

            _position = slideBar.Location;
            itemsShown = 0;
            numItems = 0;
            _text = "Listboxslider!";

            SetSize(slideBar.Width, slideBar.Height);
            SetupButtons(slideBar);
        }

        public int NumberOfItems
        {
            get { return numItems; }
            set
            {
                // The slider is resized only when the count actually changes. This matters because
                // ListBox.Render assigns the count on every frame.
                if (value != numItems)
                {
                    numItems = value;
                    UpdateSliderSize();
                }
            }
        }
        private void SetupButtons(RectangleF slideBar)
        {
            negative = new GameButton(new RectangleF(slideBar.X, slideBar.Y, slideBar.Width, slideBar.Width), "", 10, Color.Black, "Arial", new ThreeDEngine.GameTexture("artwork/64/list_slider_up_up.png"), new ThreeDEngine.GameTexture("artwork/64/list_slider_up_down.png"));
            positive = new GameButton(new RectangleF(slideBar.X, slideBar.Y + slideChannel.Size.Height + slideBar.Width, slideBar.Width, slideBar.Width), "", 10, Color.Black, "Arial", new ThreeDEngine.GameTexture("artwork/64/list_slider_down_up.png"), new ThreeDEngine.GameTexture("artwork/64/list_slider_down_down.png"));

            negative.OnControl += new Control.ControlDelegate(ScrollButton);
            // The tags are the step direction that ScrollButton multiplies by: -1 moves up and 1
            // moves down.
            negative.Tag = -1;
            positive.OnControl += new Control.ControlDelegate(ScrollButton);
            positive.Tag = 1;
        }
        public Rectangle SlideChannelSize { set { _size = value; UpdateSliderSize(); } }

        public int TopItem
        {
            get
            {
                // When nothing is shown, or every item fits, the list always starts at item 0.
                if (itemsShown == 0 || itemsShown >= numItems) return 0;
                float bottom = slideChannel.Size.Height - this.slider.Size.Height;
                // Each item step is the free travel of the slider divided by the number of hidden
                // items. For example, with a channel of 51, a slider of 25.5 and 6 items with 3
                // shown, the step is 8.5, so an offset of 17 gives item 2.
                float stepSize = bottom / ((float)numItems - (float)itemsShown);
                float spaceToDrag = slider.Position.Y - slideChannel.Position.Y;
                float numSteps = spaceToDrag / stepSize;

                return (int)Math.Round(numSteps);
            }
        }
        public int ItemsShown
        {
            get { return itemsShown; }
            set 
            {
                itemsShown = value;
                UpdateSliderSize();
            }
        }

        private void UpdateSliderSize()
        {
            float slideWidth = this._size.Width - 4;
            // The slider's share of the channel equals itemsShown/numItems. For example, 3 of 6
            // items gives half the channel.
            float slideHeight = slideChannel.Size.Height / ((float)numItems / (float)itemsShown);

            // When more slots exist than items, the slider fills the whole channel.
            if (itemsShown > numItems)
            {
                slideHeight = slideChannel.Size.Height;
            }

            slider.SetSize(slideWidth, slideHeight);
        }

        protected override void OnMouseDown(Point cursor, bool[] buttons)
        {
            // Only the button under the cursor receives the press.
            if(negative.Contains(cursor))
            {
                negative.MouseHandler(cursor, buttons, 0);
            }
            else if(positive.Contains(cursor))
            {
                positive.MouseHandler(cursor, buttons, 0);
            }
        }

        protected override void OnMouseRelease(Point cursor) 
        {
            if (slideChannel.Contains(cursor))
            {
                float amount = this.slideChannel.Size.Height;
                if (numItems > itemsShown)
                {
                    // One step covers one hidden item, which is the same step size that TopItem
                    // divides by.
                    amount = (this.slideChannel.Size.Height - this.slider.Size.Height) / (numItems - itemsShown);
                }

                // A click below the slider pages down one step, and a click above it pages up one
                // step. A click on the slider itself does nothing.
                if (cursor.Y > slider.Area.Bottom)
                {
                    this.slider.Position = new PointF(this.slider.Position.X, this.slider.Position.Y + amount);
                }
                else if (cursor.Y < slider.Area.Top)
                {
                    this.slider.Position = new PointF(this.slider.Position.X, this.slider.Position.Y - amount);
                }
            }
            // Both buttons get a release with no button held, so whichever one was pressed goes
            // back to its up state.
            negative.MouseHandler(cursor, new bool[3], 0);
            positive.MouseHandler(cursor, new bool[3], 0);
        }

        public void ScrollOnMouseWheel(float zDelta)
        {
            // The sign is inverted, so a positive wheel delta scrolls up with the same tag as the
            // up button.
            this.ScrollButton(null, -Math.Sign(zDelta));
        }

        private void ScrollButton(object sender, object tag)
        {
            float amount = this.slideChannel.Size.Height;
            if (numItems > itemsShown)
            {
                amount = (this.slideChannel.Size.Height - this.slider.Size.Height) / (numItems - itemsShown);
            }
            PointF newPos = new PointF(this.slider.Position.X, this.slider.Position.Y + amount * (int)tag);
            // The new position is clamped so the slider stays between the top of the channel and
            // the bottom of the channel minus its own height. This also bounds the full-channel
            // step used when every item fits.
            if (newPos.Y < this.slideChannel.Position.Y) newPos.Y = this.slideChannel.Position.Y;
            if (newPos.Y > this.slideChannel.Area.Bottom - this.slider.Size.Height) newPos.Y = this.slideChannel.Area.Bottom - this.slider.Size.Height;
            this.slider.Position = newPos;
        }
        public override void Render(PointF location)
        {
            // The channel is drawn before the slider so the slider appears on top of it. The
            // buttons are drawn last.
            slideChannel.Render(location);
            slider.Render(location);

            negative.Render(location);
            positive.Render(location);
        }
    }
}
