using System.Drawing;
using Microsoft.DirectX;
using TTDotNet.Engine.ThreeDEngine;

namespace TTDotNet.Engine.GUI.Windows
{
    /// <summary>
    /// The pane of a window that shows what its camera sees. It draws its own rectangle; no 3D
    /// scene is rendered into it.
    /// </summary>
    public class ViewWindow : Control
    {
        private AJCamera camera;

        public ViewWindow(RectangleF area, AJCamera camera)
        {
            this.camera = camera;

            _size = area;
            _position = new PointF(area.X, area.Y);
            textureUp = Game.textureCacher.LoadTexture("artwork/colours/ttdGrey.jpg");

            SetSize(area.Width, area.Height);
        }

        public override void Render(PointF location)
        {
            Game.guiSprite.Transform = spriteTransform;
            // The offset is divided by the scale because the sprite transform multiplies it back.
            Game.guiSprite.Draw(textureUp.Texture, Rectangle.Empty, Vector3.Empty, Vector3.Add(_renderPosition,
                new Vector3(location.X / WidthScale, location.Y / HeightScale, 0)), Color.White);
        }
    }
}
