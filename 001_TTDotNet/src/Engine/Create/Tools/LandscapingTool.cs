/*
 * Raises or lowers one terrain corner by two height units when the mouse is released over it. It
 * then moves surrounding corners outward, ring by ring, wherever a neighbour differs by more than
 * two. MouseDown only arms a flag, and the edit runs in MouseHandler on the following MouseUp.
 * Each corner edit must pass an edge-distance height limit and CheckCanLandscape, which refuses
 * corners touching roads or buildings. A refused edit ends the spread and calls Map.CancelEdit.
 * Further helpers place corner markers in world space and list a rectangle of corners between two
 * picked corners.
 */
namespace TTDotNet.Engine.Create.Tools
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using TTDotNet.Engine.Terrain;
    using TTDotNet.Engine.ThreeDEngine;
    using TTDotNet.Util;
    using Microsoft.DirectX;

    public class LandscapingTool : Tool
    {
        //tools
        private LandscapingType tool;
        //for showing the user what may be editted
        private InstancedMesh vertexCube;
        /// <summary>
        /// Set only by the ActiveTool setter: false when the tool is None, true for every other
        /// tool.
        /// </summary>
        private bool cubeShown;

        //used when the mouse is down and hasn't come up since
        private bool lmbGoneDown;

        /// <summary>
        /// Keyed by corner coordinate; SetupVertexCubes drops keys that are no longer among the
        /// highlighted corners, and RemoveVertexCubes empties it.
        /// </summary>
        private Dictionary<Coordinate,int> vertexCubes;

        public LandscapingTool(Game game)
            : base(game, ToolType.Landscaping)
        {
            // A new tool starts at None, so MouseHandler changes nothing until ActiveTool is set
            // to Raise or Lower.
            tool = LandscapingType.None;
        }

        /// <summary>
        /// Sets the tool to use.
        /// </summary>
        public LandscapingType ActiveTool
        {
            set
            {
                if (value == LandscapingType.None)
                {
                    //disable pick indicator if using none tool
                    cubeShown = false;
                }
                else if (!cubeShown)
                {
                    //anything but none, show indicators
                    cubeShown = true;
                }
                tool = value;
            }
            get
            {
                return tool;
            }
        }

        /// <summary>
        /// Part of IUIInterface interface. Handles MouseDown events.
        /// </summary>
        public override void MouseDown(Point mouseLocation, GridPickData data)
        {
            // Only the picked corner vertex is forwarded; true marks the press, which MouseHandler
            // treats as arming a later edit.
            MouseHandler(data.CornerVertex, true);
        }

        /// <summary>
        /// Part of IUIInterface interface. Handles MouseUp events.
        /// </summary>
        public override void MouseUp(Point mouseLocation, GridPickData data)
        {
            // Passing false on release is what triggers the actual edit, provided a press was seen
            // first.
            MouseHandler(data.CornerVertex, false);
        }
        
        /// <summary>
        /// Handles a press and release pair for the Raise and Lower tools: nothing changes on
        /// press, and on a release that follows a press the picked corner is edited and the change
        /// spreads outward. A release without an earlier press does nothing.
        /// </summary>
        public void MouseHandler(Coordinate vert, bool lmbDown)
        {
            if (tool == LandscapingType.Lower || tool == LandscapingType.Raise)
            {
                //landscaping

                if (lmbDown)
                {
                    lmbGoneDown = true;
                }
                else
                {
                    if (lmbGoneDown)
                    {
                        // Step of two height units, negated for Lower: a corner at 6 becomes 8 on
                        // Raise or 4 on Lower.
                        int upDown = 2;
                        if (tool == LandscapingType.Lower)
                            upDown *= -1;
                        //vertex that the mouse is over
                        List<CornerHeight> vertsToEdit = new List<CornerHeight>();
                        // Negative coordinates mean no corner was picked, so no edit is made,
                        // though the press flag is still cleared below.
                        if (vert.X > -1 && vert.Z > -1)
                        {
                            vertsToEdit.Add(new CornerHeight(vert.X, vert.Z, Game.gameWorld.Map.GetCornerHeight(vert.X, vert.Z) + upDown));
                            CornerHeight temp = vertsToEdit[0];

                            // Height is clamped at zero: lowering a corner at 1 gives -1, which is
                            // stored as 0.
                            if (vertsToEdit[0].Height < 0)
                            {
                                temp.Height = 0;
                                vertsToEdit[0] = temp;
                            }

                            //find all verts around this one that need changing
                            List<CornerHeight> lastInstance = new List<CornerHeight>();
                            // consistent keeps the ring loop going; landscape records whether
                            // every edit so far was allowed.
                            bool consistent = true;
                            bool landscape = true;

                            // Ring radius: ring dist holds the corners whose Manhattan distance
                            // from the picked corner is exactly dist.
                            int dist = 0;
                            //the list of vertices to change any neighbours
                            List<CornerHeight> verts = new List<CornerHeight>();

                            //Recompile neighbours in a spiral pattern until a recompile gives you 
                            //no consistency issues

                            Map map = Game.gameWorld.Map;

                            //check for bad edit
                            if (vertsToEdit[0].Height / 2 > Math.Min(Math.Min(vertsToEdit[0].X, vertsToEdit[0].Z), Math.Min(map.Width - vertsToEdit[0].X, map.Length - vertsToEdit[0].Z))
                                || !CheckCanLandscape(vertsToEdit[0]))
                            {
                                // Refused when half the new height exceeds the distance to the
                                // nearest map edge, or when a shared tile is road or holds a
                                // building. Example on a 64 by 64 map: at x 3, z 10 the distance
                                // is 3, so height 8 (half 4) is refused and 6 (half 3) is allowed.
                                // Both flags false means the ring loop never runs.
                                landscape = false;
                                consistent = false;
                            }
                            else
                            {
                                // Only the picked corner is written here; the rings below are then
                                // checked outward from it.
                                map.EditLand(vertsToEdit[0]);

                            }

                            // Each pass handles one ring; the loop stops after a ring in which no
                            // corner needed moving, or once an edit is refused.
                            while (consistent)
                            {
                                dist++;
                                // Reset so that only an actual edit in this ring requests another
                                // pass.
                                consistent = false;
                                lastInstance.Clear();
                                // The ring is walked from its top point (z + dist) down both
                                // diagonal sides to its bottom point (z - dist), giving 4 * dist
                                // corners. For dist 1 these are the four orthogonal neighbours;
                                // for dist 2 there are eight, including (x-1, z+1) and (x+1, z-1).
                                // Corners off the map are skipped through CornerCoordExists.
                                int ix = vert.X;
                                int iz = vert.Z + dist;
                                if(map.CornerCoordExists(ix,iz))
                                    lastInstance.Add(new CornerHeight(ix, iz, Game.gameWorld.Map.GetCornerHeight(ix, iz)));

                                for (int t = 1; t < dist; t++)
                                {
                                    ix = vert.X - t;
                                    iz = vert.Z + dist - t;
                                    if (map.CornerCoordExists(ix, iz))
                                        lastInstance.Add(new CornerHeight(ix, iz, Game.gameWorld.Map.GetCornerHeight(ix, iz)));
                                    ix = vert.X + t;
                                    if (map.CornerCoordExists(ix, iz))
                                        lastInstance.Add(new CornerHeight(ix, iz, Game.gameWorld.Map.GetCornerHeight(ix, iz)));
                                    if (!landscape)
                                        break;

                                }
                                ix = vert.X - dist;
                                iz = vert.Z;
                                if (map.CornerCoordExists(ix, iz))
                                    lastInstance.Add(new CornerHeight(ix, iz, Game.gameWorld.Map.GetCornerHeight(ix, iz)));
                                ix = vert.X + dist;
                                if (map.CornerCoordExists(ix, iz))
                                    lastInstance.Add(new CornerHeight(ix, iz, Game.gameWorld.Map.GetCornerHeight(ix, iz)));
                                for (int t = 1; t < dist; t++)
                                {
                                    if (!landscape)
                                        break;

                                    ix = vert.X - t;
                                    iz = vert.Z - dist + t;
                                    if (map.CornerCoordExists(ix, iz))
                                        lastInstance.Add(new CornerHeight(ix, iz, Game.gameWorld.Map.GetCornerHeight(ix, iz)));

                                    ix = vert.X + t;
                                    if (map.CornerCoordExists(ix, iz))
                                        lastInstance.Add(new CornerHeight(ix, iz, Game.gameWorld.Map.GetCornerHeight(ix, iz)));
                                }
                                if (map.CornerCoordExists(vert.X, vert.Z - dist))
                                    lastInstance.Add(new CornerHeight(vert.X, vert.Z - dist, Game.gameWorld.Map.GetCornerHeight(vert.X, vert.Z - dist)));

                                //verts to change neighbours on
                                CornerHeight vertToChange = new CornerHeight(0, 0, 0);

                                int tWidth = Game.gameWorld.Map.Width;
                                int tLength = Game.gameWorld.Map.Length;

                                List<CornerHeight> neighboursToChange = new List<CornerHeight>();
                                // Two passes over the ring: every candidate is checked before any
                                // is written, so a ring is applied whole or refused whole.
                                if (landscape) //check no recompilation error
                                {
                                    foreach (CornerHeight v in lastInstance)
                                    {
                                        // ReJigVertex returns int.MinValue as the height when the
                                        // corner does not need to move.
                                        vertToChange = ReJigVertex(v, upDown);
                                        if (vertToChange.Height != int.MinValue)
                                        {
                                            neighboursToChange.Add(vertToChange);
                                        }
                                    }

                                    foreach (CornerHeight v in neighboursToChange)
                                    {
                                        // Same edge-distance rule as for the picked corner,
                                        // measured from this corner's own position.
                                        int maxh = Math.Min(Math.Min(v.X, v.Z), Math.Min(tWidth - v.X, tLength - v.Z));
                                        bool canLandscape = CheckCanLandscape(v);
                                        if (v.Height / 2 > maxh || !canLandscape)
                                        {
                                            landscape = false;
                                            break;
                                        }
                                    }
                                    if (landscape)
                                    {
                                        foreach (CornerHeight v in neighboursToChange)
                                        {
                                            // An edit in this ring can put the next ring out of
                                            // step, so another pass is requested.
                                            consistent = true;
                                            map.EditLand(v);
                                        }
                                    }
                                }
                            }
                            // A refused edit leaves consistent false, which ends the loop;
                            // Map.CancelEdit is then called after the EditLand calls already made
                            // during this release.
                            if (!landscape)
                                Game.gameWorld.Map.CancelEdit();
                        }
                        // Cleared after every handled release, so the next edit needs a fresh
                        // press.
                        lmbGoneDown = false;
                    }
                }
            }
            else if (tool == LandscapingType.Level)
            {
            }
        }



        //returns whether none of the tiles sharing the corner is a road or holds a building
        private bool CheckCanLandscape(CornerHeight ch)
        {
            //get common tiles
            List<Coordinate> shared = Game.gameWorld.Map.GetSharedTiles(ch);
            Map map = Game.gameWorld.Map;

            foreach (Coordinate coord in shared)
            {
                // One road tile or one building among the shared tiles is enough to refuse the
                // corner.
                if (map.GetLandType(coord.X, coord.Z) == LandType.Road || map.IsBuildingOnTile(coord.X, coord.Z))
                    return false;
            }

            return true;
        }

        #region draw vertex cubes
        private void RemoveVertexCubes()
        {
            foreach (Coordinate c in vertexCubes.Keys)
            {
            }
            vertexCubes.Clear();
        }

        //Add / remove cubes from existing vertex cubes depending on highlighted
        private void SetupVertexCubes(List<TileCorner> highlighted)
        {
            //get unique corners from highlighted
            List<Coordinate> highlightedUnique = GetUniqueCoords(highlighted);
            //if corner cube not in highlighted list, remove
            List<Coordinate> toRemove = new List<Coordinate>();
            //for each vertex cube
            foreach (Coordinate cc in vertexCubes.Keys)
            {
                //if this doesn't exist in the new highlighted listing, set it to be removed
                if (!highlightedUnique.Contains(cc))
                {
                    toRemove.Add(cc);
                }
            }
            //remove 'removed' ones from the dictionary
            foreach (Coordinate cc in toRemove)
            {
                // Removed in a second loop because changing the dictionary while its Keys are
                // being enumerated throws.
                vertexCubes.Remove(cc);
            }

            foreach (TileCorner tc in highlighted)
            {
                if (!vertexCubes.ContainsKey(tc.Coord))
                {
                }

            }
        }

        //Given a list of tilecorners, return all the unique coords in it
        private List<Coordinate> GetUniqueCoords(List<TileCorner> highlighted)
        {
            List<Coordinate> unique = new List<Coordinate>();
            foreach (TileCorner tc in highlighted)
            {
                // Keeps the order of first appearance and drops repeats of a coordinate listed
                // under several corners.
                if (!unique.Contains(tc.Coord))
                {
                    unique.Add(tc.Coord);
                }
            }
            return unique;
        }


        //Calculate the world position of the vertex cube for a tilecorner
        public Vector3 VertexCubePosition(TileCorner corner)
        {
            // Each corner sits half a tile from its tile's centre: NE is +0.5 on both x and z, SW
            // is -0.5 on both. Height is the tile's corner height divided by Game.heightScale. A
            // direction outside the four cases leaves the zero vector.
            Vector3 v = new Vector3();
            int x = corner.Coord.X;
            int z = corner.Coord.Z;
            //get height of associated later
            switch (corner.Corner.Direction)
            {
                case Direction.NE:
                    v = new Vector3(x + 0.5f,
                                   Game.gameWorld.Map.GetTile(x, z).GetCorner(Direction.NE) / Game.heightScale,
                                   z + 0.5f);
                    break;
                case Direction.SE:
                    v = new Vector3(x + 0.5f,
                                   Game.gameWorld.Map.GetTile(x, z).GetCorner(Direction.SE) / Game.heightScale,
                                   z - 0.5f);
                    break;
                case Direction.SW:
                    v = new Vector3(x - 0.5f,
                                   Game.gameWorld.Map.GetTile(x, z).GetCorner(Direction.SW) / Game.heightScale,
                                   z - 0.5f);
                    break;
                case Direction.NW:
                    v = new Vector3(x - 0.5f,
                                   Game.gameWorld.Map.GetTile(x, z).GetCorner(Direction.NW) / Game.heightScale,
                                   z + 0.5f);
                    break;
            }

            return v;
        }
        #endregion

        #region level functions
        //returns all vertices that are bewteen start and finish inclusive, of those not part of highlighted
        private List<TileCorner> LevelledTileCorners(TileCorner start, TileCorner finish)
        {
            List<TileCorner> returnMe = new List<TileCorner>();



            // The finish is first moved to the tile whose corner in start's direction is the same
            // vertex, so both ends index the same corner slot of their tiles.
            Point xzFinish = GetXZFinish(start, finish);

            int xf = xzFinish.X;
            int zf = xzFinish.Y;
            int xinc = 1;
            int zinc = 1;
            // Steps become -1 when the finish lies below the start, so the rectangle can be walked
            // from any of its corners.
            if (start.Coord.X > xf)
            {
                xinc = -1;
            }
            if (start.Coord.Z > zf)
            {
                zinc = -1;
            }
            int x = start.Coord.X;
            int z = start.Coord.Z;
            int w = Game.gameWorld.Width;
            int l = Game.gameWorld.Length;
            // Both ends must lie inside the world's Width and Length; otherwise the list is
            // returned empty.
            if (x > -1 && x < w && xf > -1 && xf < w)
            {
                if (z > -1 && z < l && zf > -1 && zf < l)
                {
                    // Multiplying both sides by the step flips the comparison when the step is -1:
                    // start z 5 and finish 2 walks 5, 4, 3, 2.
                    for (int tz = z; tz * zinc <= zf * zinc; tz += zinc)
                    {
                        for (int tx = x; tx * xinc <= xf * xinc; tx += xinc)
                        {
                            // Every entry copies start's height and direction, so the list
                            // describes one level and one corner slot across the rectangle.
                            returnMe.Add(new TileCorner(new Corner(start.Corner.Height, start.Corner.Direction), new Coordinate(tx, tz)));
                        }
                    }
                }
            }
            return returnMe;
        }

        //Get The Finish corner coord in the correct format
        private Point GetXZFinish(TileCorner start, TileCorner finish)
        {
            // Holds the offset to add to finish's tile so that its corner in start's direction is
            // the same vertex as finish's corner. With the half-tile offsets used in
            // VertexCubePosition, the SW corner of tile (5, 5) and the NE corner of tile (4, 4)
            // coincide, hence (-1, -1) for start NE and finish SW. Point.Y carries the Z
            // coordinate.
            Point returnMe = new Point(0, 0);
            {
                //if in a corner
                //if start is NE
                switch (start.Corner.Direction)
                {
                    case Direction.NE:
                        switch (finish.Corner.Direction)
                        {
                            //Subtract values to get the finish X, Z coordinates
                            case Direction.NE:
                                returnMe.X = 0;
                                returnMe.Y = 0;
                                break;
                            case Direction.SE:
                                returnMe.X = 0;
                                returnMe.Y = -1;
                                break;
                            case Direction.SW:
                                returnMe.X = -1;
                                returnMe.Y = -1;
                                break;
                            case Direction.NW:
                                returnMe.X = -1;
                                returnMe.Y = 0;
                                break;
                        }
                        break;
                    case Direction.SE:
                        switch (finish.Corner.Direction)
                        {
                            case Direction.NE:
                                returnMe.X = 0;
                                returnMe.Y = 1;
                                break;
                            case Direction.SE:
                                returnMe.X = 0;
                                returnMe.Y = 0;
                                break;
                            case Direction.SW:
                                returnMe.X = -1;
                                returnMe.Y = 0;
                                break;
                            case Direction.NW:
                                returnMe.X = -1;
                                returnMe.Y = 1;
                                break;
                        }
                        break;
                    case Direction.SW:
                        switch (finish.Corner.Direction)
                        {
                            case Direction.NE:
                                returnMe.X = 1;
                                returnMe.Y = 1;
                                break;
                            case Direction.SE:
                                returnMe.X = 1;
                                returnMe.Y = 0;
                                break;
                            case Direction.SW:
                                returnMe.X = 0;
                                returnMe.Y = 0;
                                break;
                            case Direction.NW:
                                returnMe.X = 0;
                                returnMe.Y = 1;
                                break;
                        }
                        break;
                    case Direction.NW:
                        switch (finish.Corner.Direction)
                        {
                            case Direction.NE:
                                returnMe.X = 1;
                                returnMe.Y = 0;
                                break;
                            case Direction.SE:
                                returnMe.X = 1;
                                returnMe.Y = -1;
                                break;
                            case Direction.SW:
                                returnMe.X = 0;
                                returnMe.Y = -1;
                                break;
                            case Direction.NW:
                                returnMe.X = 0;
                                returnMe.Y = 0;
                                break;
                        }
                        break;
                }
            }
            return new Point(finish.Coord.X + returnMe.X, finish.Coord.Z + returnMe.Y);
        }
        #endregion

        private CornerHeight ReJigVertex(CornerHeight source, int upDown)
        {
            // The first neighbour differing by more than 2 decides: the corner moves one step by
            // upDown, is clamped at zero, and is returned. Example: when raising with upDown 2, a
            // corner at 2 beside one at 6 becomes 4.
            List<CornerHeight> near = CornerHeight.GetVertexNeighbours(source);

            foreach (CornerHeight ch in near)
            {
                if (Math.Abs(source.Height - ch.Height) > 2)
                {
                    source.SetHeight(source.Height + upDown);
                    if (source.Height < 0)
                        source.SetHeight(0);
                    return source;
                }
            }
            // No neighbour differs by more than 2, so int.MinValue is returned as the height to
            // tell the caller this corner stays.
            source.SetHeight(int.MinValue);
            return source;
        }

    }
}
