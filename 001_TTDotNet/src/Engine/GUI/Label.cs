/*
 * Draws a static caption: a background texture placed through the shared GUI sprite, with optional
 * text laid over it. The constructor fixes size, colours and font, and Render is then called with
 * the parent's offset.
 */
using System;
using System.Drawing;
using TTDotNet.Engine.ThreeDEngine;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;

namespace TTDotNet.Engine.GUI
{
    public class Label : Control
    {
        
        public Label(RectangleF screenRect, string text, float fontSize, Color textColor, string fontName,
             GameTexture up, DrawTextFormat format)
        {
            // The rectangle's width and height are replaced by the texture's dimensions, while
            // SetSize below receives the caller's original width and height.
            _size = screenRect;
            _size.Width = up.Width;
            _size.Height = up.Height;
            _text = text;
            _fontSize = fontSize;
            
            _fontName = fontName;
            _fontColorDeselected = textColor;
            _fontColorSelected = textColor;
            _fontColor = textColor;
            _position = new PointF(screenRect.X, screenRect.Y);
            textureUp = up;
            _textRect = screenRect;
            textFormat = format;

            systemFont = new System.Drawing.Font(fontName, fontSize);
            _font = new Microsoft.DirectX.Direct3D.Font(Game.device, systemFont);
            
            // An empty caption skips both font preloading and text drawing in Render.
            if(!_text.Equals(String.Empty))
                _font.PreloadText(_text);

            SetSize(screenRect.Width, screenRect.Height);
        }

        public override void Render(PointF location)
        {
            Game.guiSprite.Transform = spriteTransform;
            
            Game.guiSprite.Draw(textureUp.Texture, Rectangle.Empty, Vector3.Empty, Vector3.Add(_renderPosition,
                new Vector3(location.X / WidthScale, location.Y / HeightScale, 0)), Color.White);

            if (!_text.Equals(String.Empty))
            {
                // Text is placed in unscaled screen pixels, so the sprite transform is cleared for
                // DrawText and then restored for whatever this sprite draws next.
                Game.guiSprite.Transform = Matrix.Identity;
                Game.arial14.DrawText(Game.guiSprite, _text, new Rectangle((int)(_textRect.X + location.X),
                        (int)(_textRect.Y + location.Y), (int)_textRect.Width,
                        (int)_textRect.Height), textFormat, _fontColor);
                Game.guiSprite.Transform = spriteTransform;
            }
        }
        
    }
}
