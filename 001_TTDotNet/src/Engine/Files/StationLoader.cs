using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

using TTDotNet.Engine.Stations;

namespace TTDotNet.Engine.Files
{
    /// <summary>
    /// Loads the station XML file
    /// </summary>
    public class StationLoader : FileLoader
    {
        /// <summary>
        /// Intialises the filepath
        /// </summary>
        public StationLoader() : base(@"../../data/stations.xml") { }

        /// <summary>
        /// Gets the information of every station type in the file. Each Station element holds
        /// one Meshes list, written like an industry's.
        /// </summary>
        public Dictionary<StationType, StationInfo> GetStationInfo()
        {
            Dictionary<StationType, StationInfo> stations = new Dictionary<StationType, StationInfo>();

            try
            {
                reader.ReadStartElement("Stations");
                while (reader.IsStartElement())
                {
                    // The attributes are read before the reader moves inside the element.
                    StationInfo stationInfo = new StationInfo(reader.GetAttribute("Name"));
                    StationType stationType = (StationType)Enum.Parse(typeof(StationType), reader.GetAttribute("Type"));

                    reader.ReadStartElement("Station");

                    reader.ReadStartElement("Meshes");
                    while (reader.Name.Equals("Mesh"))
                    {
                        string path = reader.GetAttribute("Path");
                        int width = int.Parse(reader.GetAttribute("Width"));
                        int length = int.Parse(reader.GetAttribute("Length"));
                        string occupyString = reader.GetAttribute("Occupies");
                        BitArray occupy = new BitArray(occupyString.Length);
                        for (int i = 0; i < occupy.Length; i++)
                            occupy[i] = occupyString.Substring(i, 1).Equals("1");

                        stationInfo.AddBuildingInfo(new BuildingInfo(path, new Size(width, length), occupy));
                        reader.ReadStartElement("Mesh");
                    }
                    // The first call closes Meshes and the second closes the Station element.
                    reader.ReadEndElement();
                    reader.ReadEndElement();

                    stations[stationType] = stationInfo;
                }
            }
            catch (Exception e)
            {
                // As for the other loaders, a parse error ends the process with exit code 1.
                Console.WriteLine("Error parsing XML, " + e.Message);
                Environment.Exit(1);
                return null;
            }

            return stations;
        }
    }
}
