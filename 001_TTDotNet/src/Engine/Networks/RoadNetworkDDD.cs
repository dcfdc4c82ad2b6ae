/*
 * Keeps a graph of roads and tunnels on 3D tile coordinates. nodes maps each tile that holds a
 * RoadNode to that node, and paths maps each node to its outgoing RoadPaths; BuildPath always adds
 * a path together with its reverse. Road tiles enter through AddToNode, which either creates a
 * node (splitting any path that already crosses the tile) or extends an existing node, and then
 * links it to a neighbouring node found by GetAdjacentTile. Each path carries world-space points
 * that follow the terrain heights. AStarPathFind searches this graph and returns only the first
 * leg toward the goal.
 */
using System;
using System.Collections.Generic;
using TTDotNet.Util;
using Microsoft.DirectX;
using TTDotNet.Engine.Terrain;
using System.Windows.Forms;

namespace TTDotNet.Engine.Networks
{
    public class DDDRoadNetwork
    {
        #region Class Variables
        /// <summary>
        /// Only tiles with a node appear here; straight tiles between two nodes exist only inside a
        /// path and are found through RoadPath.IsBetween.
        /// </summary>
        Dictionary<DDDCoordinate, RoadNode> nodes; //Map from coordinates -> node
        /// <summary>
        /// Keyed by source node; each list holds the forward paths built from that node and the
        /// reverse paths built toward it. RemovePathsContaining drops a key once its list is empty.
        /// </summary>
        Dictionary<RoadNode, List<RoadPath>> paths;

        /// <summary>
        /// Both arrays are indexed by a rotation's integer value, so each rotation used with them
        /// must convert to 0–3, and adding 2 modulo 4 gives the opposite side. Each pair is the
        /// offset from a tile's coordinate to the midpoint of one of its edges; for example, index
        /// 1 is +0.5 on X.
        /// </summary>
        float[] xChange = new float[] { 0.0f, 0.5f, 0.0f, -0.5f };
        float[] zChange = new float[] { 0.5f, 0.0f, -0.5f, 0.0f };
        #endregion

        #region Constructor / Initilaisations
        public DDDRoadNetwork()
        {
            nodes = new Dictionary<DDDCoordinate, RoadNode>();
            paths = new Dictionary<RoadNode, List<RoadPath>>();
        }
        #endregion
                 
        #region Add Roads/Tunnels to the Network
        /// <summary>
        /// Each coordinate gets one direction, and the direction flips to its opposite for each
        /// next coordinate. For example, a start of 0 gives 0, 2, 0, 2 along the strip. The method
        /// returns true whatever happens.
        /// </summary>
        public bool AddRoad(RoadStrip strip)
        {
            RotateType currentRot = strip.start;            
            foreach (DDDCoordinate coord in strip.coords)
            {
                AddToNode(coord, currentRot, RoadPathType.Road);
                currentRot = (RotateType)(((int)currentRot + 2) % 4);
            }
            return true;
        }
        /// <summary>
        /// The Z comparison runs after the X one, so it wins when both differ; equal coordinates
        /// leave Zero. The tunnel is added only when neither end already has a node, and the method
        /// returns true either way.
        /// </summary>
        public bool AddTunnel(DDDCoordinate start, DDDCoordinate end)
        {
            RotateType rotation = RotateType.Zero;
            if (start.X < end.X)
            {
                rotation = RotateType.Ninety;
            }
            else if (start.X > end.X)
            {
                rotation = RotateType.TwoSeventy;
            }
            if (start.Z < end.Z)
            {
                rotation = RotateType.Zero;
            }
            else if (start.Z > end.Z)
            {
                rotation = RotateType.OneEighty;
            }
            RotateType oppRotate = (RotateType)(((int)rotation + 2) % 4);
            if ((!nodes.ContainsKey(start)) && (!nodes.ContainsKey(end)))
            {
                CreateNewNode(start, rotation, RoadPathType.Tunnel);
                // Each end gets both the tunnel's direction and its opposite, so the node faces
                // along the whole tunnel axis.
                AddToNode(start, oppRotate, RoadPathType.Tunnel);
                CreateNewNode(end, rotation, RoadPathType.Tunnel);
                AddToNode(end, oppRotate, RoadPathType.Tunnel);
                BuildPath(start, end, RoadPathType.Tunnel);
            }
            return true;
        }
        /// <summary>
        /// The return value is always false, and the callers shown ignore it.
        /// </summary>
        private bool AddToNode(DDDCoordinate coord, RotateType rotType, RoadPathType type)
        {
            if (nodes.ContainsKey(coord))
            {
                AddToExisting(coord, rotType, type);
            }
            else
            {                
                CreateNewNode(coord, rotType, type);
            }
            return false;
        }
        private bool CreateNewNode(DDDCoordinate coord, RotateType rotType, RoadPathType type)
        {
            //See if we are adding to a path that already exists;            
            List<RoadPath> pathsContaining = GetPathsContaining(coord);
            List<RotateType> toAdd = new List<RotateType>();
            //Create the new node
            RoadNode newNode = new RoadNode(coord, rotType, type);
            //Update the node list
            nodes[coord] = newNode;    
        
            // If the new tile lies inside a path, the node takes both directions along that path's
            // axis. For example, a path from X=2 to X=6 at the same Z differs in X, so the node
            // gets Ninety and TwoSeventy.
            if (pathsContaining.Count > 0)
            {
                if (pathsContaining[0].Source.Coordinate.X != pathsContaining[0].Destination.Coordinate.X)
                {
                    toAdd.Add(RotateType.Ninety);
                    toAdd.Add(RotateType.TwoSeventy);
                }
                else
                {
                    toAdd.Add(RotateType.Zero);
                    toAdd.Add(RotateType.OneEighty);
                }
            }

            foreach (RotateType r in toAdd)
            {
                newNode.AddToNode(r);
            }

            if (pathsContaining.Count > 0)
            {
                DDDCoordinate source = pathsContaining[0].Source.Coordinate;
                DDDCoordinate dest = pathsContaining[0].Destination.Coordinate;
                // Source and destination are read before the removal, which discards the path
                // objects. BuildPath can index coord because the new node was stored in nodes
                // above.
                RemovePathsContaining(coord); //Remove the path that is being split.
                BuildPath(source, coord, type); //Build Path 1
                BuildPath(coord, dest, type); //Build Path 2
            }               
            
            // neighbour is null when no node lies in that direction at any of the heights
            // GetAdjacentTile tries.
            DDDCoordinate neighbour = GetAdjacentTile(coord, rotType);
            if (neighbour != null && nodes.ContainsKey(neighbour))
            {                
                ConnectNode(coord, rotType, neighbour, type);                
            }
            return true;
        }
        private bool AddToExisting(DDDCoordinate coord, RotateType rotType, RoadPathType type)
        {
            DDDCoordinate neighbour = GetAdjacentTile(coord, rotType);

            // The type is captured before the direction is added, so the check below can see
            // whether this add turned a straight into a junction.
            TileType nodeType = nodes[coord].RoadType;

            //If we already have this coordinate in this orientation then lets not do it again.
            if (nodes[coord].RotateTypes.Contains(rotType))
            {
                // Repeating a direction the node already has changes nothing, so duplicate adds
                // are harmless.
                return false;
            }
            else
            {
                nodes[coord].AddToNode(rotType);
            }   
                
            if (nodeType == TileType.RoadStraight && nodes[coord].RoadType == TileType.RoadJunction)
            {
                List<RoadPath> pathsContaining = GetPathsContaining(coord);
                // The split happens only when the tile lies inside the path and not at either end.
                // A tile that is already an endpoint needs no new segments.
                if (pathsContaining.Count > 0 && coord.Equals(pathsContaining[0].Source.Coordinate) == false && coord.Equals(pathsContaining[0].Destination.Coordinate) == false)
                {
                    DDDCoordinate source = pathsContaining[0].Source.Coordinate;
                    DDDCoordinate dest = pathsContaining[0].Destination.Coordinate;
                    RemovePathsContaining(coord); //Remove the path that is being split.
                    BuildPath(source, coord, type); //Build Path 1
                    BuildPath(coord, dest, type); //Build Path 2
                }
            }               
                            
            // A junction or other non-straight node is linked directly to its neighbour. A
            // straight node instead has the path through it re-routed so that it ends at the
            // neighbour.
            if (nodes[coord].RoadType != TileType.RoadStraight)
            {
                //If we need to make a new connection lets try try it!!!
                if (neighbour != null && nodes.ContainsKey(neighbour))
                {                       
                    ConnectNode(coord, rotType, neighbour, type);
                }
            }
            else
            {                
                List<RoadPath> pathsContaining = GetPathsContaining(coord);
                if (pathsContaining.Count > 0 && neighbour != null)
                {
                    DDDCoordinate source = pathsContaining[0].Source.Coordinate;
                    // Whichever end of the path is not this tile becomes the far end, so the new
                    // path runs from that far end to the neighbour.
                    if (source.Equals(coord)) source = pathsContaining[0].Destination.Coordinate;
                    DDDCoordinate dest = neighbour;
                    RemovePathsContaining(coord); //Remove the path that is being split.
                    BuildPath(source, dest, type);
                }
            }
            return false;
        }
        /// <summary>
        /// The neighbour is linked directly unless it is a straight already reached by a road path.
        /// In that case the neighbour node is removed, and the road is merged into one path from
        /// this tile to the far end. A straight neighbour with two or more incoming paths is left
        /// unlinked.
        /// </summary>
        private void ConnectNode(DDDCoordinate coord, RotateType rotType, DDDCoordinate neighbour, RoadPathType type)
        {
            if (nodes[neighbour].RoadType == TileType.RoadStraight)
            {
                List<RoadPath> pathsTo = GetPathsTo(neighbour);
                if (pathsTo.Count == 0)
                {
                    if (CanConnect(coord, neighbour))
                    {
                        //If this node is a straight and doesn't have anything pointing to it, we can just build a path
                        BuildPath(coord, neighbour, type);
                    }
                }
                else if (pathsTo.Count == 1)
                {
                    if (CanConnect(coord, neighbour))
                    {
                        if (pathsTo[0].RoadPathType == RoadPathType.Road)
                        {
                            // For example, with a road A→N where N is straight, adding C beside N
                            // removes N with its paths and builds C→A. pathsTo[0] was fetched
                            // first, so its source can still be read after N is gone.
                            RemovePathsToFrom(neighbour);
                            BuildPath(coord, pathsTo[0].Source.Coordinate, type);
                        }
                        else
                        {
                            BuildPath(coord, neighbour, type); 
                        }
                    }
                }
            }            
            else
            {
                if (CanConnect(coord, neighbour))
                {
                    BuildPath(coord, neighbour, type);
                }
            }
        }  
        /// <summary>
        /// For each path leaving coord, the matching reverse path in the destination's list is
        /// removed; only the first match is removed per outgoing path. The method then drops
        /// coord's own list and its node. coord must have an entry in paths, or the indexer throws.
        /// </summary>
        private void RemovePathsToFrom(DDDCoordinate coord) //Messy
        {
            List<RoadPath> outgoing = paths[nodes[coord]];
            foreach (RoadPath r in outgoing)
            {
                List<RoadPath> extend = paths[nodes[r.Destination.Coordinate]];
                foreach (RoadPath e in extend)
                {
                    if (e.Destination.Coordinate.Equals(coord))
                    {
                        paths[nodes[e.Source.Coordinate]].Remove(e);
                        break;
                    }
                }
            }
            paths.Remove(nodes[coord]);
            nodes.Remove(coord);
        }
        /// <summary>
        /// Both coordinates must already be in nodes. A road reuses its own points reversed for the
        /// way back, while a tunnel computes the reverse points separately.
        /// </summary>
        private bool BuildPath(DDDCoordinate c1, DDDCoordinate c2, RoadPathType type)
        {
            RoadNode s = nodes[c1];
            RoadNode d = nodes[c2];
            List<Vector3> steps;
            List<Vector3> reverse;

            if (type == RoadPathType.Road)
            {
                steps = GetPathSteps(c1, c2, type);
                reverse = new List<Vector3>(steps);
                reverse.Reverse();
            }
            else
            {
                steps = GetPathSteps(c1, c2, type);
                reverse = GetPathSteps(c2, c1, type);
            }
          
            RoadPath path = new RoadPath(nodes[c1], type, nodes[c2], steps);
            RoadPath reversedPath = new RoadPath(nodes[c2], type, nodes[c1], reverse);

            if (paths.ContainsKey(s))
            {
                List<RoadPath> temp = paths[s];
                temp.Add(path);
            }
            else
            {
                List<RoadPath> temp = new List<RoadPath>();
                temp.Add(path);
                paths[nodes[c1]] = temp;
            }

            if (paths.ContainsKey(nodes[c2]))
            {
                List<RoadPath> temp = paths[d];
                temp.Add(reversedPath);
            }
            else
            {
                List<RoadPath> temp = new List<RoadPath>();
                temp.Add(reversedPath);
                paths[d] = temp;
            }
            return true;
        }       
        /// <summary>
        /// Points start at the midpoint of c1's edge facing c2 and end at c2's edge facing back.
        /// For example, with c1.X=2, c2.X=5 and the same Z, rot is Ninety, start.X is 2.5 and end.X
        /// is 5 + xChange[3] = 4.5. The coordinates are expected to share a row or a column.
        /// </summary>
        private List<Vector3> GetPathSteps(DDDCoordinate c1, DDDCoordinate c2, RoadPathType roadType)
        {
            List<Vector3> steps = new List<Vector3>();

            RotateType rot = RotateType.Zero;
            // Later tests override earlier ones, and Zero remains when c1.Z is less than c2.Z.
            if (c1.X < c2.X) rot = RotateType.Ninety;
            if (c1.Z > c2.Z) rot = RotateType.OneEighty;
            if (c1.X > c2.X) rot = RotateType.TwoSeventy;

            Vector3 start = Vector3.Empty;
            start.X = c1.X + xChange[(int)rot];
            start.Y = Game.gameWorld.Map.GetTileMaxHeight(c1.X, c1.Z);
            // Tunnel nodes sit at the bottom of the tile, while road nodes sit at the top.
            if (nodes[c1].NodeType == RoadPathType.Tunnel) start.Y = Game.gameWorld.Map.GetTileMinHeight(c1.X, c1.Z);
            start.Z = c1.Z + zChange[(int)rot];

            Vector3 end = Vector3.Empty;
            end.X = c2.X + xChange[((int)rot + 2) % 4];
            end.Y = Game.gameWorld.Map.GetTileMaxHeight(c2.X, c2.Z);
            if (nodes[c2].NodeType == RoadPathType.Tunnel) end.Y = Game.gameWorld.Map.GetTileMinHeight(c2.X, c2.Z);
            end.Z = c2.Z + zChange[((int)rot + 2) % 4];
     
            // mult1 and mult2 are the unit step on X or on Z, and x and endVal track whichever
            // axis varies. When travelling toward lower values, the steps and the increment are
            // negated.
            int mult1 = 1;
            int mult2 = 0;
            int increment = 1;
            int x = c1.X;
            int endVal = c2.X;
            if (c1.X == c2.X)
            {
                mult1 = 0;
                mult2 = 1;
                x = c1.Z;
                endVal = c2.Z;
            }
            if (x > endVal)
            {
                mult1 *= -1;
                mult2 *= -1;
                increment = -1;
            }

            if (roadType == RoadPathType.Road)
            {
                steps.Add(start);
                int steppingX = c1.X + mult1;
                int cZ = c1.Z + mult2;
                Vector3 last = start;
                // next is the edge point of the first tile after c1, and each loop pass compares
                // it with the previous point.
                Vector3 next = new Vector3(c1.X + mult1 + xChange[(int)rot], Game.gameWorld.Map.GetTileHeight(c1.X + mult1, c1.Z + mult2), (c1.Z + mult2) + zChange[(int)rot]);
                x += increment;
                // The loop visits each tile strictly between the ends; for X from 2 to 5 it runs
                // for 3 and 4. Adjacent tiles skip it.
                while (x != endVal)
                {                    
                    // A drop adds a point at the previous tile's lowest height, and a rise adds
                    // one at its highest. Equal heights add a point only when both tiles are flat,
                    // so the points follow the slopes.
                    if (last.Y > next.Y)
                    {
                        steps.Add(new Vector3(last.X, Game.gameWorld.Map.GetTileMinHeight(steppingX - mult1, cZ - mult2), last.Z));
                    }
                    else if (last.Y < next.Y)
                    {
                        steps.Add(new Vector3(last.X, Game.gameWorld.Map.GetTileMaxHeight(steppingX - mult1, cZ - mult2), last.Z));
                    }
                    else if (last.Y == next.Y)
                    {
                        if (Game.gameWorld.Map.GetTileSlopeType(steppingX - mult1, cZ - mult2) == SlopeType.FlatSlope && Game.gameWorld.Map.GetTileSlopeType(steppingX, cZ) == SlopeType.FlatSlope)
                        {
                            steps.Add(new Vector3(last.X, Game.gameWorld.Map.GetTileMaxHeight(steppingX - mult1, cZ - mult2), last.Z));
                        }
                    }
                    last = next;
                    next = new Vector3(next.X + mult1, Game.gameWorld.Map.GetTileHeight(steppingX + mult1, cZ + mult2), next.Z + mult2);
                    x += increment;
                    steppingX += mult1;
                    cZ += mult2;
                }
                // The end point is skipped when it coincides with the start, which avoids a
                // duplicate point.
                if (end != start) steps.Add(end);
            }
            else
            {
                // A tunnel is two points at the tiles' lowest heights, so it runs in a straight
                // line under the terrain.
                start.Y = Game.gameWorld.Map.GetTileMinHeight(c1.X, c1.Z);
                end.Y = Game.gameWorld.Map.GetTileMinHeight(c2.X, c2.Z);
                steps.Add(start);
                steps.Add(end);
            }
            
            return steps;
        }
        #endregion
        
        #region Node Connection Methods.
        /// <summary>
        /// Both coordinates must be in nodes; the decision itself belongs to RoadNode.CanConnectTo.
        /// </summary>
        private bool CanConnect(DDDCoordinate coord, DDDCoordinate otherCoord)
        {
            //Get the 2 nodes.
            RoadNode node1 = nodes[coord];
            RoadNode node2 = nodes[otherCoord];

            return node1.CanConnectTo(node2);            
        }
        /// <summary>
        /// Every list of every node is scanned, so the cost grows with the total number of paths.
        /// </summary>
        private List<RoadPath> GetPathsTo(DDDCoordinate neighbour)
        {
            List<RoadPath> pathsContaining = new List<RoadPath>();
            foreach (List<RoadPath> p in paths.Values)
            {
                foreach (RoadPath r in p)
                {
                    if (r.Destination.Coordinate.Equals(neighbour)) pathsContaining.Add(r);
                }
            }
            return pathsContaining;
        }
        /// <summary>
        /// Heights are tried in the order Y, Y+1, Y+2, Y−1, Y−2 by moving the copy; for example,
        /// the −3 step goes from Y+2 down to Y−1. The first tile holding a node is returned, or
        /// null if none does. The result is a new coordinate, not the caller's own.
        /// </summary>
        private DDDCoordinate GetAdjacentTile(DDDCoordinate coord, RotateType rotType)
        {
            DDDCoordinate c = new DDDCoordinate(coord.X, coord.Y, coord.Z);
            if (rotType == RotateType.Zero)
            {
                c.Z += 1;
            }
            else if (rotType == RotateType.Ninety)
            {
                c.X += 1;
            }
            else if (rotType == RotateType.OneEighty)
            {
                c.Z -= 1;
            }
            else
            {
                c.X -= 1;
            }       
            if (nodes.ContainsKey(c))
            {
                return c;
            }
            else
            {
                c.Y += 1;
                if (nodes.ContainsKey(c))
                {
                    return c;
                }
                else
                {
                    c.Y += 1;
                    if (nodes.ContainsKey(c))
                    {
                        return c;
                    }
                    else
                    {
                        c.Y -= 3;
                        if (nodes.ContainsKey(c))
                        {
                            return c;
                        }
                        else
                        {
                            c.Y -= 1;
                            if (nodes.ContainsKey(c))
                            {
                                return c;
                            }
                            else return null;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Matches are gathered before anything is removed, because changing a list while
        /// enumerating it would throw. Since the reverse path also spans coord, both directions go.
        /// Nodes whose lists become empty lose their key in paths but stay in nodes.
        /// </summary>
        private void RemovePathsContaining(DDDCoordinate coord)
        {
            List<RoadPath> containing = new List<RoadPath>();
            //Get all the paths out of the paths in this cell.
            foreach (List<RoadPath> p in paths.Values)
            {
                foreach (RoadPath r in p)
                {
                    if (RoadPath.IsBetween(r.Source.Coordinate, r.Destination.Coordinate, coord))
                    {
                        containing.Add(r);
                    }
                }
            }
            //Remove the Source paths from those node containing lists
            foreach (RoadPath r in containing)
            {
                paths[nodes[r.Source.Coordinate]].Remove(r);
            }
            List<RoadNode> killSet = new List<RoadNode>();
            //Find any nodes with no paths left
            foreach (RoadNode r in paths.Keys)
            {
                if (paths[r].Count == 0) killSet.Add(r);
            }
            //Kill them 
            foreach (RoadNode r in killSet)
            {
                paths.Remove(r);
            }
        }
        private List<RoadPath> GetPathsContaining(DDDCoordinate coord)
        {            
            List<RoadPath> pathsContaining = new List<RoadPath>();
            foreach (List<RoadPath> p in paths.Values)
            {
                foreach (RoadPath r in p)
                {
                    if (RoadPath.IsBetween(r.Source.Coordinate, r.Destination.Coordinate, coord))
                    {
                        pathsContaining.Add(r);
                    }
                }
            }
            return pathsContaining;
        }
        #endregion

        #region Node Pathfinding Functions. 
        internal RoadPath AStarPathFind(DDDCoordinate from, DDDCoordinate to)
        {
            // The search returns null when the ends are equal, when either end has no node, or
            // when no route is found.
            if (from.Equals(to)) return null;
            // The start node has no parent, zero cost and the grid distance as its estimate.
            AStarNode start = new AStarNode(null, from, 0, from.GridDistanceTo(to));
            if (nodes.ContainsKey(from) == false) return null; //These should never happen
            if (nodes.ContainsKey(to) == false) return null; 
            List<AStarNode> path = new List<AStarNode>();
            SortedNodeList openList = new SortedNodeList();
            List<AStarNode> closedList = new List<AStarNode>();
            openList.AddNode(start);
            while (openList.Size() > 0)
            {
                AStarNode node = openList.Pop();
                if (node.IsGoal(to))
                {                   
                    // Following the parents from the goal and inserting each at the front leaves
                    // path[0] as from and path[1] as the next node.
                    while (node != null)
                    {
                        path.Insert(0, node);
                        node = node.Parent;
                    }
                    break;
                }
                List<AStarNode> descentants = GetDescendants(node, to);                
                foreach (AStarNode next in descentants)
                {
                    AStarNode inOpenList = null;
                    if (openList.Contains(next)) inOpenList = openList.Fetch(next);
                    // A descendant is dropped when a copy already in the open or closed list is
                    // cheaper. Otherwise that copy is replaced by the new one.
                    if (inOpenList != null && next.TotalCost > inOpenList.TotalCost)
                    {
                        continue;
                    }
                    AStarNode inClosedList = null;
                    if (closedList.Contains(next)) inClosedList = closedList[closedList.IndexOf(next)];
                    if (inClosedList != null && next.TotalCost > inClosedList.TotalCost) 
                        continue;                    
                    openList.RemoveNode(inOpenList);
                    closedList.Remove(inClosedList);
                    openList.AddNode(next);
                }
                closedList.Add(node);
            }
            if (path.Count > 0)
            {
                // Only the first leg is returned: the outgoing path from from whose destination is
                // path[1]. For a route A→B→C, this is the A→B path.
                List<RoadPath> goingFrom = paths[nodes[from]];
                foreach (RoadPath p in goingFrom)
                {
                    if (p.Destination.Coordinate.Equals(path[1].Coordinate))
                    {
                        return p;
                    }
                }
                return null;
            }
            else return null;
        }
        /// <summary>
        /// Each outgoing path becomes a child whose cost is the parent's cost plus the path length,
        /// and whose estimate is the grid distance from the path's end. A tile without a node or
        /// without paths yields an empty list.
        /// </summary>
        public List<AStarNode> GetDescendants(AStarNode source, DDDCoordinate target)
        {
            DDDCoordinate coord = source.Coordinate;
            List<RoadPath> roadPaths = new List<RoadPath>();
            RoadNode roadNode = null;
            if (nodes.ContainsKey(coord)) roadNode = nodes[coord];
            if (roadNode != null && paths.ContainsKey(roadNode))
            {
                roadPaths = paths[roadNode];
            }
            List<AStarNode> descendants = new List<AStarNode>();
            foreach (RoadPath p in roadPaths)
            {
                int costToHere = source.CostToHere + p.GetPathLength();
                int distToGoal = p.Destination.Coordinate.GridDistanceTo(target);

                AStarNode node = new AStarNode(source, p.Destination.Coordinate, costToHere, distToGoal);
                descendants.Add(node);
            }
            return descendants;           
        }
        #endregion

        #region Methods to get extra information
        /// <summary>
        /// A tile without a node counts as a straight road if some path crosses it, and as Grass
        /// otherwise.
        /// </summary>
        public TileType GetRoadType(DDDCoordinate coord)
        {
            if (nodes.ContainsKey(coord)) return nodes[coord].RoadType;
            List<RoadPath> pathsContaining = GetPathsContaining(coord);
            if (pathsContaining.Count == 0) return TileType.Grass;
            else return TileType.RoadStraight;
        }
        /// <summary>
        /// A tile without a node that lies inside a path gets Ninety when the path runs along X and
        /// Zero otherwise. Invalid means no road at all.
        /// </summary>
        internal RotateType GetRotateType(DDDCoordinate coord)
        {
            if (nodes.ContainsKey(coord)) return nodes[coord].RotateAngle;
            List<RoadPath> pathsContaining = GetPathsContaining(coord);
            if (pathsContaining.Count == 0) return RotateType.Invalid;
            if (pathsContaining[0].Source.Coordinate.X != pathsContaining[0].Destination.Coordinate.X) return RotateType.Ninety;
            else return RotateType.Zero;
        }
        #endregion
    }

    //Simple class for holding the information needed to build a strip of road
    public struct RoadStrip
    {
        /// <summary>
        /// The coordinates are added in list order, and start is the direction given to the first
        /// one.
        /// </summary>
        public List<DDDCoordinate> coords;
        public RotateType start;

        public RoadStrip(List<DDDCoordinate> coords, RotateType start)
        {
            this.coords = coords;
            this.start = start;
        }
    }
}
