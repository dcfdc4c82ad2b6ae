using System.Collections.Generic;
using TTDotNet.Util;
using TTDotNet.Engine.Terrain;

namespace TTDotNet.Engine.Networks
{
    /// <summary>
    /// One road tile of the network and the directions its road leaves by. A direction is the tile
    /// edge: Zero is +Z, Ninety is +X, OneEighty is -Z and TwoSeventy is -X. Nodes are compared
    /// by reference, because they stay dictionary keys while their directions change.
    /// </summary>
    public class RoadNode
    {
        #region Class Variables
        private DDDCoordinate coord;
        private List<RotateType> rotateTypes;
        private RoadPathType nodeType;
        #endregion

        #region Constructor
        public RoadNode(DDDCoordinate coord, RotateType rotType, RoadPathType type)
        {
            this.coord = coord;
            this.nodeType = type;
            rotateTypes = new List<RotateType>();
            rotateTypes.Add(rotType);
        }
        #endregion

        #region Directions
        /// <summary>
        /// Adds a direction. One the node already has is ignored, and false is returned.
        /// </summary>
        public bool AddToNode(RotateType rotType)
        {
            if (rotateTypes.Contains(rotType)) return false;
            rotateTypes.Add(rotType);
            return true;
        }

        /// <summary>
        /// True when other is the neighbouring tile in one of this node's directions and its road
        /// leaves by the opposite edge, back towards this tile. Heights are not compared.
        /// </summary>
        public bool CanConnectTo(RoadNode other)
        {
            foreach (RotateType r in rotateTypes)
            {
                int x = coord.X;
                int z = coord.Z;
                if (r == RotateType.Zero) z += 1;
                else if (r == RotateType.Ninety) x += 1;
                else if (r == RotateType.OneEighty) z -= 1;
                else x -= 1;

                if (other.Coordinate.X == x && other.Coordinate.Z == z &&
                    other.RotateTypes.Contains(Opposite(r)))
                {
                    return true;
                }
            }
            return false;
        }

        private static RotateType Opposite(RotateType rotType)
        {
            return (RotateType)(((int)rotType + 2) % 4);
        }
        #endregion

        #region Properties
        public DDDCoordinate Coordinate
        {
            get { return coord; }
        }

        public List<RotateType> RotateTypes
        {
            get { return rotateTypes; }
        }

        public RoadPathType NodeType
        {
            get { return nodeType; }
        }

        /// <summary>
        /// The road piece the directions make: one is a half road, two opposite a straight, two at
        /// right angles a corner, three a junction and four a crossroads.
        /// </summary>
        public TileType RoadType
        {
            get
            {
                if (rotateTypes.Count == 1) return TileType.RoadHalf;
                else if (rotateTypes.Count == 2)
                {
                    if (rotateTypes[1] == Opposite(rotateTypes[0])) return TileType.RoadStraight;
                    else return TileType.RoadCorner;
                }
                else if (rotateTypes.Count == 3) return TileType.RoadJunction;
                else return TileType.RoadCrossroads;
            }
        }

        /// <summary>
        /// How far the tile's road texture is turned. The unturned art leaves by Zero (+Z): a half
        /// road by Zero, a straight by Zero and OneEighty, a corner by Zero and Ninety, a junction
        /// by TwoSeventy, Zero and Ninety. So a half road turns to its direction, a straight to
        /// Zero along Z and Ninety along X, a corner to the first of its two directions going
        /// clockwise, a junction to the direction opposite its missing one; a crossroads is not
        /// turned.
        /// </summary>
        public RotateType RotateAngle
        {
            get
            {
                TileType roadType = RoadType;
                if (roadType == TileType.RoadHalf)
                {
                    return rotateTypes[0];
                }
                else if (roadType == TileType.RoadStraight)
                {
                    if (rotateTypes.Contains(RotateType.Zero)) return RotateType.Zero;
                    else return RotateType.Ninety;
                }
                else if (roadType == TileType.RoadCorner)
                {
                    // Of the two directions, the one whose clockwise neighbour is the other.
                    if (rotateTypes[1] == (RotateType)(((int)rotateTypes[0] + 1) % 4)) return rotateTypes[0];
                    else return rotateTypes[1];
                }
                else if (roadType == TileType.RoadJunction)
                {
                    for (int r = 0; r < 4; r++)
                    {
                        if (!rotateTypes.Contains((RotateType)r)) return Opposite((RotateType)r);
                    }
                }
                return RotateType.Zero;
            }
        }
        #endregion
    }
}
