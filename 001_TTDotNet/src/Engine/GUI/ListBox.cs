/*
 * A scrollable list control that shows a window of ListableItem rows beside a ListBoxSlider. The
 * slider holds the scroll state: its TopItem decides the first row drawn, and its ItemsShown
 * decides how many rows fit. Mouse presses, releases and wheel turns go to the slider first and
 * then to the visible items. A release on an item other than the current one changes the selection
 * and raises OnSelectionChanged. Render draws the background, then the slider, then any pinned
 * rows followed by the scrolled rows.
 */
using System;
using System.Collections.Generic;

using System.Drawing;

using Microsoft.DirectX;

namespace TTDotNet.Engine.GUI
{
    public class ListBox : Control
    {
        protected bool _newData;

        /// <summary>
        /// The number of leading items that are always drawn at the top, whatever the scroll
        /// position.
        /// </summary>
        private int alwaysDraw;
        /// <summary>
        /// The index of the selected item. It starts at 0 and changes only in OnMouseRelease.
        /// </summary>
        private int selectedItem;

        protected int _topItem;
        protected int _numDisplayed;
        protected float _itemHeight;

        List<ListableItem> items;

        public ListBox(RectangleF screenRect, float slideWidth, String text, float fontSize, Color textColor, string fontName, float itemHeight, ThreeDEngine.GameTexture bgUp)
        {
            _topItem = 0;
            _itemHeight = itemHeight;

            _fontSize = fontSize;
            _text = text;
            _fontSize = fontSize;
            _fontColor = textColor;
            
            textureUp = bgUp;
            _position = new PointF(screenRect.X, screenRect.Y);
            selectedItem = 0;

            _textRect = screenRect;
            items = new List<ListableItem>();
            _font = new Microsoft.DirectX.Direct3D.Font(Game.device, new System.Drawing.Font(fontName, fontSize));
            
            SetSize(screenRect.Width, screenRect.Height);
            
            // The slider sits flush against the right edge and spans the full height of the list.
            float newx = (this._position.X + this._size.Width) - slideWidth;
            float newy = this._position.Y;
            RectangleF slideR = new RectangleF(new PointF(newx, newy), new SizeF(slideWidth, this._size.Height));

            vert = new ListBoxSlider(slideR, true, Game.textureCacher.LoadTexture("artwork/colours/black.jpg"), Game.textureCacher.LoadTexture("artwork/colours/ttdOrange.jpg"));
            // This is the number of whole rows that fit. For example, a height of 87 with 29-pixel
            // rows gives 3.
            vert.ItemsShown = (int)(screenRect.Height / itemHeight);
        }
        
        
        /// <summary>
        /// New items are sized to the list width minus the slider width, so they never run under
        /// the slider. Unlike Add, this method also bumps the slider's item count straight away.
        /// </summary>
        public virtual ListableItem AddItem()
        {
            ListableItem item = new ListableItem();
            items.Add(item);

            item.SetSize(ItemWidth, ItemHeight);
            vert.NumberOfItems++;

            return item;
        }

        public virtual ListableItem AddItemAt(int num)
        {
            ListableItem item = new ListableItem();
            items.Insert(num, item);

            item.SetSize(ItemWidth, ItemHeight);
            vert.NumberOfItems++;

            return item;
        }
        
        public ListableItem GetItem(int num)
        {
            return items[num];
        }

        /// <summary>
        /// This does not update the slider's count. Render copies items.Count into the slider on
        /// every frame, so the count catches up at the next draw.
        /// </summary>
        public void Add(ListableItem item)
        {
            items.Add(item);
        }

        public void Remove(ListableItem item)
        {
            items.Remove(item);
        }

        /// <summary>
        /// Drops every item from index num to the end, leaving indices 0 to num-1.
        /// </summary>
        public void RemoveFromOnwards(int num)
        {
            items.RemoveRange(num, items.Count - num);
        }

        public override void ResizeBy(float widthFactor, float heightFactor)
        {
            base.ResizeBy(widthFactor, heightFactor);
            vert.ResizeBy(widthFactor, heightFactor);
        }

        /// <summary>
        /// Moves _topItem down one row, but only while there are still items below the last
        /// displayed row.
        /// </summary>
        protected virtual void ScrollDown()
        {
            if (_topItem + _numDisplayed < items.Count)
            {
                _topItem++;
            }
        }

        protected virtual void ScrollUp()
        {
        }

        protected override void OnMouseDown(Point cursor, bool[] buttons)
        {
            // The slider gets the press first, so its buttons can react even when the cursor is
            // over the items.
            this.vert.MouseHandler(cursor, buttons, 0);
            for (int i = this.vert.TopItem; i < vert.TopItem + vert.NumberOfItems; i++)
            {
                // The loop stops as soon as the index runs past the last item.
                if (i > this.items.Count - 1)
                {
                    return;
                }
                Point offset = Point.Subtract(cursor, new Size((int)this._size.X, (int)this._size.Y));
                
                bool itemHit = this.items[i].MouseHandler(offset, buttons, 0);
            }
        }

        protected override void OnMouseRelease(Point cursor)
        {
            this.vert.MouseHandler(cursor, new bool[3], 0);
            for (int i = this.vert.TopItem; i < vert.TopItem + vert.NumberOfItems; i++)
            {
                if (i > this.items.Count - 1)
                {
                    return;
                }
                Point offset = Point.Subtract(cursor, new Size((int)this._size.X, (int)this._size.Y));
                bool itemHit = this.items[i].MouseHandler(offset, new bool[3], 0);
                // The selection changes only when an item reports a hit and that item is not
                // already selected. A release on the selected item raises no event.
                if (itemHit && i != this.selectedItem)
                {
                    this.selectedItem = i;
                    if (this.OnSelectionChanged != null)
                    {
                        this.OnSelectionChanged();
                    }
                }
            }
        }
        public delegate void ListBoxDelegate();
        public event ListBoxDelegate OnSelectionChanged;

        protected override void OnZDelta(float zDelta)
        {
            this.vert.ScrollOnMouseWheel(zDelta);
        }

        public override void Render(PointF location)
        {
            Game.guiSprite.Transform = spriteTransform;
            Game.guiSprite.Draw(textureUp.Texture,
                    Rectangle.Empty, Vector3.Empty, Vector3.Add(_renderPosition, new Vector3(location.X / WidthScale, location.Y / HeightScale, 0)), Color.White);

            this.vert.Render(location);

            // Keeps the slider's item count equal to the list's real length. This also covers
            // items added with Add or removed with Remove and RemoveFromOnwards.
            this.vert.NumberOfItems = this.items.Count;

            location = System.Drawing.PointF.Add(location, new System.Drawing.Size((int)this.Position.X, (int)this.Position.Y));
            int locMod = 0;
            // Pinned items come first and take slots 0 to alwaysDraw-1. locMod counts slots, so
            // rows stack at multiples of _itemHeight.
            for (int j = 0; j < this.alwaysDraw; j++)
            {
                if (j < this.items.Count)
                {
                    this.items[j].Position = new PointF(0, this._itemHeight * (locMod++));
                    this.items[j].Render(location);
                }
            }
            int top = this.vert.TopItem;
            // Scrolled rows fill the remaining slots. For example, with alwaysDraw 1, TopItem 3
            // and ItemsShown 4, item 0 takes slot 0 and items 4, 5 and 6 take slots 1 to 3.
            for (int i = top + this.alwaysDraw; i < top + this.vert.ItemsShown; i++)
            {
                if (i < this.items.Count)
                {
                    this.items[i].Position = new PointF(0, this._itemHeight * (locMod++));
                    this.items[i].Render(location);
                }
            }

        }

        ListBoxSlider vert;
        public int AlwaysDraw
        {
            get { return this.alwaysDraw; }
            set { this.alwaysDraw = value; }
        }



        public bool HasNewData
        {
            get
            {
                return this._newData;
            }
        }

        public int ItemsVisible
        {
            get
            {
                return this.vert.ItemsShown;
            }
        }

        public float ItemWidth
        {
            get
            {
                // The usable row width is the list width less the slider width.
                return this._size.Width - this.vert.Area.Width;
            }
        }

        public float ItemHeight
        {
            get
            {
                return this._itemHeight;
            }
        }

        public int SelectedItem
        {
            get
            {
                return this.selectedItem;
            }
        }
    }
}
