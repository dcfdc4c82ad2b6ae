/*
 * Builds a fixed-layout window that follows one vehicle: a camera view of it on the left, a column
 * of six square buttons on the right and a clickable status bar along the bottom. The constructor
 * lays every control out from three constants and registers each one in the inherited
 * windowControls dictionary under consecutive integer keys. It also hooks handlers to the orders
 * button and the status bar. Each Update call moves the camera to trail the vehicle and copies the
 * vehicle's status text into the status bar, whose key is kept in a field for that purpose.
 */
using System;
using TTDotNet.Engine.GUI.Buttons;
using System.Drawing;
using TTDotNet.Engine.ThreeDEngine;
using TTDotNet.Engine.Vehicles;
using DX = Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Direct3D = Microsoft.DirectX.Direct3D;


namespace TTDotNet.Engine.GUI.Windows
{
    public class VehicleWindow : Window
    {
        /// <summary>
        /// Camera drawn by the view pane; created once in the constructor and repositioned on every
        /// Update.
        /// </summary>
        AJCamera vehcCam;
        Vehicle vehicle;
        /// <summary>
        /// Key of the status bar in windowControls, so Update can reach it directly.
        /// </summary>
        Int32 statusBar;

        public VehicleWindow(Vehicle vehc, PointF screenLocation)
            : base()
        {
            vehicle = vehc;

            int TitleBarHeight = 24;
            int BorderWidth = 2;
            int buttonHeight = 38;

            // Width is one button column plus 400 for the view; height fits two title-bar rows,
            // six stacked buttons and nine border gaps. With the constants above that is 438 by
            // 294.
            MinimumSize = new SizeF(buttonHeight + 400, 2 * TitleBarHeight + 6 * buttonHeight + 9 * BorderWidth);

            // Setup the size that will be available
            float WindowWidth = MinimumSize.Width + 1.0f;
            // The window opens one pixel larger than its minimum in each direction, 439 by 295.
            float WindowHeight = MinimumSize.Height + 1.0f;

            // Setup the screen location
            SetScreenRectangle(new RectangleF(screenLocation, new SizeF(WindowWidth, WindowHeight)));

            // Camera size matches the view pane: width less three borders and the button column,
            // height less four borders and the title and status rows, giving 395 by 239.
            vehcCam = new AJCamera(WindowWidth - 3 * BorderWidth - buttonHeight, WindowHeight - 4 * BorderWidth - TitleBarHeight * 2, true);
            vehcCam.Position = new DX.Vector3(3.0f, 0.5f, 3.0f);
            vehcCam.Update();
            vehcCam.FarClipPlane = 100.0f;


            // Running key for windowControls; each insertion uses i and then advances it, so i-1
            // afterwards is the key just used.
            Int32 i = 0;

            // Black background
            windowControls[i++] = new Label(new RectangleF(new PointF(0, 0), new SizeF(WindowWidth, WindowHeight)),
                "", 1.0f, Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/colours/black.jpg"),
                Direct3D.DrawTextFormat.Center | Direct3D.DrawTextFormat.VerticalCenter);

            
            // Close Button
            windowControls[i++] = new CloseButton(
                new RectangleF(new PointF(BorderWidth, BorderWidth), new SizeF(TitleBarHeight, TitleBarHeight)),
                Game.textureCacher.LoadTexture("artwork/128/close.jpg"), Game.textureCacher.LoadTexture("artwork/128/closeDown.jpg"), this);

            // Window Title
            windowControls[i++] = new TitleBar(
                new RectangleF(new PointF(TitleBarHeight + 2 * BorderWidth, BorderWidth), new SizeF(WindowWidth - (2 * TitleBarHeight + 4 * BorderWidth), TitleBarHeight)),
                vehc.Name, 15.0f, Color.White, "Arial", Game.textureCacher.LoadTexture("artwork/colours/ttdOrange.jpg"), this);

            // Keep the window above all others
            windowControls[i++] = new GameButton(new RectangleF(new PointF(WindowWidth - BorderWidth - TitleBarHeight, BorderWidth), new SizeF(TitleBarHeight, TitleBarHeight)), "", 1.0f,
                Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/128/pinUp.jpg"), Game.textureCacher.LoadTexture("artwork/128/pinDown.jpg"));

            // Viewpane
            windowControls[i++] = new ViewWindow(
                new RectangleF(new PointF(BorderWidth, TitleBarHeight + 2 * BorderWidth), new SizeF(WindowWidth - 3 * BorderWidth - buttonHeight, WindowHeight - 4 * BorderWidth - (TitleBarHeight * 2))),
                vehcCam);

            // "Look" Button - looks at the vehicle
            windowControls[i++] = new GameButton(
                new RectangleF(new PointF(WindowWidth - BorderWidth - buttonHeight, TitleBarHeight + 2 * BorderWidth), new SizeF(buttonHeight, buttonHeight)),
                "", 1.0f, Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/128/human_eye.jpg"), Game.textureCacher.LoadTexture("artwork/128/human_eye_down.jpg"));

            // "Depot" Button - goes to the nearest depot
            windowControls[i++] = new GameButton(
                new RectangleF(new PointF(WindowWidth - BorderWidth - buttonHeight, TitleBarHeight + 3 * BorderWidth + buttonHeight), new SizeF(buttonHeight, buttonHeight)),
                "", 1.0f, Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/128/bus_depot.jpg"), Game.textureCacher.LoadTexture("artwork/128/bus_depot_down.jpg"));

            // "Separation" Button - tells the vehicle not to remain so close to other vehicles
            windowControls[i++] = new GameButton(
                new RectangleF(new PointF(WindowWidth - BorderWidth - buttonHeight, TitleBarHeight + 4 * BorderWidth + buttonHeight * 2), new SizeF(buttonHeight, buttonHeight)),
                "", 1.0f, Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/128/traffic_lights_r.jpg"), Game.textureCacher.LoadTexture("artwork/128/traffic_lights_g.jpg"));

            // "Reverse" Button
            windowControls[i++] = new GameButton(
                new RectangleF(new PointF(WindowWidth - BorderWidth - buttonHeight, TitleBarHeight + 5 * BorderWidth + buttonHeight * 3), new SizeF(buttonHeight, buttonHeight)),
                "", 1.0f, Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/128/reverse.jpg"), Game.textureCacher.LoadTexture("artwork/128/reverse_down.jpg"));

            // "Orders" Button
            windowControls[i++] = new GameButton(
                new RectangleF(new PointF(WindowWidth - BorderWidth - buttonHeight, TitleBarHeight + 6 * BorderWidth + buttonHeight * 4), new SizeF(buttonHeight, buttonHeight)),
                "", 1.0f, Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/128/orders.jpg"), Game.textureCacher.LoadTexture("artwork/128/orders_down.jpg"));
            // Right-column buttons sit at x = 439 - 2 - 38 = 399 and step down by one button plus
            // one border; this fifth one starts at 24 + 12 + 152 = 188.
            windowControls[i-1].OnControl += new Control.ControlDelegate(CreateVehicleOrdersWindow);

            // "Info" Button - shows vehicle info
            windowControls[i++] = new GameButton(
                new RectangleF(new PointF(WindowWidth - BorderWidth - buttonHeight, TitleBarHeight + 7 * BorderWidth + buttonHeight * 5), new SizeF(buttonHeight, buttonHeight)),
                "", 1.0f, Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/128/vehicle_details.jpg"), Game.textureCacher.LoadTexture("artwork/128/vehicle_details_down.jpg"));

            // Status Bar
            windowControls[i++] = new GameButton(
                new RectangleF(new PointF(BorderWidth, WindowHeight - BorderWidth - TitleBarHeight), new SizeF(WindowWidth - 3 * BorderWidth - TitleBarHeight, TitleBarHeight)),
                "No Orders, 0mph", 14.0f, Color.LightBlue, "Arial", Game.textureCacher.LoadTexture("artwork/colours/grey.jpg"), Game.textureCacher.LoadTexture("artwork/colours/silver.jpg"));
            // Clicking the status bar toggles the vehicle between stopped and running.
            windowControls[i-1].OnControl += new Control.ControlDelegate(StatusBarClicked);
            // Recorded after the insertion so it names the status bar; the resize button added
            // next takes the following key.
            statusBar = i-1;

            // Resize button 
            windowControls[i++] = new ResizeButton(
                new RectangleF(new PointF(WindowWidth - TitleBarHeight - BorderWidth, WindowHeight - BorderWidth - TitleBarHeight), new SizeF(TitleBarHeight, TitleBarHeight)),
                Game.textureCacher.LoadTexture("artwork/128/resize_handle.jpg"), Game.textureCacher.LoadTexture("artwork/128/resize_handle_down.jpg"), this);
        }

        /// <summary>
        /// Opens a new orders window for this vehicle at a fixed screen point, regardless of where
        /// this window is; data and tag are not used.
        /// </summary>
        private void CreateVehicleOrdersWindow(object data, object tag)
        {
            OrdersWindow win = new OrdersWindow(vehicle, new PointF(700.0f, 700.0f));
            Game.newGUI.OpenNewWindow(win);
        }

        /// <summary>
        /// Flips the vehicle's stopped flag; the status bar shows whatever text the vehicle reports
        /// on the next Update.
        /// </summary>
        private void StatusBarClicked(object data, object tag)
        {
            vehicle.IsStopped = !vehicle.IsStopped;
        }

        /// <summary>
        /// Places the camera 1.5 units back along both X and Z and 1.5 above the vehicle, aimed at
        /// the vehicle, so it always views from the same diagonal. For a vehicle at (10, 0.2, 5)
        /// the camera sits at (8.5, 1.7, 3.5).
        /// </summary>
        public override void Update()
        {
            vehcCam.Position = new DX.Vector3(vehicle.Location.X - 1.5f, 1.5f + vehicle.Location.Y, vehicle.Location.Z - 1.5f);
            vehcCam.LookAt = new DX.Vector3(vehicle.Location.X, 0 + vehicle.Location.Y, vehicle.Location.Z); 
            vehcCam.Update();

            // The text is replaced on every call, so a change to the vehicle's status text appears
            // by the next Update.
            windowControls[statusBar].Text = vehicle.StatusText;
        }

        /// <summary>
        /// The same camera instance the view pane draws from.
        /// </summary>
        public AJCamera Camera
        {
            get
            {
                return vehcCam;
            }
        }
    }
}
