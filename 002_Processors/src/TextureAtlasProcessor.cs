using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;

using Microsoft.Xna.Framework;

namespace Processors
{
    [ContentProcessor]
    class TextureAtlasProcessor : ContentProcessor<List<string[]>, TextureAtlasContent>
    {
        /// <summary>
        /// Builds each distinct atlas image only once, then records every sub-texture against the
        /// reference to its atlas.
        /// </summary>
        public override TextureAtlasContent Process(List<string[]> input, ContentProcessorContext context) {

            //We'll use the strings in here to track duplicates.
            List<string> filenames = new List<string>();
            List<ExternalReference<object>> references = new List<ExternalReference<object>>();

            TextureAtlasContent tex = new TextureAtlasContent();
            ExternalReference<object> er = null;

            // A repeated atlas file reuses the reference built when that file first appeared,
            // kept in references at the same index as the file in filenames.
            foreach (string[] col in input) {

                //The first string is the key for the dictionary.
                //The second string is the atlas file.
                string file = col[1];

                //Check for duplication.
                if (!filenames.Contains(file)) {


                    //Convert to an ExternalReference
                    ExternalReference<Texture2DContent> fil =
                    new ExternalReference<Texture2DContent>(file);


                    //Process
                    er = context.BuildAsset<Texture2DContent, object>(fil,
                        "AtlasProcessor");


                    //Log which directory the above atlas will be searched under.
                    context.Logger.LogImportantMessage(er.Filename + "!£$%");
                    context.Logger.LogImportantMessage(System.Environment.CurrentDirectory + "...");

                    filenames.Add(file);
                    references.Add(er);
                }
                else er = references[filenames.IndexOf(file)];

                // Uses col[4], col[5], col[7] and col[8] as offset and size; col[6] is skipped.
                // float.Parse follows the current culture and throws on text that is not a number.
                TextureCoordinate tc = new TextureCoordinate(
                    float.Parse(col[4]),
                    float.Parse(col[5]),
                    float.Parse(col[7]),
                    float.Parse(col[8]));

                // Throws on a duplicate sub-texture name.
                tex.AddSubTexture(col[0], er, tc);
            }

            return tex;
        }
    }
}
