using System;
using Microsoft.Xna.Framework;
using Processors;

namespace AtlasExample
{
    // Loads Content/atlas.xnb, prints each sub-texture, then exits.
    class AtlasGame : Game
    {
        // TextureAtlas cannot list its names, so these repeat the names in Content/atlas.tai.
        static readonly string[] Names = { "grass.png", "road.png" };

        public AtlasGame() {
            new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        protected override void LoadContent() {
            TextureAtlas atlas = Content.Load<TextureAtlas>("atlas");
            foreach (string name in Names) {
                var texture = atlas.GetTexture(name);
                TextureCoordinate c = atlas.GetCoordinates(name);
                Console.WriteLine($"{name}: texture {texture.Width}x{texture.Height}, " +
                    $"offset ({c.WidthOffset}, {c.HeightOffset}), size ({c.Width}, {c.Height}), " +
                    $"GetCoordinate(1, 1) = {atlas.GetCoordinate(new Vector2(1, 1), name)}");
            }
        }

        protected override void Update(GameTime gameTime) {
            Exit();
        }

        static void Main() {
            using (var game = new AtlasGame())
                game.Run();
        }
    }
}
