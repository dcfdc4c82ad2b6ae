/*
 * Rebuilds a TextureAtlas from the two dictionaries that TextureAtlasWriter writes, reading them
 * in the same order.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework.Content;


namespace Processors
{
    class TextureAtlasReader : ContentTypeReader<TextureAtlas>
    {
        protected override TextureAtlas Read(ContentReader input, TextureAtlas existingInstance) {

            TextureAtlas atlas = new TextureAtlas();

            Dictionary<string, object> containers = input.ReadObject<Dictionary<string, object>>();
            Dictionary<string, TextureCoordinate> coordinates = input.ReadObject<Dictionary<string, TextureCoordinate>>();

            // Every key in containers must also be in coordinates, or the indexer throws, and each
            // stored object must be a Texture2D for the cast to succeed.
            foreach (KeyValuePair<string, object> pair in containers) {
                string key = pair.Key;
                Microsoft.Xna.Framework.Graphics.Texture2D value = (Microsoft.Xna.Framework.Graphics.Texture2D)pair.Value;
                atlas.AddSubTexture(key, value, coordinates[key]);
            }

            return atlas;
        }
    }
}
