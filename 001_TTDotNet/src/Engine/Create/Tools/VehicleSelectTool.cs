/*
 * Picks whatever vehicle lies under the mouse in the 3D scene and opens a vehicle window for it.
 * MouseDown asks the scene for a vehicle pick at the cursor, then looks the picked GUID up in each
 * company's fleet, and opens a VehicleWindow for every in-service match found.
 */
using System;
using System.Drawing;
using TTDotNet.Util;

using TTDotNet.Engine.Terrain;

using TTDotNet.Engine.ThreeDEngine;
using TTDotNet.Engine.GUI.Windows;
using TTDotNet.Engine.Companies;
using TTDotNet.Engine.Vehicles;

namespace TTDotNet.Engine.Create.Tools
{
    public class VehicleSelectTool : Tool
    {
        public VehicleSelectTool( Game game ) : base( game, ToolType.VehicleSelect ) { }

        public override void MouseDown( Point mouseLocation, GridPickData data )
        {
            ObjectInstance instance = Game.gameWorld.Scene.Pick( Game.myCamera,
                mouseLocation, ObjectType.Vehicle );

            // The pick is used only when it returned a non-empty GUID and the picked object really
            // is a vehicle.
            if ( instance.GUID != Guid.Empty && instance.Object.ObjectType == ObjectType.Vehicle )
            {

                Vehicles.Vehicle vehicle = null;

                // Each company's fleet is asked for the GUID, so the vehicle is found whichever
                // company owns it.
                foreach ( Company company in Game.gameWorld.Companies.Values )
                {
                    Fleet fleet = company.Fleet;
                    vehicle = fleet.GetVehicle( instance.GUID );

                    if ( vehicle != null && vehicle.IsInService )
                    {
                        this.OpenVehicleWindow( vehicle );
                    }
                }
            }
        }

        private void OpenVehicleWindow( Vehicle v )
        {
            // The window always opens at (150, 150); OpenNewWindow only queues it, and it appears
            // on the GUI manager's next Render.
            VehicleWindow window = new VehicleWindow( v,
                new PointF( 150, 150 ) );
            Game.newGUI.OpenNewWindow( window );
        }
    }
}
