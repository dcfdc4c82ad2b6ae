/*
 * Builds a flat grid of gridWidth by gridLength unit tiles at height 0 and draws it as one indexed
 * triangle strip with a repeated grass texture. The constructor fills the vertex buffer, but only
 * AddTiles makes the index buffer, so AddTiles must run before Render, which reads both. The strip
 * runs along each row in turn and joins it to the next row through repeated indices that give
 * zero-area triangles.
 */
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using Terrain = TTDotNet.Engine.Terrain;
namespace TTDotNet.Engine.ThreeDEngine
{
    public class TileMapStrip : AJObject
    {
        private short gridWidth;
        private short gridLength;
        private int primitives;
        private GameTexture grassTexture;
        private VertexBuffer vertexBuffer;
        private CustomVertex.PositionTextured[] vertices;
        private IndexBuffer indexBuffer;
        private int[] gridIndices;
        

        public TileMapStrip(int width, int length)
        {
            // Sizes are stored as short, so values above 32767 wrap when cast.
            gridWidth = (short)width;
            gridLength = (short)length;
            grassTexture = Game.textureCacher.LoadTexture("artwork/512/grassNewC.jpg");
            BuildGrid();
        }

        private void BuildGrid()
        {
            //p = 2 * w * h + 3 * w
            //num verts = (width + 1) * (length + 1)

            primitives = this.gridWidth * this.gridLength * 2 + this.gridWidth * 3;

            BuildFourTriangleVB();
        }

        public void AddTiles(Terrain.Tile[,] tiles)
        {
            int currentIndex = 0;
            // Each row needs 2 + 2 * width indices and each join between rows 2 more, giving 2wh +
            // 4h - 2; for example, a 2 by 2 grid needs 14.
            gridIndices = new int[this.gridWidth * this.gridLength * 2 + this.gridLength * 4 - 2];
            for (int row = 0; row < this.gridLength; row++)
            {
                // Rows are width + 1 vertices apart, so each pair links a vertex with the one
                // directly across from it in the next row.
                gridIndices[currentIndex++] = row * (this.gridWidth + 1);
                gridIndices[currentIndex++] = (row + 1) * (this.gridWidth + 1);
                for (int col = 0; col < this.gridWidth; col++)
                {

                    gridIndices[currentIndex++] = row * (this.gridWidth + 1) + 1 + col;
                    gridIndices[currentIndex++] = (row + 1) * (this.gridWidth + 1) + 1 + col;
                }
                // For width 2, rows 0 and 1 give 0,3,1,4,2,5, then 5,3, then 3,6,4,7,5,8; the
                // repeats make degenerate triangles that link the rows without drawing anything.
                if (row != this.gridLength - 1)
                {
                    gridIndices[currentIndex++] = (row + 1) * (this.gridWidth + 1) + this.gridWidth;
                    gridIndices[currentIndex++] = (row + 1) * (this.gridWidth + 1);
                }
            }
            indexBuffer = new IndexBuffer(typeof(int), currentIndex, Game.device, Usage.Dynamic | Usage.WriteOnly, Pool.Default);
            indexBuffer.SetData(gridIndices, 0, 0);
            // Sampler 0 gets linear filtering with anisotropy up to 16, and these settings stay on
            // the device for later draws.
            Game.device.SamplerState[0].MagFilter = TextureFilter.Linear;
            Game.device.SamplerState[0].MaxAnisotropy = 16;
            Game.device.SamplerState[0].MinFilter = TextureFilter.Linear;
            Game.device.SamplerState[0].MipFilter = TextureFilter.Linear;
        }

        private void BuildFourTriangleVB()
        {
            vertices = new CustomVertex.PositionTextured[(this.gridWidth + 1) * (this.gridLength + 1)];
            int i = 0;
            for (int row = 0; row < this.gridLength + 1; row++)
            {
                for (int col = 0; col < this.gridWidth + 1; col++)
                {
                    // Vertices sit half a unit back, so tile (c, r) spans c - 0.5 to c + 0.5 and
                    // is centred on whole coordinates.
                    vertices[i] = new CustomVertex.PositionTextured(col - 0.5f, 0, row - 0.5f, 0, 0);
                    // Texture coordinates alternate between 0 and 1 by column and row parity, so
                    // each tile shows the whole texture, mirrored in every other tile; for
                    // example, columns 1 and 2 give u running from 1 to 0.
                    if (col % 2 == 0)
                    {
                        if (row % 2 == 0)
                        {
                            vertices[i].Tu = 0;
                            vertices[i].Tv = 1;
                        }
                        else
                        {
                            vertices[i].Tu = 0;
                            vertices[i].Tv = 0;
                        }
                    }
                    else
                    {
                        if (row % 2 == 0)
                        {
                            vertices[i].Tu = 1;
                            vertices[i].Tv = 1;
                        }
                        else
                        {
                            vertices[i].Tu = 1;
                            vertices[i].Tv = 0;
                        }
                    }

                    ++i;
                }
            }
            BuildVertexBuffer();
        }

        private void BuildVertexBuffer()
        {
            vertexBuffer = new VertexBuffer(typeof(CustomVertex.PositionTextured), vertices.Length, Game.device, 0, CustomVertex.PositionTextured.Format, Pool.Default);
            vertexBuffer.SetData(vertices, 0, LockFlags.None);
        }

        public override void Render(AJCamera camera)
        {
            Game.device.RenderState.Lighting = false;

            // Fixed-function drawing: projection comes from the passed camera, and world and view
            // are whatever the device already holds.
            Game.device.Transform.Projection = camera.Projection;
            Game.device.VertexFormat = CustomVertex.PositionTextured.Format;
            Game.device.RenderState.CullMode = Cull.None;

            Game.device.SetStreamSource(0, vertexBuffer, 0);
            Game.device.Indices = indexBuffer;
            Game.device.SetTexture(0, grassTexture.Texture);
            // A strip of n indices makes n - 2 triangles, the degenerate ones included.
            Game.device.DrawIndexedPrimitives(PrimitiveType.TriangleStrip, 0, 0, vertices.Length, 0, gridIndices.Length - 2);

            Game.device.DrawIndexedPrimitives(PrimitiveType.TriangleStrip, 0, 0, vertices.Length, 0, gridIndices.Length - 2);
        }
    }
}
