/*
 * Holds one map tile: its coordinate, ground texture and rotation, land type, and the game objects
 * standing on it. CalculateTileHeight takes the four corner heights and classifies the slope type
 * and direction from how many corners share each height. It then stores a single tile height
 * derived from that type, which Height, SlopeType and SlopeDirection report. A static table
 * counting corner heights is shared by every tile; CalculateTileHeight fills it and
 * CalculateHeight reads it back within the same call. Objects live in a lazily created list, and a
 * building on the tile blocks further objects until it is removed.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using TTDotNet.Engine;
using TTDotNet.Engine.ThreeDEngine;
using TTDotNet.Util;
using TTDotNet.Engine.Stations;
using TTDotNet.Engine.Vehicles;
using TTDotNet.Engine.Industries;


namespace TTDotNet.Engine.Terrain
{
    public class Tile
    {
        private Coordinate coord;
        private List<GameObject> objectsOnTile;
        /// <summary>
        /// Set when a Building is added and cleared when one is removed. AddGameObject refuses any
        /// object while it is true.
        /// </summary>
        private bool occupiedByBuilding = false;
        private int tileHeight;

        /// <summary>
        /// Maps each corner height to how many of the four corners have it, so corners 1,1,1,0 give
        /// {1:3, 0:1}. Because it is static, it holds only the values of the most recent
        /// CalculateTileHeight call on any tile.
        /// </summary>
        private static Dictionary<int, int> table = new Dictionary<int, int>();

        private SlopeType slopeType;
        private Direction slopeDirection = Direction.None;


        private RotateType texRotate;
        private GameTexture texture;
        private LandType landType;

        /// <summary>
        /// This constructor leaves the texture, land type and rotation at their defaults.
        /// </summary>
        public Tile(Coordinate coord)
        {
            this.coord = coord;

        }

        public Tile(Coordinate coord, GameTexture tex, LandType landType)
        {
            this.coord = coord;

            texRotate = RotateType.Zero;

            texture = tex;
            this.landType = landType;

        }

        public int GetCorner(Direction dir)
        {

            return 0;
        }

        public void SetCorner(Direction dir, int height)
        {



        }


        // Return true if the object is added
        public bool AddGameObject(GameObject obj)
        {
            // If there is no building
            if (!occupiedByBuilding)
            {
                // Allocate memory for list if not yet created
                if (objectsOnTile == null) objectsOnTile = new List<GameObject>();

                objectsOnTile.Add(obj);

                //If the added object is a Building
                if (obj is Building) occupiedByBuilding = true;

                //Object added successfuly, return true
                return true;
            }

            //Building present on tile, return false
            return false;
        }

        /// <summary>
        /// Removing any Building clears the flag, so after this call AddGameObject accepts objects
        /// again.
        /// </summary>
        public void RemoveGameObject(GameObject obj)
        {

            objectsOnTile.Remove(obj);
            //If the removed object is a Building
            if (obj is Building) occupiedByBuilding = false;

        }

        public int Height
        {
            get { return tileHeight; }
        }

        /// <summary>
        /// Picks the tile height according to slopeType, so it must run after CalculateTileHeight
        /// has set slopeType and filled table. Flat returns ne because all corners are equal.
        /// FlatSlope returns the integer midpoint, so 1 and 0 give 0. SlantSlope returns the
        /// integer average, so 2,1,0,1 give 1. DoubleCornerSlope returns the lowest corner.
        /// </summary>
        private int CalculateHeight(int ne, int se, int sw, int nw)
        {
            int max = Math.Max(Math.Max(ne, se), Math.Max(nw, sw));
            int min = Math.Min(Math.Min(ne, se), Math.Min(nw, sw));

            switch (slopeType)
            {
                case SlopeType.Flat:
                    return ne;

                case SlopeType.FlatSlope:
                    return (max + min) / 2;

                case SlopeType.CornerSlope:
                    // Returns the height shared by three corners, 1 for corners 1,1,1,0. When no
                    // height appears three times the loop ends and the method returns 0.
                    foreach (int h in table.Keys)
                    {
                        if (table[h] == 3)
                            return h;
                    }
                    break;

                case SlopeType.SlantSlope:
                    return (ne + se + sw + nw) / 4;

                case SlopeType.DoubleCornerSlope:
                    return min;

                default:
                    break;
            }

            return 0;
        }

        public LandType LandType
        {
            get { return landType; }
            set { landType = value; }
        }

        public GameTexture Texture
        {
            get { return texture; }
            set { texture = value; }
        }

        public RotateType RotateType
        {
            get { return texRotate; }
            set { texRotate = value; }
        }

        public SlopeType SlopeType
        {
            get { return slopeType; }
        }

        public Direction SlopeDirection
        {
            get { return slopeDirection; }
        }

        public Coordinate Coordinate
        {
            get { return coord; }
        }

        public float GetRoadHeight(PointF point)
        {

            return 0;

        }

        /// <summary>
        /// Every sloped type returns the angle whose tangent is 0.25, a rise of one over a run of
        /// four, passed through Geometry.RadianToDegree. Flat tiles return 0.
        /// </summary>
        public float GetRoadIncline()
        {
            if (slopeType == SlopeType.Flat)
            {
                return 0f;
            }
            else
            {

                return Geometry.RadianToDegree((float)Math.Atan(0.25));
            }

        }

        public Industry IndustryOnTile
        {
            get
            {
                if (objectsOnTile == null)
                    return null;

                // Returns the first Industry in the order objects were added. StationOnTile below
                // works the same way for Station.
                foreach (GameObject obj in objectsOnTile)
                {
                    if (obj is Industry)
                        return (Industry)obj;
                }

                return null;
            }
        }

        public Station StationOnTile
        {
            get
            {
                if (objectsOnTile == null)
                    return null;

                foreach (GameObject obj in objectsOnTile)
                {
                    if (obj is Station)
                        return (Station)obj;
                }

                return null;
            }
        }

        /// <summary>
        /// Scans the list for a Building instead of reading occupiedByBuilding.
        /// </summary>
        public bool BuildingOnTile
        {
            get
            {
                bool buildingOnTile = false;

                if (objectsOnTile == null)
                    return false;

                foreach (GameObject obj in objectsOnTile)
                {
                    if (obj is Building)
                    {
                        buildingOnTile = true;
                        break;
                    }
                }

                return buildingOnTile;
            }
        }

        /// <summary>
        /// Height, SlopeType and SlopeDirection only hold meaningful values after this call. The
        /// classification depends on the number of distinct heights. One gives Flat, and three give
        /// SlantSlope toward the first highest corner. Two or four are settled by the loop over
        /// counts further down.
        /// </summary>
        public int CalculateTileHeight(int ne, int se, int sw, int nw)
        {
            table.Clear();

            // Create an array of the input heights
            int[] arrHeights = new int[] { ne, se, sw, nw };

            // Create extra variables
            int maxHeight = -1;
            int minHeight = int.MaxValue;
            int numberOfMaxHeight = 0;
            Direction maxDirection = Direction.None;
            Direction minDirection = Direction.None;
            Direction secondMaxDirection = Direction.None;
            int i = 0;

            // For each height in array
            foreach (int height in arrHeights)
            {
                // Add to look up table
                if (!table.ContainsKey(height))
                    table[height] = 1;
                else
                    table[height] = table[height] + 1;

                // Find maxHeight and maxDirection
                if (height > maxHeight)
                {
                    maxHeight = height;
                    numberOfMaxHeight = 1;
                    maxDirection = (Direction)i;
                }
                else if (height == maxHeight && numberOfMaxHeight < 3)
                {
                    numberOfMaxHeight++;
                    secondMaxDirection = (Direction)i;
                }

                // Find minDirection
                if (height < minHeight)
                {
                    minDirection = (Direction)i;
                }

                i++;
            }

            // Check the Types of the tiles
            if (table.Keys.Count == 1)
            {
                slopeType = SlopeType.Flat;
                slopeDirection = Direction.None;
            }
            else if (table.Keys.Count == 3)
            {
                slopeType = SlopeType.SlantSlope;
                slopeDirection = maxDirection;
            }
            else
            {

                // With two pairs both counts are 2, and with a 3-and-1 split neither is, so every
                // visit sets the same result. Two pairs, such as 1,1,0,0, give FlatSlope with the
                // direction Misc.Combine forms from the two high corners. If those corners are
                // opposite, as in 1,0,1,0, Combine returns None and the tile becomes
                // DoubleCornerSlope. A 3-and-1 split, or four distinct heights, gives CornerSlope.
                foreach (int val in table.Values)
                {
                    if (val == 2)
                    {
                        slopeType = SlopeType.FlatSlope;

                        Misc m = new Misc();


                        slopeDirection = m.Combine(maxDirection, secondMaxDirection);

                        if (slopeDirection == Direction.None)
                        {

                            slopeType = SlopeType.DoubleCornerSlope;


                        }

                    }
                    else
                    {
                        slopeType = SlopeType.CornerSlope;
                        slopeDirection = maxDirection;

                    }

                }
            }


            // Runs after classification because CalculateHeight switches on the slopeType just set
            // and reads table.
            tileHeight = CalculateHeight(ne, se, sw, nw);

            // Calculate and return the height
            return tileHeight;
        }

        public override string ToString()
        {
            return coord.ToString();
        }
    }
}
