using System.Collections.Generic;
using System.Drawing;
using Microsoft.DirectX;
using TTDotNet.Util;
using TTDotNet.Engine.ThreeDEngine;

namespace TTDotNet.Engine
{
    ////////////////////////////////////////////////////////
    //
    //  Building : refers to a GameObject that keeps a static form and provides functionality
    //  The Eden Project would be classified under this catagory
    //  coal mines, stations
    //
    ////////////////////////////////////////////////////////
    public class Building : GameObject
    {
        protected bool isBuilt;
        protected BuildingInfo buildingInfo;
        /// <summary>
        /// Tiles the building covers, set by subclasses through SetBuildingArea.
        /// </summary>
        protected List<Coordinate> buildingArea;

        public Building(Vector3 location) : base(location)
        { }

        protected void SetBuildingArea(List<Coordinate> area)
        {
            buildingArea = area;
        }

        //////////////////////////////////////////////////////
        //
        //  SetupMesh
        //  Places the building's mesh when the building
        //  is originally created
        //
        /////////////////////////////////////////////////////
        protected void SetupMesh(Coordinate coord, RotateType rotType, ObjectType type)
        {
            /////////////////////////////////////////////////
            //
            //  The mesh file gives us a "template" of what the station will look like
            //  if we have a station with a position of 1, 1
            //  and a size of 3,3 then the template will be used to place an object at location
            //  1 and the object will be 3 tiles wide
            //  since all building are oriented with respect to the center of the building
            //  when using the provided template mesh file, this will orient it with
            //  respect to the first tile of the building - the coordinates 'coord'
            //  passed in.  In addition, if we need to rotate the building either 90 or 270 degrees
            //  the width and height of the building are swapped.

            /////////////////////////////////////////////////
            bool regular = (rotType == RotateType.Zero || rotType == RotateType.OneEighty);

            float x = -1.0f, z = -1.0f;
            if (regular)
            {
                // Offset from the first tile to the footprint centre: coord (1,1) with a 3x2
                // footprint gives x = 1 + 1.5 - 0.5 = 2 and z = 1 + 1 - 0.5 = 1.5.
                x = coord.X + (float)buildingInfo.Dimensions.Width / 2.0f - 0.5f;
                z = coord.Z + (float)buildingInfo.Dimensions.Height / 2.0f - 0.5f;
            }
            else
            {
                // At 90 or 270 degrees the footprint's width lies along Z, so Width and Height
                // swap.
                x = coord.X + (float)buildingInfo.Dimensions.Height / 2.0f - 0.5f;
                z = coord.Z + (float)buildingInfo.Dimensions.Width / 2.0f - 0.5f;
            }

            Vector3 rot = new Vector3(0.0f, 0.0f, 0.0f);
            if (rotType == RotateType.Ninety)
                rot.Y = 90.0f;
            else if (rotType == RotateType.OneEighty)
                rot.Y = 180.0f;
            else if (rotType == RotateType.TwoSeventy)
                rot.Y = 270.0f;

            // Mesh height is the tile's maximum height divided by 4, the same scale GameObject
            // uses for Y.
            InstancedMesh newMesh = Game.meshManager.CreateMesh(buildingInfo.MeshPath,
                new Vector3(x, (float)Game.gameWorld.Map.GetTileMaxHeight(coord.X, coord.Z)/  Game.heightScale, z), rot,
                type);

            SetMesh(newMesh);
        }

        //////////////////////////////////////////////////////
        //
        //  NotifyTiles
        //
        //  Notify all tiles that are a part of the building
        //  that they are a part of the building.
        //
        //  Return true if all tiles will be a part of the building
        //  Return false if the building can not be created on a requested tile
        //////////////////////////////////////////////////////
        protected bool NotifyTiles()
        {
            bool built = true;
            Size dims = buildingInfo.Dimensions;
            // The footprint is walked unrotated from Location: x runs along the map's X axis and y
            // along Z.
            for (int y = 0; y < dims.Height; y++)
            {
                for (int x = 0; x < dims.Width; x++)
                {
                    // Squares the template marks as empty are skipped, so irregular footprints
                    // claim only their occupied tiles.
                    if (!buildingInfo.SquareOccupied(x, y))
                    {
                        continue;
                    }

                    Coordinate buildingCoords = new Coordinate(x + (int)Location.X, y + (int)Location.Z);
                    // Because of the short-circuit, once a tile refuses the building AddGameObject
                    // is not called for the remaining tiles.
                    built = built && Game.gameWorld.Map.AddGameObject(buildingCoords, this);
                }
            }

            isBuilt = built;
            return built;
        }

        public bool IsBuilt
        {
            get
            {
                return isBuilt;
            }
        }
    }
}
