/*
 * Builds and draws a height-mapped grid terrain and answers mouse picks against it. The map is cut
 * into 16 by 16 tile sectors, and each sector keeps three things: a CPU array of 12 vertices per
 * tile (four triangles fanned round a centre vertex), a dynamic vertex buffer copied from that
 * array, and an index buffer. The constructor builds the arrays and buffers once. Each Update
 * applies the map's pending corner height changes to the arrays, recomputes the touched triangles'
 * flat normals and re-uploads only the sectors flagged in updateNeeded. Pick steps a ray over the
 * map to collect candidate tiles, then tests their triangles and corner quarters against the same
 * CPU vertices.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TTXNA.src.Engine.Terrain;
using TTXNA.src.Util;

namespace TTXNA.src.Engine.Graphics
{
    public class TTTerrain : TTObject
    {
        private Vector3 low = new Vector3(0, 0, -1);

        Effect effect;
        EffectParameter wvpParameter;
        EffectParameter textureParameter;
        VertexDeclaration vertexDeclaration;

        /// <summary>
        /// Position sits at byte 0, normal at 12 and texture coordinate at 24, which gives a
        /// 32-byte stride. TerrainVertex must be laid out in the same order for SetData to line up
        /// with it.
        /// </summary>
        public readonly VertexElement[] TerrainVertexDeclaration =
            new VertexElement[]
			{
				new VertexElement(0, 0, VertexElementFormat.Vector3,
					VertexElementMethod.Default, VertexElementUsage.Position, 0),

				new VertexElement(0, sizeof(float) * 3, VertexElementFormat.Vector3, 
					VertexElementMethod.Default, VertexElementUsage.Normal, 0),

                new VertexElement(0, sizeof(float) * 6, VertexElementFormat.Vector2, 
					VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
			};


        Texture2D grassTex;

        /// <summary>
        /// Set in each Render to a 336-unit square of tile space around the camera, aligned to
        /// sector edges.
        /// </summary>
        public Rectangle viewableLand;

        const int border = 10;
        /// <summary>
        /// Tiles per sector side. The map's width and length must be multiples of it, and every
        /// per-tile offset below is (zInSector * splitSize + xInSector) * 12.
        /// </summary>
        const int splitSize = 16;

        /// <summary>
        /// Indexed [sectorX, sectorZ]; each array holds 16 * 16 * 12 = 3072 vertices in tile row
        /// order. Picking, height edits and buffer rebuilds all read these CPU copies.
        /// </summary>
        private TerrainVertex[,][] vertices;
        VertexBuffer[,] vertexBuffers;
        /// <summary>
        /// Per-sector dirty flags, set by ModifyCorner and cleared once Update has re-uploaded that
        /// sector.
        /// </summary>
        bool[,] updateNeeded;
        RotateType[,] rotateTypes;
        Texture2D[,] textures;

        /// <summary>
        /// One index buffer per sector, all filled from the same sectorIndices array.
        /// </summary>
        IndexBuffer[,] gridIndexBuffer;

        /// <summary>
        /// Holds the identity list 0..3071. Every tile writes its own 12 vertices, so the index
        /// buffer shares nothing and simply replays the vertex array in order.
        /// </summary>
        int[] sectorIndices;
        private Dictionary<Texture2D, IndexBuffer>[,] ibs;

        private int vertChanges = 0;


        /// <summary>
        /// Four UV sets for a quad's corners, keyed 0 to 3. Each entry is the previous one shifted
        /// by one place, so the same texture can be laid down in four rotations.
        /// </summary>
        static Dictionary<int, Vector2[]> texCoords;

        static TTTerrain()
        {
            TTTerrain.texCoords = new Dictionary<int, Vector2[]>();

            TTTerrain.texCoords.Add(0, new Vector2[]
            {
                new Vector2( 1,0 ),
                new Vector2( 1,1 ),
                new Vector2( 0,1 ),
                new Vector2( 0,0 ),
            });

            TTTerrain.texCoords.Add(1, new Vector2[]
            {
                new Vector2( 0,0 ),
                new Vector2( 1,0 ),
                new Vector2( 1,1 ),
                new Vector2( 0,1 ),
            });

            TTTerrain.texCoords.Add(2, new Vector2[]
            {
                new Vector2( 0,1 ),
                new Vector2( 0,0 ),
                new Vector2( 1,0 ),
                new Vector2( 1,1 ),
            });

            TTTerrain.texCoords.Add(3, new Vector2[]
            {
                new Vector2( 1,1 ),
                new Vector2( 0,1 ),
                new Vector2( 0,0 ),
                new Vector2( 1,0 ),
            });
        }

        //from -.5,-.5 --> map.Width - .5, map.Length - .5
        Map map;

        /// <summary>
        /// Requires a map whose width and length are multiples of splitSize; otherwise it throws
        /// before any GPU resource is made.
        /// </summary>
        public TTTerrain(Map map)
            : base(ObjectType.Terrain)
        {
            Vector3 sun = Vector3.One;
            sun.Normalize();
            this.map = map;

            if (map.Width % TTTerrain.splitSize != 0 || map.Length % TTTerrain.splitSize != 0)
            {
                throw new Exception("ZOMGZ mutliple of splitsize");
            }
            // The declaration must exist before BuildGrid, because BuildVertexBuffer sizes each
            // buffer from its stride.
            vertexDeclaration = new VertexDeclaration(TTXNAGame.graphics.GraphicsDevice, TerrainVertexDeclaration);
            SetupEffect();
            viewableLand = Rectangle.Empty;

            grassTex = TTXNAGame.content.Load<Texture2D>("Assets/Textures/Ground/grass");

            BuildGrid();
        }

        private void SetupEffect()
        {
            effect = TTXNAGame.content.Load<Effect>("Assets/Shaders/TerrainShader");
            wvpParameter = effect.Parameters["WorldViewProjection"];
            textureParameter = effect.Parameters["tex"];
        }

        private void BuildGrid()
        {
            BuildFourTriangleVB();
            BuildIndices();
            BuildTextures();
        }

        /// <summary>
        /// Fills every sector's vertex array with a flat grid at Y = 0 with all normals pointing
        /// up, then uploads it. Tile (x, z) covers x - 0.5..x + 0.5 and z - 0.5..z + 0.5.
        /// </summary>
        private void BuildFourTriangleVB()
        {
            vertices = new TerrainVertex[(map.Width / splitSize), (map.Length / splitSize)][];

            // 12 vertices per tile: four triangles of three vertices each, none shared, so each
            // corner appears twice within a tile.
            int size = (splitSize * splitSize * 12);

            Vector3 light = new Vector3(0, 1, -1);
            light.Normalize();

            for (int j = 0; j < map.Length / splitSize; j++)
            {
                int zOffset = j * TTTerrain.splitSize;

                for (int i = 0; i < map.Width / splitSize; i++)
                {
                    int xOffset = i * TTTerrain.splitSize;

                    vertices[i, j] = new TerrainVertex[size];
                    int k = 0;

                    for (int y = 0; y < TTTerrain.splitSize; y++)
                    {
                        for (int x = 0; x < TTTerrain.splitSize; x++)
                        {
                            // Corner UVs from set 0 put texture (0,0) at the tile's low-x low-z
                            // corner, (1,0) at high-x low-z, (1,1) at high-x high-z and (0,1) at
                            // low-x high-z. Each tile therefore shows the whole texture, and the
                            // centre gets (0.5, 0.5).
                            TerrainVertex tUL = new TerrainVertex(new Vector3(x + 0.5f + xOffset, 0, (y - 0.5f) + zOffset), Vector3.Up, texCoords[0][0]);
                            TerrainVertex tBR = new TerrainVertex(new Vector3(x + 0.5f + xOffset, 0, (y + 0.5f) + zOffset), Vector3.Up, texCoords[0][1]);
                            TerrainVertex tBL = new TerrainVertex(new Vector3(x - 0.5f + xOffset, 0, (y + 0.5f) + zOffset), Vector3.Up, texCoords[0][2]);
                            TerrainVertex tUR = new TerrainVertex(new Vector3(x - 0.5f + xOffset, 0, (y - 0.5f) + zOffset), Vector3.Up, texCoords[0][3]);
                            TerrainVertex middle = new TerrainVertex(new Vector3(x + xOffset, 0, y + zOffset), Vector3.Up, new Vector2(0.5f, 0.5f));

                            // The rest of the class hard-codes this per-tile layout. Slots 0 and
                            // 11 are the low-x low-z corner, 2 and 3 high-x low-z, 5 and 6 high-x
                            // high-z, 8 and 9 low-x high-z, and 1, 4, 7 and 10 the centre. Slots
                            // 0, 3, 6 and 9 thus hold one copy of each corner, which is what Pick,
                            // MinHeight and MaxHeight read.
                            vertices[i, j][k++] = tUR;
                            vertices[i, j][k++] = middle;
                            vertices[i, j][k++] = tUL;
                            vertices[i, j][k++] = tUL;
                            vertices[i, j][k++] = middle;
                            vertices[i, j][k++] = tBR;
                            vertices[i, j][k++] = tBR;
                            vertices[i, j][k++] = middle;
                            vertices[i, j][k++] = tBL;
                            vertices[i, j][k++] = tBL;
                            vertices[i, j][k++] = middle;
                            vertices[i, j][k++] = tUR;
                        }
                    }
                }
            }
            BuildVertexBuffer();
        }

        private void BuildIndices()
        {
            CreateIndices();
        }

        /// <summary>
        /// Gives each sector its own int index buffer of 3072 entries copied from sectorIndices, so
        /// CreateIndices must have filled that array first. ReloadResources calls this again to
        /// recreate the buffers.
        /// </summary>
        public void FinaliseIndexBuffers()
        {
            GraphicsDevice device = TTXNAGame.graphics.GraphicsDevice;

            gridIndexBuffer = new IndexBuffer[map.Width / splitSize, map.Length / splitSize];

            for (int j = 0; j < map.Length / splitSize; j++)
            {
                for (int i = 0; i < map.Width / splitSize; i++)
                {

                    gridIndexBuffer[i, j] = new IndexBuffer(device, typeof(int), splitSize * splitSize * 12, ResourceUsage.None);
                    gridIndexBuffer[i, j].SetData(sectorIndices);
                }
            }
        }

        private void BuildTextures()
        {
            textures = new Texture2D[map.Width, map.Length];
            rotateTypes = new RotateType[map.Width, map.Length];
        }

        /// <summary>
        /// Builds the shared per-sector index list and then the GPU index buffers: 16 * 16 * 4 * 3
        /// = 3072 indices, one per vertex.
        /// </summary>
        public void CreateIndices()
        {
            int indicesPerSector = splitSize * splitSize * 4 * 3;

            sectorIndices = new int[indicesPerSector];

            int pos = 0;
            for (int j = 0; j < splitSize; j++)
            {
                for (int i = 0; i < splitSize; i++)
                {
                    // pos always equals offset here, so each sectorIndices[n] ends up as n. For
                    // tile i 2, j 1 the offset is (16 + 2) * 12 = 216.
                    int tileOffset = j * TTTerrain.splitSize + i;
                    int offset = tileOffset * 12;

                    sectorIndices[pos++] = offset;
                    sectorIndices[pos++] = offset + 1;
                    sectorIndices[pos++] = offset + 2;

                    sectorIndices[pos++] = offset + 3;
                    sectorIndices[pos++] = offset + 4;
                    sectorIndices[pos++] = offset + 5;

                    sectorIndices[pos++] = offset + 6;
                    sectorIndices[pos++] = offset + 7;
                    sectorIndices[pos++] = offset + 8;

                    sectorIndices[pos++] = offset + 9;
                    sectorIndices[pos++] = offset + 10;
                    sectorIndices[pos++] = offset + 11;
                }
            }
            FinaliseIndexBuffers();

        }


        /// <summary>
        /// Maps a world x, z to the tile whose centre is nearest. It returns (-1, -1) when the
        /// point lies outside -0.5..Width - 0.5 or -0.5..Length - 0.5; the bounds are strict, so
        /// points on the outer edges count as outside.
        /// </summary>
        Coordinate GetCoordFor(float x, float z)
        {
            Coordinate ret = new Coordinate(-1, -1);

            if (x > -.5 && z >-.5 && x < map.Width - .5 && z < map.Length - .5)
            {
                // Adding 0.5 before Floor rounds to the nearest tile: x = 3.4 gives Floor(3.9) =
                // 3, and x = 3.6 gives Floor(4.1) = 4.
                ret.X = (int)Math.Floor(x + .5f);
                ret.Z = (int)Math.Floor(z + .5f);
            }

            return ret;
        }

        /// <summary>
        /// Finds the tile, the triangle within it and the nearest corner under a ray. The first
        /// pass steps along the ray. Wherever a sample is inside the map and within a tile's corner
        /// height band, it records that tile and its neighbours. The second pass intersects the
        /// four triangles of each recorded tile and keeps the closest hit. A miss returns (-1, -1),
        /// Coordinate.Invalid and RotateType.Invalid.
        /// </summary>
        public GridPickData Pick(Ray ray)
        {
            Vector3 currentStep = ray.Position;
            float distPerStep = 4;

            bool startedInMap = false;
            bool hitBounds = false;

            Coordinate underMouseInit = GetCoordFor(ray.Position.X, ray.Position.Z);



            if (underMouseInit.X != -1)
            {
                startedInMap = true;
            }

            Vector3 step = ray.Direction;
            Dictionary<Coordinate, bool> testedTiles = new Dictionary<Coordinate, bool>();

            // Stops once the ray has been over the map and then left it, or once the sample drops
            // below -|direction.Y| or reaches Y 2000. At this check step has been restored to the
            // full direction, so the lower limit is one direction length in Y below zero.
            while (!((startedInMap && hitBounds) || (currentStep.Y < -Math.Abs(step.Y) || currentStep.Y >= 2000)))
            {
                // The direction is cut to a quarter for this sample and restored at the end of the
                // loop, so each iteration moves by direction / 4 without the step shrinking over
                // iterations. With direction (0, -8, 4), each sample moves by (0, -2, 1).
                step *= 1 / distPerStep;
                currentStep += step;
                Coordinate underMouse = GetCoordFor(currentStep.X, currentStep.Z);

                if (underMouse.X != -1)
                {
                    // A tile counts only when the sample's Y lies within one step's Y movement of
                    // the tile's corner height range.
                    if (currentStep.Y < MaxHeight(underMouse) + Math.Abs(step.Y) && currentStep.Y > MinHeight(underMouse) - Math.Abs(step.Y))
                    {
                        // Adjacent tiles' triangles are queued as well as this one's. The keys act
                        // as a set, so repeats from overlapping neighbourhoods collapse into one
                        // entry.
                        foreach (Coordinate c in Coordinate.GetNeighbours(underMouse))
                        {
                            testedTiles[c] = true;
                        }
                        testedTiles[underMouse] = true;
                    }
                    if (!startedInMap)
                    {
                        startedInMap = true;
                    }
                }
                else
                {
                    if (startedInMap)
                    {
                        hitBounds = true;
                    }
                }
                step *= distPerStep;
            }
            Coordinate pickedCoord = new Coordinate(-1, -1);
            RotateType rotateType = RotateType.Invalid;
            int t1, t2, t3, t4, last;

            Vector3 v1, v2, v3, v4, v5;
            int sectX;
            int sectZ;

            float bestDistance = float.MaxValue;

            // The order of testedTiles does not matter here, because only a strictly smaller hit
            // distance replaces the current pick.
            foreach (Coordinate c in testedTiles.Keys)
            {
                sectX = c.X / splitSize;
                sectZ = c.Z / splitSize;

                // Tile (35, 20) lies in sector (2, 1) at in-sector (3, 4), so tileOffset = 3 + 4 *
                // 16 = 67 and its vertices start at slot 804.
                int tileOffset = (c.X % splitSize) + (c.Z % splitSize) * TTTerrain.splitSize;

                int offset = tileOffset * 12;

                // t1..t4 are slots 0, 3, 6 and 9: one copy of each corner, in the order low-x
                // low-z, high-x low-z, high-x high-z, low-x high-z. last is slot 1, the centre.
                last = offset + 1;
                t1 = 0 * 3 + offset;
                t2 = 1 * 3 + offset;
                t3 = 2 * 3 + offset;
                t4 = 3 * 3 + offset;
                v1 = new Vector3(vertices[sectX, sectZ][t1].X, vertices[sectX, sectZ][t1].Y, vertices[sectX, sectZ][t1].Z);
                v2 = new Vector3(vertices[sectX, sectZ][t2].X, vertices[sectX, sectZ][t2].Y, vertices[sectX, sectZ][t2].Z);
                v3 = new Vector3(vertices[sectX, sectZ][t3].X, vertices[sectX, sectZ][t3].Y, vertices[sectX, sectZ][t3].Z);
                v4 = new Vector3(vertices[sectX, sectZ][t4].X, vertices[sectX, sectZ][t4].Y, vertices[sectX, sectZ][t4].Z);
                v5 = new Vector3(vertices[sectX, sectZ][last].X, vertices[sectX, sectZ][last].Y, vertices[sectX, sectZ][last].Z);

                float? distHit1, distHit2, distHit3, distHit4;
                // Each triangle fans from one corner through the centre to the next corner, in the
                // same order as the stored tile triangles. The first to fourth are reported as
                // RotateType Zero, Ninety, OneEighty and TwoSeventy.
                Intersection.RayIntersectsTriangle(ref ray, ref v1, ref v5, ref v2, out distHit1);
                Intersection.RayIntersectsTriangle(ref ray, ref v2, ref v5, ref v3, out distHit2);
                Intersection.RayIntersectsTriangle(ref ray, ref v3, ref v5, ref v4, out distHit3);
                Intersection.RayIntersectsTriangle(ref ray, ref v4, ref v5, ref v1, out distHit4);

                // A null distance compares false with <, so a miss never replaces the best. On
                // ties, the earlier triangle or tile is kept.
                if (distHit1 < bestDistance && distHit1 != null)
                {
                    pickedCoord = c;
                    bestDistance = (float)distHit1;
                    rotateType = RotateType.Zero;
                }
                if (distHit2 < bestDistance && distHit2 != null)
                {
                    pickedCoord = c;
                    bestDistance = (float)distHit2;
                    rotateType = RotateType.Ninety;
                }
                if (distHit3 < bestDistance && distHit3 != null)
                {
                    pickedCoord = c;
                    bestDistance = (float)distHit3;
                    rotateType = RotateType.OneEighty;
                }
                if (distHit4 < bestDistance && distHit4 != null)
                {
                    pickedCoord = c;
                    bestDistance = (float)distHit4;
                    rotateType = RotateType.TwoSeventy;
                }

            }

            Coordinate corner = Coordinate.Invalid;

            // The corner is only searched on the tile that won the triangle test.
            if (!pickedCoord.IsInvalid)
                corner = PickCorner(pickedCoord, ray);

            return new GridPickData(pickedCoord, corner, rotateType);
        }

        /// <summary>
        /// Returns the lowest of a tile's four corner heights, read from slots 0, 3, 6 and 9; the
        /// centre vertex is not included. MaxHeight mirrors this for the highest.
        /// </summary>
        private float MinHeight(Coordinate overTile)
        {
            int sectX = overTile.X / splitSize;
            int sectZ = overTile.Z / splitSize;

            int tileOffset = (overTile.X % splitSize) + (overTile.Z % splitSize) * TTTerrain.splitSize;

            int offset = tileOffset * 12;

            float minHeight = float.MaxValue;

            for (int i = 0; i < 4; i++)
            {
                float current = (vertices[sectX, sectZ][offset + i * 3].Y);
                if (current < minHeight)
                    minHeight = current;
            }
            return minHeight;
        }

        private float MaxHeight(Coordinate overTile)
        {
            int sectX = overTile.X / splitSize;
            int sectZ = overTile.Z / splitSize;

            int tileOffset = (overTile.X % splitSize) + (overTile.Z % splitSize) * TTTerrain.splitSize;

            int offset = tileOffset * 12;

            float maxHeight = float.NegativeInfinity;
            for (int i = 0; i < 4; i++)
            {
                float current = vertices[sectX, sectZ][offset + i * 3].Y;
                if (current > maxHeight)
                    maxHeight = current;
            }
            return maxHeight;
        }

        /// <summary>
        /// Chooses which of a tile's four corners a ray points at. The tile's edge is walked as
        /// eight points, each edge midpoint (at the mean height of its two corners) followed by the
        /// next corner. Each consecutive pair is fanned with the centre into a triangle, and the
        /// first triangle the ray crosses names the quarter of the tile, and hence the corner,
        /// nearest the hit.
        /// </summary>
        private Coordinate PickCorner(Coordinate tile, Ray ray)
        {
            int sectX = tile.X / splitSize;
            int sectZ = tile.Z / splitSize;

            int tileOffset = (tile.X % splitSize) + (tile.Z % splitSize) * TTTerrain.splitSize;

            int offset = tileOffset * 12;

            int t1, t2, t3, t4, last;
            t1 = 0 * 3 + offset;
            t2 = 1 * 3 + offset;
            t3 = 2 * 3 + offset;
            t4 = 3 * 3 + offset;
            last = offset + 1;

            Vector3 v1 = new Vector3(vertices[sectX, sectZ][t1].X, vertices[sectX, sectZ][t1].Y, vertices[sectX, sectZ][t1].Z);
            Vector3 v2 = new Vector3(vertices[sectX, sectZ][t2].X, vertices[sectX, sectZ][t2].Y, vertices[sectX, sectZ][t2].Z);
            Vector3 v3 = new Vector3(vertices[sectX, sectZ][t3].X, vertices[sectX, sectZ][t3].Y, vertices[sectX, sectZ][t3].Z);
            Vector3 v4 = new Vector3(vertices[sectX, sectZ][t4].X, vertices[sectX, sectZ][t4].Y, vertices[sectX, sectZ][t4].Z);
            Vector3 v5 = new Vector3(vertices[sectX, sectZ][last].X, vertices[sectX, sectZ][last].Y, vertices[sectX, sectZ][last].Z);

            // The order is: low-z edge midpoint, high-x low-z corner, high-x edge midpoint, high-x
            // high-z corner, high-z edge midpoint, low-x high-z corner, low-x edge midpoint, low-x
            // low-z corner, then the first point again to close the loop.
            List<Vector3> points = new List<Vector3>();
            points.Add(new Vector3(tile.X, AveHeight(vertices[sectX, sectZ][t1], vertices[sectX, sectZ][t2]), tile.Z - .5f));
            points.Add(v2);
            points.Add(new Vector3(tile.X + .5f, AveHeight(vertices[sectX, sectZ][t2], vertices[sectX, sectZ][t3]), tile.Z));
            points.Add(v3);
            points.Add(new Vector3(tile.X, AveHeight(vertices[sectX, sectZ][t3], vertices[sectX, sectZ][t4]), tile.Z + .5f));
            points.Add(v4);
            points.Add(new Vector3(tile.X - .5f, AveHeight(vertices[sectX, sectZ][t1], vertices[sectX, sectZ][t4]), tile.Z));
            points.Add(v1);
            points.Add(points[0]);

            int foundIndex = -1;

            float? dist = float.MaxValue;

            for (int i = 0; i < points.Count - 1; i++)
            {
                Vector3 p1 = points[i];
                Vector3 p2 = points[i + 1];
                Intersection.RayIntersectsTriangle(ref ray, ref p1, ref v5, ref p2, out dist);
                if (dist != null)
                {
                    foundIndex = i;
                    break;
                }
            }

            // Each pair of consecutive triangles surrounds one corner: 0-1 the high-x low-z
            // corner, 2-3 high-x high-z, 4-5 low-x high-z and 6-7 low-x low-z. Corner (cx, cz)
            // sits at world (cx - 0.5, cz - 0.5), so the high-x low-z corner of tile (5, 7) is (6,
            // 7). A ray that crosses none leaves foundIndex at -1, which also takes this first
            // branch.
            if (foundIndex < 2)
                return new Coordinate(tile.X + 1, tile.Z);
            else if (foundIndex < 4)
                return new Coordinate(tile.X + 1, tile.Z + 1);
            else if (foundIndex < 6)
                return new Coordinate(tile.X, tile.Z + 1);
            else if (foundIndex < 8)
                return new Coordinate(tile.X, tile.Z);

            return Coordinate.Invalid;
        }

        private float AveHeight(TerrainVertex terrainVertex, TerrainVertex terrainVertex_2)
        {
            return (terrainVertex.Y + terrainVertex_2.Y) / 2.0f;
        }

        /// <summary>
        /// Recreates every GPU vertex and index buffer from the CPU vertices and sectorIndices
        /// arrays, which stay unchanged.
        /// </summary>
        public override void ReloadResources()
        {
            BuildVertexBuffer();
            FinaliseIndexBuffers();
        }

        /// <summary>
        /// Allocates one dynamic vertex buffer per sector and copies that sector's vertices into
        /// it. It also replaces updateNeeded with a fresh all-false array, so flags pending at a
        /// reload are dropped; the uploaded data already contains those edits.
        /// </summary>
        private void BuildVertexBuffer()
        {
            updateNeeded = new bool[map.Width / splitSize, map.Length / splitSize];
            vertexBuffers = new VertexBuffer[map.Width / splitSize, map.Length / splitSize];

            int primitiveCount = splitSize * splitSize * 4;
            // 1024 triangles * 3 vertices * 32-byte stride = 98,304 bytes, exactly one sector's
            // 3072 vertices.
            int size = primitiveCount * 3 * vertexDeclaration.GetVertexStrideSize(0);
            for (int j = 0; j < map.Length / splitSize; j++)
            {
                for (int i = 0; i < map.Width / splitSize; i++)
                {
                    // Manual management mode leaves re-creating these buffers to this class, which
                    // ReloadResources does by calling back here.
                    vertexBuffers[i, j] = new VertexBuffer(TTXNAGame.graphics.GraphicsDevice, size, ResourceUsage.Dynamic, ResourceManagementMode.Manual);

                    vertexBuffers[i, j].SetData(vertices[i, j]);
                }
            }

        }

        /// <summary>
        /// Draws all sectors with one pass of the terrain shader and the grass texture. The light
        /// direction is fixed at normalize(0.5, 1, 0.5).
        /// </summary>
        public override void Render(TTCamera camera)
        {
            effect.Parameters["lightDir"].SetValue(Vector3.Normalize(new Vector3(.5f, 1, .5f)));

            GraphicsDevice device = TTXNAGame.graphics.GraphicsDevice;
            device.RenderState.CullMode = CullMode.CullClockwiseFace;
            device.VertexDeclaration = vertexDeclaration;

            // There is no world matrix: vertex positions are already in world space, so view *
            // projection is the full transform.
            wvpParameter.SetValue(camera.View * camera.Projection);
            textureParameter.SetValue(grassTex);

            // Camera X 100 gives (int)(100 / 16) * 16 - 160 = 96 - 160 = -64, so the rectangle
            // spans -64 to 272. 336 is 21 sectors wide.
            viewableLand.X = (int) (camera.Position.X / TTTerrain.splitSize) * TTTerrain.splitSize - 160;
            viewableLand.Width = 336;
            viewableLand.Y = (int) (camera.Position.Z / TTTerrain.splitSize) * TTTerrain.splitSize - 160;
            viewableLand.Height = 336;

            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();
            
            // Loops over all sectors, binding each one's own index and vertex buffer before
            // drawing.
            for (int j = 0; j < map.Length / splitSize; j++)
            {
                for (int i = 0; i < map.Width / splitSize; i++)
                {
                    device.Indices = gridIndexBuffer[i, j];

                    device.Vertices[0].SetSource(vertexBuffers[i, j], 0, vertexDeclaration.GetVertexStrideSize(0));
                    // Each sector draws 3072 vertices and 3072 / 3 = 1024 triangles, using the
                    // identity index list from 0.
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertices[i, j].Length, 0, vertices[i, j].Length / 3);
                }
            }
            effect.CurrentTechnique.Passes[0].End();
            effect.End();
        }

        /// <summary>
        /// Applies the map's queued corner edits to the vertex arrays, re-uploads only the sectors
        /// those edits marked dirty, and logs the time taken. map.ClearChanges runs every frame,
        /// whether or not the queue held anything.
        /// </summary>
        public override void Update(GameTime elapsedTime)
        {
            List<CornerHeight> changes = map.ToUpdate;

            if (changes.Count > 0)
            {
                Stopwatch s = new Stopwatch();
                s.Start();
                EnactChanges(changes);

                int total = 0;

                for (int j = 0; j < map.Length / splitSize; j++)
                {
                    for (int i = 0; i < map.Width / splitSize; i++)
                    {
                        if (updateNeeded[i, j])
                        {
                            vertexBuffers[i, j].SetData(vertices[i, j]);
                            updateNeeded[i, j] = false;
                            total++;
                        }
                    }
                }
                s.Stop();
                Console.WriteLine("Update took " + s.ElapsedMilliseconds + " for " + total + " sectors!");
            
                vertChanges = 0;
            }
            map.ClearChanges();
        }

        /// <summary>
        /// Turns each map corner into sector vertex updates. A corner on a sector's low-x or low-z
        /// edge is shared with the neighbouring sector or sectors. It is therefore also written
        /// there at in-sector coordinate 16 (splitSize), which UpdateVertex accepts for the tiles
        /// that lie inside that sector.
        /// </summary>
        private void EnactChanges(List<CornerHeight> changes)
        {
            for (int i = 0; i < changes.Count; i++)
            {
                CornerHeight current = changes[i];

                int xInSector = current.X % splitSize;
                int zInSector = current.Z % splitSize;

                int xSector = current.X / splitSize;
                int zSector = current.Z / splitSize;

                // An interior corner, with both in-sector values above 0, touches one sector.
                // Corner (32, 5) gives xInSector 0, zInSector 5 and sector (2, 0); it is written
                // in sector (2, 0) at (0, 5) and in sector (1, 0) at (16, 5).
                if (xInSector > 0)
                {
                    if (zInSector > 0)
                    {
                        UpdateVertex(xInSector, zInSector, xSector, zSector, current.Height);
                    }
                    else
                    {
                        UpdateVertex(xInSector, 0, xSector, zSector, current.Height);
                        UpdateVertex(xInSector, splitSize, xSector, zSector - 1, current.Height);
                    }
                }
                else
                {
                    if (zInSector > 0)
                    {
                        UpdateVertex(0, zInSector, xSector, zSector, current.Height);
                        UpdateVertex(splitSize, zInSector, xSector - 1, zSector, current.Height);
                    }
                    else
                    {
                        // A corner on both sector edges, such as (32, 48), is shared by up to four
                        // sectors: (2, 3), (1, 3), (1, 2) and (2, 2).
                        UpdateVertex(0, 0, xSector, zSector, current.Height);
                        UpdateVertex(splitSize, 0, xSector - 1, zSector, current.Height);
                        UpdateVertex(splitSize, splitSize, xSector - 1, zSector - 1, current.Height);
                        UpdateVertex(0, splitSize, xSector, zSector - 1, current.Height);
                    }
                }
            }
        }

        /// <summary>
        /// True when (x, z) is a tile inside one sector, 0..15 on each axis.
        /// </summary>
        private bool IsValidInSector(int x, int z)
        {
            return x > -1 && z > -1 && x < splitSize && z < splitSize;
        }

        /// <summary>
        /// Writes one corner height into every tile of this sector that has that corner. Relative
        /// to in-sector corner (x, z), the touching tiles are UR (x, z - 1), BR (x, z), BL (x - 1,
        /// z) and UL (x - 1, z - 1). Each is handled only if it is on the map and inside this
        /// sector; both copies of the corner in that tile are written, and the tile's centre is
        /// reset from the map's tile height.
        /// </summary>
        private void UpdateVertex(int xInSector, int zInSector, int xSector, int zSector, float height)
        {
            Coordinate UR = new Coordinate(xSector * splitSize + xInSector, zSector * splitSize + zInSector - 1);
            Coordinate BR = new Coordinate(xSector * splitSize + xInSector, zSector * splitSize + zInSector);
            Coordinate BL = new Coordinate(xSector * splitSize + xInSector - 1, zSector * splitSize + zInSector);
            Coordinate UL = new Coordinate(xSector * splitSize + xInSector - 1, zSector * splitSize + zInSector - 1);

            Coordinate relUR = new Coordinate(xInSector, zInSector - 1);
            Coordinate relBR = new Coordinate(xInSector, zInSector);
            Coordinate relBL = new Coordinate(xInSector - 1, zInSector);
            Coordinate relUL = new Coordinate(xInSector - 1, zInSector - 1);
            // Map heights are divided by 6 to give world Y, so a height of 12 becomes Y 2. The
            // tile centres below are scaled the same way.
            height /= 6.0f;

            int i;

            // For tile (x, z - 1) this point is its low-x high-z corner, slots 8 and 9. The sector
            // check rejects z - 1 = -1 and x = 16 here; the caller's write into the neighbouring
            // sector covers those tiles.
            if (map.IsValid(UR) && IsValidInSector(xInSector, zInSector - 1))
            {
                i = ((relUR.Z * splitSize + relUR.X) * 12);

                ModifyCorner(xSector, zSector, i + 8, height);
                ModifyCorner(xSector, zSector, i + 9, height);

                float middle = map.GetTileHeight(UR);
                // The centre takes the map's stored height for this tile instead of being derived
                // here from the four corners.
                RectifyMiddle(xSector, zSector, i, middle / 6.0f);
            }

            // For tile (x, z) this point is its low-x low-z corner, slots 0 and 11.
            if (map.IsValid(BR) && IsValidInSector(xInSector, zInSector))
            {
                i = ((relBR.Z * splitSize + relBR.X) * 12);

                ModifyCorner(xSector, zSector, i + 0, height);
                ModifyCorner(xSector, zSector, i + 11, height);

                float middle = map.GetTileHeight(BR);
                RectifyMiddle(xSector, zSector, i, middle / 6.0f);
            }

            // For tile (x - 1, z) this point is its high-x low-z corner, slots 2 and 3.
            if (map.IsValid(BL) && IsValidInSector(xInSector - 1, zInSector))
            {
                i = ((relBL.Z * splitSize + relBL.X) * 12);

                ModifyCorner(xSector, zSector, i + 2, height);
                ModifyCorner(xSector, zSector, i + 3, height);

                float middle = map.GetTileHeight(BL);
                RectifyMiddle(xSector, zSector, i, middle / 6.0f);
            }

            // For tile (x - 1, z - 1) this point is its high-x high-z corner, slots 5 and 6.
            if (map.IsValid(UL) && IsValidInSector(xInSector - 1, zInSector - 1))
            {
                i = ((relUL.Z * splitSize + relUL.X) * 12);

                ModifyCorner(xSector, zSector, i + 5, height);
                ModifyCorner(xSector, zSector, i + 6, height);

                float middle = map.GetTileHeight(UL);
                RectifyMiddle(xSector, zSector, i, middle / 6.0f);
            }

        }


        /// <summary>
        /// Sets all four copies of a tile's centre, slots 1, 4, 7 and 10 (one per triangle), so
        /// each of the tile's triangle normals is recomputed as well.
        /// </summary>
        private void RectifyMiddle(int xSector, int zSector, int baseVertex, float height)
        {
            ModifyCorner(xSector, zSector, baseVertex + 1, height);
            ModifyCorner(xSector, zSector, baseVertex + 4, height);
            ModifyCorner(xSector, zSector, baseVertex + 7, height);
            ModifyCorner(xSector, zSector, baseVertex + 10, height);
        }

        /// <summary>
        /// Sets one vertex's Y and recomputes a flat normal for the triangle that contains it, from
        /// the cross product of the triangle's two edges out of its first vertex. The normal is
        /// written to all three vertices, and the sector is flagged for upload. Because normals are
        /// per triangle, a corner shared by several triangles gets a separate normal in each.
        /// </summary>
        private void ModifyCorner(int xSector, int zSector, int vertexNum, float height)
        {
            vertices[xSector, zSector][vertexNum].Y = height;
            // Slot 8 lies in the triangle of slots 6, 7 and 8, since 8 / 3 * 3 = 6.
            int triangle = (vertexNum / 3) * 3;

            Vector3 side1 = vertices[xSector, zSector][triangle + 1].Position - vertices[xSector, zSector][triangle].Position;
            Vector3 side2 = vertices[xSector, zSector][triangle + 2].Position - vertices[xSector, zSector][triangle].Position;
            Vector3 normal = Vector3.Cross(side1, side2);
            normal.Normalize();
            vertices[xSector, zSector][triangle].Normal = normal;
            vertices[xSector, zSector][triangle + 1].Normal = normal;
            vertices[xSector, zSector][triangle + 2].Normal = normal;

            updateNeeded[xSector, zSector] = true;
        }
    }
}
