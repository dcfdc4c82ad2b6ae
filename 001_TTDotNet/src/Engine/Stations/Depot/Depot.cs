using System.Collections.Generic;

using TTDotNet.Engine.Vehicles;
using TTDotNet.Engine.Companies;

using TTDotNet.Util;

namespace TTDotNet.Engine.Stations.Depot
{
    /// <summary>
    /// A collection class for maintaining a <code>List</code> of <code>Vehicle</code>
    /// that are waiting to be serviced or waiting for orders.
    /// </summary>
    public abstract class Depot : Station
    {
        /// <summary>
        /// The list is returned directly by Waiting, so callers add and remove vehicles here
        /// themselves.
        /// </summary>
        private List<Vehicle> vehiclesWaiting;

        public Depot(Company company, string name,
            Coordinate coord, RotateType rotType,
            StationType type) : base(name, company, coord, rotType, type)
        {
            vehiclesWaiting = new List<Vehicle>();
        }

        /// <summary>
        /// Gets this <code>Depot</code>'s list of waiting <code>Vehicle</code>s.
        /// </summary>
        public List<Vehicle> Waiting
        {
            get
            {
                return vehiclesWaiting;
            }
        }
    }

    /// <summary>
    /// A depot to store road vehicles.
    /// </summary>
    public class RoadDepot : Depot
    {
        /// <summary>
        /// Fixes the station type to Road_Depot for every instance.
        /// </summary>
        public RoadDepot(Company company, string name,
            Coordinate coord, RotateType rotType) :
            base(company, name, coord, rotType, StationType.Road_Depot)
        {
        }
    }
}
