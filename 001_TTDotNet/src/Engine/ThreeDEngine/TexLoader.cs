/*
 * Builds a lookup from tile types to textures by reading a comma-separated data file at
 * construction and loading each listed image through the shared texture cacher. Read and parse
 * problems are reported in message boxes and the affected lines are skipped. Any exception that
 * escapes the constructor closes the game through Game.CloseOnException.
 */
using System;
using Microsoft.DirectX.Direct3D;
using System.Collections.Generic;
using TTDotNet.Engine.Terrain;
using System.Windows.Forms;
using TTDotNet.Debug;
using TTDotNet.Engine;
using Microsoft.Samples.DirectX.UtilityToolkit;
using System.IO;
using Microsoft.DirectX;

namespace TTDotNet.Engine.ThreeDEngine
{
    public class TexLoader
    {
        private Dictionary<TileType, GameTexture> textures;

        public TexLoader()
        {
            try
            {
                textures = new Dictionary<TileType, GameTexture>();
                LoadRoadTextures();
                if (Game.debug)
                    Game.logger.WriteLine("Texture Loader Initialization Completed Successfully after " +
                        Game.texTime.ElapsedMilliseconds + "ms");
                
            }
            catch (Exception e)
            {
                Game.CloseOnException(e);
            }
        }
        
        /// <summary>
        /// Throws KeyNotFoundException for a tile type that no loaded line named.
        /// </summary>
        public GameTexture GetTexture(TileType type)
        {
            return textures[type];
        }

        private void LoadGroundTextures()
        {
            Load(Microsoft.Samples.DirectX.UtilityToolkit.Utility.FindMediaFile(
                @"data/textures/ground_textures.dat"));
        }
        private void LoadRoadTextures()
        {
            Load(Microsoft.Samples.DirectX.UtilityToolkit.Utility.FindMediaFile(
                @"data/textures/road_textures.dat"));
        }

        private void Load(string path)
        {
            string line = null;
            List<string> Strings = new List<string>();
            try
            {
                // A missing file or a read error only shows a message; CreateTextures still runs
                // on whatever lines were collected, possibly none.
                if (File.Exists(path))
                {
                    FileStream fs = new FileStream(path, FileMode.Open);
                    StreamReader sr = new StreamReader(fs);

                    while ((line = sr.ReadLine()) != null)
                    {
                        Strings.Add(line);
                    }
                    sr.Close();
                    fs.Close();
                }
                else
                {
                    MessageBox.Show("Error loading buttons file");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            CreateTextures(Strings);
        }

        private void CreateTextures(List<string> strings)
        {
            string[] split = new string[] { "," };
            foreach (string s in strings)
            {
                try
                {
                    // Each line is trimmed and split on commas with empty fields dropped, so a
                    // valid line has exactly two fields: a TileType name and a texture path. For
                    // example, a line with a trailing comma still yields two values, while a line
                    // with three fields is reported as malformed.
                    string[] values = s.Trim().Split(split, StringSplitOptions.RemoveEmptyEntries);
                    if (values.Length == 2)
                    {
                        try
                        {
                            // Enum.Parse is case-sensitive and throws for unknown names, which the
                            // inner catch reports before moving to the next line; a repeated type
                            // overwrites the earlier texture.
                            TileType type = (TileType)Enum.Parse(typeof(TileType), values[0]);
                            string path = values[1];
                            textures[type] = Game.textureCacher.LoadTexture(path);
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show("Error parsing: " + e.Message);
                        }
                    }
                    else
                        MessageBox.Show("Error loading vehicles\n Line" + s + " is malformed.");
                }
                catch (Exception e)
                {
                    MessageBox.Show("There has been an error loading the texture: " + s + "\n" + e.Message);
                }
            }

        }
    }
}
