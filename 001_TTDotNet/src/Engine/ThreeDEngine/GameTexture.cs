using Microsoft.DirectX.Direct3D;
using Microsoft.Samples.DirectX.UtilityToolkit;

namespace TTDotNet.Engine.ThreeDEngine
{
    /// <summary>
    /// A Direct3D texture loaded from an image file, with the size of its top level in pixels.
    /// The path is a relative media path such as "artwork/128/close.jpg".
    /// </summary>
    public class GameTexture
    {
        private Texture texture;
        private int width;
        private int height;

        public GameTexture(string path)
        {
            // Needs Game.device, so a texture can only be made once the device exists.
            texture = TextureLoader.FromFile(Game.device, Utility.FindMediaFile(path));

            SurfaceDescription description = texture.GetLevelDescription(0);
            width = description.Width;
            height = description.Height;
        }

        public Texture Texture
        {
            get { return texture; }
        }

        public int Width
        {
            get { return width; }
        }

        public int Height
        {
            get { return height; }
        }
    }
}
