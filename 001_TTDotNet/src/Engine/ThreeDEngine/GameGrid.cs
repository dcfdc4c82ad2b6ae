/*
 * Renders and edits a square-tiled height-field terrain split into 16×16-tile sectors, each with
 * its own vertex buffer of corner and tile-centre vertices. Construction fills CPU-side vertex
 * copies and uploads them to the buffers. AddHeights must then run to build the shared per-sector
 * index template and the base index buffers that Render draws first. UpdateLand changes heights in
 * the CPU copy, then either streams single vertices into locked buffers or rewrites whole sectors.
 * UpdateTile and UpdateHighlight place or free 12-index blocks in index buffers keyed by sector,
 * texture and orientation, which Render draws in two further passes. Pick marches a ray across the
 * grid and tests candidate tiles' triangles, and PickCorner and PickSide split the hit tile into
 * wedges.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Runtime.InteropServices;
using TTDotNet.Engine.Terrain;
using Rectangle = System.Drawing.Rectangle;
using TTDotNet.Util;
using System.Diagnostics;

namespace TTDotNet.Engine.ThreeDEngine
{
    /// <summary>
    /// Registered with the base as a landscape object; Render and ReloadResources are the overrides
    /// the engine drives.
    /// </summary>
    public class GameGrid:AJObject
    {
        /// <summary>
        /// Number of sectors drawn on each side of the camera's sector, so each Render pass covers
        /// at most 61×61 sectors; the 480 and 976 in Render equal 30×16 and 61×16.
        /// </summary>
        const int border=30;
        /// <summary>
        /// Tiles along each sector edge; both grid sizes must be multiples of it. A sector holds
        /// 17×17 corner vertices and 16×16 centre vertices, 545 in all, and its rows sit 33 entries
        /// apart in the array: 17 corners followed by 16 centres.
        /// </summary>
        const int splitSize = 16;

        /// <summary>
        /// Grid size in tiles, stored as short, so the constructor's cast keeps sizes only up to
        /// 32767.
        /// </summary>
        private short gridWidth;
        private short gridLength;

        /// <summary>
        /// One locked stream per sector, held open across EditVertex calls within one UpdateLand
        /// batch so each vertex write avoids another lock; null or closed means the sector's buffer
        /// is not locked right now.
        /// </summary>
        private GraphicsStream[,] vertStreams;

        /// <summary>
        /// Texture drawn over every visible sector in Render's first pass, beneath the per-tile
        /// textures.
        /// </summary>
        private GameTexture grassTex;


        /// <summary>
        /// Texture that UpdateHighlight and Render use for HighlightType.Full.
        /// </summary>
        private GameTexture fullHighlightTex;
        private GameTexture halfHighlightTex;

        /// <summary>
        /// The vistble land after a centering calculation so glouds and stuff outside of
        /// viewable range don't break borders
        /// </summary>
        public static Rectangle viewableLand = Rectangle.Empty;

        /// <summary>
        /// Eight texture transforms: 0–3 rotate the texture coordinates by 0, 90, 180 and 270
        /// degrees about Z, and 4–7 apply the same rotations followed by a 180 degree turn about X,
        /// which mirrors them. GetOrientation picks the index, and Render looks the matrix up by
        /// the orientation key of each index buffer.
        /// </summary>
        private Matrix[] rotMatrices;
        /// <summary>
        /// CPU copy of every sector's vertices, indexed [xSector, zSector]. EditVertex changes
        /// heights here first, Pick and the height helpers read from it, and BuildVertexBuffer
        /// uploads it again.
        /// </summary>
        private CustomVertex.PositionTextured[,][] vertices;


        /// <summary>
        /// One vertex buffer per sector, shared by the base, tile and highlight passes because all
        /// their indices are sector-local.
        /// </summary>
        private VertexBuffer[,] vertexBuffers;
        /// <summary>
        /// Rotation last applied to each tile in full-grid coordinates; UpdateTile compares against
        /// it to skip unchanged tiles and to find the orientation of the block it frees.
        /// </summary>
        private RotateType[,] rotateTypes;
        /// <summary>
        /// Texture last applied to each tile in full-grid coordinates; null means the tile has no
        /// block in any per-texture index buffer yet.
        /// </summary>
        private GameTexture[,] textures;
        private int[,] tileNumbers;


        //index variables
        private int allTilesIndices;
        private int prims;

        /// <summary>
        /// Base index buffers, one per sector, each filled with sectorIndices.
        /// </summary>
        private IndexBuffer[,] gridIndexBuffer;
        /// <summary>
        /// Index template built by AddHeights. The indices are local to a sector's vertex array, so
        /// one template serves every sector.
        /// </summary>
        private int[] sectorIndices;
        //index caches for each sector, holds a list of free
        //spots in the index buffer after a texture has been changed
        private Dictionary<GameTexture,Dictionary<int,List<int>>>[,] indexSpaces;
        //keeps track of where each tile index starts, so
        //we can edit it
        private Dictionary<GameTexture,Dictionary<int,List<int>>>[,] tileIndices;
        //everytime we need to use a new texture, we create a new
        //index buffer for it
        private Dictionary<GameTexture,Dictionary<int,IndexBuffer>>[,] ibs;
        //when we setup the tiles, we need to keep track of the start
        //of our tiles index data. We put that here
        Dictionary<Tile, int> indexStarts;




        /****Highlight Variables****
         * 
         * They are very similar to the tile index stuff
         * cept that there is no overhead for update attempts,
         * they just keep changing the tex, orientation and position
         * if they need to
         * 
         * 
         * 
         * 
         * ***Highlight Variables***/
        private Dictionary<GameTexture, Dictionary<int, List<int>>>[,] highlightSpaces;//these are the free spaces in the index buffer where no texture is
        /// <summary>
        /// CPU mirror of each highlight index buffer; Render draws Count / 3 triangles from it,
        /// freed blocks included.
        /// </summary>
        private Dictionary<GameTexture, Dictionary<int, List<int>>>[,] highlightIndices;//these are the rows in the texture of the index buffer
        private Dictionary<GameTexture, Dictionary<int, IndexBuffer>>[,] highlightIBs;//this is the actual index buffer
        private Dictionary<Tile, int> highlightStarts;//this is where each highlight starts its index 'row'

        /// <summary>
        /// Sized to the whole grid, not per sector, and indexed by the tile's global coordinates.
        /// </summary>
        private RotateType[,] highlightRotates;//the rotate of the highlight
        private HighlightType[,] highlightTypes;//the type texture that is being rendered
        /// <summary>
        /// HighlightType.NoHighlight maps to null, which makes UpdateHighlight skip writing a new
        /// block and skip freeing an old one.
        /// </summary>
        private Dictionary<HighlightType, GameTexture> highlightToTex;//get the texture for the highlight type

        /// <summary>
        /// Reused one-element array through which EditVertex writes a single vertex to a stream.
        /// </summary>
        private CustomVertex.PositionTextured[] singleVert = new CustomVertex.PositionTextured[1];
        /// <summary>
        /// Bytes per vertex. PositionTextured holds five floats, so 20; EditVertex multiplies it by
        /// the vertex number to get a byte offset.
        /// </summary>
        private int strideSize = Marshal.SizeOf(typeof(CustomVertex.PositionTextured));

        /// <summary>
        /// Sizes are in tiles. Highlight state and the tile index dictionaries are set up before
        /// BuildGrid, which fills vertex data and uploads the vertex buffers; the base index
        /// buffers appear only once AddHeights is called, so that call must come before Render.
        /// </summary>
        public GameGrid(int width, int length)
            : base(ObjectType.Landscape)
        {
            // For example, 256 passes, while 100 throws because 100 % 16 is 4.
            if (width % splitSize != 0 || length % splitSize != 0)
            {
                throw new Exception("ZOMGZ mutliple of 16");
            }
            // viewableLand is static, so it is reset here; otherwise a previous grid's rectangle
            // would stay until the first Render.
            viewableLand = Rectangle.Empty;
            gridWidth = (short)width;
            gridLength = (short)length;
            vertStreams = new GraphicsStream[gridWidth / splitSize, gridLength / splitSize];
            // 12 × 16 × 16 = 3072.
            allTilesIndices = 12 * splitSize * splitSize;

            tileIndices = new Dictionary<GameTexture, Dictionary<int, List<int>>>[width / splitSize, length / splitSize];
            indexStarts = new Dictionary<Tile, int>();
            indexSpaces = new Dictionary<GameTexture, Dictionary<int, List<int>>>[width / splitSize, length / splitSize];


            // SetupHighlight also reads gridWidth and gridLength, so it has to run after they are
            // assigned.
            SetupHighlight();
            string grassFol = "artwork/512/grassNewC.jpg";
            grassTex = Game.textureCacher.LoadTexture(grassFol);

            BuildGrid(width, length);
        }

        /// <summary>
        /// Allocates the per-sector highlight dictionary arrays, whose entries UpdateHighlight
        /// fills lazily. It also loads the two highlight textures and links each HighlightType to
        /// its texture.
        /// </summary>
        private void SetupHighlight()
        {
            highlightSpaces = new Dictionary<GameTexture, Dictionary<int, List<int>>>[gridWidth / splitSize, gridLength / splitSize];
            highlightIndices = new Dictionary<GameTexture, Dictionary<int, List<int>>>[gridWidth / splitSize, gridLength / splitSize];
            highlightIBs = new Dictionary<GameTexture, Dictionary<int, IndexBuffer>>[gridWidth / splitSize, gridLength / splitSize];
            highlightStarts = new Dictionary<Tile, int>();

            highlightRotates = new RotateType[gridWidth, gridLength];
            highlightTypes = new HighlightType[gridWidth, gridLength];
            highlightToTex = new Dictionary<HighlightType, GameTexture>();
            
            string fullHighlight = "artwork/512/fullHighlight.tga";
            fullHighlightTex = Game.textureCacher.LoadTexture(fullHighlight);

            string halfHighlight = "artwork/512/halfHighlight.tga";
            halfHighlightTex = Game.textureCacher.LoadTexture(halfHighlight);

            highlightToTex[HighlightType.Full] = fullHighlightTex;
            highlightToTex[HighlightType.Half] = halfHighlightTex;
            highlightToTex[HighlightType.NoHighlight] = null;

        }


        /// <summary>
        /// Fills vertex data and vertex buffers, allocates the per-sector tile dictionary array and
        /// the per-tile texture and rotation arrays, and builds the rotation matrices; no index
        /// buffer is created here.
        /// </summary>
        private void BuildGrid(int width,int length)
        {
            prims = 2 * width * length * 2 + (length - 1) * 2 * 2;
            BuildFourTriangleVB();
            BuildIndices();
            BuildTextures();
            BuildMatrices();
        }

        /// <summary>
        /// For each sector, walks corner rows z = 0..16. Each row writes 17 corners offset by -0.5
        /// and then, except after the last row, 16 tile centres at whole coordinates. A tile at
        /// global (X, Z) therefore has its centre at (X, Z) and its corners at ±0.5. Every height
        /// starts at 0.
        /// </summary>
        private void BuildFourTriangleVB()
        {
            vertices = new CustomVertex.PositionTextured[gridWidth / splitSize, gridLength / splitSize][];

            // 17 × 17 + 16 × 16 = 545 vertices per sector.
            int numPoints = (splitSize + 1) * (splitSize + 1) + splitSize * splitSize;

            int vd = 0;
            // vc is the sector's z index and row its x index; the array is indexed [row, vc].
            for (int vc = 0; vc < gridLength / splitSize; vc++)
            {
                for (int row = 0; row < gridWidth / splitSize; row++)
                {
                    vertices[row, vc] = new CustomVertex.PositionTextured[numPoints];
                    for (int z = 0; z < splitSize + 1; z++)
                    {
                        for (int x = 0; x < splitSize + 1; x++)
                        {

                            // Corner x, z of sector (row, vc) sits at world (x - 0.5 + 16·row, 0,
                            // z - 0.5 + 16·vc); for sector (1, 2) and corner (3, 4) that is (18.5,
                            // 0, 35.5).
                            vertices[row, vc][vd] = new CustomVertex.PositionTextured(x - 0.5f + row * splitSize, 0, z - 0.5f + vc * splitSize, 0, 0);
                            // Corner texture coordinates alternate between 0 and 1 with the parity
                            // of x and z, so one copy of the texture spans one tile and
                            // neighbouring tiles see it mirrored; GetOrientation's result depends
                            // on the same parities.
                            if (x % 2 == 0)
                            {
                                if (z % 2 == 0)
                                {
                                    vertices[row, vc][vd].Tu = 0;
                                    vertices[row, vc][vd].Tv = 1;
                                }
                                else
                                {
                                    vertices[row, vc][vd].Tu = 0;
                                    vertices[row, vc][vd].Tv = 0;
                                }
                            }
                            else
                            {
                                if (z % 2 == 0)
                                {
                                    vertices[row, vc][vd].Tu = 1;
                                    vertices[row, vc][vd].Tv = 1;
                                }
                                else
                                {
                                    vertices[row, vc][vd].Tu = 1;
                                    vertices[row, vc][vd].Tv = 0;
                                }
                            }
                            vd++;
                        }
                        // No centre row follows the last corner row, which keeps the count at 545;
                        // the array stride is 33 between corner rows.
                        if (z != splitSize)
                        {
                            for (int halfs = 0; halfs < splitSize; halfs++)
                            {
                                // Centre of local tile (halfs, z), with texture coordinate (0.5,
                                // 0.5); its array index is z·33 + 17 + halfs.
                                vertices[row, vc][vd++] = new CustomVertex.PositionTextured(halfs + row * splitSize, 0, z + vc * splitSize, 0.5f, 0.5f);
                            }
                        }
                    }
                    // The write index restarts for each sector because every sector has its own
                    // array.
                    vd = 0;
                }
            }

            // Vertex buffers are built from the arrays just filled, so this call must follow the
            // loops.
            BuildVertexBuffer();  
        }


        /// <summary>
        /// Allocates only the per-sector array; the dictionaries and index buffers inside it are
        /// created lazily by UpdateTile.
        /// </summary>
        private void BuildIndices()
        {
            ibs = new Dictionary<GameTexture,Dictionary<int,IndexBuffer>>[gridWidth / splitSize, gridLength / splitSize];
        }

        /// <summary>
        /// Needs sectorIndices from AddHeights, because SetData copies that template into every
        /// sector's buffer. ReloadResources calls it again, which works because the template stays
        /// in the field.
        /// </summary>
        public void FinaliseIndexBuffers()
        {
            gridIndexBuffer = new IndexBuffer[gridWidth / splitSize, gridLength / splitSize];

            for (int y = 0; y < gridLength / splitSize; y++)
            {
                for (int x = 0; x < gridWidth / splitSize; x++)
                {
                    // Write-only buffers in the default pool, sized for all 3072 indices of a
                    // sector.
                    gridIndexBuffer[x, y] = new IndexBuffer(typeof(int), allTilesIndices, Game.device,
                        Usage.WriteOnly, Pool.Default);
                }
            }

            for (int y = 0; y < gridLength / splitSize; y++)
            {
                for (int x = 0; x < gridWidth / splitSize; x++)
                {
                    gridIndexBuffer[x, y].SetData(sectorIndices, 0, LockFlags.None);
                }
            }

            // Sampler states are set on the device as a side effect; MaxAnisotropy reuses
            // splitSize, so it is 16.
            Game.device.SamplerState[0].MagFilter = TextureFilter.Anisotropic;
            Game.device.SamplerState[0].MaxAnisotropy = splitSize;
            Game.device.SamplerState[0].MinFilter = TextureFilter.Anisotropic;
            Game.device.SamplerState[0].MipFilter = TextureFilter.Anisotropic;
        }

        /// <summary>
        /// Fills the eight texture transforms that Render selects by orientation key.
        /// </summary>
        private void BuildMatrices()
        {
            rotMatrices = new Matrix[8];
            rotMatrices[0] = Matrix.RotationZ(Geometry.DegreeToRadian(0));
            rotMatrices[1] = Matrix.RotationZ(Geometry.DegreeToRadian(90));
            rotMatrices[2] = Matrix.RotationZ(Geometry.DegreeToRadian(180));
            rotMatrices[3] = Matrix.RotationZ(Geometry.DegreeToRadian(270));

            // Entries 4–7 multiply by a 180 degree turn about X, which mirrors the texture
            // coordinates compared with entries 0–3.
            rotMatrices[4] = Matrix.RotationZ(Geometry.DegreeToRadian(0)) * Matrix.RotationX(Geometry.DegreeToRadian(180));
            rotMatrices[5] = Matrix.RotationZ(Geometry.DegreeToRadian(90)) * Matrix.RotationX(Geometry.DegreeToRadian(180));
            rotMatrices[6] = Matrix.RotationZ(Geometry.DegreeToRadian(180)) * Matrix.RotationX(Geometry.DegreeToRadian(180));
            rotMatrices[7] = Matrix.RotationZ(Geometry.DegreeToRadian(270)) * Matrix.RotationX(Geometry.DegreeToRadian(180));
        }

        /// <summary>
        /// Per-tile arrays in full-grid coordinates; entries start null and zero until UpdateTile
        /// sets them.
        /// </summary>
        private void BuildTextures()
        {
            textures = new GameTexture[gridWidth, gridLength];
            rotateTypes = new RotateType[gridWidth, gridLength];
        }

        /// <summary>
        /// Corner heights arrive in tile-corner coordinates. The first pass writes each corner into
        /// every sector that stores a copy of it, then collects the up to four tiles that meet at
        /// the corner. The second pass rewrites those tiles' centre vertices from the map's tile
        /// heights. The final step either closes the streams EditVertex left open or uploads whole
        /// marked sectors. An empty list does nothing.
        /// </summary>
        public void UpdateLand(List<CornerHeight> corners)
        {
            //for efficiency, if we make 10,000 changes to corners, then
            //we need to copy the entire dataset back to the vertex buffer
            //instead of lots of small localised changes
            if (corners.Count > 0)
            {
                //whichever is faster
                bool writeAll = true;
                // Up to 10000 corners, writeAll stays true and each EditVertex writes its vertex
                // straight into a locked stream. Above that, only the CPU copy changes, and each
                // marked sector is uploaded in one piece at the end.
                if (corners.Count > 10000)
                    writeAll = false;

                // Set of tiles, keyed x then z, whose centre heights must be refreshed; the
                // dictionaries drop the duplicates that arise when neighbouring corners share
                // tiles.
                Dictionary<int, Dictionary<int, bool>> heightsToUpdate = new Dictionary<int, Dictionary<int, bool>>();
                int y = 0;
                bool hasRightMostHeights = false;
                Map map = Game.gameWorld.Map;
                
                foreach (CornerHeight corner in corners)
                {
                    int index = 0;
                    int x = corner.X;
                    y = corner.Z;

                    // Corner (35, 20) gives local (3, 4) in sector (2, 1).
                    int xLocal = x % splitSize;
                    int yLocal = y % splitSize;
                    int xSector = x / splitSize;
                    int ySector = y / splitSize;


                    //is a point on dat thar plane o' course
                    index = 0;
                    // Neither local coordinate is zero, so the corner lies inside this sector and
                    // has a single copy at yLocal·33 + xLocal; local (3, 4) gives 4·17 + 3 + 4·16
                    // = 135.
                    if (xLocal != 0 && yLocal % splitSize != 0)
                    {
                        xLocal = x % splitSize;
                        yLocal = y % splitSize;

                        index = yLocal * (splitSize + 1) + xLocal + (yLocal) * splitSize;

                        EditVertex(xSector, ySector, index, corner.Height, writeAll);
                    }
                    else
                    {
                        //the vert is either on the left or bottom border
                        //4 possible edits - am I left or bottom border
                        if (x % splitSize == 0 && x != 0)
                        {
                            hasRightMostHeights = true;
                            if (y != gridLength)//some weirdness with edits on cliffs
                            {
                                // A corner on a sector's left column is also column 16 of the
                                // sector to its left: corner (32, 5) edits sector 1 at 5·33 + 16 =
                                // 181.
                                xLocal += splitSize;
                                index = yLocal * (splitSize + 1) + xLocal + (yLocal) * splitSize;
                                EditVertex(xSector - 1, ySector, index, corner.Height, writeAll);
                            }
                        }

                        // A corner on a sector's bottom row is also row 16 of the sector below:
                        // corner (5, 32) edits sector (0, 1) at 16·33 + 5 = 533.
                        if (y % splitSize == 0 && y != 0)
                        {
                            xLocal = x % splitSize;
                            yLocal += splitSize;
                            if (x != gridWidth)
                            {
                                index = yLocal * (splitSize + 1) + xLocal + (yLocal) * splitSize;
                                EditVertex(xSector, ySector - 1, index, corner.Height, writeAll);
                            }

                            // hasRightMostHeights comes from the left-column check above, so a
                            // corner on both edges also lands in the diagonal sector, at its last
                            // vertex, 16·33 + 16 = 544.
                            if (hasRightMostHeights)
                            {
                                xLocal += splitSize;
                                index = yLocal * (splitSize + 1) + xLocal + (yLocal) * splitSize;
                                EditVertex(xSector - 1, ySector - 1, index, corner.Height, writeAll);
                            }
                        }

                        //put one on the far side
                        if (x < gridWidth && y < gridLength)
                        {
                            // This sector's own copy. Corners at x == gridWidth or y == gridLength
                            // have no sector of their own and are stored only in the neighbours;
                            // on a 256-wide grid, x = 256 edits sector 15 at column 16.
                            xLocal = x % splitSize;
                            yLocal = y % splitSize;
                            index = yLocal * (splitSize + 1) + xLocal + (yLocal) * splitSize;
                            EditVertex(xSector, ySector, index, corner.Height, writeAll);
                        }
                    }



                    //put all heights that we need to update
                    //into the heightsToUpdate data structure
                    hasRightMostHeights = false;
                    // The four tiles sharing corner (x, y) are (x, y), (x-1, y), (x, y-1) and
                    // (x-1, y-1); map.ValidateCoord decides which of them are added.
                    if (map.ValidateCoord(x, y))
                    {
                        if (!heightsToUpdate.ContainsKey(x))
                        {
                            heightsToUpdate.Add(x, new Dictionary<int, bool>());
                        }
                        heightsToUpdate[x][y] = true;
                    }

                    if (map.ValidateCoord(x - 1, y))
                    {
                        if (!heightsToUpdate.ContainsKey(x - 1))
                        {
                            heightsToUpdate.Add(x - 1, new Dictionary<int, bool>());
                        }
                        heightsToUpdate[x - 1][y] = true;
                    }

                    if (map.ValidateCoord(x, y - 1))
                    {
                        if (!heightsToUpdate.ContainsKey(x))
                        {
                            heightsToUpdate.Add(x, new Dictionary<int, bool>());
                        }
                        heightsToUpdate[x][y - 1] = true;
                    }

                    if (map.ValidateCoord(x - 1, y - 1))
                    {
                        if (!heightsToUpdate.ContainsKey(x - 1))
                        {
                            heightsToUpdate.Add(x - 1, new Dictionary<int, bool>());
                        }
                        heightsToUpdate[x - 1][y - 1] = true;
                    }
                }

                Stopwatch watch = new Stopwatch();
                watch.Start();
                // Marks the sectors whose tile centres were visited below; only the non-writeAll
                // upload reads it.
                bool[,] sectorsToUpdate = new bool[gridWidth / splitSize, gridLength / splitSize];                
                foreach (int x in heightsToUpdate.Keys)
                {
                    foreach (int ay in heightsToUpdate[x].Keys)
                    {
                        int xLocal = x % splitSize;
                        int yLocal = ay % splitSize;
                        int xSector = x / splitSize;
                        int ySector = ay / splitSize;
                        sectorsToUpdate[xSector, ySector] = true;
                        // Centre vertex of tile (x, ay): yLocal·33 + 17 + xLocal, so tile (35, 20)
                        // uses 4·33 + 17 + 3 = 152.
                        int index = yLocal * (splitSize * 2 + 1) + splitSize + 1 + xLocal;
                        float tileHeight = map.GetTileHeight(x, ay);
                        if (this.vertices[xSector, ySector][index].Y != tileHeight)
                        {
                            EditVertex(xSector, ySector, index, tileHeight, writeAll);
                        }
                    }
                }

                // Bulk path: EditVertex has only changed the CPU arrays, so each marked sector's
                // whole array is written back.
                if (!writeAll)
                {
                    watch.Stop();
                    watch.Start();
                    //write all heights back to the vertex buffers
                    for (int j = 0; j < gridLength / splitSize; j++)
                    {
                        for (int i = 0; i < gridWidth / splitSize; i++)
                        {
                            if (sectorsToUpdate[i, j])
                            {
                                // A lock with offset and size 0 covers the whole buffer, so the
                                // full 545-vertex array is written from position 0.
                                vertStreams[i, j] = vertexBuffers[i, j].Lock(0, 0, LockFlags.None);
                                vertStreams[i, j].Position = 0;
                                vertStreams[i, j].Write(vertices[i, j]);
                                vertStreams[i, j].Close();
                                vertexBuffers[i, j].Unlock();
                            }
                        }
                    }
                }
                else
                {
                    //clean up vert lock streams
                    for (int j = 0; j < gridLength / splitSize; j++)
                    {
                        for (int i = 0; i < gridWidth / splitSize; i++)
                        {
                            // Streams still open were locked by EditVertex in this batch.
                            if (vertStreams[i, j] != null && vertStreams[i, j].CanWrite)
                            {
                                vertStreams[i, j].Close();
                                vertexBuffers[i, j].Unlock();
                            }
                        }
                    }
                }
                watch.Stop();
            }
        }

        /// <summary>
        /// Stores height / Game.heightScale in the CPU copy every time. The GPU buffer is written
        /// only when doWrite is set, and then just the one vertex at its byte offset, through a
        /// stream that stays locked for the rest of the batch.
        /// </summary>
        private void EditVertex(int xSector, int zSector,int vertNum, float height,bool doWrite)
        {
            vertices[xSector, zSector][vertNum].Y = height/Game.heightScale;

            GraphicsStream dataStream;

            if (doWrite)
            {
                // The stream is cached in vertStreams and is deliberately not closed here.
                // UpdateLand closes and unlocks it after the whole batch.
                dataStream = vertStreams[xSector, zSector];

                if (dataStream == null)
                {
                    vertStreams[xSector, zSector] = vertexBuffers[xSector, zSector].Lock(0, 0, LockFlags.None);
                    dataStream = vertStreams[xSector, zSector];
                }
                else if (!dataStream.CanWrite)
                {
                    // A stream closed by an earlier batch can't be written, so the buffer is
                    // locked again and the new stream cached in its place.
                    dataStream = vertStreams[xSector, zSector] = vertexBuffers[xSector, zSector].Lock(0, 0, LockFlags.None);
                }

                //assign a single vert to the data stream
                singleVert[0] = vertices[xSector, zSector][vertNum];
                // Byte offset of the vertex: vertex 135 at 20 bytes each starts at 2700.
                dataStream.Position = vertNum * strideSize;
                dataStream.Write(singleVert);
            }
        }

        public void ToggleTileOn(int x, int z)
        {
        }

        /// <summary>
        /// Zeroes the tile's 12 indices in the base index buffer, which turns its four triangles
        /// into degenerate ones that draw nothing. Tile (18, 35) is local (2, 3) in sector (1, 2);
        /// its block is index 3·16 + 2 = 50, at byte 50·12·4 = 2400.
        /// </summary>
        public void ToggleTileOff(int x, int z)
        {
            int xSector = x / splitSize;
            int zSector = z / splitSize;

            int vertX = x % splitSize;
            int vertZ = z % splitSize;

            GraphicsStream datastream = gridIndexBuffer[xSector, zSector].Lock(0, 0, LockFlags.None);

            int[] indices = new int[12];   //reset indices 

            int index = vertZ * splitSize + vertX;
            datastream.Position = index * 12 * 4;
            datastream.Write(indices);

            datastream.Close();
            gridIndexBuffer[xSector, zSector].Unlock();
        }

        /// <summary>
        /// Builds the shared index template: four triangles per tile fanning around the tile's
        /// centre vertex, 12 indices per tile in row-major tile order. It then creates the base
        /// index buffers straight away.
        /// </summary>
        public void AddHeights(Tile[,] tiles)
        {
            Stopwatch watch = new Stopwatch();
            watch.Start();
            sectorIndices = new int[splitSize * splitSize * 12];//the number of indices for the entire patch

            for (int z = 0; z < splitSize; z++)
            {
                for (int x = 0; x < splitSize; x++)
                {
                    // Vertex indices of local tile (x, z) in the 33-stride array. For tile (2, 3):
                    // botLeft is corner (2, 3) = 101, top is corner (3, 3) = 102, topRight is
                    // corner (2, 4) = 134, topLeft is corner (3, 4) = 135, and cent is the centre,
                    // 3·33 + 17 + 2 = 118.
                    int top = z * (splitSize * 2 + 1) + x + 1;
                    int botLeft = z * (splitSize * 2 + 1) + x;
                    int topRight = z * (splitSize * 2 + 1) + x + (splitSize * 2 + 2) - 1;
                    int topLeft = z * (splitSize * 2 + 1) + x + (splitSize * 2 + 2);
                    int cent = z * (splitSize * 2 + 1) + (splitSize + 1) + x;

                    // Block offset (z·16 + x)·12, the same layout ToggleTileOff relies on; tile
                    // (2, 3) starts at 600. The % splitSize has no effect here because both loop
                    // values stay below 16.
                    int index = (z % splitSize * splitSize + x % splitSize) * 12;
                    // These triangles wind the opposite way from the blocks that UpdateTile and
                    // UpdateHighlight write, which is why Render switches cull mode between the
                    // base pass and the later passes.
                    sectorIndices[index] = topRight;
                    sectorIndices[index + 1] = cent;
                    sectorIndices[index + 2] = topLeft;//1
                    sectorIndices[index + 3] = topLeft;
                    sectorIndices[index + 4] = cent;
                    sectorIndices[index + 5] = top;//2
                    sectorIndices[index + 6] = top;
                    sectorIndices[index + 7] = cent;
                    sectorIndices[index + 8] = botLeft;//3
                    sectorIndices[index + 9] = botLeft;
                    sectorIndices[index + 10] = cent;
                    sectorIndices[index + 11] = topRight; //4                 
                }
            }
            watch.Stop();
            FinaliseIndexBuffers();
        }

        /// <summary>
        /// Moves a tile's highlight into the index buffer for its new texture and orientation, then
        /// frees its previous block. A free slot from an earlier removal is reused first; otherwise
        /// the block is appended. Freed blocks are zeroed, not removed, so list positions and
        /// recorded starts stay valid. The per-tile type and rotation are stored even when nothing
        /// changed.
        /// </summary>
        public void UpdateHighlight(Tile tile, HighlightType type, RotateType rotType)
        {
            Coordinate coord = tile.Coordinate;

            int xSector = tile.Coordinate.X / splitSize;
            int zSector = tile.Coordinate.Z / splitSize;

            int xLocal = tile.Coordinate.X % splitSize;
            int zLocal = tile.Coordinate.Z % splitSize;

            int top = zLocal * (splitSize * 2 + 1) + xLocal + 1;
            int botLeft = zLocal * (splitSize * 2 + 1) + xLocal;
            int topRight = zLocal * (splitSize * 2 + 1) + xLocal + (splitSize * 2 + 2) - 1;
            int topLeft = zLocal * (splitSize * 2 + 1) + xLocal + (splitSize * 2 + 2);
            int cent = zLocal * (splitSize * 2 + 1) + (splitSize + 1) + xLocal;

            // Orientation comes from local coordinates; its parity matches the global coordinates
            // because 16 is even.
            int orientNum = GetOrientation(xLocal, zLocal, (int)rotType);

            GameTexture tex = highlightToTex[type];

            // An unchanged type and rotation skips all buffer work.
            if (highlightTypes[coord.X,coord.Z] != type || highlightRotates[coord.X,coord.Z] != rotType)
            {
                int startIndex = 0;
                int spaceToWrite = -1;
                int[] nextThree = new int[12];

                #region Setup New Highlight
                //only update the new tile if it is of a valid highlight type
                if (tex != null)
                {
                    #region setup data structures
                    // A sector's highlight dictionaries are created together on first use, so a
                    // non-null highlightIBs entry means the other two exist as well.
                    if (highlightIBs[xSector, zSector] == null)
                    {
                        highlightSpaces[xSector, zSector] = new Dictionary<GameTexture, Dictionary<int, List<int>>>();
                        highlightIndices[xSector, zSector] = new Dictionary<GameTexture, Dictionary<int, List<int>>>();
                        highlightIBs[xSector, zSector] = new Dictionary<GameTexture, Dictionary<int, IndexBuffer>>();
                    }

                    if (!highlightIndices[xSector, zSector].ContainsKey(tex))
                    {
                        highlightIndices[xSector, zSector][tex] = new Dictionary<int, List<int>>();
                        highlightIBs[xSector, zSector][tex] = new Dictionary<int, IndexBuffer>();
                    }

                    if (!highlightIndices[xSector, zSector][tex].ContainsKey(orientNum))
                    {
                        highlightIndices[xSector, zSector][tex][orientNum] = new List<int>();
                        // Dynamic buffer with room for all 3072 indices, enough for every tile of
                        // the sector.
                        highlightIBs[xSector, zSector][tex][orientNum] = new IndexBuffer(typeof(int), allTilesIndices,
                            Game.device, Usage.Dynamic, Pool.Default);
                    }

                    // Reuses the oldest freed slot for this texture and orientation before growing
                    // the list.
                    if (highlightSpaces[xSector, zSector].ContainsKey(tex) &&
                        highlightSpaces[xSector, zSector][tex].ContainsKey(orientNum) &&
                        highlightSpaces[xSector, zSector][tex][orientNum].Count > 0)
                    {
                        startIndex = highlightSpaces[xSector, zSector][tex][orientNum][0];
                        highlightSpaces[xSector, zSector][tex][orientNum].RemoveAt(0);
                    }
                    else
                    {
                        // Appends: the start is counted in ints, so the third block in a list
                        // starts at 24.
                        startIndex = highlightIndices[xSector, zSector][tex][orientNum].Count;
                    }
                    #endregion
                    if (highlightStarts.ContainsKey(tile))
                    {
                        spaceToWrite = highlightStarts[tile];
                    }
                    #region format indices
                    nextThree[0] = top;
                    nextThree[1] = botLeft;
                    nextThree[2] = cent;

                    nextThree[3] = botLeft;
                    nextThree[4] = topRight;
                    nextThree[5] = cent;

                    nextThree[6] = topRight;
                    nextThree[7] = topLeft;
                    nextThree[8] = cent;

                    nextThree[9] = topLeft;
                    nextThree[10] = top;
                    nextThree[11] = cent;            
                    #endregion
                    //inserting
                    if (startIndex < highlightIndices[xSector, zSector][tex][orientNum].Count)
                    {
                        // A reused slot is overwritten in place; an appended block grows the
                        // mirror list by 12, and Render's triangle count grows by 4.
                        for (int i = 0; i < 12; i++)
                        {
                            highlightIndices[xSector, zSector][tex][orientNum][startIndex + i] = nextThree[i];
                        }
                    }
                    else //appending
                    {
                        highlightIndices[xSector, zSector][tex][orientNum].InsertRange(startIndex, nextThree);
                    }

                    GraphicsStream datastream = highlightIBs[xSector, zSector][tex][orientNum].Lock(0, 0, LockFlags.None);
                    // Byte offset of the block: ints times 4, so start 24 means byte 96.
                    datastream.Position = startIndex * 4;
                    datastream.Write(nextThree);
                    highlightIBs[xSector, zSector][tex][orientNum].Unlock();
                }

                #endregion
                #region Cleanup old Highlight
                // Texture of the tile's previous type; a null result means there was no highlight
                // block to free.
                GameTexture oldTex = highlightToTex[highlightTypes[coord.X, coord.Z]];//the tex to cleanup

                if (oldTex != null)
                {
                    nextThree = new int[12];
                    // Uses global coordinates, but their parity equals the local ones because 16
                    // is even, so this gives the orientation the old block was written under.
                    int oldOrientNum = GetOrientation(coord.X, coord.Z, (int)highlightRotates[coord.X, coord.Z]);
                    // Reads the old start before highlightStarts is overwritten below; reversing
                    // that order would free the new block instead of the old one.
                    spaceToWrite = highlightStarts[tile];
                    for (int i = 0; i < 12; i++)
                    {
                        // Zeroed indices make degenerate triangles. The list keeps its length, so
                        // Render still counts the block but nothing shows.
                        highlightIndices[xSector, zSector][oldTex][oldOrientNum][spaceToWrite + i] = 0;
                    }

                    if (!highlightSpaces[xSector, zSector].ContainsKey(oldTex))
                    {
                        highlightSpaces[xSector, zSector][oldTex] = new Dictionary<int, List<int>>();
                    }

                    if (!highlightSpaces[xSector, zSector][oldTex].ContainsKey(oldOrientNum))
                    {
                        highlightSpaces[xSector, zSector][oldTex][oldOrientNum] = new List<int>();
                    }

                    // Records the freed start so a later highlight with this texture and
                    // orientation can reuse it.
                    highlightSpaces[xSector, zSector][oldTex][oldOrientNum].Add(spaceToWrite);

                    GraphicsStream datastream = highlightIBs[xSector, zSector][oldTex][oldOrientNum].Lock(0, 0, LockFlags.None);
                    datastream.Position = spaceToWrite * 4;
                    datastream.Write(nextThree);
                    highlightIBs[xSector, zSector][oldTex][oldOrientNum].Unlock();
                }
                #endregion
                // Recorded even when the new type has no texture, in which case startIndex is
                // still 0.
                highlightStarts[tile] = startIndex;
            }
            highlightTypes[coord.X, coord.Z] = type;
            highlightRotates[coord.X, coord.Z] = rotType;
        }

        /// <summary>
        /// Same bookkeeping as UpdateHighlight, but for the tile's ground texture. The new block is
        /// written first, and the old block, when the tile had a texture before, is zeroed and its
        /// start added to the free list. tile.Texture must be non-null, because it is used as a
        /// dictionary key.
        /// </summary>
        public void UpdateTile(Tile tile)
        {
            Coordinate coord = tile.Coordinate;

            int xSector = tile.Coordinate.X / splitSize;
            int zSector = tile.Coordinate.Z / splitSize;

            int xLocal = tile.Coordinate.X % splitSize;
            int zLocal = tile.Coordinate.Z % splitSize;

            int top = zLocal * (splitSize * 2 + 1) + xLocal + 1;
            int botLeft = zLocal * (splitSize * 2 + 1) + xLocal;
            int topRight = zLocal * (splitSize * 2 + 1) + xLocal + (splitSize * 2 + 2) - 1;
            int topLeft = zLocal * (splitSize * 2 + 1) + xLocal + (splitSize * 2 + 2);
            int cent = zLocal * (splitSize * 2 + 1) + (splitSize + 1) + xLocal;

            // Local coordinates and the tile's rotation pick one of the eight texture transforms;
            // the result also keys the index buffer.
            int orientNum = GetOrientation(xLocal, zLocal, (int)tile.RotateType);

            GameTexture newTex = tile.Texture;

            // Unchanged texture and rotation skip all buffer work; the arrays below are rewritten
            // either way.
            if (textures[coord.X, coord.Z] != newTex || rotateTypes[coord.X, coord.Z] != tile.RotateType)
            {
                int startIndex = 0;
                //create the index buffer if its null and make the lists for each of the textures
                if (ibs[xSector, zSector] == null)
                {
                    indexSpaces[xSector, zSector] = new Dictionary<GameTexture, Dictionary<int, List<int>>>();
                    tileIndices[xSector, zSector] = new Dictionary<GameTexture, Dictionary<int, List<int>>>();
                    ibs[xSector, zSector] = new Dictionary<GameTexture, Dictionary<int, IndexBuffer>>();
                }

                if (!tileIndices[xSector, zSector].ContainsKey(newTex))
                {
                    tileIndices[xSector, zSector][newTex] = new Dictionary<int, List<int>>();
                    ibs[xSector, zSector][newTex] = new Dictionary<int, IndexBuffer>();
                }

                if (!tileIndices[xSector, zSector][newTex].ContainsKey(orientNum))
                {
                    tileIndices[xSector, zSector][newTex][orientNum] = new List<int>();
                    // Dynamic buffer sized for a whole sector, so one texture and orientation can
                    // cover all 256 tiles.
                    ibs[xSector, zSector][newTex][orientNum] = new IndexBuffer(typeof(int), allTilesIndices,
                        Game.device,Usage.Dynamic,Pool.Default);
                }


                // The oldest freed slot is reused first, which keeps the list from growing while
                // tiles swap textures.
                if (indexSpaces[xSector, zSector].ContainsKey(newTex) &&
                    indexSpaces[xSector, zSector][newTex].ContainsKey(orientNum) &&
                    indexSpaces[xSector, zSector][newTex][orientNum].Count > 0)
                {
                    startIndex = indexSpaces[xSector, zSector][newTex][orientNum][0];
                    indexSpaces[xSector, zSector][newTex][orientNum].RemoveAt(0);
                }
                else
                {
                    // Appending puts the block at the current length, counted in ints.
                    startIndex = tileIndices[xSector, zSector][newTex][orientNum].Count;
                }

                int spaceToWrite = -1;
                
                // The old start must be read before it is replaced below, otherwise the old block
                // could not be found and cleared.
                if (indexStarts.ContainsKey(tile))
                {
                    spaceToWrite = indexStarts[tile];
                }

                indexStarts[tile] = startIndex;
                    
                //triangle 1
                int[] nextThree = new int[12];
                // Four triangles fanning around the centre, each made of two corners and the
                // centre; the order is the opposite winding to the base template.
                nextThree[0] = top;
                nextThree[1] = botLeft;
                nextThree[2] = cent;

                nextThree[3] = botLeft;
                nextThree[4] = topRight;
                nextThree[5] = cent;

                nextThree[6] = topRight;
                nextThree[7] = topLeft;
                nextThree[8] = cent;

                nextThree[9] = topLeft;
                nextThree[10] = top;
                nextThree[11] = cent;


                // Reused slot: overwrite 12 entries in place. New slot: the list grows by 12.
                if (startIndex < tileIndices[xSector, zSector][newTex][orientNum].Count)
                {
                    for (int i = 0; i < 12; i++)
                    {
                        tileIndices[xSector, zSector][newTex][orientNum][startIndex + i] = nextThree[i];
                    }
                }
                else
                {
                    tileIndices[xSector, zSector][newTex][orientNum].InsertRange(startIndex, nextThree);

                }

                GraphicsStream datastream = ibs[xSector, zSector][newTex][orientNum].Lock(0, 0, LockFlags.None);
                // Byte offset is the int start times 4.
                datastream.Position = startIndex * 4;
                datastream.Write(nextThree);
                ibs[xSector, zSector][newTex][orientNum].Unlock();

                // textures still holds the previous texture here because it is updated only at the
                // end of the method.
                GameTexture tex = textures[coord.X, coord.Z];
                if (tex != null)
                {
                    nextThree = new int[12];
                    // Global coordinates have the same parity as local ones, so this matches the
                    // orientation under which the old block was stored.
                    int oldOrientNum = GetOrientation(coord.X, coord.Z, (int)rotateTypes[coord.X, coord.Z]);
                    for (int i = 0; i < 12; i++)
                    {
                        // spaceToWrite is the old start captured above; the zeroed block stays in
                        // the list as degenerate triangles.
                        tileIndices[xSector, zSector][tex][oldOrientNum][spaceToWrite + i] = 0;
                    }

                    if (!indexSpaces[xSector, zSector].ContainsKey(tex))
                    {
                        indexSpaces[xSector, zSector][tex] = new Dictionary<int, List<int>>();
                    }

                    if (!indexSpaces[xSector, zSector][tex].ContainsKey(oldOrientNum))
                    {
                        indexSpaces[xSector, zSector][tex][oldOrientNum] = new List<int>();
                    }

                    // Makes the freed start available to the next tile that uses this texture and
                    // orientation.
                    indexSpaces[xSector, zSector][tex][oldOrientNum].Add(spaceToWrite);

                    datastream = ibs[xSector, zSector][tex][oldOrientNum].Lock(0, 0, LockFlags.None);
                    datastream.Position = spaceToWrite * 4;
                    datastream.Write(nextThree);
                    ibs[xSector, zSector][tex][oldOrientNum].Unlock();
                }         
            }
            // Stored on every call, changed or not, so the next comparison sees the latest state.
            textures[coord.X, coord.Z] = tile.Texture;
            rotateTypes[coord.X, coord.Z] = tile.RotateType;
        }

        public void UpdateSectors(AJCamera camera,List<Vector3> rays)
        {
            
        }

        /// <summary>
        /// Picks one of the eight transforms from the parity of x and y and a rotation 0–3. Parity
        /// matters because corner texture coordinates alternate, so a tile's texture already
        /// appears mirrored depending on its position. For example, odd x, even y and rotnum 1
        /// gives 7, and even x, even y and rotnum 1 gives 3.
        /// </summary>
        public int GetOrientation(int x,int y,int rotnum)
        {

            if (x % 2 == 0)
            {
                if (y % 2 == 0)
                {
                    switch (rotnum)
                    {
                        case 0:
                            return 0;
                        case 1:
                            return 3;
                        case 2:
                            return 2;
                        case 3:
                            return 1;
                    }
                }
                else
                {
                    switch (rotnum)
                    {
                        case 0:
                            return 4;
                        case 1:
                            return 5;
                        case 2:
                            return 6;
                        case 3:
                            return 7;
                    }
                }
            }
            else
            {
                if (y % 2 == 0)
                {
                    switch (rotnum)
                    {
                        case 0:
                            return 6;
                        case 1:
                            return 7;
                        case 2:
                            return 4;
                        case 3:
                            return 5;
                    }
                }
                else
                {
                    switch (rotnum)
                    {
                        case 0:
                            return 2;
                        case 1:
                            return 1;
                        case 2:
                            return 0;
                        case 3:
                            return 3;
                    }
                }
            }
            // Reached only for rotnum outside 0–3, which falls back to the unrotated transform.
            return 0;
        }
        /// <summary>
        /// Draws three passes over the sectors within 30 of the camera's sector: the grass base for
        /// every tile, then every texture-and-orientation tile buffer, then the highlights with
        /// alpha blending. The texture transform is switched on for the last two passes and off at
        /// the end.
        /// </summary>
        public override void Render(AJCamera camera)
        {
            Game.device.Transform.World = Matrix.Identity;
            Game.device.Transform.View = camera.View;
            Game.device.Transform.Projection = camera.Projection;
            Game.device.VertexFormat = VertexFormats.Position | VertexFormats.Texture1;

            // Base template triangles use the opposite winding from the tile blocks, so this pass
            // culls clockwise and the later passes cull counter-clockwise.
            Game.device.RenderState.CullMode = Cull.Clockwise;

            Game.device.SetTexture(0, grassTex.Texture);

            // Camera X 100.7 lies in sector 6, so X = 96 − 480 = −384 and the width covers 976
            // units, the 61 sectors the loops below visit.
            viewableLand.X = (int)(camera.Position.X / splitSize) * splitSize - 480;
            viewableLand.Width = 976;
            viewableLand.Y = (int)(camera.Position.Z / splitSize) * splitSize - 480;
            viewableLand.Height = 976;

            // Visits sectors from camera sector − 30 to + 30 inclusive; the bounds check drops
            // those outside the grid.
            for (int y = (int)(camera.Position.Z / splitSize) - border; y < (int)(camera.Position.Z / splitSize) + border + 1; y++)
            {
                for (int x = (int)(camera.Position.X / splitSize) - border; x < (int)(camera.Position.X / splitSize) + border + 1; x++)
                {
                    if (x >= 0 && y >= 0 && x < gridWidth / splitSize && y < gridLength / splitSize)
                    {
                        Game.device.Indices = gridIndexBuffer[x, y];
                        Game.device.SetStreamSource(0, vertexBuffers[x, y], 0);
                        // 545 vertices and 1024 triangles, four for each of the 256 tiles in the
                        // template.
                        Game.device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertices[x, y].Length, 0, 1024);
                    }
                }
            }


            Game.device.RenderState.CullMode = Cull.CounterClockwise;
            // Count2 applies the Texture0 matrix to the two-component texture coordinates, which
            // is how rotMatrices rotates or mirrors each tile's texture.
            Game.device.SetTextureStageState(0, TextureStageStates.TextureTransform, (int)TextureTransform.Count2);

            for (int y = (int)(camera.Position.Z / splitSize) - border; y < (int)(camera.Position.Z / splitSize) + border + 1; y++)
            {
                for (int x = (int)(camera.Position.X / splitSize) - border; x < (int)(camera.Position.X / splitSize) + border + 1; x++)
                {
                    if (x >= 0 && y >= 0 && x < gridWidth / splitSize && y < gridLength / splitSize)
                    {
                        if (ibs[x, y] != null)
                        {
                            foreach (GameTexture tex in ibs[x, y].Keys)
                            {

                                foreach (int orient in ibs[x, y][tex].Keys)
                                {
                                    Game.device.Indices = ibs[x, y][tex][orient];

                                    Game.device.SetTexture(0, tex.Texture);
                                    Game.device.SetStreamSource(0, vertexBuffers[x, y], 0);

                                    // The orientation key doubles as the matrix index, so every
                                    // key GetOrientation returns (0–7) has a matrix.
                                    Game.device.Transform.Texture0 = rotMatrices[orient];

                                    // Each 12-int block is four triangles, so Count / 3 counts
                                    // them; freed blocks are zeros and add only degenerate
                                    // triangles.
                                    Game.device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertices[x, y].Length,
                                        0, tileIndices[x, y][tex][orient].Count / 3);
                                }
                            }
                        }
                    }
                }
            }

            //Render
            Game.device.RenderState.AlphaBlendEnable = true;
            // Standard alpha blending, so highlight textures show through where their alpha is
            // below full.
            Game.device.RenderState.SourceBlend = Blend.SourceAlpha;
            Game.device.RenderState.DestinationBlend = Blend.InvSourceAlpha;

            for (int y = (int)(camera.Position.Z / splitSize) - border; y < (int)(camera.Position.Z / splitSize) + border + 1; y++)
            {
                for (int x = (int)(camera.Position.X / splitSize) - border; x < (int)(camera.Position.X / splitSize) + border + 1; x++)
                {
                    if (x >= 0 && y >= 0 && x < gridWidth / splitSize && y < gridLength / splitSize)
                    {
                        if (highlightIBs[x, y] != null)
                        {
                            foreach (GameTexture tex in highlightIBs[x, y].Keys)
                            {
                                foreach (int orient in highlightIBs[x, y][tex].Keys)
                                {
                                    Game.device.Indices = highlightIBs[x, y][tex][orient];                                   

                                    Game.device.SetTexture(0, tex.Texture);
                                    Game.device.SetStreamSource(0, vertexBuffers[x, y], 0);

                                    Game.device.Transform.Texture0 = rotMatrices[orient];

                                    Game.device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertices[x, y].Length,
                                        0, highlightIndices[x, y][tex][orient].Count / 3);
                                }
                            }
                        }
                    }
                }
            }
            // Turns the texture transform off again so later draws get untransformed coordinates.
            Game.device.SetTextureStageState(0, TextureStageStates.TextureTransform, (int)TextureTransform.Disable);
        }

        /// <summary>
        /// Two phases. First a march in quarter-unit steps collects candidate tiles, with their
        /// neighbours, wherever the ray's height falls inside a tile's corner height range. Then it
        /// intersects the four triangles of each candidate and keeps the nearest hit. PickCorner
        /// and PickSide then refine the hit tile. An invalid tile comes back with an invalid corner
        /// and rotation.
        /// </summary>
        public GridPickData Pick(Vector3 rayStart, Vector3 rayDirection, AJCamera camera)
        {
            // The inverse of the identity is the identity, so start equals rayStart and direction
            // is rayDirection normalised.
            Matrix inverse = Matrix.Identity;
            inverse.Invert();

            Vector3 start = Vector3.TransformCoordinate(rayStart, inverse);
            Vector3 direction = Vector3.TransformNormal(rayDirection, inverse);              
            direction.Normalize();

            Vector3 cur = new Vector3(start.X, start.Y, start.Z);

            // With a normalised direction, each step moves 1 / 4 = 0.25 units along the ray.
            float multiple = 4.0f;

            bool gridBefore = false;
            bool gridAfter = false;
            // gridBefore starts true when the camera is over the grid, so the march then stops as
            // soon as the ray leaves it.
            Coordinate before = GetCoordFor(camera.Position.X, camera.Position.Z);
            if (before.X != -1)
            {
                gridBefore = true;
            }

            Dictionary<Coordinate, bool> possibleTiles = new Dictionary<Coordinate, bool>();
            do
            {
                direction.Multiply(1 / multiple);
                cur += direction;
                Coordinate coord = GetCoordFor(cur.X, cur.Z);
                if (coord.X != -1 )
                {
                    
                    // The tile's corner height range is widened by the vertical travel of one
                    // quarter step, so a ray crossing the surface between two samples is still
                    // caught.
                    if (cur.Y < MaxHeight(coord) + Math.Abs(direction.Y) && 
                        cur.Y > MinHeight(coord) - Math.Abs(direction.Y))
                    {
                        // Neighbours are added too, so the exact triangle tests also cover tiles
                        // next to each step that passed.
                        List<Coordinate> coords = Coordinate.GetNeighbours(coord);
                        foreach (Coordinate neigh in coords)
                        {
                            possibleTiles[neigh] = true;
                        }
                        possibleTiles[coord] = true;
                    }

                    if (!gridBefore)
                    {
                        gridBefore = true;
                    }
                }
                else
                {
                    if (gridBefore)
                    {
                        gridAfter = true;
                    }
                }
                
                // Restores the full-length direction. The march ends after the ray has entered and
                // then left the grid, or when its height drops to −|direction.Y| or below, or
                // reaches 2000.
                direction.Multiply(multiple);
            } while ((!gridBefore || !gridAfter) &&
                cur.Y > Math.Abs(direction.Y) * -1 &&
                cur.Y < 2000);

            Coordinate bestTile = new Coordinate(-1, -1);
            IntersectInformation bestTileInfo = new IntersectInformation();
            bestTileInfo.Dist = float.MaxValue;
            int xSector = -1;
            int zSector = -1;
            foreach (Coordinate tile in possibleTiles.Keys)
            {
                xSector = tile.X / splitSize;
                zSector = tile.Z / splitSize;

                int xLocal = tile.X % splitSize;
                int yzLocal = tile.Z % splitSize;

                // Here the names mark other vertices than in UpdateTile. For tile (2, 3): cent is
                // corner (3, 3) = 102, botLeft is corner (2, 3) = 101, topRight is corner (2, 4) =
                // 134, botRight is corner (3, 4) = 135, and top is the centre, 118.
                int cent = yzLocal * (splitSize * 2 + 1) + xLocal + 1;
                int botLeft = yzLocal * (splitSize * 2 + 1) + xLocal;
                int topRight = yzLocal * (splitSize * 2 + 1) + xLocal + (splitSize * 2 + 2) - 1;
                int botRight = yzLocal * (splitSize * 2 + 1) + xLocal + (splitSize * 2 + 2);
                int top = yzLocal * (splitSize * 2 + 1) + splitSize + 1 + xLocal;

                Vector3 centVert = new Vector3(vertices[xSector, zSector][cent].X, vertices[xSector, zSector][cent].Y, vertices[xSector, zSector][cent].Z);
                Vector3 botLeftVert = new Vector3(vertices[xSector, zSector][botLeft].X, vertices[xSector, zSector][botLeft].Y, vertices[xSector, zSector][botLeft].Z);
                Vector3 topRightVert = new Vector3(vertices[xSector, zSector][topRight].X, vertices[xSector, zSector][topRight].Y, vertices[xSector, zSector][topRight].Z);
                Vector3 botRightVert = new Vector3(vertices[xSector, zSector][botRight].X, vertices[xSector, zSector][botRight].Y, vertices[xSector, zSector][botRight].Z);
                Vector3 topVert = new Vector3(vertices[xSector, zSector][top].X, vertices[xSector, zSector][top].Y, vertices[xSector, zSector][top].Z);

                IntersectInformation topInfo, leftInfo, centInfo, rightInfo;
                // Four triangles, each from one tile edge to the centre vertex; IntersectTri
                // reports the hit distance in Dist.
                bool triHitTop = Geometry.IntersectTri(topRightVert, topVert, botRightVert, start, direction, out topInfo);
                bool triHitLeft = Geometry.IntersectTri(botRightVert, topVert, centVert, start, direction, out leftInfo);
                bool triHitCent = Geometry.IntersectTri(centVert, topVert, botLeftVert, start, direction, out centInfo);
                bool triHitRight = Geometry.IntersectTri(botLeftVert, topVert, topRightVert, start, direction, out rightInfo);

                // Across all candidates the smallest distance wins; on an exact tie the triangle
                // tested earlier is kept.
                if (triHitTop && topInfo.Dist < bestTileInfo.Dist)
                {
                    bestTile = tile;
                    bestTileInfo = topInfo;
                }

                if (triHitLeft && leftInfo.Dist < bestTileInfo.Dist)
                {
                    bestTile = tile;
                    bestTileInfo = leftInfo;
                }

                if (triHitCent && centInfo.Dist < bestTileInfo.Dist)
                {
                    bestTile = tile;
                    bestTileInfo = centInfo;
                }

                if (triHitRight && rightInfo.Dist < bestTileInfo.Dist)
                {
                    bestTile = tile;
                    bestTileInfo = rightInfo;
                }                
            }

            Coordinate cornerCoord = Coordinate.Invalid;
            RotateType rotType = RotateType.Invalid;
            // Corner and side picking only run when some triangle was hit.
            if (!bestTile.IsInvalid)
            {
                cornerCoord = PickCorner(bestTile, rayStart, rayDirection, camera);
                rotType = PickSide(bestTile, rayStart, rayDirection, camera);
            }
            

            return new GridPickData(bestTile, cornerCoord, rotType);
        }

        /// <summary>
        /// Splits the hit tile into eight wedges around its centre and maps the first wedge the ray
        /// crosses to the nearest of its four corners, in corner coordinates.
        /// </summary>
        private Coordinate PickCorner(Coordinate tile, Vector3 rayStart, Vector3 rayDirection, AJCamera camera)
        {
            IntersectInformation finish;
            // The out value from this call is replaced by the wedge tests below.
            Pick(rayStart, rayDirection, camera, out finish);

            if (!tile.IsInvalid)
            {
                // Builds the object's scale, rotation and translation matrix and inverts it to
                // bring the ray into grid-local space.
                Matrix mat = Matrix.Scaling(myScaling) *
                   Matrix.RotationYawPitchRoll(myRotation.Y, myRotation.X, myRotation.Z) *
                   Matrix.Translation(myPosition);

                Matrix inverse = Matrix.Invert(mat);

                Vector3 start = Vector3.TransformCoordinate(rayStart, inverse);
                Vector3 direction = Vector3.TransformNormal(rayDirection, inverse);
                direction.Normalize();

                int xSector = tile.X / splitSize;
                int zSector = tile.Z / splitSize;

                int xLocal = tile.X % splitSize;
                int yzLocal = tile.Z % splitSize;

                int cent = yzLocal * (splitSize * 2 + 1) + xLocal + 1;
                int botLeft = yzLocal * (splitSize * 2 + 1) + xLocal;
                int topRight = yzLocal * (splitSize * 2 + 1) + xLocal + (splitSize * 2 + 2) - 1;
                int botRight = yzLocal * (splitSize * 2 + 1) + xLocal + (splitSize * 2 + 2);
                int top = yzLocal * (splitSize * 2 + 1) + splitSize + 1 + xLocal;

                Vector3 centVert = new Vector3(vertices[xSector, zSector][cent].X, vertices[xSector, zSector][cent].Y, vertices[xSector, zSector][cent].Z);
                Vector3 botLeftVert = new Vector3(vertices[xSector, zSector][botLeft].X, vertices[xSector, zSector][botLeft].Y, vertices[xSector, zSector][botLeft].Z);
                Vector3 topRightVert = new Vector3(vertices[xSector, zSector][topRight].X, vertices[xSector, zSector][topRight].Y, vertices[xSector, zSector][topRight].Z);
                Vector3 botRightVert = new Vector3(vertices[xSector, zSector][botRight].X, vertices[xSector, zSector][botRight].Y, vertices[xSector, zSector][botRight].Z);
                Vector3 topVert = new Vector3(vertices[xSector, zSector][top].X, vertices[xSector, zSector][top].Y, vertices[xSector, zSector][top].Z);

                // Ring around the tile, alternating edge midpoints and corners, with each
                // midpoint's height averaged from its edge's two corners. For tile (5, 7) it
                // starts at (5, ·, 7.5), reaches corner (5.5, ·, 7.5), then (5.5, ·, 7), and so
                // on, and closes by repeating the first point.
                List<Vector3> verts = new List<Vector3>();

                verts.Add(new Vector3(tile.X, AveHeight(vertices[xSector, zSector][topRight], vertices[xSector, zSector][botRight]), tile.Z + 0.5f));
                verts.Add(botRightVert);

                verts.Add(new Vector3(tile.X + 0.5f, AveHeight(vertices[xSector, zSector][botRight], vertices[xSector, zSector][cent]), tile.Z));
                verts.Add(centVert);

                verts.Add(new Vector3(tile.X, AveHeight(vertices[xSector, zSector][cent], vertices[xSector, zSector][botLeft]), tile.Z - 0.5f));
                verts.Add(botLeftVert);

                verts.Add(new Vector3(tile.X - 0.5f, AveHeight(vertices[xSector, zSector][topRight], vertices[xSector, zSector][botLeft]), tile.Z));
                verts.Add(topRightVert);

                verts.Add(verts[0]);

                int endIndex = -1;
                // Each wedge is (ring point, centre, next ring point); the first one hit wins.
                for (int i = 0; i < verts.Count - 1; i++)
                {
                    if (Geometry.IntersectTri(verts[i],
                        topVert, verts[i + 1],
                        start, direction, out finish))
                    {
                        endIndex = i;
                        break;
                    }
                }

                // Ring segments are taken two at a time. Segments 0–1, 2–3, 4–5 and 6–7 map to the
                // four corners (x+1,z+1), (x+1,z), (x,z) and (x,z+1). A ray that hit none gives no
                // corner.
                if (endIndex < 0)
                {
                    return Coordinate.Invalid;
                }
                else if (endIndex < 2)
                {
                    return new Coordinate(tile.X + 1, tile.Z + 1);
                }
                else if (endIndex < 4)
                {
                    return new Coordinate(tile.X + 1, tile.Z);
                }
                else if (endIndex < 6)
                {
                    return new Coordinate(tile.X, tile.Z);
                }
                else if (endIndex < 8)
                {
                    return new Coordinate(tile.X, tile.Z + 1);
                }
            }
            return Coordinate.Invalid;
        }

        /// <summary>
        /// Splits the tile into four triangles from each edge to its centre and reports which
        /// edge's triangle the ray crosses first. The +Z edge gives Zero, +X gives Ninety, −Z gives
        /// OneEighty and −X gives TwoSeventy. No hit or an invalid tile gives RotateType.Invalid.
        /// </summary>
        public RotateType PickSide(Coordinate tile, Vector3 rayStart, Vector3 rayDirection, AJCamera camera)
        {
            IntersectInformation finish;
            Pick(rayStart, rayDirection, camera, out finish);

            if (!tile.IsInvalid)
            {
                Matrix mat = Matrix.Scaling(myScaling) *
                   Matrix.RotationYawPitchRoll(myRotation.Y, myRotation.X, myRotation.Z) *
                   Matrix.Translation(myPosition);

                Matrix inverse = Matrix.Invert(mat);

                Vector3 start = Vector3.TransformCoordinate(rayStart, inverse);
                Vector3 direction = Vector3.TransformNormal(rayDirection, inverse);
                direction.Normalize();


                int xSector = tile.X / splitSize;
                int zSector = tile.Z / splitSize;

                int xLocal = tile.X % splitSize;
                int yzLocal = tile.Z % splitSize;

                int cent = yzLocal * (splitSize * 2 + 1) + xLocal + 1;
                int botLeft = yzLocal * (splitSize * 2 + 1) + xLocal;
                int topRight = yzLocal * (splitSize * 2 + 1) + xLocal + (splitSize * 2 + 2) - 1;
                int botRight = yzLocal * (splitSize * 2 + 1) + xLocal + (splitSize * 2 + 2);
                int top = yzLocal * (splitSize * 2 + 1) + splitSize + 1 + xLocal;


                // Corners at ±0.5 around the tile centre, with heights from the matching vertices:
                // botRight at (+, +), cent at (+, −), botLeft at (−, −) and topRight at (−, +).
                Vector3 corner0 = new Vector3(tile.X + 0.5f, vertices[xSector, zSector][botRight].Y, tile.Z + 0.5f);
                Vector3 corner90 = new Vector3(tile.X + 0.5f, vertices[xSector, zSector][cent].Y, tile.Z - 0.5f);
                Vector3 corner180 = new Vector3(tile.X - 0.5f, vertices[xSector, zSector][botLeft].Y, tile.Z - 0.5f);
                Vector3 corner270 = new Vector3(tile.X - 0.5f, vertices[xSector, zSector][topRight].Y, tile.Z + 0.5f);
                Vector3 centre = new Vector3(tile.X, vertices[xSector, zSector][top].Y, tile.Z);

                List<Vector3> verts = new List<Vector3>();

                // Ring 270 → 0 → 90 → 180 → 270, so wedge 0 spans the +Z edge, 1 the +X edge, 2
                // the −Z edge and 3 the −X edge.
                verts.Add(corner270);
                verts.Add(corner0);

                verts.Add(corner90);
                verts.Add(corner180);

                verts.Add(corner270);

                int endIndex = -1;
                for (int i = 0; i < verts.Count - 1; i++)
                {
                    if (Geometry.IntersectTri(verts[i],
                        centre, verts[i + 1],
                        start, direction, out finish))
                    {
                        endIndex = i;
                        break;
                    }
                }

                if (endIndex == 0)
                {
                    return RotateType.Zero;
                }
                else if (endIndex == 1)
                {
                    return RotateType.Ninety;
                }
                else if (endIndex == 2)
                {
                    return RotateType.OneEighty;
                }
                else if (endIndex == 3)
                {
                    return RotateType.TwoSeventy;
                }
            }
            return RotateType.Invalid;
        }

        /// <summary>
        /// Rounds a world position to the tile whose centre is nearest, because tile centres sit on
        /// whole coordinates. x = 3.49 gives 3 and x = 3.5 gives 4. Positions outside (−0.5, size −
        /// 0.5) return (−1, −1), which callers test through X.
        /// </summary>
        private Coordinate GetCoordFor(float x, float z)
        {
            Coordinate coord = new Coordinate(-1, -1);
            if (x > -0.5 && z > -0.5 && x < gridWidth - 0.5 && z < gridLength - 0.5)
            {
                coord.X = (int)Math.Floor(x + 0.5f);
                coord.Z = (int)Math.Floor(z + 0.5f);
            }

            return coord;
        }


        /// <summary>
        /// Mean of the two vertices' stored heights; PickCorner uses it for the ring's edge
        /// midpoints.
        /// </summary>
        private float AveHeight(CustomVertex.PositionTextured a, CustomVertex.PositionTextured b)
        {
            return (a.Y + b.Y) / 2;
        }
        /// <summary>
        /// Highest of the tile's four corner heights in the CPU copy; the centre vertex is not
        /// considered.
        /// </summary>
        private float MaxHeight(Coordinate coord)
        {
            int xSector = coord.X / splitSize;
            int zSector = coord.Z / splitSize;

            int xLocal = coord.X % splitSize;
            int yzLocal = coord.Z % splitSize;

            int cent = yzLocal * (splitSize * 2 + 1) + xLocal + 1;
            int botLeft = yzLocal * (splitSize * 2 + 1) + xLocal;
            int topRight = yzLocal * (splitSize * 2 + 1) + xLocal + (splitSize * 2 + 2) - 1;
            int botRight = yzLocal * (splitSize * 2 + 1) + xLocal + (splitSize * 2 + 2);
            int top = yzLocal * (splitSize * 2 + 1) + splitSize + 1 + xLocal;

            return Math.Max(Math.Max(vertices[xSector, zSector][cent].Y, vertices[xSector, zSector][botLeft].Y),
            Math.Max(vertices[xSector, zSector][topRight].Y, vertices[xSector, zSector][botRight].Y));
        }

        /// <summary>
        /// Lowest of the tile's four corner heights, the lower bound of Pick's height test; the
        /// centre is not considered.
        /// </summary>
        private float MinHeight(Coordinate coord)
        {
            int xSector = coord.X / splitSize;
            int zSector = coord.Z / splitSize;

            int xLocal = coord.X % splitSize;
            int yzLocal = coord.Z % splitSize;

            int cent = yzLocal * (splitSize * 2 + 1) + xLocal + 1;
            int botLeft = yzLocal * (splitSize * 2 + 1) + xLocal;
            int topRight = yzLocal * (splitSize * 2 + 1) + xLocal + (splitSize * 2 + 2) - 1;
            int botRight = yzLocal * (splitSize * 2 + 1) + xLocal + (splitSize * 2 + 2);
            int top = yzLocal * (splitSize * 2 + 1) + splitSize + 1 + xLocal;

            return Math.Min(Math.Min(vertices[xSector, zSector][cent].Y, vertices[xSector, zSector][botLeft].Y),
            Math.Min(vertices[xSector, zSector][topRight].Y, vertices[xSector, zSector][botRight].Y));
        }

        /// <summary>
        /// Recreates the default-pool vertex and base index buffers from the CPU copies held in
        /// vertices and sectorIndices.
        /// </summary>
        public override void ReloadResources()
        {
            BuildVertexBuffer();
            FinaliseIndexBuffers();
            ReBuildTileIndexBuffers();
        }

        private void ReBuildTileIndexBuffers()
        {
        }

        /// <summary>
        /// Replaces the array and creates one dynamic write-only buffer of 545 vertices per sector,
        /// filled from that sector's CPU array, so the arrays must already be built.
        /// </summary>
        private void BuildVertexBuffer()
        {
            vertexBuffers = new VertexBuffer[gridWidth / splitSize, gridLength / splitSize];
            int numpoints = (splitSize + 1) * (splitSize + 1) + splitSize * splitSize;
            for (int row = 0; row < gridWidth / splitSize; row++)
            {
                for (int col = 0; col < gridLength / splitSize; col++)
                {
                    vertexBuffers[row, col] = new VertexBuffer(typeof(CustomVertex.PositionTextured),
                        numpoints,
                        Game.device, Usage.Dynamic | Usage.WriteOnly,
                        VertexFormats.Texture1 | VertexFormats.Position,
                        Pool.Default);
                    vertexBuffers[row, col].SetData(vertices[row, col], 0, LockFlags.None);
                }
            }
        }
    }
}
