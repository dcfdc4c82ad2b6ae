using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;

namespace Processors
{
    [ContentImporter(".tai", DefaultProcessor = "TextureAtlasProcessor")]
    class TextureAtlasImporter : ContentImporter<List<string[]>>
    {
        /// <summary>
        /// Each returned array holds the sub-texture name first, then the comma-separated fields
        /// from the second column. The first field is prefixed with the directory of the .tai file.
        /// </summary>
        public override List<string[]> Import(string filename, ContentImporterContext context) {
            
            //Read in the atlas file.
            string[] atlas = System.IO.File.ReadAllLines(filename);

            //Get the directory for the atlas file. We'll use this to get
            //the relative path of the associated Texture2D files.
            string dir = System.IO.Directory.GetParent(filename).ToString();

            List<string[]> info = new List<string[]>();

            //Tokenize on double tabs.
            char[] tab = new char[] { '\t', '\t' };
            string[] seperate = new string[] { new string(tab) };

            //We also split on commas, so we have more flexibility over formats.
            string[] seperate2 = new string[] { ", " };
            
            //Record the file name for splitting,
            //and its associated textures.
            foreach (string entry in atlas) {

                // Skips empty lines and lines that start with '#' or a space.
                if (entry.Length != 0 &&
                    !entry.Substring(0, 1).Equals("#") &&
                    !entry.Substring(0, 1).Equals(" ")) {

                    string[] split = entry.Split(seperate,
                        StringSplitOptions.None);

                    // Requires at least one double-tab separator; a line without one has no
                    // split[1] and throws IndexOutOfRangeException.
                    string[] split2 = split[1].Split(seperate2,
                        StringSplitOptions.None);

                    //Final filename, local directory + associated textures.
                    //The first value of each split array will be the dictionary
                    //name.
                    split2[0] = dir + "/" + split2[0];
                    // The processor reads indices up to 8 of this array, so a line needs at least
                    // eight comma-separated fields after the name.
                    string[] final = new string[1 + split2.Length];
                    final[0] = split[0];

                    for (int i = 0; i < split2.Length; i++) {
                        final[i + 1] = split2[i];
                    }

                    info.Add(final);
                }
            }

            return info;
        }
    }
}
