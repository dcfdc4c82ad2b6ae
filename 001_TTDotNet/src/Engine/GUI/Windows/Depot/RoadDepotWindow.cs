/*
 * A depot window for a road depot. It holds a background, a close box, a title bar showing the
 * depot name, a three-row list of blank vehicle slots, and three buttons along the bottom. All
 * sizes come from the layout fields, so changing one of them moves every control that depends on
 * it. The New Vehicles button toggles a NewVehiclesWindow for this depot.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using TTDotNet.Engine.Stations.Depot;
using TTDotNet.Engine.GUI.Buttons;
using TTDotNet.Engine.Vehicles;

namespace TTDotNet.Engine.GUI.Windows.Depot
{
    public class RoadDepotWindow : Window
    {
        private RoadDepot depot;
        
        // The listbox of vehicles is on the major index of the windowControl array
        private int listboxNum;

        /// <summary>
        /// These are layout constants in pixels. cSize is the height of the close box, title bar
        /// and buttons, and border is the gap between controls.
        /// </summary>
        private int cSize = 24;
        private int border = 2;
        private int vehiclesPerRow = 5;
        private int vehicleRows = 3;
        private int vehicleWidth = 75;
        private int vehicleHeight = 25;
        private int binWidth = 60;

        public RoadDepotWindow(PointF screenLocation, RoadDepot depot)
        {
            this.depot = depot;

            // work out the main size of the window
            int width = vehiclesPerRow * vehicleWidth + (vehiclesPerRow + 3) * border + binWidth;
            // With the defaults, the width is 5*75 + 8*2 + 60 = 451 and the height is 48 + 75 + 20
            // = 143.
            int height = 2 * cSize + vehicleRows * vehicleHeight + (vehicleRows * 2 + 4) * border;
            SetScreenRectangle(new RectangleF(screenLocation, new SizeF(width, height)));

            // bg
            int i = 0;
            windowControls[i++] = new Label(new RectangleF(new PointF(0, 0), new SizeF(width, height)), "", 1, System.Drawing.Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/colours/dark_spring_green.jpg"), Microsoft.DirectX.Direct3D.DrawTextFormat.Center | Microsoft.DirectX.Direct3D.DrawTextFormat.VerticalCenter);
            
            // closebox
            windowControls[i++] = new CloseButton(new RectangleF(new PointF(border, border), new SizeF(cSize, cSize)),
                Game.textureCacher.LoadTexture("artwork/128/close.jpg"),
                Game.textureCacher.LoadTexture("artwork/128/closeDown.jpg"), this);

            // title bar
            windowControls[i++] = new TitleBar(new RectangleF(new PointF(cSize + 2 * border, border), new SizeF(width - (cSize + 3 * border), cSize)), depot.Name, 14, System.Drawing.Color.White, "Arial", Game.textureCacher.LoadTexture("artwork/colours/ttdOrange.jpg"), this);

            // list
            float listWidth = vehiclesPerRow * vehicleWidth + (vehiclesPerRow + border) + cSize;
            // Each row is 29 pixels high and the list is 87 pixels high, so exactly the 3 vehicle
            // rows are visible. The slider takes 18 pixels at the list's right edge.
            windowControls[i++] = new ListBox(new RectangleF(new PointF(border, cSize + 2*border), new SizeF(listWidth, vehicleRows * (2 * border + vehicleHeight))), 18, "", 1, Color.Black, "Arial", vehicleHeight + border*2, Game.textureCacher.LoadTexture("artwork/colours/black.jpg"));
            // The list's index in windowControls is kept because controls are added in order
            // through i.
            listboxNum = i - 1;
            ListBox list = (ListBox)windowControls[listboxNum];
            SetupItems(list);

            // new vehicle button
            float buttonWidth = (width - (cSize + 5 * border)) / 3;
            windowControls[i++] = new GameButton(new RectangleF(new PointF(border, height - cSize - border), new SizeF(buttonWidth, cSize)), "New Vehicles", 14, System.Drawing.Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/colours/ttdGrey.jpg"), Game.textureCacher.LoadTexture("artwork/colours/silver.jpg"));
            windowControls[i-1].OnControl += new Control.ControlDelegate(OpenRoadVehiclesWindow);

            // clone vehicle button
            windowControls[i++] = new GameButton(new RectangleF(new PointF(2*border + buttonWidth, height - cSize - border), new SizeF(buttonWidth, cSize)), "Clone Vehicle", 14, System.Drawing.Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/colours/ttdGrey.jpg"), Game.textureCacher.LoadTexture("artwork/colours/silver.jpg"));

            // locator button
            windowControls[i++] = new GameButton(new RectangleF(new PointF(3*border + 2 * buttonWidth, height - cSize - border), new SizeF(buttonWidth, cSize)), "Location", 14, System.Drawing.Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/colours/ttdGrey.jpg"), Game.textureCacher.LoadTexture("artwork/colours/silver.jpg"));
        }

        private void SetupItems(ListBox lb)
        {
            lb.MultiLine = true;

            for (int row = 0; row < vehicleRows; row++)
            {
                ListableItem item = lb.AddItem();
                for (int col = 0; col < vehiclesPerRow; col++)
                {
                    // The slot x position is (col+1)*border + col*vehicleWidth. For columns 0, 1
                    // and 2 that gives 2, 79 and 156, leaving a border-wide gap before each slot.
                    Label l = new Label(new RectangleF(new PointF((col + 1) * border + col * vehicleWidth, border), new SizeF(vehicleWidth, vehicleHeight)), "", 14, Color.White, "Arial", Game.textureCacher.LoadTexture("artwork/colours/ttdGrey.jpg"), Microsoft.DirectX.Direct3D.DrawTextFormat.Center);
                    item.AddControl(l);
                }
            }
        }

        private List<Control> GetBusItem(RoadVehicle vehicle)
        {
            return null;
        }

        private void OpenRoadVehiclesWindow(Object data, Object tag)
        {
            // This acts as a toggle. It creates and opens a fresh window when none is open, and
            // otherwise closes the open one.
            if (!Game.newGUI.IsOpen(vehcWindow) || vehcWindow == null)
            {
                // The new window is offset 200 pixels right and down from this window and is set
                // to the Bus vehicle type for this depot.
                vehcWindow = new TTDotNet.Engine.GUI.Windows.Depot.Vehicles.NewVehiclesWindow(new PointF(screenRectangle.X + 200, screenRectangle.Y + 200), VehicleType.Bus, depot);
                Game.newGUI.OpenNewWindow(vehcWindow);
            }
            else
            {
                if (Game.newGUI.IsOpen(vehcWindow))
                {
                    vehcWindow.Close();
                }
            }
        }

        private TTDotNet.Engine.GUI.Windows.Depot.Vehicles.NewVehiclesWindow vehcWindow;
    }
}
