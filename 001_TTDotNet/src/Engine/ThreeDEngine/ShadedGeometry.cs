/*
 * Draws one textured square of two triangles lying flat at height 2 over x and z from 0 to 1,
 * through the "Simplest" technique of a shader file. The constructor loads the effect and the
 * texture and builds the vertex buffer and declaration once. Render then sets the view-projection
 * from the game's main camera rather than its camera argument, and draws.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
namespace TTDotNet.Engine.ThreeDEngine
{
    public class ShadedGeometry : AJObject
    {
        VertexBuffer vertexBuffer;
        VertexDeclaration vd;
        Effect effect;
        Texture myTexture;

        public ShadedGeometry()
        {
            //setup the effect
            effect = Effect.FromFile(Game.device, "../../../data/Shader.fx", null, null, ShaderFlags.None, null);
            myTexture = Game.textureCacher.LoadTexture("artwork/512/Road.jpg").Texture;

            BuildVertexBuffer(); 
        }
        
        void BuildVertexBuffer()
        {
            AJVertex[] vertices = new AJVertex[6];
            // In x and z, the triangles (0,0)-(1,1)-(1,0) and (0,0)-(0,1)-(1,1) together cover the
            // square; u follows x, while v runs opposite to z.
            vertices[0] = new AJVertex(new Vector3(0f, 2, 0f), 0.0f, 1.0f);
            vertices[1] = new AJVertex(new Vector3(1.0f, 2, 1.0f), 1.0f, 0.0f);
            vertices[2] = new AJVertex(new Vector3(1.0f, 2, 0), 1.0f, 1);
            
            vertices[3] = new AJVertex(new Vector3(0, 2, 0f), 0f, 1f);
            vertices[4] = new AJVertex(new Vector3(0, 2, 1), 0, 0);
            vertices[5] = new AJVertex(new Vector3(1, 2, 1), 1, 0);
            
        
            vertexBuffer = new VertexBuffer(typeof(AJVertex), 6, Game.device, 0, VertexFormats.Position | VertexFormats.Texture1, Pool.Default);
            vertexBuffer.SetData(vertices, 0, LockFlags.None);

            VertexElement[] elements = new VertexElement[] 
            {
                new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
                new VertexElement(0, 12, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 0),
                VertexElement.VertexDeclarationEnd
            };
            vd = new VertexDeclaration(Game.device, elements);
        }

        

        public override void Render(AJCamera camera)
        {
            Game.device.RenderState.Lighting = false;
            // Counter-clockwise triangles are culled, so only faces wound clockwise on screen are
            // drawn.
            Game.device.RenderState.CullMode = Cull.CounterClockwise;

            
            
            Game.device.Transform.World = Matrix.Identity;
            // Stage 0 is cleared; the texture reaches the effect through its xColoredTexture
            // parameter instead.
            Game.device.SetTexture(0, null);
            Game.device.SetStreamSource(0, vertexBuffer, 0);

            
            Game.device.VertexDeclaration = vd;
            //set the effect technique and matrix, then begin rendering
            effect.Technique = "Simplest";
            effect.SetValue("xViewProjection", Matrix.Multiply(Game.myCamera.View, Game.myCamera.Projection));
            effect.SetValue("xColoredTexture", (BaseTexture)myTexture);
            int numPasses = effect.Begin(0);

            for (int i = 0; i < numPasses; i++)
            {
                effect.BeginPass(i);
                
                // The six vertices form two separate triangles.
                Game.device.DrawPrimitives(PrimitiveType.TriangleList, 0, 2);
                
                effect.EndPass();
            }
            effect.End();

           
        }
    }
}
