using System;
using System.Collections.Generic;
using TTDotNet.Engine.Companies;

using Microsoft.DirectX;
using TTDotNet.Engine.ThreeDEngine;
using TTDotNet.Util;

namespace TTDotNet.Engine.Vehicles
{
    /// <summary>
    /// Represents a train vehicle
    /// </summary>
    public class TrainVehicle : Vehicle
    {
        /// <summary>
        /// Creates a new train
        /// </summary>
        /// <param name="name">The name</param>
        /// <param name="info">The vehicle info for this train</param>
        /// <param name="company">The company that owns this train</param>
        /// <param name="date">The build date</param>
        /// <param name="location">The location the train was built</param>
        public TrainVehicle(string name, VehicleInfo info, Company company, DateTime date, Vector3 location)
            : base(name, info, company, date, location)
        { }
    }

    /// <summary>
    /// Represents specs of a train engine
    /// </summary>
    public class TrainInfo
    {
        /// <summary>
        /// Creates a new train
        /// </summary>
        /// <param name="wagons">A list of wagons</param>
        public TrainInfo(List<Vehicle> wagons) { }
    }
}
