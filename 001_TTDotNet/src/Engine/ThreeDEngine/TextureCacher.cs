using System.Collections.Generic;

namespace TTDotNet.Engine.ThreeDEngine
{
    /// <summary>
    /// Hands out one GameTexture per path. A texture is loaded on the first call for its path,
    /// so the cacher can be made before the device exists.
    /// </summary>
    public class TextureCacher
    {
        private Dictionary<string, GameTexture> textures;

        public TextureCacher()
        {
            textures = new Dictionary<string, GameTexture>();
        }

        public GameTexture LoadTexture(string path)
        {
            GameTexture texture;
            if (!textures.TryGetValue(path, out texture))
            {
                texture = new GameTexture(path);
                textures[path] = texture;
            }
            return texture;
        }
    }
}
