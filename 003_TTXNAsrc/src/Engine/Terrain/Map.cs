/*
 * Holds the terrain as a grid of corner heights, one larger in each direction than the grid of
 * tiles. It answers height, slope and tile queries for the tile whose south-west corner shares its
 * coordinates. Most tile getters create tiles lazily on first access, and each new tile takes its
 * height from the corner heights at that moment. Corner edits go through EditLand, which logs the
 * old height in beforeUpdate and the new one in toUpdate. UndoChanges rolls the logged edits back,
 * while Update clears both logs on every call, so edits can only be undone before the next Update.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using TTXNA.src.Engine.World;
using TTXNA.src.Util;
using TTXNA.src.Engine.Stations;
#endregion

namespace TTXNA.src.Engine.Terrain
{
    /// <summary>
    /// This class is the wrapper for the terrain
    /// </summary>
    public class Map : GameObject, TTUpdateable
    {
        #region Terrain Updating Code
        /// <summary>
        /// Log of each edited corner with the height it had before the edit, in edit order;
        /// UndoChanges replays it backwards.
        /// </summary>
        List<CornerHeight> beforeUpdate = new List<CornerHeight>();
        /// <summary>
        /// Edited corners with their new heights, exposed live through ToUpdate and cleared
        /// together with beforeUpdate.
        /// </summary>
        List<CornerHeight> toUpdate = new List<CornerHeight>();
        #endregion

        #region protected fields
        /// <summary>
        /// Contains the Map information about the height of the grid object.
        /// </summary>
        private Int32[,] cornerHeight;
        /// <summary>
        /// Contains the tile data abstraction class
        /// </summary>
        private Tile[,] terrainTiles;
        /// <summary>
        /// Contains how wide the terrain is.
        /// </summary>
        private int width;
        /// <summary>
        /// Contains how long the terrain is.
        /// </summary>
        private int length;
        #endregion

        #region Temporary fields
        /// <summary>
        /// Scratch map from a corner height to how many of a tile's four corners have it.
        /// GetTileHeight and GetTileSlopeType share it, and each clears it at the start.
        /// </summary>
        private Dictionary<int, int> table = new Dictionary<int, int>();
        #endregion
        #region Constructor
        /// <summary>
        /// Constructor for the Map class. Creates an empty default map.
        /// </summary>
        /// <param name="xLength">Map size in the x direction.</param>
        /// <param name="zLength">Map size in the z direction.</param>
        public Map(Int32 xLength, Int32 zLength)
            : base(Vector3.Zero)
        {
            // There is one more corner than tiles in each direction, so a 3 by 2 map has 4 by 3
            // corners. Each corner is set to zero through EditLand, so both logs hold one entry
            // per corner until the first ClearChanges or Update.
            cornerHeight = new int[xLength + 1, zLength + 1];
            for (int i = 0; i < zLength + 1; i++)
            {
                for (int j = 0; j < xLength + 1; j++)
                {
                    this.EditLand(new CornerHeight(j, i, 0));
                }
            }

            // Tiles start null and are filled in lazily by CreateTile.
            terrainTiles = new Tile[xLength, zLength];

            this.width = xLength;
            this.length = zLength;

            objectInfo = new ObjectInfo(null,
                                        ObjectType.Terrain,
                                        "Terrain");
        }
        #endregion

        #region Check Methods

        /// <summary>
        /// Corner bounds include width and length themselves, unlike IsValid for tiles.
        /// </summary>
        public bool CornerCoordExists(int x, int z)
        {
            if (x <= width && z <= length && x >= 0 && z >= 0) return true;
            else return false;
        }

        #endregion

        #region Get Map Information functions

        /// <summary>
        /// The corners of tile (x, z) are SW (x, z), SE (x+1, z), NW (x, z+1) and NE (x+1, z+1).
        /// Throws if (x, z) itself is outside the corner grid, but returns -1 if only the chosen
        /// neighbour is, e.g. NE when x equals width.
        /// </summary>
        public int GetCornerHeight(int x, int z, Direction dir)
        {

            if (CornerCoordExists(x, z))
            {
                switch (dir)
                {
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
                }
            }
            else throw new TTXNA.src.Engine.Exceptions.CoordinateOutOfBoundsException();
            // Reached only when the neighbouring corner is out of range or dir is none of the four
            // listed cases.
            return -1;
        }

        public int GetCornerHeight(int x, int z)
        {
            if (CornerCoordExists(x, z)) return cornerHeight[x, z];
            else throw new TTXNA.src.Engine.Exceptions.CoordinateOutOfBoundsException();
        }

        /// <summary>
        /// Reduces the four corner heights to one tile height, choosing the rule by how many
        /// distinct values they have and how often each occurs.
        /// </summary>
        public int GetTileHeight(int x, int z)
        {
            table.Clear();
            int NE, SE, SW, NW;

            NE = GetCornerHeight(x, z, Direction.NE);
            SE = GetCornerHeight(x, z, Direction.SE);
            SW = GetCornerHeight(x, z, Direction.SW);
            NW = GetCornerHeight(x, z, Direction.NW);

            int[] heights = { NE, SE, SW, NW };

            for (int i = 0; i < 4; i++)
            {
                if (table.ContainsKey(heights[i]))
                {
                    table[heights[i]] += 1;
                }
                else
                {
                    table[heights[i]] = 1;
                }
            }

            // All four corners are equal, so the tile is flat: 3,3,3,3 gives 3.
            if (table.Keys.Count == 1)
            {
                return NE;
            }
            // Three distinct values give the truncated mean: NE 0, SE 1, SW 2, NW 1 gives 4/4 = 1.
            if (table.Keys.Count == 3)
            {
                return (NE + SE + SW + NW) / 4;
            }
            // Three corners share a value and the fourth differs, so the shared value wins:
            // 1,1,1,2 gives 1.
            foreach (int key in table.Keys)
            {
                if (table[key] == 3)
                {
                    return key;
                }
            }
            // Two pairs on opposite corners (NE with SW, hence SE with NW) give the lower pair: NE
            // 2, SE 1, SW 2, NW 1 gives 1.
            if (NE == SW)
            {
                return Math.Min(Math.Min(NE, SE), SW);
            }
            // The remaining cases, two adjacent pairs or four distinct values, use the truncated
            // mean: 2,2,1,1 gives 6/4 = 1.
            return (NE + SE + SW + NW) / 4;
        }

        public int GetTileHeight(Coordinate coord)
        {
            return GetTileHeight(coord.X, coord.Z);
        }

        /// <summary>
        /// Uses the same classification as GetTileHeight, branch for branch, but names the shape
        /// instead of reducing it to a height.
        /// </summary>
        public SlopeType GetTileSlopeType(int x, int z)
        {
            table.Clear();
            int NE, SE, SW, NW;

            NE = GetCornerHeight(x, z, Direction.NE);
            SE = GetCornerHeight(x, z, Direction.SE);
            SW = GetCornerHeight(x, z, Direction.SW);
            NW = GetCornerHeight(x, z, Direction.NW);

            int[] heights = { NE, SE, SW, NW };

            for (int i = 0; i < 4; i++)
            {
                if (table.ContainsKey(heights[i]))
                {
                    table[heights[i]] += 1;
                }
                else
                {
                    table[heights[i]] = 1;
                }
            }

            if (table.Keys.Count == 1)
            {
                return SlopeType.Flat;
            }
            if (table.Keys.Count == 3)
            {
                return SlopeType.SlantSlope;
            }
            foreach (int key in table.Keys)
            {
                if (table[key] == 3)
                {
                    return SlopeType.CornerSlope;
                }
            }
            if (NE == SW)
            {
                return SlopeType.DoubleCornerSlope;
            }
            // Both adjacent pairs, with one side raised, and four distinct heights land here.
            return SlopeType.FlatSlope;
        }

        /// <summary>
        /// Returns the highest of the four corners, or 0 for a tile outside the grid.
        /// </summary>
        public int GetTileMaxHeight(int x, int z)
        {
            if (IsValid(x,z))
            {
                int NE, SE, SW, NW;

                NE = GetCornerHeight(x, z, Direction.NE);
                SE = GetCornerHeight(x, z, Direction.SE);
                SW = GetCornerHeight(x, z, Direction.SW);
                NW = GetCornerHeight(x, z, Direction.NW);

                return Math.Max(Math.Max(NE, SE), Math.Max(SW, NW));
            }
            else return 0;
        }

        /// <summary>
        /// Returns the lowest of the four corners, with the same 0 fallback for a tile off the
        /// grid.
        /// </summary>
        public int GetTileMinHeight(int x, int z)
        {
            if (IsValid(x, z))
            {
                int NE, SE, SW, NW;

                NE = GetCornerHeight(x, z, Direction.NE);
                SE = GetCornerHeight(x, z, Direction.SE);
                SW = GetCornerHeight(x, z, Direction.SW);
                NW = GetCornerHeight(x, z, Direction.NW);

                return Math.Min(Math.Min(NE, SE), Math.Min(SW, NW));
            }
            else return 0;
        }

        #region Tile Access
        /// <summary>
        /// Returns the tile for access to all attributes of the tile.
        /// </summary>
        /// <param name="coord"></param>
        /// <returns></returns>
        public Tile GetTile(TTXNA.src.Util.DDDCoordinate coord)
        {
            // The array is read before any bounds check, so out-of-range coordinates fail here
            // with the array's own exception rather than CoordinateOutOfBoundsException.
            if (terrainTiles[coord.X,coord.Z] == null)
            {
                CreateTile(coord.X, coord.Z);
            }
            return GetTile(coord.X, coord.Z);
        }

        /// <summary>
        /// Returns the tile for access to all attributes of the tile.
        /// </summary>
        /// <param name="coord"></param>
        /// <returns></returns>
        public Tile GetTile(TTXNA.src.Util.Coordinate coord)
        {
            // Same lazy creation, for a two-dimensional coordinate.
            if (terrainTiles[coord.X, coord.Z] == null)
            {
                CreateTile(coord.X, coord.Z);
            }
            return GetTile(coord.X, coord.Z);
        }

        /// <summary>
        /// Gets the list of tiles that contain the corner.
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public List<Coordinate> GetSharedTiles(CornerHeight ch)
        {
            // A corner touches up to four tiles: it is the SW corner of (x, z), NW of (x, z-1), NE
            // of (x-1, z-1) and SE of (x-1, z). Tiles off the grid are skipped, so corner (0, 0)
            // yields only tile (0, 0).
            List<Coordinate> coordList = new List<Coordinate>();
            int x = ch.X;
            int z = ch.Z;
            if (IsValid(x, z)) coordList.Add(new Coordinate(x, z));
            if (IsValid(x, z-1)) coordList.Add(new Coordinate(x, z-1));
            if (IsValid(x-1, z-1)) coordList.Add(new Coordinate(x - 1, z - 1));
            if (IsValid(x-1, z)) coordList.Add(new Coordinate(x-1, z));
            return coordList;
        }

        /// <summary>
        /// Does not create the tile, so the tile must already exist and (x, z) must be in range.
        /// </summary>
        public bool IsBuildingOnTile(int x, int z)
        {
            return terrainTiles[x, z].BuildingOnTile;
        }

        /// <summary>
        /// The tile's height is taken from the corners at the moment the tile is built.
        /// </summary>
        private void CreateTile(Coordinate coord)
        {
            terrainTiles[coord.X, coord.Z] = new Tile(new DDDCoordinate(coord.X, GetTileHeight(coord.X, coord.Z), coord.Z));
        }

        private void CreateTile(int x, int z)
        {
            terrainTiles[x, z] = new Tile(new DDDCoordinate(x, GetTileHeight(x, z), z));
        }

        /// <summary>
        /// Creates the tile if needed, then returns whatever the tile's own AddGameObject returns.
        /// </summary>
        public bool AddGameObject(Coordinate coord, GameObject obj)
        {
            if (terrainTiles[coord.X, coord.Z] == null)
            {
                CreateTile(coord);
            }
            return terrainTiles[coord.X, coord.Z].AddGameObject(obj);
        }

        /// <summary>
        /// Returns null for coordinates off the grid or a tile never created, and does not create
        /// one.
        /// </summary>
        public TTXNA.src.Engine.Industries.Industry GetIndustryOnTile(int x, int z)
        {
            if (!IsValid(x, z) || terrainTiles[x, z] == null) return null;
            return terrainTiles[x, z].IndustryOnTile;
        }

        /// <summary>
        /// Unlike the industry and station lookups, this creates the tile on demand.
        /// </summary>
        public LandType GetLandType(int x, int z)
        {
            if (terrainTiles[x, z] == null)
            {
                CreateTile(new Coordinate(x, z));
            }
            return terrainTiles[x, z].LandType;
        }
        public TTXNA.src.Engine.Stations.Station GetStationOnTile(int x, int z)
        {
            if (!IsValid(x, z) || terrainTiles[x, z] == null) return null;
            return terrainTiles[x, z].StationOnTile;
        }

        /// <summary>
        /// Tile bounds run from 0 to width-1 and from 0 to length-1.
        /// </summary>
        public bool IsValid(int x, int z)
        {
            return (x < width && z < length && x > -1 && z > -1);
        }

        public bool IsValid(Coordinate coord)
        {
            return IsValid(coord.X, coord.Z);
        }

        /// <summary>
        /// Bounds-checked but not lazy, so it may return null for a tile never created.
        /// </summary>
        public Tile GetTile(int x, int z)
        {
            if (!IsValid(x, z))
            {
                throw new TTXNA.src.Engine.Exceptions.CoordinateOutOfBoundsException();
            }
            return terrainTiles[x, z];
        }

        public bool SetTile(Tile tile)
        {
            // Stores the tile at its own coordinate, replacing any tile already there, and always
            // reports true.
            terrainTiles[tile.Coordinate.X, tile.Coordinate.Z] = tile;
            return true;
        }


        #endregion
        #endregion

        #region Editing Land Code
        /// <summary>
        /// The old height must be logged before it is overwritten, or UndoChanges could not restore
        /// it. The corner must lie inside the corner grid, or the array access throws.
        /// </summary>
        public void EditLand(CornerHeight vert)
        {
            beforeUpdate.Add(new CornerHeight(vert.X, vert.Z, this.cornerHeight[vert.X, vert.Z]));
            this.cornerHeight[vert.X, vert.Z] = vert.Height;
            toUpdate.Add(vert);
        }

        //Undoes the pending terrain edits.
        public void UndoChanges()
        {
            // Newest first, so a corner edited twice ends at the height it had before both.
            beforeUpdate.Reverse();
            foreach (CornerHeight vert in beforeUpdate)
            {
                this.cornerHeight[vert.X, vert.Z] = vert.Height;

            }

            // Both logs are emptied after restoring, so a second call changes nothing.
            beforeUpdate.Clear();
            toUpdate.Clear();
        }

        #endregion

        #region Properties
        public int Width
        {
            get { return width; }
        }

        public int Length
        {
            get { return length; }
        }

        /// <summary>
        /// Returns the live list, not a copy; ClearChanges and UndoChanges empty it.
        /// </summary>
        public List<CornerHeight> ToUpdate
        {
            get { return toUpdate; }
        }
        #endregion

        #region IUpdateable Members

        /// <summary>
        /// Used to clear out the ToUpdate list in Map. Also clears out the beforeUpdate list accordingly.
        /// </summary>
        public void ClearChanges()
        {
            toUpdate.Clear();
            beforeUpdate.Clear();
        }

        /// <summary>
        /// Every update discards both edit logs, so pending edits can no longer be undone after it.
        /// </summary>
        public void Update(GameTime elapsedTime)
        {
            this.ClearChanges();
        }

        #endregion
    }
}
