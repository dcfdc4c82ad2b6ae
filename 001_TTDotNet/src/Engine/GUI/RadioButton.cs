/*
 * Implements a toggle button whose Data property holds a ControlStateChange, and whose background
 * texture and font colour follow that state. User clicks arrive through OnMouseRelease, while a
 * RadioGroup drives Select and Deselect. A deselectable button that the mouse selects asks its
 * parent group to clear every other member, so SetParentGroup must have run first.
 */
using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using TTDotNet.Engine.ThreeDEngine;

namespace TTDotNet.Engine.GUI
{
    public class RadioButton : Control
    {
        private RadioGroup parentGroup;

        private GameTexture _bgChecked, _currentBg;
        private int _groupID;

        private bool _deselectable;

        public event ControlDelegate OnDeselect;

        public RadioButton(int groupID, RectangleF screenRect, string text, float fontSize, Color fontColor, string fontName,
            bool isChecked, bool deselectable, GameTexture bgUnchecked, GameTexture bgChecked)
        {
            if (isChecked)
                Data = ControlStateChange.Selected;
            else
                Data = ControlStateChange.Deselected;
            _deselectable = deselectable;

            _groupID = groupID;
            _size = screenRect;
            // The control's size comes from the top mip level of the unchecked texture; SetSize
            // later receives the caller's rectangle size.
            _size.Width = bgUnchecked.Texture.GetLevelDescription(0).Width;
            _size.Height = bgUnchecked.Texture.GetLevelDescription(0).Height;
            _text = text;
            _fontSize = fontSize;
            _fontName = fontName;
            textureUp = bgUnchecked;
            _bgChecked = bgChecked;
            _currentBg = bgUnchecked;
            _position = new PointF(screenRect.X, screenRect.Y);
            
            // All three colours start equal, so selection changes only the background unless the
            // colour fields are changed later.
            _fontColor = fontColor;
            _fontColorDeselected = fontColor;
            _fontColorSelected = fontColor;

            System.Drawing.Font systemFont = new System.Drawing.Font(fontName, fontSize);
            if (!_text.Equals(String.Empty))
                Game.arial14.PreloadText(_text);

            // The caption area starts at the button's position, is a fixed 100 pixels wide and is
            // as tall as the texture.
            _textRect = new RectangleF(_position.X, _position.Y, 100, _size.Height);

            SetSize(screenRect.Width, screenRect.Height);

        }


        protected override void OnMouseRelease(Point cursor)
        {
            // A release outside the bounds only clears the pressed flag and leaves the state
            // unchanged.
            if (Contains(cursor))
            {
                if (_deselectable)
                {
                    // Deselectable buttons toggle: Selected becomes Deselected, while Deselected
                    // or DeselectedByOther becomes Selected and the group clears the rest.
                    // Non-deselectable buttons become Selected on every release and never call
                    // DeselectOthers here.
                    if ((ControlStateChange)Data == ControlStateChange.Selected)
                        Data = ControlStateChange.Deselected;
                    else if ((ControlStateChange)Data == ControlStateChange.Deselected || (ControlStateChange)Data == ControlStateChange.DeselectedByOther)
                    {
                        Data = ControlStateChange.Selected;
                        parentGroup.DeselectOthers(this);
                    }
                }
                else
                    Data = ControlStateChange.Selected;

                // Background and colour are synced to whatever state was reached, so a repeat
                // click on a non-deselectable button just reapplies the checked look.
                if ((ControlStateChange)Data == ControlStateChange.Selected)
                {
                    _currentBg = _bgChecked;
                    _fontColor = _fontColorSelected;
                }
                else
                {
                    _currentBg = textureUp;
                    _fontColor = _fontColorDeselected;
                }
            }
            else
                _mouseDown = false;
        }

        public void Select()
        {
            Data = ControlStateChange.Selected;
            _currentBg = _bgChecked;
            _fontColor = _fontColorSelected;
            OnSelected();
        }

        public void Deselect()
        {
            // DeselectedByOther marks a deselection imposed by the group, distinct from the user's
            // own toggle-off; the next click treats both as unselected.
            Data = ControlStateChange.DeselectedByOther;
            _currentBg = textureUp;
            _fontColor = _fontColorDeselected;
            OnDeselected();
        }


        public void SetParentGroup(RadioGroup group)
        {
            parentGroup = group;
        }

        public override void Render(PointF location)
        {
            Game.guiSprite.Transform = spriteTransform;
            Game.guiSprite.Draw(_currentBg.Texture, Rectangle.Empty, Vector3.Empty,
                Vector3.Add(_renderPosition, new Vector3(location.X / WidthScale, location.Y / HeightScale, 0)),
                Color.White);

            // Text uses unscaled screen coordinates, so the transform is set to identity for
            // DrawText and restored afterwards.
            if (!_text.Equals(String.Empty))
            {
                Game.guiSprite.Transform = Matrix.Identity;
                Game.arial14.DrawText(Game.guiSprite, _text,
                    new Rectangle((int)(_textRect.X + location.X), (int)(_textRect.Y + location.Y),
                        (int)_textRect.Width, (int)_textRect.Height),
                    textFormat, _fontColor);

                Game.guiSprite.Transform = spriteTransform;
            }
        }


        public int GroupID
        {
            get { return _groupID; }
        }

        public override object Data
        {
            // The getter casts to ControlStateChange, so a value of any other type makes reads
            // throw InvalidCastException.
            get { return (ControlStateChange)base.Data; }
            set { base.Data = value; }
        }

        public bool Deselectable
        {
            get { return this._deselectable; }
        }

    }
}
