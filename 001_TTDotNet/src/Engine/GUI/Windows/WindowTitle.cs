/*
 * Builds a window title bar control. The constructor creates a Direct3D font from a 12-point
 * system font, loads a background texture through the game's texture cache, and records the
 * texture's pixel size as both the original and the current size. SetSize turns a new size into a
 * scaling transform on a private sprite. Render draws the inherited texture and text through the
 * shared GUI sprite.
 */
using System;
using TTDotNet.Util;
using Microsoft.DirectX;
using System.Drawing;
using TTDotNet.Engine.ThreeDEngine;
using TTDotNet.Engine.GUI.Windows;


namespace TTDotNet.Engine.GUI.Windows
{
    public class WindowTitle : Control
    {
        private Microsoft.DirectX.Direct3D.Font font;

        private Coordinate coord;

        private GameTexture bg;
        private Microsoft.DirectX.Direct3D.Sprite s;
        private Rectangle size;
        private Rectangle actualSize;
        private Vector3 center;
        private Vector3 actualPosition;

        private string titleText;

        private float width;
        private float height;

        public WindowTitle(Coordinate coord)
	    {
            InitializeFont();
            this.coord = coord;
            // InitializeSprite must run before the rectangles below are built, because they read
            // bg's texture.
            InitializeSprite();

            center = new Vector3();

            // size keeps the texture's original dimensions, while actualSize is the copy that
            // SetSize overwrites.
            size = new Rectangle(0, 0, bg.Texture.GetLevelDescription(0).Width, bg.Texture.GetLevelDescription(0).Height);
            actualSize = new Rectangle(0, 0, bg.Texture.GetLevelDescription(0).Width, bg.Texture.GetLevelDescription(0).Height);
            actualPosition = new Vector3();
		}
        private void InitializeFont()
        {
            System.Drawing.Font sysfont = new System.Drawing.Font("Tahoma", 12.0f);
            font = new Microsoft.DirectX.Direct3D.Font(Game.device, sysfont);
            // The GDI font is only a template for the Direct3D font and is disposed as soon as
            // that font exists.
            sysfont.Dispose();
        }
        private void InitializeSprite()
        {
            string path = "artwork/colours/red.jpg";
            bg = Game.textureCacher.LoadTexture(path);
            s = new Microsoft.DirectX.Direct3D.Sprite(Game.device);
            // width and height hold the current size, which SetSize uses as the divisor for its
            // next scale.
            width = bg.Width;
            height = bg.Height;
        }
        public override void SetSize(float newWidth, float newHeight)
        {
            // Each scale is the new size over the current one; for a 64-pixel-wide texture,
            // SetSize(128, h) gives scaleX 2.
            float scaleX = newWidth / width;
            float scaleY = newHeight / height;
            width = newWidth;
            height = newHeight;
            actualSize.Width = (int)width;
            actualSize.Height = (int)height;

            Matrix m = Matrix.Scaling(scaleX, scaleY, 1);
            s.Transform = m;
        }

        public override void Render(PointF location)
        {
            Game.guiSprite.Transform = spriteTransform;
            Game.guiSprite.Draw(textureUp.Texture, Rectangle.Empty, Vector3.Empty, Vector3.Add(_renderPosition, new Vector3(location.X / WidthScale, location.Y / HeightScale, 0)), Color.White);
        

            if (!_text.Equals(string.Empty))
            {
                // The text is drawn with the identity transform, so its rectangle is offset by
                // location in plain pixels. The transform is then restored so that later draws
                // through the shared sprite keep their scaling.
                Game.guiSprite.Transform = Matrix.Identity;
                _font.DrawText(Game.guiSprite, _text, new Rectangle((int)(_textRect.X + location.X), (int)(_textRect.Y + location.Y), (int)_textRect.Width, (int)_textRect.Height), textFormat, _fontColor);
                Game.guiSprite.Transform = spriteTransform;
            }
        
        }

        public string Name
        {
            get
            {
                return titleText;
            }
            set
            {
                titleText = value;
            }
        }
    }
}
