/*
 * A window offering four bus station orientations as a 2x2 group of radio buttons. Each button
 * carries a RotateType tag and shares one handler: selecting a button hands that rotation to the
 * toolbox's BusStationTool and then enables the tool, while deselecting a button or closing the
 * window disables it. The buttons run clockwise: north top-left, east top-right, south
 * bottom-right, west bottom-left.
 */
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using TTDotNet.Engine.GUI.Buttons;
using TTDotNet.Engine.GUI.Windows;
using TTDotNet.Engine.Create.Actions;
using TTDotNet.Engine.Networks;
using TTDotNet.Engine.Create.Tools;
using TTDotNet.Util;

namespace TTDotNet.Engine.GUI.Windows.Road
{
	public class BuildBusStationWindow : Window	
	{
		/// <summary>
		/// Side length of each orientation button, in pixels.
		/// </summary>
		private int bSize = 96;
        /// <summary>
        /// Side of the square close button and height of the title row.
        /// </summary>
        private int cSize = 24;
        /// <summary>
        /// Gap between controls and between the controls and the window edge.
        /// </summary>
        private int border = 2;
		public BuildBusStationWindow(PointF screenLocation)
        {
            // With bSize 96, cSize 24 and border 2 the window is 198 wide and 222 tall, leaving
            // room for a 2x2 grid of buttons under the title row.
            int width = 2 * bSize + 3 * border, height = cSize + 2 * bSize + 3 * border;
            SetScreenRectangle(new RectangleF(screenLocation, new SizeF(width, height)));

            int j = 0;
            // A label spanning the whole window serves as its textured background.
            windowControls[j++] = new Label(new RectangleF(new PointF(0,0),new SizeF(width,height))
                ,"", 1f, Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/colours/dark_spring_green.jpg"),
                DrawTextFormat.Center | DrawTextFormat.VerticalCenter);
            windowControls[j++] = new CloseButton(new RectangleF(new PointF(border, border),new SizeF(cSize,cSize)), 
                Game.textureCacher.LoadTexture("artwork/128/close.jpg"),Game.textureCacher.LoadTexture("artwork/128/closeDown.jpg"), this);
            // The title bar starts past the close button at x = 24 + 4 = 28 and is 198 - 30 = 168
            // wide, so it ends 2 pixels short of the right edge.
            windowControls[j++] = new TitleBar(new RectangleF(new PointF(cSize + 2 * border, border), new SizeF(width - (cSize + 3 * border),cSize)),
                "Bus Station Orientation", 13f, Color.White, "Arial", Game.textureCacher.LoadTexture("artwork/colours/ttdOrange.jpg"), this);

            RadioGroup radioGroup = new RadioGroup();
            windowControls[j++] = radioGroup;
            
            int i = 0;
            // Button columns sit at x = 2 and x = 100, and rows at y = 28 and y = 126, each 2
            // pixels from the title row or the neighbouring button.
            RadioButton rButton1 = new RadioButton(1, new RectangleF(new PointF(border, cSize + 2 * border), new SizeF(bSize, bSize)), "", 1f, Color.Black, "Arial", false, true, 
                        Game.textureCacher.LoadTexture("artwork/128/bus_station_n.png"),
                        Game.textureCacher.LoadTexture("artwork/128/bus_station_n_down.png"));
            rButton1.OnControl += new Control.ControlDelegate(BuildBusStation);
            // BuildBusStation casts its tag argument back to RotateType, so each button's Tag must
            // be a RotateType.
            rButton1.Tag = RotateType.Zero;
            radioGroup.Add(i++,rButton1);

            RadioButton rButton2 = new RadioButton(1, new RectangleF(new PointF(2 * border + bSize, cSize + 2 * border), new SizeF(bSize, bSize)), "", 1f, Color.Black, "Arial", false, true, 
                Game.textureCacher.LoadTexture("artwork/128/bus_station_e.png"),
                Game.textureCacher.LoadTexture("artwork/128/bus_station_e_down.png"));
            rButton2.OnControl += new Control.ControlDelegate(BuildBusStation);
            rButton2.Tag = RotateType.Ninety;
            radioGroup.Add(i++,rButton2);

            RadioButton rButton3 = new RadioButton(1, new RectangleF(new PointF(2 * border + bSize, cSize + 3 * border + bSize), new SizeF(bSize, bSize)), "", 1f, Color.Black, "Arial", false, true, 
                Game.textureCacher.LoadTexture("artwork/128/bus_station_s.png"),
                Game.textureCacher.LoadTexture("artwork/128/bus_station_s_down.png"));
            rButton3.OnControl += new Control.ControlDelegate(BuildBusStation);
            rButton3.Tag = RotateType.OneEighty;
            radioGroup.Add(i++,rButton3);

            RadioButton rButton4 = new RadioButton(1, new RectangleF(new PointF(border, cSize + 3 * border + bSize), new SizeF(bSize, bSize)), "", 1f, Color.Black, "Arial", false, true, 
                Game.textureCacher.LoadTexture("artwork/128/bus_station_w.png"),
                Game.textureCacher.LoadTexture("artwork/128/bus_station_w_down.png"));
            rButton4.OnControl += new Control.ControlDelegate(BuildBusStation);
            rButton4.Tag = RotateType.TwoSeventy;
            radioGroup.Add(i++,rButton4);
        }

        /// <summary>
        /// data must be a ControlStateChange. The rotation is set before the tool is enabled, so
        /// the tool becomes active with the chosen orientation. Other state changes are ignored.
        /// </summary>
        private void BuildBusStation(object data, object tag)
        {
            ControlStateChange stateChange = (ControlStateChange)data;
            if(stateChange == ControlStateChange.Selected)
            {
                RotateType rotType = (RotateType)tag;
                (Game.toolbox.GetTool(ToolType.BusStation) as BusStationTool).SetRotation(rotType);
                Game.toolbox.ChangeToolStatus(ToolType.BusStation, true);
            } 
            else if(stateChange == ControlStateChange.Deselected)
            {
                Game.toolbox.ChangeToolStatus(ToolType.BusStation, false);
            }
        }

		/// <summary>
		/// Disables the tool before base.Close, so the bus station tool does not stay active after
		/// the window goes away.
		/// </summary>
		public override void Close()
        {
            Game.toolbox.ChangeToolStatus(ToolType.BusStation, false);
            base.Close();
        }
	}
}
