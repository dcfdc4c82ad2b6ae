/*
 * Holds the runtime atlas and its build-time counterpart. TextureAtlasContent maps each
 * sub-texture name to a reference to its atlas texture and to a rectangle in that texture.
 * TextureAtlas holds the loaded textures and the same rectangles for lookup at run time.
 * TextureCoordinate stores each rectangle as an offset and a size, which GetCoordinate uses to map
 * a coordinate into the sub-region.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;


namespace Processors
{
    /// <summary>
    /// Packs four floats into one Vector4: WidthOffset in W, HeightOffset in X, Width in Y and
    /// Height in Z, and each property reads and writes its own component.
    /// </summary>
    public struct TextureCoordinate
    {
        private Vector4 coord;

        public TextureCoordinate(float wOffset, float hOffset, float width, float height) {
            coord.W = wOffset;
            coord.X = hOffset;
            coord.Y = width;
            coord.Z = height;
        }

        public float WidthOffset {
            get { return coord.W; }
            set { coord.W = value; }
        }

        public float HeightOffset {
            get { return coord.X; }
            set { coord.X = value; }
        }

        public float Width {
            get { return coord.Y; }
            set { coord.Y = value; }
        }

        public float Height {
            get { return coord.Z; }
            set { coord.Z = value; }
        }
    }

    public class TextureAtlas
    {
        private Dictionary<string, Texture2D> containers;
        private Dictionary<string, TextureCoordinate> coordinates;

        public TextureAtlas() {
            containers = new Dictionary<string, Texture2D>();
            coordinates = new Dictionary<string, TextureCoordinate>();
        }

        /// <summary>
        /// Both dictionaries end up with the same keys because each name is added to both here, and
        /// Dictionary.Add throws if a name is added twice.
        /// </summary>
        public void AddSubTexture(string filename, Texture2D atlas, TextureCoordinate coord) {
            coordinates.Add(filename, coord);
            containers.Add(filename, atlas);
        }

        /// <summary>
        /// A missing name is caught and reported on the console, and an all-zero rectangle is
        /// returned instead of an exception.
        /// </summary>
        public TextureCoordinate GetCoordinates(string filename) {
            try
            {
                return coordinates[filename];
            }
            catch (Exception)
            {
                Console.WriteLine("Spaghetti ohs");
            }
            return new TextureCoordinate(0,0,0,0);
            
        }

        /// <summary>
        /// Scales a coordinate given over the whole image into the sub-rectangle. For example, with
        /// WidthOffset 0.5 and Width 0.25, an X of 0.5 becomes 0.5 + 0.5 * 0.25 = 0.625. Unlike
        /// GetCoordinates, an unknown name throws here.
        /// </summary>
        public Vector2 GetCoordinate(Vector2 original, string filename) {
            TextureCoordinate coord = coordinates[filename];
            Vector2 final = Vector2.Zero;
            final.X = coord.WidthOffset + (original.X * coord.Width);
            final.Y = coord.HeightOffset + (original.Y * coord.Height);
            return final;
        }

        public Texture2D GetTexture(string filename) {
            return containers[filename];
        }
    }

    public class TextureAtlasContent
    {
        /// <summary>
        /// Keyed by sub-texture name, and shares its keys with coordinates; the writer serializes
        /// these two dictionaries but not textures.
        /// </summary>
        public Dictionary<string, ExternalReference<object>> containers;

        public Dictionary<string, TextureCoordinate> coordinates;
        
        public List<ExternalReference<object>> textures;


        public TextureAtlasContent() {
            containers = new Dictionary<string, ExternalReference<object>>();
            coordinates = new Dictionary<string, TextureCoordinate>(); 
            textures = new List<ExternalReference<object>>();
        }

        //These are not used, but the option is available.
        public void AddAtlasTexture(ExternalReference<object> er) {
            textures.Add(er);
        }

        public void AddSubTexture(string filename, ExternalReference<object> er, TextureCoordinate coord) {
            coordinates.Add(filename, coord);
            containers.Add(filename, er);
        }
    }
}
