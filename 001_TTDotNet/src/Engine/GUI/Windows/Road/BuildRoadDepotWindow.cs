/*
 * Builds a small window for choosing which way a road depot faces, and ties that choice to the
 * road depot tool in the game toolbox. The constructor lays out a background label, a close
 * button, a title bar and a radio group of four orientation buttons, each tagged with a
 * RotateType. Selecting a button passes its tag to the RoadDepotTool and switches the tool on.
 * Deselecting it, or closing the window, switches the tool off.
 */
using System.Drawing;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using TTDotNet.Engine.GUI;
using TTDotNet.Engine.GUI.Windows;
using TTDotNet.Engine.GUI.Buttons;
using TTDotNet.Engine.Create;
using TTDotNet.Engine.Create.Tools;
using TTDotNet.Util;

namespace TTDotNet.Engine.GUI.Windows.Road
{
    public class BuildRoadDepotWindow : Window
    {
        /// <summary>
        /// bSize is the side of each square orientation button, cSize the height of the close
        /// button and title bar, and border the gap in pixels around and between controls.
        /// </summary>
        int bSize = 96;
        int cSize = 24;
        int border = 2;

        public BuildRoadDepotWindow(PointF screenLocation)
        {

            // Two buttons across with three gaps makes 2*96+3*2 = 198 wide. The height adds the
            // 24-pixel title row to two button rows with three gaps: 24+192+6 = 222.
            int width = 2 * bSize + 3 * border;
            int height = cSize + (2 * bSize) + (3 * border);

            SetScreenRectangle(new RectangleF(screenLocation, new SizeF(width, height)));

            // i is the next free slot in the inherited windowControls array, and each control
            // added here takes the next index.
            int i = 0;

            // Window
            windowControls[i++] = new Label(new RectangleF(new PointF(0, 0), new SizeF(width, height)), "", 1f, Color.Black, "Arial", Game.textureCacher.LoadTexture("artwork/colours/dark_spring_green.jpg"), DrawTextFormat.Center | DrawTextFormat.VerticalCenter);
            // Closebutton
            windowControls[i++] = new CloseButton(new RectangleF(new PointF(border, border), new SizeF(cSize, cSize)), Game.textureCacher.LoadTexture("artwork/128/close.jpg"), Game.textureCacher.LoadTexture("artwork/128/closeDown.jpg"), this);
            //titlebar
            windowControls[i++] = new TitleBar(new RectangleF(new PointF(cSize + 2*border, border), new SizeF(width - (cSize + 3*border), cSize)), "Road Depot Orientation", 13, Color.White, "Arial", Game.textureCacher.LoadTexture("artwork/colours/ttdOrange.jpg"), this);

            // The group takes a single window slot. The four buttons go into the group, keyed 0 to
            // 3 by j, not into windowControls.
            RadioGroup orientationGroup = new RadioGroup();
            windowControls[i++] = orientationGroup;
            // The buttons form a 2x2 grid: north at top-left (2, 28), east at top-right (100, 28),
            // south at bottom-right (100, 126) and west at bottom-left (2, 126).
            int j = 0;
            // North
            RadioButton tn = new RadioButton(1, new RectangleF(new PointF(border, cSize + 2 * border), new SizeF(bSize, bSize)), "", 1f, Color.Black, "Arial", false, true, Game.textureCacher.LoadTexture("artwork/128/bus_station_n.png"), Game.textureCacher.LoadTexture("artwork/128/bus_station_n_down.png"));
            tn.OnControl += new TTDotNet.Engine.GUI.Control.ControlDelegate(BuildRoadDepot);
            // BuildRoadDepot casts the Tag back to RotateType, so every orientation button's tag
            // must be a RotateType.
            tn.Tag = RotateType.Zero;
            orientationGroup.Add(j++, tn);
            // East
            RadioButton te = new RadioButton(1, new RectangleF(new PointF(2 * border + bSize, cSize + 2 * border), new SizeF(bSize, bSize)), "", 1f, Color.Black, "Arial", false, true, Game.textureCacher.LoadTexture("artwork/128/bus_station_e.png"), Game.textureCacher.LoadTexture("artwork/128/bus_station_e_down.png"));
            te.OnControl += new TTDotNet.Engine.GUI.Control.ControlDelegate(BuildRoadDepot);
            te.Tag = RotateType.Ninety;
            orientationGroup.Add(j++, te);
            // South
            RadioButton ts = new RadioButton(1, new RectangleF(new PointF(2 * border + bSize, cSize + 3 * border + bSize), new SizeF(bSize, bSize)), "", 1f, Color.Black, "Arial", false, true, Game.textureCacher.LoadTexture("artwork/128/bus_station_s.png"), Game.textureCacher.LoadTexture("artwork/128/bus_station_s_down.png"));
            ts.OnControl += new TTDotNet.Engine.GUI.Control.ControlDelegate(BuildRoadDepot);
            ts.Tag = RotateType.OneEighty;
            orientationGroup.Add(j++, ts);
            // West
            RadioButton tw = new RadioButton(1, new RectangleF(new PointF(border, cSize + 3 * border + bSize), new SizeF(bSize, bSize)), "", 1f, Color.Black, "Arial", false, true, Game.textureCacher.LoadTexture("artwork/128/bus_station_w.png"), Game.textureCacher.LoadTexture("artwork/128/bus_station_w_down.png"));
            tw.OnControl += new TTDotNet.Engine.GUI.Control.ControlDelegate(BuildRoadDepot);
            tw.Tag = RotateType.TwoSeventy;
            orientationGroup.Add(j++, tw);

        }

        /// <summary>
        /// Shared handler for all four buttons: data is the ControlStateChange and tag is the
        /// button's RotateType. On Selected it sets the depot tool's rotation before switching the
        /// tool on, so the tool builds with the chosen facing. On Deselected it only switches the
        /// tool off, and any other state is ignored.
        /// </summary>
        private void BuildRoadDepot(object data, object tag)
        {
            ControlStateChange cData = (ControlStateChange)data;

            if (cData == ControlStateChange.Selected)
            {
                RotateType rType = (RotateType)tag;

                ((RoadDepotTool)Game.toolbox.GetTool(ToolType.RoadDepot)).SetRotation(rType);
                Game.toolbox.ChangeToolStatus(ToolType.RoadDepot, true);

            }
            else if (cData == ControlStateChange.Deselected)
            {

                Game.toolbox.ChangeToolStatus(ToolType.RoadDepot, false);

            }

        }

        /// <summary>
        /// Switches the depot tool off before the base close, so the tool does not stay active once
        /// the window that controls it is gone.
        /// </summary>
        public override void Close()
        {
            Game.toolbox.ChangeToolStatus(ToolType.RoadDepot, false);

            base.Close();
        }

    }
}
