/*
 * Reads road vehicle definitions from an XML file into VehicleInfo records. Each Vehicle element
 * gives its scalar attributes first, then a Carries list of Cargo children and a Meshes list of
 * Mesh children, read strictly in that order. Any read or parse failure prints the message and
 * ends the process with exit code 1.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using TTDotNet.Engine.Vehicles;

namespace TTDotNet.Engine.Files
{
    public class RoadVehicleLoader : FileLoader
    {
        /// <summary>
        /// The path is relative, so it resolves against the process's working directory.
        /// </summary>
        public RoadVehicleLoader()
            : base("../../data/vehicles/road_vehicles.xml")
        {}

        public List<VehicleInfo> GetVehicleInfo()
        {
            List<VehicleInfo> roadVehicleInfo = new List<VehicleInfo>();
            
            try
            {
                reader.ReadStartElement("Vehicles");
    			
                while(reader.IsStartElement())
                {
                	// All attributes are read while the reader still sits on the Vehicle start
                	// tag, because ReadStartElement below moves past it.
                	string name = reader.GetAttribute("Name");
            	    
                    // Only a year is given, so it becomes the first day of January of that year.
                    DateTime yearInvented = new DateTime(int.Parse(reader.GetAttribute("YearInvented")),1,1);
                    int topSpeed = int.Parse(reader.GetAttribute("MaxSpeed"));
            	
                    // NumberStyles.Currency accepts currency symbols, thousands separators and
                    // decimals under the current culture.
                    decimal baseCost = decimal.Parse(reader.GetAttribute("BaseCost"), NumberStyles.Currency);
                    decimal maintenanceCost = decimal.Parse(reader.GetAttribute("MaintenanceCost"), NumberStyles.Currency);
                    int lifeLength = int.Parse(reader.GetAttribute("LifeLength"));      // years
                    int modelLife = int.Parse(reader.GetAttribute("ModelLife"));       // years

                    reader.ReadStartElement("Vehicle");

                    reader.ReadStartElement("Carries");
                    List<CargoInfo> cargo = new List<CargoInfo>();

                    VehicleType vehicleType = VehicleType.Lorry;
            		// Each turn consumes one Cargo element. The loop stops at the first node not
            		// named Cargo, which ReadEndElement then requires to be the closing Carries
            		// tag.
            		while(reader.Name.Equals("Cargo"))
            		{
                        CargoType cT = (CargoType)Enum.Parse(typeof(CargoType),reader.GetAttribute("Name"));
                        // One Passengers entry anywhere in the list makes the vehicle a Bus;
                        // otherwise it stays a Lorry.
                        if (cT == CargoType.Passengers) vehicleType = VehicleType.Bus;
                        int capacity = int.Parse(reader.GetAttribute("Capacity"));
                        cargo.Add(new CargoInfo(cT,capacity));
            			reader.ReadStartElement("Cargo");
            		}
                    reader.ReadEndElement();

                    reader.ReadStartElement("Meshes");
                    List<string> meshFiles = new List<string>();
            		while(reader.Name.Equals("Mesh"))
            		{
                        // get all the mesh files
            		    meshFiles.Add(reader.GetAttribute("Path"));
            			reader.ReadStartElement("Mesh");
            		}
                    reader.ReadEndElement();
            	
            		reader.ReadEndElement();

                    VehicleInfo vehicleInfo = 
                        new VehicleInfo(vehicleType, name, yearInvented, topSpeed, 1, baseCost, 
                        maintenanceCost, cargo, meshFiles, lifeLength, modelLife);

                    roadVehicleInfo.Add(vehicleInfo);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error parsing XML, " + e.Message);
                Environment.Exit(1);
                return null;
            }

            return roadVehicleInfo;
        }

    }
}
