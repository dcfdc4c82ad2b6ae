/*
 * Builds a table of industry definitions from an XML file, using the reader supplied by the base
 * loader. Each Industry element under the Industries root gives a Name and a Type. It then has
 * three child sections in a fixed order: Produces and Accepts hold Cargo entries, and Meshes holds
 * Mesh entries that describe buildings. Any parse failure, such as an unknown enum name, a missing
 * section or a non-numeric size, prints the message and ends the process.
 */
using System;
using System.IO;
using TTDotNet.Engine.Industries;
using System.Collections.Generic;

using System.Collections;
using System.Drawing;

namespace TTDotNet.Engine.Files
{
    /// <summary>
    /// Loads the industrie XML files
    /// </summary>
    public class IndustryLoader : FileLoader
    {
        /// <summary>
        /// Intialises the filepath
        /// </summary>
        public IndustryLoader() : base(@"../../data/industries.xml") { }

        /// <summary>
        /// Gets all industry information
        /// </summary>
        /// <returns></returns>
        public Dictionary<IndustryType, IndustryInfo> GetIndustryInfo()
        {
            Dictionary<IndustryType, IndustryInfo> industries = new Dictionary<IndustryType, IndustryInfo>();

            try
            {
                reader.ReadStartElement("Industries");
                while (reader.IsStartElement())
                {
                    // Attributes are read before ReadStartElement, while the reader is still on
                    // the Industry start tag.
                    IndustryInfo industryInfo = new IndustryInfo(reader.GetAttribute("Name"));
                    IndustryType industryType = (IndustryType)Enum.Parse(typeof(IndustryType), reader.GetAttribute("Type"));

                    reader.ReadStartElement("Industry");

                    reader.ReadStartElement("Produces");
                    // Loops while the current node is a Cargo element. Each one is stepped past
                    // with ReadStartElement, so only its Name attribute is used.
                    while (reader.Name.Equals("Cargo"))
                    {
                        CargoType cargoType = (CargoType)Enum.Parse(typeof(CargoType), reader.GetAttribute("Name"));
                        industryInfo.AddProducingCargo(cargoType);
                        reader.ReadStartElement("Cargo");
                    }
                    reader.ReadEndElement();

                    reader.ReadStartElement("Accepts");
                    while (reader.Name.Equals("Cargo"))
                    {
                        CargoType cargoType = (CargoType)Enum.Parse(typeof(CargoType), reader.GetAttribute("Name"));
                        industryInfo.AddAcceptingCargo(cargoType);
                        reader.ReadStartElement("Cargo");
                    }
                    reader.ReadEndElement();

                    reader.ReadStartElement("Meshes");
                    while (reader.Name.Equals("Mesh"))
                    {
                        string path = reader.GetAttribute("Path");
                        int width = int.Parse(reader.GetAttribute("Width"));
                        int length = int.Parse(reader.GetAttribute("Length"));
                        string occupyString = reader.GetAttribute("Occupies");
                        // Occupies becomes one bit per character, set only for '1'; for example
                        // "1101" gives true, true, false, true. The bit count follows the string
                        // length, not Width times Length.
                        BitArray occupy = new BitArray(occupyString.Length);
                        for (int i = 0; i < occupy.Length; i++)
                            occupy[i] = occupyString.Substring(i, 1).Equals("1");

                        BuildingInfo building = new BuildingInfo(path, new Size(width, length), occupy);
                        industryInfo.AddBuildingInfo(building);
                        reader.ReadStartElement("Mesh");
                    }
                    reader.ReadEndElement();
                    // The first ReadEndElement closes Meshes and the second closes the Industry
                    // element.
                    reader.ReadEndElement();

                    // A repeated Type replaces the earlier entry rather than throwing.
                    industries[industryType] = industryInfo;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error parsing XML, " + e.Message);
                Environment.Exit(1);
                return null;
            }

            return industries;
        }
    }
}
