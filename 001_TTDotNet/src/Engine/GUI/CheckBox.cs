/*
 * Provides a toggle control that keeps its state as a boxed Boolean in the inherited _data field
 * and swaps between the unchecked texture (textureUp) and the checked texture. A mouse release
 * inside the control flips the state. Render chooses the background from Checked on every frame,
 * draws it through the shared GUI sprite, and draws any label text with an identity transform.
 */
using System;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using System.Drawing;

using TTDotNet.Engine.ThreeDEngine;

using TTDotNet.Engine.GUI.Windows;

namespace TTDotNet.Engine.GUI
{
    public class CheckBox : Control
    {
        private GameTexture _bgChecked;
        private GameTexture _currentBg;

        public CheckBox( RectangleF screenRect, string text, float fontSize,
            Color textColor, string fontName, bool isChecked,
            GameTexture bgUnchecked, GameTexture bgChecked )
        {
            // _data must already hold a Boolean before Checked is assigned, because the setter
            // casts _data to Boolean.
            _data = isChecked;
            Checked = isChecked;
            _size = screenRect;
            // The control's width and height come from the first level of the unchecked texture,
            // not from the rectangle passed in.
            _size.Width = bgUnchecked.Texture.GetLevelDescription( 0 ).Width;
            _size.Height = bgUnchecked.Texture.GetLevelDescription( 0 ).Height;
            _text = text;
            _fontSize = fontSize;
            _fontColor = textColor;
            this.textureUp = bgUnchecked;
            _bgChecked = bgChecked;
            _currentBg = bgUnchecked;
            _position = new PointF( screenRect.X, screenRect.Y );
            _textRect = screenRect;

            // The GDI font is only needed to build the Direct3D font, so it is disposed straight
            // away.
            System.Drawing.Font tempFont = new System.Drawing.Font( fontName, fontSize );
            _font = new Microsoft.DirectX.Direct3D.Font( Game.device, tempFont );
            tempFont.Dispose();

            this.SetSize( screenRect.Width, screenRect.Height );
        }

        protected override void OnMouseRelease( Point cursor )
        {
            if ( Contains( cursor ) )
            {
                // The state flips only when the button is released with the cursor inside the
                // control.
                _data = !(Boolean)_data;
                if( (Boolean)_data == true )
                    _currentBg = _bgChecked;
                else
                    _currentBg = textureUp;
            }
        }


        public override void Render( PointF location )
        {
            // The background is chosen again from Checked on every frame, so it stays correct
            // however the state was changed.
            if ( this.Checked == true )
                _currentBg = _bgChecked;
            else
                _currentBg = textureUp;

            Game.guiSprite.Transform = spriteTransform;
            // The window location is divided by the scale factors because spriteTransform scales
            // whatever the sprite draws.
            Game.guiSprite.Draw( _currentBg.Texture, Rectangle.Empty,
                            Vector3.Empty, Vector3.Add(_renderPosition,
                            new Vector3( location.X / WidthScale,
                                location.Y / HeightScale, 0 ) ), Color.White );

            if ( !_text.Equals( String.Empty ) )
            {
                // Text is drawn in plain screen coordinates, so the scaling transform is restored
                // afterwards for the sprite draws that follow.
                Game.guiSprite.Transform = Matrix.Identity; //reset..
                _font.DrawText( Game.guiSprite, _text,
                    new Rectangle( (int)( _textRect.X + location.X ),
                    (int)( _textRect.Y + location.Y ),
                    (int)_textRect.Width,
                    (int)_textRect.Height ), textFormat, _fontColor );

                Game.guiSprite.Transform = spriteTransform;
            }
        }

        public virtual Boolean Checked
        {
            get
            {
                return (Boolean)_data;
            }

            set
            {
                // The texture swaps only on a real change of state; assigning the current value
                // leaves the background alone.
                if ( ( value == true && (Boolean)_data == false ) )
                    _currentBg = _bgChecked;
                else if ( (Boolean)_data == true && value == false )
                    _currentBg = textureUp;

                _data = value;
            }
        }
    }
}
