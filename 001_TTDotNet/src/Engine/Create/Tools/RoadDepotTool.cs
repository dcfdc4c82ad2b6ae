/*
 * Builds a road depot by mouse drag: the press stores the tile, and the release picks a facing
 * from the drag direction, builds on the pressed tile at its height, then clears the stored tile.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TTDotNet.Util;
using TTDotNet.Engine;
using TTDotNet.Engine.Stations.Depot;
using TTDotNet.Engine.ThreeDEngine;

namespace TTDotNet.Engine.Create.Tools
{
	public class RoadDepotTool : Tool
	{
		RotateType rotType = RotateType.Invalid;
		Coordinate downOn;

		public RoadDepotTool( Game game )
			: base( game, ToolType.RoadDepot )
		{}

		public override void MouseDown( Point mouseLocation, GridPickData data )
		{
			downOn = data.Coord;
		}

		public override void MouseUp( Point mouseLocation, GridPickData data )
		{
			// Building requires a valid pressed tile, a straight drag onto another tile and a
			// release over a tile; the assignment replaces any rotation from SetRotation.
			if ( !downOn.IsInvalid
				&& ( rotType = GetRotateType( downOn, data.Coord ) ) != RotateType.Invalid
				&& data.Coord.X != -1 )
			{
				int height = Game.gameWorld.Map.GetTile( downOn ).Height;
				DDDCoordinate coord = new DDDCoordinate( downOn, height );
				
				BuildRoadDepot( coord );
			}

			downOn = Coordinate.Invalid;
		}
		
		public void BuildRoadDepot( DDDCoordinate coord )
		{
			RoadDepot newRoadDepot = new RoadDepot( game.World.GetCompany( game.PlayerNumber ), "Road Depot A", new Coordinate( coord.X, coord.Z ), rotType );
		}

		/// <summary>
		/// Example: dragging from (3,5) to (3,8) gives Zero and from (3,5) to (6,5) gives Ninety;
		/// same-tile or diagonal drags give Invalid.
		/// </summary>
		public RotateType GetRotateType( Coordinate from, Coordinate to )
		{
			if ( from.Equals( to ) )
				return RotateType.Invalid;

			if ( from.X != to.X && from.Z != to.Z )
				return RotateType.Invalid;

			if ( from.X == to.X )
			{
				if ( from.Z < to.Z )
				{
					return RotateType.Zero;
				}
				else
				{
					return RotateType.OneEighty;
				}
			}
			else
			{
				if ( from.X < to.X )
				{
					return RotateType.Ninety;
				}
				else
				{
					return RotateType.TwoSeventy;
				}
			}
		}

		public void SetRotation( RotateType type )
		{
			rotType = type;
		}
	}
}
