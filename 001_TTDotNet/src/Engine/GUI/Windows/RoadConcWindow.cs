using System.Drawing;
using Microsoft.DirectX.Direct3D;
using TTDotNet.Engine.Create.Tools;
using TTDotNet.Engine.GUI.Buttons;
using TTDotNet.Engine.GUI.Windows.Road;

namespace TTDotNet.Engine.GUI.Windows
{
    /// <summary>
    /// The road construction window: Road and Tunnel switch their tools on and off, and the other
    /// three buttons open the road depot, bus station and landscaping windows.
    /// </summary>
    public class RoadConcWindow : Window
    {
        // 64 wide, so the Tunnel caption fits on its button.
        int bSize = 64;
        int cSize = 24;
        int border = 2;

        public RoadConcWindow(PointF screenLocation)
        {
            // Five buttons and six borders: 5 * 64 + 6 * 2 = 332 wide; title row, button row and
            // three borders: 24 + 64 + 6 = 94 high.
            int wSize = 5 * bSize + 6 * border;
            int hSize = cSize + bSize + 3 * border;

            SetScreenRectangle(new RectangleF(screenLocation, new SizeF(wSize, hSize)));

            int i = 0;
            windowControls[i++] = new Label(new RectangleF(new PointF(0, 0), new SizeF(wSize, hSize)), "",
                1f, Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/colours/dark_spring_green.jpg"), DrawTextFormat.Center | DrawTextFormat.VerticalCenter);
            windowControls[i++] = new CloseButton(new RectangleF(new PointF(border, border), new SizeF(cSize, cSize)),
                Game.textureCacher.LoadTexture("artwork/128/close.jpg"), Game.textureCacher.LoadTexture("artwork/128/closeDown.jpg"), this);
            windowControls[i++] = new TitleBar(new RectangleF(new PointF(cSize + 2 * border, border), new SizeF(wSize - (cSize + 3 * border), cSize)), "Road Construction", 14f, Color.White, "Arial",
                Game.textureCacher.LoadTexture("artwork/colours/ttdOrange.jpg"), this);

            // Road and Tunnel share a group, so turning one on turns the other off. Each Tag is
            // the tool its button switches.
            RadioGroup r = new RadioGroup();
            windowControls[i++] = r;

            int g = 0;
            RadioButton rb = new RadioButton(1, new RectangleF(new PointF(border, cSize + 2 * border), new SizeF(bSize, bSize)), "",
                1f, Color.Black, "Arial", false, true,
                Game.textureCacher.LoadTexture("artwork/128/Road.jpg"), Game.textureCacher.LoadTexture("artwork/128/Road_down.jpg"));
            rb.OnControl += new Control.ControlDelegate(SetRoadTool);
            rb.Tag = ToolType.Road;
            r.Add(g++, rb);
            rb = new RadioButton(1, new RectangleF(new PointF(2 * border + bSize, cSize + 2 * border), new SizeF(bSize, bSize)), "Tunnel",
                10f, Color.White, "Arial", false, true,
                Game.textureCacher.LoadTexture("artwork/128/Road.jpg"), Game.textureCacher.LoadTexture("artwork/128/Road_down.jpg"));
            rb.OnControl += new Control.ControlDelegate(SetRoadTool);
            rb.Tag = ToolType.RoadTunnel;
            r.Add(g++, rb);

            windowControls[i++] = new GameButton(new RectangleF(new PointF(3 * border + bSize * 2, cSize + 2 * border), new SizeF(bSize, bSize)), "",
                1f, Color.Black, "Arial",
                Game.textureCacher.LoadTexture("artwork/128/bus_depot.jpg"), Game.textureCacher.LoadTexture("artwork/128/bus_depot_down.jpg"));
            windowControls[i - 1].OnControl += new Control.ControlDelegate(OpenRoadDepotWindow);
            windowControls[i++] = new GameButton(new RectangleF(new PointF(4 * border + bSize * 3, cSize + 2 * border), new SizeF(bSize, bSize)), "",
                1f, Color.Black, "Arial",
                Game.textureCacher.LoadTexture("artwork/128/bus_station_n.png"), Game.textureCacher.LoadTexture("artwork/128/bus_station_n_down.png"));
            windowControls[i - 1].OnControl += new Control.ControlDelegate(OpenBusStationWindow);
            windowControls[i++] = new GameButton(new RectangleF(new PointF(5 * border + bSize * 4, cSize + 2 * border), new SizeF(bSize, bSize)), "",
                1f, Color.Black, "Arial",
                Game.textureCacher.LoadTexture("artwork/128/landscape_raise.jpg"), Game.textureCacher.LoadTexture("artwork/128/landscape_raise_down.jpg"));
            windowControls[i - 1].OnControl += new Control.ControlDelegate(OpenLandscapingWindow);
        }

        /// <summary>
        /// Selected turns the button's tool on; Deselected, or DeselectedByOther when the other
        /// button is chosen, turns it off.
        /// </summary>
        private void SetRoadTool(object data, object tag)
        {
            Game.toolbox.ChangeToolStatus((ToolType)tag, (ControlStateChange)data == ControlStateChange.Selected);
        }

        private void OpenRoadDepotWindow(object data, object tag)
        {
            Game.newGUI.OpenNewWindow(new BuildRoadDepotWindow(BelowThisWindow()));
        }

        private void OpenBusStationWindow(object data, object tag)
        {
            Game.newGUI.OpenNewWindow(new BuildBusStationWindow(BelowThisWindow()));
        }

        private void OpenLandscapingWindow(object data, object tag)
        {
            Game.newGUI.OpenNewWindow(new LandscapingWindow(BelowThisWindow()));
        }

        /// <summary>
        /// Where the windows opened from here appear: just under this window, wherever it was
        /// dragged to.
        /// </summary>
        private PointF BelowThisWindow()
        {
            return new PointF(screenRectangle.X, screenRectangle.Bottom + border);
        }

        public override void Close()
        {
            // Turns off the tools this window switches on, so none stays active once it is gone.
            Game.toolbox.ChangeToolStatus(ToolType.Road, false);
            Game.toolbox.ChangeToolStatus(ToolType.RoadTunnel, false);
            base.Close();
        }
    }
}
