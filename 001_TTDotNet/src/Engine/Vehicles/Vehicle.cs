using System;
using System.Collections.Generic;

using TTDotNet.Util;

using ObjectInfo = TTDotNet.Util.ObjectInfo;

using TTDotNet.Engine.Terrain;
using TTDotNet.Engine.Companies;
using TTDotNet.Engine.Stations;
using TTDotNet.Engine.ThreeDEngine;

namespace TTDotNet.Engine.Vehicles
{
    /// <summary>
    /// A base class for a road vehicle or ship. Train vehicles are not 
    /// subclasses of this class because they cannot move independently.
    /// </summary>
    public class Vehicle : GameObject
    {
        /// <summary>
        /// Gets the 3D Mesh of the vehicle polygons.
        /// </summary>
        public InstancedMesh IMesh
        {
            get { return objectMesh; }
        }

        /// <summary>
        /// The ratio of the vehicle's actual speed to its displayed speed
        /// </summary>
        public const float roadSpeedScale = 0.02f;

        #region Fields

        private Company companyOwnedBy;

        /// <summary>
        /// the capabilities of the vehicle
        /// </summary>
        protected VehicleInfo vehicleInfo;

        /// <summary>
        /// the cargo the vehicle is currently carrying
        /// </summary>
        protected Dictionary<CargoType, List<CargoPacket>> currentLoad;
        
        /// <summary>
        /// the speed the vehicle is travelling on the x co-ordinate;
        /// </summary>
        protected float xSpeed;

        /// <summary>
        /// the speed the vehicle is travelling on the z co-ordinate;
        /// </summary>
        protected float zSpeed;

        /// <summary>
        /// the date the vehicle was built/bought
        /// </summary>
        private DateTime dateBuilt;

        /// <summary>
        /// an interim destination the vehicle will move towards
        /// </summary>
        protected DDDCoordinate currentDestinationCoord;

        /// <summary>
        /// the vehicles ultimate destination on the map
        /// </summary>
        protected DDDCoordinate finalDestinationCoord;

        /// <summary>
        /// an interim destination the vehicle will move towards
        /// </summary>
        protected Microsoft.DirectX.Vector3 currentDestination;

        /// <summary>
        /// the vehicles ultimate destination on the map
        /// </summary>
        protected Microsoft.DirectX.Vector3 finalDestination;

        /// <summary>
        /// Holds whether the vehicle is currently manoevering or stationary
        /// </summary>
        private bool isStopped;

        /// <summary>
        /// True if the vehicle is in service
        /// </summary>
        protected bool isInService = true;

        /// <summary>
        /// A list of orders that the vehicle is to perfrom once the order get to its destination
        /// </summary>
        private OrderList orderList;

        /// <summary>
        /// the current order being undertaken by the vehicle
        /// </summary>
        protected int currentOrder;

        /// <summary>
        /// Indicates that we're ready for a new interim destination.
        /// </summary>
        protected bool needNewInterimDestination;
        #endregion

        #region Properties

        /// <summary>
        /// where is the vehicle that it's going
        /// </summary>
        /// <returns>a DDDcoord of its final destination</returns>
        public DDDCoordinate GetFinalDestination()
        {
            // Returns (-1, -1, -1) when there are no orders or when currentOrder is still -1, the
            // value it holds before the first AddOrder.
            if (!(this.Orders.Count <= 0 || this.currentOrder <= -1))
            {
                return this.Orders.GetOrder(this.currentOrder).GetOrderCoord();
            }

            return new DDDCoordinate(-1, -1, -1);
        }

        /// <summary>
        /// UnLoads and Loads cargo as needed when the vehicle arrives at
        /// a destination.  Then, the proper order is selected.
        /// </summary>
        protected void ArrivedAtFinalDestination()
        {
            // Depots are excluded, so a vehicle sent to a depot keeps its cargo. Unloading runs
            // before pickup so that freed capacity can be refilled at the same stop.
            if (!(this.Orders.GetOrder(this.currentOrder).DestinationStation is Stations.Depot.Depot))
            {
                this.UnloadCargo();
                this.PickupCargo();
            }

            // Advance only after cargo handling, because UnloadCargo and PickupCargo read the
            // station from the current order.
            this.currentOrder = this.Orders.NextOrderNumber(this.currentOrder);
        }

        /// <summary>
        /// Loads suitable cargo at a <code>Station</code>, if possible.
        /// </summary>
        protected virtual void PickupCargo()
        {
            // Only cargo types fixed at construction are keys in currentLoad, so a vehicle never
            // picks up other types.
            Station currentdestination = Orders.GetOrder(currentOrder).DestinationStation;


            List<List<CargoPacket>> availableCargoPackets = new List<List<CargoPacket>>();
            foreach (CargoType c in currentLoad.Keys)
            {
                // Requests the remaining room for this type. Example: capacity 30 with 12 already
                // carried asks the station for 18.
                List<CargoPacket> packets
                    = currentdestination.SendOutCargo(c,
                    this.vehicleInfo.GetCapacityOf(c) - this.CarryingAmount(c));

                if (packets.Count > 0) availableCargoPackets.Add(packets);
            }
            //adding goods packets into the cargo load
            foreach (List<CargoPacket> cl in availableCargoPackets)
            {
                foreach (CargoPacket packet in cl)
                {
                    this.currentLoad[packet.CargoType].Add(packet);
                }
            }
        }

        /// <summary>
        /// Gets the amount of cargo this <code>Vehicle</code> is carrying.
        /// </summary>
        /// <param name="type">The <code>CargoType</code> to count</param>
        /// <returns>the amount of cargo</returns>
        private int CarryingAmount(CargoType type)
        {
            int amount = 0;
            // CargoAmount is a float, and each packet is truncated on its own. Packets of 2.7 and
            // 2.7 count as 4, not 5.4.
            foreach (CargoPacket packet in currentLoad[type])
            {
                amount += (int)packet.CargoAmount;
            }
            return amount;
        }

        /// <summary>
        /// Unloads a <code>Vehicle</code>'s load of suitable goods into
        /// a compatible <code>Station</code>, if possible.
        /// </summary>
        protected virtual void UnloadCargo()
        {
            Station currentdestination = this.Orders.GetOrder(this.currentOrder).DestinationStation;

            List<CargoType> removeFromCargo = new List<CargoType>();

            // Only types the station accepts are delivered. Other cargo stays aboard for a later
            // stop.
            foreach (CargoType c in currentLoad.Keys)
            {
                if (currentdestination.Accepts.Contains(c))
                {
                    // The whole packet list for this type is handed over at once, and the company
                    // is credited with whatever the station returns.
                    decimal moneyEarnt = currentdestination.ReceiveCargoFromVehicle(this.currentLoad[c]);
                    this.companyOwnedBy.AddFunds(moneyEarnt);
                    removeFromCargo.Add(c); /* can't remove from a collection
									           being used as a condition in a foreach loop*/
                }
            }


            // Clearing the lists instead of removing keys keeps every cargo type available for the
            // next PickupCargo.
            foreach (CargoType c in removeFromCargo)
            {
                this.currentLoad[c].Clear();
            }


        }

        #endregion

        #region Constructors

        public Vehicle(string name, VehicleInfo info, Company company, DateTime builtDate, Microsoft.DirectX.Vector3 location)
            : base(location)
        {
            // Start it at a stopped state always.
            this.isStopped = true;
            this.companyOwnedBy = company;
            this.vehicleInfo = info;
            // The (-1, -1, -1) value is the same "no destination" marker that GetFinalDestination
            // returns.
            this.currentDestination = new Microsoft.DirectX.Vector3(-1, -1, -1);
            this.xSpeed = 0;
            this.zSpeed = 0;
            this.dateBuilt = builtDate;
            this.currentLoad = new Dictionary<CargoType, List<CargoPacket>>();

            // Every type the vehicle can carry needs a list, because CarryingAmount and
            // PickupCargo index currentLoad without checking for the key.
            foreach (CargoType c in vehicleInfo.CargoList)
            {
                this.currentLoad[c] = new List<CargoPacket>();
            }

            this.orderList = new OrderList();
            // -1 means "no order"; the first AddOrder or AddOrderAt sets it to 0.
            this.currentOrder = -1;

            this.objectInfo = new ObjectInfo(company, ObjectType.Vehicle, name);

            this.Mesh = Game.meshManager.CreateMesh(info.MeshPath,
                this.Location,
                new Microsoft.DirectX.Vector3(0, 0, 0), ObjectType.Vehicle);

            // Only the height is scaled, by 0.9, before the mesh is drawn.
            this.Mesh.Mesh.ScaleBy(new Microsoft.DirectX.Vector3(1.0f, 0.9f, 1.0f));
        }

        /// <summary>
        /// Prints the vehicle's name and its type.
        /// </summary>
        /// <returns>A string rep of the vehicle</returns>
        public override string ToString()
        {
            return this.objectInfo.Name + " is a " +
                this.objectInfo.ObjectType.ToString() + " owned by " +
                this.objectInfo.CompanyOwner.GetCompanyName();
        }

        #endregion

        /// <summary>
        /// Sets the location of the vehicle, and tells the mesh to reflect that change
        /// </summary>
        /// <param name="loc">the x, y, z location</param>
        public void SetLocation(Microsoft.DirectX.Vector3 loc)
        {
            this.Location = loc;
            // The stored location and the mesh instance must change together, or the vehicle is
            // drawn somewhere other than where it is.
            this.objectMesh.Mesh.MoveInstance(loc, this.objectMesh.GUID);
        }

        /// <summary>
        /// Rotates the vehicle by a specified amount
        /// </summary>
        /// <param name="rot">the rotation the mesh needs to be rotated by</param>
        public void RotateBy(Microsoft.DirectX.Vector3 rot)
        {
            Microsoft.DirectX.Vector3 rotation = this.Rotation;
            rotation.X += rot.X;
            rotation.Y += rot.Y;
            rotation.Z += rot.Z;
            this.Rotation = rotation;
        }

        /// <summary>
        /// Rotates the vehicle to a specified rotation
        /// </summary>
        /// <param name="rot">the rotation the mesh is to be set to</param>
        public void RotateTo(Microsoft.DirectX.Vector3 rot)
        {
            this.Rotation = rot;
        }

        /// <summary>
        /// adds an order to the end of the order list
        /// </summary>
        /// <param name="o">the order to add</param>
        public void AddOrder(Order o)
        {
            orderList.AddOrder(o);
            // Only an empty order state moves to index 0. Adding further orders does not change
            // which order is current.
            if (currentOrder == -1) currentOrder = 0;
        }

        /// <summary>
        /// Adds another order at a certain place in the list.
        /// </summary>
        /// <param name="o">the <code>Order</code> to add</param>
        /// <param name="place">the index to place it at</param>
        public void AddOrderAt(Order o, int place)
        {
            orderList.AddOrderAt(o, place);
            if (currentOrder == -1) currentOrder = 0;
        }

        /// <summary>
        /// Gets and and sets a <code>Vehicle</code>'s name.
        /// </summary>
        public string Name
        {
            set { this.objectInfo.Name = value; }
            get { return this.objectInfo.Name; }
        }

        /// <summary>
        /// Gets whether a <code>Vehicle</code> needs a new interim destination.
        /// </summary>
        public bool NeedNewInterimDestination
        {
            get { return needNewInterimDestination; }
        }

        /// <summary>
        /// Overridable method to move the vehicle along.
        /// </summary>
        /// <param name="fractionElapsed">The fraction of a second to move the vehicle</param>
        public virtual void DoMove(float fractionElapsed)
        {
        }

        /// <summary>
        /// Gets the <code>Company</code> who owns this <code>Vehicle</code>.
        /// </summary>
        public Company CompanyOwner
        {
            get { return companyOwnedBy; }
        }

        /// <summary>
        /// Gets a true or false on whether the <code>Vehicle</code> is stopped
        /// or moving.
        /// </summary>
        public bool IsStopped
        {
            get { return isStopped; }
            set { isStopped = value; }
        }

        /// <summary>
        /// Gets the <code>VehicleInfo</code> of the <code>Vehicle</code>.
        /// </summary>
        public VehicleInfo VehicleInformation
        {
            get { return vehicleInfo; }
        }

        /// <summary>
        /// Gets the list of <code>Order</code>s the <code>Vehicle</code> has
        /// to carry out.
        /// </summary>
        public OrderList Orders
        {
            get { return orderList; }
        }

        /// <summary>
        /// Gets the status of the <code>Vehicle</code> for a textual account of
        /// it's action.
        /// </summary>
        public string StatusText
        {
            get
            {
                if (IsStopped)
                {
                    return "Stopped.";
                }
                else
                {
                    // Reports MaxSpeed whenever the vehicle is not stopped, not its actual speed.
                    return "Moving at " +
                        this.vehicleInfo.MaxSpeed + "mph.";
                }
            }
        }

        /// <summary>
        /// True if the vehicle is in service
        /// </summary>
        public bool IsInService
        {
            get { return isInService; }
        }
    }
}
