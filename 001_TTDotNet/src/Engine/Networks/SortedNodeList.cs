using System.Collections.Generic;

namespace TTDotNet.Engine.Networks
{
    /// <summary>
    /// The open list of the A* search, kept in ascending order of TotalCost.
    /// </summary>
    public class SortedNodeList
    {
        private List<AStarNode> nodes;

        public SortedNodeList()
        {
            nodes = new List<AStarNode>();
        }

        /// <summary>
        /// Inserts the node after every node of lower or equal total cost. An equal node already
        /// in the list is not removed; the caller removes it first.
        /// </summary>
        public void AddNode(AStarNode node)
        {
            int i = 0;
            while (i < nodes.Count && nodes[i].TotalCost <= node.TotalCost)
            {
                i++;
            }
            nodes.Insert(i, node);
        }

        /// <summary>
        /// Removes and returns the node of lowest total cost.
        /// </summary>
        public AStarNode Pop()
        {
            AStarNode first = nodes[0];
            nodes.RemoveAt(0);
            return first;
        }

        public int Size()
        {
            return nodes.Count;
        }

        /// <summary>
        /// Whether a node at the same coordinate is in the list.
        /// </summary>
        public bool Contains(AStarNode node)
        {
            return nodes.Contains(node);
        }

        /// <summary>
        /// The stored node at the same coordinate as node, or null.
        /// </summary>
        public AStarNode Fetch(AStarNode node)
        {
            int i = nodes.IndexOf(node);
            if (i == -1) return null;
            return nodes[i];
        }

        /// <summary>
        /// Removes the node at the same coordinate; null, for a node that was not open, does
        /// nothing.
        /// </summary>
        public void RemoveNode(AStarNode node)
        {
            if (node != null) nodes.Remove(node);
        }
    }
}
