/*
 * Draws a textured button whose texture follows its state: the down texture while pressed, a red
 * texture when disabled, and the up texture otherwise. The inherited SetSize works out the scale,
 * render position and sprite transform that Render uses, and the label is drawn unscaled on top.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using Font = Microsoft.DirectX.Direct3D.Font;

namespace TTDotNet.Engine.GUI {
    public class GameButton : TTDotNet.Engine.GUI.Control {
        private TTDotNet.Engine.ThreeDEngine.GameTexture _bgDown = null;
        private TTDotNet.Engine.ThreeDEngine.GameTexture _currentBg = null;
        private TTDotNet.Engine.ThreeDEngine.GameTexture _bgDisabled = null;

        public GameButton(System.Drawing.RectangleF screenRect, string text, float fontSize, System.Drawing.Color textColor, string fontName, TTDotNet.Engine.ThreeDEngine.GameTexture bgUp, TTDotNet.Engine.ThreeDEngine.GameTexture bgDown) {
            //Keep dims after texture loads
            this._size = screenRect;
            this._size.Width = bgUp.Texture.GetLevelDescription(0).Width;
            this._size.Height = bgUp.Texture.GetLevelDescription(0).Height;

            //Set Control attributes
            this._text = text;
            this._fontSize = fontSize;
            this._fontColor = textColor;
            this._fontName = fontName;
            this.textureUp = bgUp;
            this._bgDown = bgDown;
            this._currentBg = bgUp;

            this._position = new System.Drawing.PointF(screenRect.X, screenRect.Y);

            // The disabled texture is loaded from the same fixed path for every button.
            this._bgDisabled = Game.textureCacher.LoadTexture("artwork/colours/red.jpg");
            this._textRect = screenRect;
            //Set the Size
            System.Drawing.Font newFont = new System.Drawing.Font(fontName, fontSize);
            // Sets the final size from screenRect and, with textureUp already assigned, the scale,
            // render position, text rectangle, font and sprite transform.
            this.SetSize(screenRect.Width, screenRect.Height);
        }

        public override void Render(System.Drawing.PointF location) {
            if (_controlState == ControlState.Down) {
                _currentBg = _bgDown;
            } else {
                if (_controlState == ControlState.Disabled) {
                    _currentBg = _bgDisabled;
                } else {
                    _currentBg = textureUp;
                }
            }
            Game.guiSprite.Transform = spriteTransform;
            // The sprite transform scales by WidthScale and HeightScale, so positions are divided
            // by them first. Example: position X 100, a texture 64 wide and a button 128 wide give
            // scale 2 and render X 50, which lands at screen X 100; location is divided the same
            // way.
            Game.guiSprite.Draw(
                _currentBg.Texture,
                System.Drawing.Rectangle.Empty,
                Vector3.Empty,
                Vector3.Add(_renderPosition, new Vector3(location.X / this.WidthScale, location.Y / this.HeightScale, 0.0f)),
                System.Drawing.Color.White
            );

            if (!_text.Equals(string.Empty)) {
                // Text is drawn unscaled at the text rectangle plus location, then the scaled
                // transform is restored for later draws.
                Game.guiSprite.Transform = Matrix.Identity;
                Game.arial14.DrawText(
                    Game.guiSprite,
                    _text,
                    new System.Drawing.Rectangle((int)(this._textRect.X + location.X), (int)(this._textRect.Y + location.Y), (int)this._textRect.Width, (int)this._textRect.Height),
                    textFormat,
                    _fontColor
                );
                Game.guiSprite.Transform = spriteTransform;
            }
        }
    }
}
