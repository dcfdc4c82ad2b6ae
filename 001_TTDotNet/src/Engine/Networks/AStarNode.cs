using TTDotNet.Util;

namespace TTDotNet.Engine.Networks
{
    /// <summary>
    /// A step of the A* search over the road network: a node's coordinate, the way the search came
    /// to it, and its costs. Two search nodes are equal when their coordinates are, so the open and
    /// closed lists find a node again when the search reaches it a second time.
    /// </summary>
    public class AStarNode
    {
        #region Class Variables
        private AStarNode parent;
        private DDDCoordinate coord;
        private int costToHere;
        private int distanceToGoal;
        #endregion

        #region Constructor
        /// <summary>
        /// parent is null for the start of the search.
        /// </summary>
        public AStarNode(AStarNode parent, DDDCoordinate coord, int costToHere, int distanceToGoal)
        {
            this.parent = parent;
            this.coord = coord;
            this.costToHere = costToHere;
            this.distanceToGoal = distanceToGoal;
        }
        #endregion

        #region Properties
        public AStarNode Parent
        {
            get { return parent; }
        }

        public DDDCoordinate Coordinate
        {
            get { return coord; }
        }

        /// <summary>
        /// The summed lengths of the paths from the start to here.
        /// </summary>
        public int CostToHere
        {
            get { return costToHere; }
        }

        /// <summary>
        /// The cost so far plus the estimate of what is left to the goal.
        /// </summary>
        public int TotalCost
        {
            get { return costToHere + distanceToGoal; }
        }
        #endregion

        #region Methods
        public bool IsGoal(DDDCoordinate target)
        {
            return coord.Equals(target);
        }

        public override bool Equals(object obj)
        {
            AStarNode other = obj as AStarNode;
            if (other == null) return false;
            return coord.Equals(other.coord);
        }

        public override int GetHashCode()
        {
            return coord.GetHashCode();
        }
        #endregion
    }
}
