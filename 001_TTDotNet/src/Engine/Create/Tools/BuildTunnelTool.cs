/*
 * Lets the player trace a tunnel. When the picked tile's slope type is FlatSlope, its corner
 * heights choose a straight direction, and the trace walks tiles that way until it reaches the far
 * side, then highlights the line. A click turns the traced ends into a tunnel. MouseMove fills
 * hightlightedSides and tunnelHeight, and MouseDown only reads them, so a click acts on whatever
 * the latest mouse move left behind. A failed trace empties the list, which makes the next click
 * do nothing.
 */
using System.Drawing;
using TTDotNet.Util;
using System;
using TTDotNet.Engine.ThreeDEngine;
using System.Collections.Generic;

namespace TTDotNet.Engine.Create.Tools
{
    public class BuildTunnelTool : Tool
    {
        /// <summary>
        /// Tiles of the current trace in order, with the entrance first and the exit last; empty
        /// when no tunnel has been traced.
        /// </summary>
        List<Coordinate> hightlightedSides = new List<Coordinate>();
        /// <summary>
        /// Height given to both tunnel ends; -1 until a trace succeeds, then kept from the last
        /// success.
        /// </summary>
        int tunnelHeight = -1;

        public BuildTunnelTool(Game game)
            : base(game, ToolType.RoadTunnel)
        {
        }

        public override void OnDeactivated()
        {
        }

        public override void MouseMove(Point mouseLocation, GridPickData data)
        {
            // Previous highlights are removed first, so an old trace does not stay lit after the
            // mouse moves on.
            foreach (Coordinate coord in hightlightedSides)
                Game.gameWorld.Map.UpdateHighlight(coord.X, coord.Z, HighlightType.NoHighlight, RotateType.Zero);
            hightlightedSides.Clear();

            Coordinate highlightStart = data.Coord;
            int xAdjust = 0, zAdjust = 0;
            
            if (!highlightStart.IsInvalid)
            {
                SlopeType slopeSelect = Game.gameWorld.Map.GetTileSlopeType(highlightStart.X, highlightStart.Z);
                if (slopeSelect == SlopeType.FlatSlope)
                {
                    int NE = Game.gameWorld.Map.GetCornerHeight(highlightStart.X, highlightStart.Z, Direction.NE);
                    int SE = Game.gameWorld.Map.GetCornerHeight(highlightStart.X, highlightStart.Z, Direction.SE);
                    int SW = Game.gameWorld.Map.GetCornerHeight(highlightStart.X, highlightStart.Z, Direction.SW);
                    int NW = Game.gameWorld.Map.GetCornerHeight(highlightStart.X, highlightStart.Z, Direction.NW);

                    // Two equal corners that are higher than the opposite side pick the step along
                    // X or Z. For example, NE = SE = 4 and SW = 2 give xAdjust = +1. If no case
                    // matches, both adjustments stay 0.
                    if ((NE == SE) && NE > SW)
                        xAdjust = +1;
                    else if ((SE == SW) && SE > NW)
                        zAdjust = -1;
                    else if ((SW == NW) && SW > NE)
                        xAdjust = -1;
                    else if ((NW == NE) && NW > SW)
                        zAdjust = +1;

                    // max is the entrance's highest corner; corners 4, 4, 2, 2 give max = 4 and,
                    // on success, tunnelHeight = 2.
                    int max = Math.Max(Math.Max(NE, SE), Math.Max(SW, NW));
                    bool success = false;
                    hightlightedSides.Add(highlightStart);
                    highlightStart.X += xAdjust;
                    highlightStart.Z += zAdjust;
                    // Steps one tile at a time while the ground's lowest point stays at or above
                    // max. The first tile dipping below max ends the walk, and it succeeds only if
                    // that tile's slope type is FlatSlope. Reaching an invalid coordinate ends the
                    // walk without success.
                    while (!highlightStart.IsInvalid)
                    {
                        hightlightedSides.Add(highlightStart);
                        int minHeight = Game.gameWorld.Map.GetTileMinHeight(highlightStart.X, highlightStart.Z);
                        if (minHeight < max)
                        {
                            SlopeType slopeType = Game.gameWorld.Map.GetTileSlopeType(highlightStart.X, highlightStart.Z);
                            if (slopeType == SlopeType.FlatSlope)
                            {
                                success = true;
                                break;
                            }
                            else
                                break;
                        }
                        else
                        {
                            highlightStart.X += xAdjust;
                            highlightStart.Z += zAdjust;
                        }
                    }

                    // Only a successful trace is shown; on failure the list is emptied so
                    // MouseDown ignores it.
                    if (success)
                    {
                        foreach (Coordinate coord in hightlightedSides)
                            Game.gameWorld.Map.UpdateHighlight(coord.X, coord.Z, HighlightType.Full, RotateType.Zero);
                        tunnelHeight = max-2;
                    }
                    else
                        hightlightedSides.Clear();
                }
            }
        }

        public override void MouseDown(Point mouseLocation, GridPickData data)
        {
            // Two or more entries mean an entrance and exit were traced. The first and last
            // entries become the tunnel ends, and their grid tiles are toggled off before the
            // tunnel is added at tunnelHeight.
            if (hightlightedSides.Count >= 2)
            {
                int last = hightlightedSides.Count;
                Game.gameWorld.Map.Grid.ToggleTileOff(hightlightedSides[0].X, hightlightedSides[0].Z);
                Game.gameWorld.Map.Grid.ToggleTileOff(hightlightedSides[last - 1].X, hightlightedSides[last - 1].Z);
                Game.gameWorld.RoadNetwork.AddTunnel(new DDDCoordinate(hightlightedSides[0].X, tunnelHeight, hightlightedSides[0].Z),
                    new DDDCoordinate(hightlightedSides[last-1].X, tunnelHeight, hightlightedSides[last-1].Z));
            }
        }
    }
}
