/*
 * Places a bus station for the local player's company when the mouse goes down over a grid tile,
 * facing whatever rotation SetRotation last stored.
 */
using TTDotNet.Util;
using TTDotNet.Engine.ThreeDEngine;
using TTDotNet.Engine.Stations.Depot;
using TTDotNet.Engine.Stations;
using System.Windows.Forms;
using System.Drawing;

namespace TTDotNet.Engine.Create.Tools
{
	public class BusStationTool : Tool
	{
		RotateType rotType = RotateType.Invalid;

        public BusStationTool(Game game)
            : base(game, ToolType.BusStation)
		{}

		public override void MouseDown( Point mouseLocation, GridPickData data )
		{
			Coordinate coord = data.Coord.Clone();

            // An X of -1 marks a pick that hit no tile, so nothing is built.
            if (coord.X != -1)
			{
                BuildBusStation(coord);
			}
		}

        public void BuildBusStation(Coordinate coord)
        {
            BusStation newBusStation = new BusStation(game.World.GetCompany(game.PlayerNumber), "Coventry Lakeside", coord, rotType);
        }

        public void SetRotation( RotateType type )
		{
			rotType = type;
		}
	}
}
