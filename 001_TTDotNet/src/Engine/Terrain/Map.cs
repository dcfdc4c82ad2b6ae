/*
 * Keeps a terrain heightmap of corner heights, one more in each direction than the tile grid,
 * together with a tile array whose entries are mostly created on first access. Tile height and
 * slope class are worked out from the four corners around each tile. Land edits go through
 * EditLand, which saves each corner's old height and queues the corner. UpdateLand then hands the
 * queued corners to the GameGrid and empties both lists, while CancelEdit writes the saved heights
 * back instead. The constructor queues every corner at height zero, and setupGrid passes the tile
 * array to the grid.
 */
#region

using System;
using System.Collections.Generic;
using TTDotNet.Engine.Exceptions;
using TTDotNet.Engine.ThreeDEngine;
using TTDotNet.Engine.Industries;
using TTDotNet.Engine.Stations;
using TTDotNet.Util;

#endregion

namespace TTDotNet.Engine.Terrain
{
    /// <summary>
    /// Corner (x, z) is the south-west corner of tile (x, z), so a map of width W and length L has
    /// W+1 by L+1 corners but only W by L tiles.
    /// </summary>
    public class Map
    {
        //List containing the corner heights as they were before editing
        private readonly List<CornerHeight> beforeUpdate = new List<CornerHeight>();

        //The height of the corners
        private readonly int[,] cornerHeight;

        //Two dimensional array containing our world
        private readonly Tile[,] gameWorld;

        //dictionary counting corner heights
        private readonly Dictionary<int, int> table = new Dictionary<int, int>();

        //List containing the vertices we have edited
        private readonly List<CornerHeight> toUpdate = new List<CornerHeight>();

        //Our game grid
        private GameGrid grid;

        //The length of the map
        private int length;

        //The width of the map
        private int width;

        public Map(int xLength, int zLength)
        {
            // The heightmap is one larger than the tile array in both directions, because tiles
            // share corners with their neighbours.
            cornerHeight = new int[xLength + 1, zLength + 1];

            //Generating map

            for (int x = 0; x < zLength + 1; x++)
            {
                for (int z = 0; z < xLength + 1; z++)
                {
                    // The loop names are swapped, but the first argument runs 0..xLength and the
                    // second 0..zLength, matching the array. Since this goes through EditLand,
                    // every corner ends up in toUpdate and is sent to the grid by the first
                    // UpdateLand.
                    EditLand(new CornerHeight(z, x, 0));
                }
            }

            //Initializing game map

            gameWorld = new Tile[xLength, zLength];
            grid = new GameGrid(xLength, zLength);

            //Setting the width of the map
            width = xLength;
            // width and length count tiles; the corner limits are one higher.
            length = zLength;
        }

        /// <summary>
        /// This bound is inclusive, unlike ValidateCoord. For width 4, corner x may be 0..4 while
        /// tile x is only 0..3.
        /// </summary>
        public bool CornerCoordExists(int x, int z)
        {
            if (!(x <= width && z <= length && x >= 0 && z >= 0))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the height of one corner of tile (x, z), or -1 when the tile or that corner lies
        /// outside the corner grid or the direction is not one of the four. For example, the NE
        /// corner of tile (3, 3) on a 4-wide map is corner (4, 4), which exists.
        /// </summary>
        public int GetCornerHeight(int x, int z, Direction dir)
        {
            try {
                if (CornerCoordExists(x, z)) {
                    // NE is corner (x+1, z+1), SE is (x+1, z), SW is (x, z) and NW is (x, z+1).
                    switch (dir) {
                        case Direction.NE:
                            if (CornerCoordExists(x + 1, z + 1))
                                return cornerHeight[x + 1, z + 1];
                            break;
                        case Direction.SE:
                            if (CornerCoordExists(x + 1, z))
                                return cornerHeight[x + 1, z];
                            break;
                        case Direction.SW:
                            if (CornerCoordExists(x, z))
                                return cornerHeight[x, z];
                            break;
                        case Direction.NW:
                            if (CornerCoordExists(x, z + 1))
                                return cornerHeight[x, z + 1];
                            break;
                        default:
                            break;
                    }
                }
                throw new Exception();
            }
            catch (Exception) {}
            return -1;
        }

        /// <summary>
        /// Reads a corner directly by corner coordinates and throws CoordinateOutOfBoundsException
        /// when it is outside 0..width by 0..length.
        /// </summary>
        public int GetCornerHeight(int x, int z)
        {
            if (CornerCoordExists(x, z))
            {
                return cornerHeight[x, z];
            }
            else throw new CoordinateOutOfBoundsException();
        }

        //Comment : This function returns the height of a tile
        public int GetTileHeight(int x, int z)
        {
            // The table counts how often each corner height occurs. The number of distinct heights
            // and the largest count decide the result.
            table.Clear();

            int ne = GetCornerHeight(x, z, Direction.NE);
            int se = GetCornerHeight(x, z, Direction.SE);
            int sw = GetCornerHeight(x, z, Direction.SW);
            int nw = GetCornerHeight(x, z, Direction.NW);

            int[] temp = new int[] {ne, se, sw, nw};

            foreach (int height in temp)
            {
                if (table.ContainsKey(height))
                {
                    table[height]++;
                }
                else
                {
                    table[height] = 1;
                }
            }

            // A single height means the tile is flat at that height. With three distinct heights,
            // the integer average is used, so 0, 1, 1, 2 gives 4/4 = 1.
            if (table.Keys.Count == 1)
                return ne;

            if (table.Keys.Count == 3)
                return (ne + se + sw + nw)/4;

            // With three equal corners the tile takes their height, so 2, 2, 2, 3 gives 2.
            foreach (int height in table.Keys)
            {
                if (table[height] == 3)
                {
                    return height;
                }
            }

            // From here, either two heights are split two and two, or all four differ. Equal
            // opposite corners pick the lower height: ne=1, se=0, sw=1, nw=0 gives 0. Equal
            // neighbours average: 1, 1, 0, 0 gives 2/4 = 0.
            if (ne == sw)
            {
                return Math.Min(Math.Min(ne, se), sw);
            }

            return (ne + se + sw + nw)/4;
        }

        //Comment : This function returns the height of a tile
        public int GetTileHeight(Coordinate coord)
        {
            return GetTileHeight(coord.X, coord.Z);
        }

        //Comment : This function returns the type of the slope
        public SlopeType GetTileSlopeType(int x, int z)
        {
            // Uses the same counting and case order as GetTileHeight, so a tile's slope class and
            // its height are always chosen by the same branch.
            table.Clear();

            int ne = GetCornerHeight(x, z, Direction.NE);
            int se = GetCornerHeight(x, z, Direction.SE);
            int sw = GetCornerHeight(x, z, Direction.SW);
            int nw = GetCornerHeight(x, z, Direction.NW);

            int[] temp = new int[] {ne, se, sw, nw};

            foreach (int height in temp)
            {
                if (table.ContainsKey(height))
                {
                    table[height]++;
                }
                else
                {
                    table[height] = 1;
                }
            }

            // One height is Flat, three distinct heights are SlantSlope, and three equal corners
            // are CornerSlope.
            if (table.Keys.Count == 1)
                return SlopeType.Flat;
            if (table.Keys.Count == 3)
                return SlopeType.SlantSlope;

            foreach (int height in table.Keys)
            {
                if (table[height] == 3)
                {
                    return SlopeType.CornerSlope;
                }
            }

            // Two equal opposite corners give DoubleCornerSlope. Any other two-and-two split, and
            // four distinct heights, fall through to FlatSlope.
            if (ne == sw)
            {
                return SlopeType.DoubleCornerSlope;
            }
            return SlopeType.FlatSlope;
        }

        //Comment : This function returns the maximum height of a tile
        public int GetTileMaxHeight(int x, int z)
        {
            // Outside the tile range this returns 0 rather than -1. The same holds for
            // GetTileMinHeight.
            if (ValidateCoord(x, z))
            {
                int ne = GetCornerHeight(x, z, Direction.NE);
                int se = GetCornerHeight(x, z, Direction.SE);
                int sw = GetCornerHeight(x, z, Direction.SW);
                int nw = GetCornerHeight(x, z, Direction.NW);

                return Math.Max(Math.Max(ne, se), Math.Max(sw, nw));
            }
            else return 0;
        }

        //Comment : This function returns the lowest height of a tile
        public int GetTileMinHeight(int x, int z)
        {
            if (ValidateCoord(x, z))
            {
                int ne = GetCornerHeight(x, z, Direction.NE);
                int se = GetCornerHeight(x, z, Direction.SE);
                int sw = GetCornerHeight(x, z, Direction.SW);
                int nw = GetCornerHeight(x, z, Direction.NW);

                return Math.Min(Math.Min(ne, se), Math.Min(sw, nw));
            }
            return 0;
        }

        //Comment : This function returns the tile at the given coordinate
        public Tile GetTile(DDDCoordinate coord)
        {
            // The tile is created before the bounds check in GetTile(int, int) runs. An
            // out-of-range coordinate therefore fails on this array access and not with
            // CoordinateOutOfBoundsException.
            if (gameWorld[coord.X, coord.Z] == null)
            {
                CreateTile(coord.X, coord.Z);
            }
            return GetTile(coord.X, coord.Z);
        }

        //Comment : This function returns the tile at the given coordinate
        public Tile GetTile(Coordinate coord)
        {
            if (gameWorld[coord.X, coord.Z] == null)
            {
                CreateTile(coord.X, coord.Z);
            }
            return GetTile(coord.X, coord.Z);
        }

        /// <summary>
        /// Lists the tiles that touch a corner, up to four. The corner is SW of (x, z), NW of (x,
        /// z-1), NE of (x-1, z-1) and SE of (x-1, z). Corner (0, 0) yields only tile (0, 0).
        /// </summary>
        public List<Coordinate> GetSharedTiles(CornerHeight ch)
        {
            List<Coordinate> coords = new List<Coordinate>();

            int x = ch.X;
            int z = ch.Z;

            if (ValidateCoord(x, z)) coords.Add(new Coordinate(x, z));
            if (ValidateCoord(x, z - 1)) coords.Add(new Coordinate(x, z - 1));
            if (ValidateCoord(x - 1, z - 1)) coords.Add(new Coordinate(x - 1, z - 1));
            if (ValidateCoord(x - 1, z)) coords.Add(new Coordinate(x - 1, z));


            return coords;
        }

        public bool IsBuildingOnTile(int x, int z)
        {
            return gameWorld[x, z].BuildingOnTile;
        }

        private void CreateTile(Coordinate coord)
        {
            gameWorld[coord.X, coord.Z] = new Tile(coord);
        }

        private void CreateTile(int x, int z)
        {
            gameWorld[x, z] = new Tile(new Coordinate(x, z));
        }

        /// <summary>
        /// Creates the tile if needed and returns whatever the tile's own AddGameObject reports.
        /// </summary>
        public bool AddGameObject(Coordinate coord, GameObject obj)
        {
            if (gameWorld[coord.X, coord.Z] == null)
            {
                CreateTile(coord);
            }

            return gameWorld[coord.X, coord.Z].AddGameObject(obj);
        }

        /// <summary>
        /// Returns null for a coordinate off the map or a tile never created, without creating one.
        /// GetStationOnTile behaves the same way.
        /// </summary>
        public Industry GetIndustryOnTile(int x, int z)
        {
            if (!ValidateCoord(x, z) || gameWorld[x, z] == null) return null;
            else
            {
                return gameWorld[x, z].IndustryOnTile;
            }
        }

        /// <summary>
        /// Creates the tile on demand so that a land type can always be read.
        /// </summary>
        public LandType GetLandType(int x, int z)
        {
            if (gameWorld[x, z] == null)
            {
                CreateTile(new Coordinate(x, z));
            }
            return gameWorld[x, z].LandType;
        }

        public Station GetStationOnTile(int x, int z)
        {
            if (!ValidateCoord(x, z) || gameWorld[x, z] == null) return null;
            else
            {
                return gameWorld[x, z].StationOnTile;
            }
        }

        /// <summary>
        /// The tile must exist before the grid can highlight it, so it is created first.
        /// </summary>
        public void UpdateHighlight(int x, int z, HighlightType type, RotateType rotType)
        {
            if (gameWorld[x, z] == null) CreateTile(new Coordinate(x, z));
            grid.UpdateHighlight(gameWorld[x, z], type, rotType);
        }

        /// <summary>
        /// Tile bounds are exclusive at the top: 0..width-1 and 0..length-1.
        /// </summary>
        public bool ValidateCoord(int x, int z)
        {
            return x < width && z < length && x > -1 && z > -1;
        }

        /// <summary>
        /// Checks bounds but does not create tiles, so a tile never touched comes back null.
        /// </summary>
        public Tile GetTile(int x, int z)
        {
            if (!ValidateCoord(x, z))
            {
                throw new CoordinateOutOfBoundsException();
            }

            return gameWorld[x, z];
        }

        /// <summary>
        /// The tile goes to the slot given by its own coordinate, replacing any earlier tile there,
        /// and the method returns true in every case.
        /// </summary>
        public bool SetTile(Tile tile)
        {
            gameWorld[tile.Coordinate.X, tile.Coordinate.Z] = tile;
            return true;
        }

        public GameGrid Grid
        {
            get { return grid; }
        }

        /// <summary>
        ///     Updates the heightmap and tiles based on editing that has already happened this frame.
        /// </summary>
        public void UpdateLand()
        {
            //If we have things to update
            if (toUpdate.Count > 0) grid.UpdateLand(toUpdate);
            // Both lists are cleared after the grid call, so each edit reaches the grid once and
            // can no longer be cancelled.
            toUpdate.Clear();
            beforeUpdate.Clear();
        }

        /// <summary>
        /// Edits the land
        /// </summary>
        public void EditLand(CornerHeight vert)
        {
            // The old height is saved before it is overwritten. Corner coordinates are not checked
            // here, so a corner outside the heightmap fails on the array access.
            beforeUpdate.Add(new CornerHeight(vert.X, vert.Z, cornerHeight[vert.X, vert.Z]));
            cornerHeight[vert.X, vert.Z] = vert.Height;
            toUpdate.Add(vert);
        }

        public void CancelEdit()
        {
            // Previous heights are written back newest first, so a corner edited twice ends at the
            // height it had before the first edit. The grid is not told, so this is only correct
            // before UpdateLand.
            beforeUpdate.Reverse();
            foreach (CornerHeight ch in beforeUpdate)
            {
                cornerHeight[ch.X, ch.Z] = ch.Height;
            }
            beforeUpdate.Clear();
            // Clearing toUpdate keeps a later UpdateLand from sending the discarded corners to the
            // grid.
            toUpdate.Clear();
        }

        /// <summary>
        /// Passes the whole tile array to the grid. Slots for tiles never created are still null at
        /// that point.
        /// </summary>
        public void setupGrid()
        {
            setupIndices();
        }

        private void setupIndices()
        {
            grid.AddHeights(gameWorld);
        }

        public void UpdateTile(Tile tile)
        {
            grid.UpdateTile(tile);
        }

        /// <summary>
        /// Width and Length count tiles; the heightmap is Width+1 by Length+1.
        /// </summary>
        public int Width
        {
            get { return width; }
        }

        public int Length
        {
            get { return length; }
        }
    }
}
