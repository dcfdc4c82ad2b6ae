/*
 * Lets the player pick a station by clicking a map tile. MouseDown looks up the station on the
 * picked tile and keeps it as the current selection. When window mode is on, it opens a window for
 * that station and then clears the selection. Callers either read Selected after a click, or
 * switch OpenWindows on so that clicks open windows instead.
 */
using System.Drawing;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using TTDotNet.Engine.ThreeDEngine;
using TTDotNet.Util;
using TTDotNet.Engine.Vehicles;
using TTDotNet.Engine.GUI.Windows.Depot;
using TTDotNet.Engine.Stations;
using TTDotNet.Engine.GUI;
using TTDotNet.Engine.GUI.Windows.Depot.Vehicles;
using TTDotNet.Engine.GUI.Windows.Info;
using TTDotNet.Engine.Stations.Depot;
using TTDotNet.Engine.Exceptions;

namespace TTDotNet.Engine.Create.Tools
{
    public class StationSelectTool : Tool
    {
        /// <summary>
        /// The station found on the most recent click. It is null when the tile had none, when the
        /// tile was off the map, after Reset, or after a window was opened.
        /// </summary>
        private Station lastSelected;
        /// <summary>
        /// When true, MouseDown opens a window for the clicked station rather than leaving it
        /// selected.
        /// </summary>
        private bool openWindow;

        public StationSelectTool(Game game) : base(game, ToolType.StationSelect) { }

        public override void MouseDown(Point mouseLocation, GridPickData data)
        {
            Coordinate coord = data.Coord.Clone();
            try
            {
                // A tile outside the map throws CoordinateOutOfBoundsException. The catch below
                // treats that the same as a tile with no station.
                lastSelected = Game.gameWorld.Map.GetStationOnTile(coord.X, coord.Z);
            }
            catch (CoordinateOutOfBoundsException)
            {
                lastSelected = null;
            }

            if (openWindow && lastSelected != null)
            {
                if (lastSelected is Depot)
                {
                    // A road depot opens its depot window. Any other kind of depot falls through
                    // and opens nothing.
                    if (lastSelected is RoadDepot)
                    {
                        RoadDepotWindow rdp = new RoadDepotWindow(new PointF(200, 200), lastSelected as RoadDepot);
                        Game.newGUI.OpenNewWindow(rdp);
                    }
                }
                else
                {
                    StationInfoWindow siw = new StationInfoWindow(new PointF(200, 200), lastSelected);
                    Game.newGUI.OpenNewWindow(siw);
                }
                // Clearing the selection here means that in window mode Selected reads null once
                // the click has been handled.
                lastSelected = null;
            }
        }

        #region Accessors
        public bool OpenWindows { set { openWindow = value; } get { return openWindow; } }
        public Station Selected { get { return lastSelected; } }
        #endregion

        public void Reset()
        {
            lastSelected = null;
        }
    }
}
