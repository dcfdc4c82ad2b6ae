/*
 * Lets the player drag out a straight road between two tile sides, and previews it while dragging.
 * MouseDown records the tile, height and side under the cursor as the drag start. While a drag is
 * in progress, MouseMove clears the old preview and highlights every tile of the path that
 * GetRoadStrip walks. MouseUp walks the same path and checks each tile's slope with
 * CheckRoadBuild; only if every tile passes does it add the road to the road network and restyle
 * the tiles. The drag start is state shared by the three handlers, and MouseUp clears it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using TTDotNet.Util;
using TTDotNet.Engine.Networks;
using TTDotNet.Engine.ThreeDEngine;
using TTDotNet.Engine.Terrain;

namespace TTDotNet.Engine.Create.Tools {
    public class BuildRoadTool : Tool {
        /// <summary>
        /// Start tile and height of the current drag; the constructor and MouseUp set -1
        /// coordinates here to mean no drag.
        /// </summary>
        private DDDCoordinate dragStart;
        /// <summary>
        /// Side picked on mouse down; it decides which axis the road may run along.
        /// </summary>
        private RotateType dragStartSide;
        /// <summary>
        /// Tile that got the hover highlight on the last move, kept so the next move or
        /// deactivation can remove it.
        /// </summary>
        private Coordinate highlighted = Coordinate.Invalid;
        /// <summary>
        /// Tiles and sides of the last previewed path, kept so the next MouseMove can clear them
        /// before drawing the new one.
        /// </summary>
        private List<CoordSide> hightlightedSides = new List<CoordSide>();

        public BuildRoadTool(Game game)
            : base(game, ToolType.Road) {
            this.toolType = ToolType.Road;
            this.dragStart = new DDDCoordinate(-1, -1, -1);
            this.dragStartSide = RotateType.Invalid;
        }

        public override void OnDeactivated() {
            if (!this.highlighted.IsInvalid) Game.gameWorld.Map.UpdateHighlight(highlighted.X, highlighted.Z, HighlightType.NoHighlight, RotateType.Zero);
        }

        public override void MouseMove(Point mouseLocation, GridPickData data) {
            // Remove previous highlights
            foreach (CoordSide cs in this.hightlightedSides) {
                Game.gameWorld.Map.UpdateHighlight(cs.Coordinate.X, cs.Coordinate.Z, HighlightType.NoHighlight, RotateType.Zero);
            }

            if (!highlighted.IsInvalid) Game.gameWorld.Map.UpdateHighlight(highlighted.X, highlighted.Z, HighlightType.NoHighlight, RotateType.Zero);

            // Add new highlight
            if (!data.Coord.IsInvalid) {
                Game.gameWorld.Map.UpdateHighlight(data.Coord.X, data.Coord.Z, HighlightType.Half, data.TileSide);
            }
            highlighted.X = data.Coord.X;
            highlighted.Z = data.Coord.Z;

            // Add highlight for possible road path
            try {
                if (!this.dragStart.IsInvalid && !data.Coord.IsInvalid) {
                    // The hovered end takes the terrain height of its tile; a side pair that
                    // cannot form a straight road yields an empty strip, so nothing is
                    // highlighted.
                    RoadStrip path = this.GetRoadStrip(this.dragStart, this.dragStartSide, new DDDCoordinate(data.Coord.X, Game.gameWorld.Map.GetTileHeight(data.Coord), data.Coord.Z), data.TileSide);
                    List<CoordSide> coordsides = new List<CoordSide>();

                    RotateType previousSide = path.start;
                    DDDCoordinate previousCoord = new DDDCoordinate(-1, -1, -1);
                    foreach (DDDCoordinate c in path.coords) {
                        // The walk lists a tile twice in a row when the road crosses it from one
                        // side to the other, so a repeated tile is shown fully covered; a single
                        // entry only covers the half on its side.
                        if (previousCoord.Equals(c)) Game.gameWorld.Map.UpdateHighlight(c.X, c.Z, HighlightType.Full, RotateType.Zero);
                        else Game.gameWorld.Map.UpdateHighlight(c.X, c.Z, HighlightType.Half, previousSide);
                        coordsides.Add(new CoordSide(c, previousSide));
                        // Sides alternate per entry, matching the side flip GetRoadStrip makes on
                        // each step.
                        previousSide = (RotateType)(((int)previousSide + 2) % 4);
                        previousCoord = c;
                    }
                    // The list is replaced only when a path was computed; otherwise the old list
                    // stays and is cleared again on the next move.
                    this.hightlightedSides = coordsides;
                }
            } catch (Exception) {
            }
        }

        public override void MouseDown(Point mouseLocation, GridPickData data) {
            if (!Game.paused) {
                // An X of -1 marks a pick that missed the map.
                if (data.Coord.X != -1) {
                    int x = data.Coord.X;
                    int z = data.Coord.Z;
                    Tile tile = Game.gameWorld.Map.GetTile(data.Coord);
                    // The start height is read from the map rather than from the pick data.
                    DDDCoordinate c = new DDDCoordinate(tile.Coordinate, Game.gameWorld.Map.GetTileHeight(x, z));
                    this.dragStart = c;
                    this.dragStartSide = data.TileSide;
                }
            }
        }

        public override void MouseUp(Point mouseLocation, GridPickData data) {
            if (!Game.paused) {
                if (data.Coord.X != -1 && !this.dragStart.IsInvalid) {
                    DDDCoordinate coordTo = new DDDCoordinate(data.Coord, Game.gameWorld.Map.GetTileHeight(data.Coord));
                    RotateType finish = data.TileSide;

                    RoadStrip path = this.GetRoadStrip(this.dragStart, this.dragStartSide, coordTo, finish);

                    bool buildRoad = true;
                    // An empty strip means the sides or direction were rejected, so nothing is
                    // built.
                    if (path.coords.Count != 0) {
                        RotateType previousSide = path.start;
                        foreach (DDDCoordinate c in path.coords) {
                            // A single tile that is not flat cancels the whole road.
                            if (!this.CheckRoadBuild(c, previousSide)) {
                                buildRoad = false;
                                break;
                            }
                            previousSide = (RotateType)(((int)previousSide + 2) % 4);
                        }
                    } else {
                        buildRoad = false;
                    }

                    // Add road
                    if (buildRoad) {
                        // The network is updated first because the texture and rotation below are
                        // read back from it for each tile; a tile listed twice is simply updated
                        // twice.
                        Game.gameWorld.RoadNetwork.AddRoad(path);
                        // Update map
                        foreach (DDDCoordinate c in path.coords) {
                            Tile tile = Game.gameWorld.Map.GetTile(c);
                            tile.LandType = LandType.Road;
                            tile.Texture = Game.texLoader.GetTexture(Game.gameWorld.RoadNetwork.GetRoadType(c));
                            tile.RotateType = Game.gameWorld.RoadNetwork.GetRotateType(c);
                            Game.gameWorld.Map.Grid.UpdateTile(tile);
                        }
                    }
                }

                // Reset drag
                this.dragStart.X = -1;
            }
        }

        /// <summary>
        /// Walks from the start tile toward the end along one axis, adding the current tile each
        /// time it is visited on a side, and stepping to the next tile only when the current side
        /// faces the travel direction; every step flips the side by +2 mod 4. Example, assuming +2
        /// turns Ninety into TwoSeventy: from x=5 side Ninety to x=7 side TwoSeventy gives 5, 6, 6,
        /// 7. The same tile with equal start and finish sides gives just that tile.
        /// </summary>
        private RoadStrip GetRoadStrip(DDDCoordinate coordFrom, RotateType startSide, DDDCoordinate coordTo, RotateType finishSide) {
            if (startSide == RotateType.Invalid || finishSide == RotateType.Invalid) return new RoadStrip(new List<DDDCoordinate>(), RotateType.Invalid);
            if (coordFrom == null || coordTo == null) return new RoadStrip(new List<DDDCoordinate>(), RotateType.Invalid);
            // Start and finish sides must differ by an even amount; a perpendicular pair is
            // rejected.
            if ((Math.Abs((int)finishSide - (int)startSide)) % 2 != 0) return new RoadStrip(new List<DDDCoordinate>(), RotateType.Invalid);

            List<DDDCoordinate> coords = new List<DDDCoordinate>(); // all intermediate coords between startXYZ and finishXYZ

            // current side
            RotateType direction = startSide;

            // position
            int x = coordFrom.X;
            int z = coordFrom.Z;

            int dx = 0;
            int dz = 0;
            // dx and dz hold the sign of travel on each axis, 0 when that axis does not change.
            if (coordFrom.X < coordTo.X) dx = 1;
            else if (coordFrom.X > coordTo.X) dx = -1;
            if (coordFrom.Z < coordTo.Z) dz = 1;
            else if (coordFrom.Z > coordTo.Z) dz = -1;

            // invalid direction for x
            if (!(dx == 0 || (startSide == RotateType.Ninety || startSide == RotateType.TwoSeventy))) {
                return new RoadStrip(new List<DDDCoordinate>(), RotateType.Invalid);
            }
            // invalid direction for z
            if (!(dz == 0 || (startSide == RotateType.Zero || startSide == RotateType.OneEighty))) {
                return new RoadStrip(new List<DDDCoordinate>(), RotateType.Invalid);
            }

            // only straight roads
            if (!(dx == 0 || dz == 0)) return new RoadStrip(new List<DDDCoordinate>(), RotateType.Invalid);

            // walk until at finish
            while (!(x == coordTo.X && z == coordTo.Z && direction == finishSide)) {
                // Add coordinate
                coords.Add(new DDDCoordinate(x, Game.gameWorld.Map.GetTileHeight(x, z), z));

                // Update coordinate
                if (dx == 1 && direction == RotateType.Ninety) x++;
                if (dx == -1 && direction == RotateType.TwoSeventy) x--;
                if (dz == 1 && direction == RotateType.Zero) z++;
                if (dz == -1 && direction == RotateType.OneEighty) z--;

                // Update direction
                direction = (RotateType)(((int)direction + 2) % 4);
            }

            // The end tile keeps the height passed by the caller, while every earlier tile reads
            // its height from the map.
            coords.Add(new DDDCoordinate(coordTo.X, coordTo.Y, coordTo.Z));
            // The strip carries the start side so callers can replay the alternating sides along
            // its coordinates.
            return new RoadStrip(coords, startSide);
        }

        /// <summary>
        /// Allows a road only where the tile's slope is Flat or FlatSlope.
        /// </summary>
        private bool CheckRoadBuild(DDDCoordinate coord, RotateType type) {
            SlopeType slope = Game.gameWorld.Map.GetTileSlopeType(coord.X, coord.Z);
            if (!(slope == SlopeType.Flat || slope == SlopeType.FlatSlope)) {
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// Pairs a tile with the side highlighted on it, so the preview can be cleared later.
    /// </summary>
    public struct CoordSide {
        private DDDCoordinate coord;
        private RotateType side;
        public CoordSide(DDDCoordinate coord, RotateType type) {
            this.coord = coord;
            this.side = type;
        }
        public DDDCoordinate Coordinate { get { return this.coord; } }
        public RotateType Side { get { return this.side; } }
    }
}
