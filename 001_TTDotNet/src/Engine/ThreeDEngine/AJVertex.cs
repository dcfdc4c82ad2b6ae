/*
 * Vertex layout pairing a 3D position with a 2D texture coordinate; the constructor takes the
 * texture coordinate as two separate floats.
 */
namespace TTDotNet.Engine.ThreeDEngine
{
    using Microsoft.DirectX;
    using Microsoft.DirectX.Direct3D;
    using System.Runtime.CompilerServices;

    internal struct AJVertex
    {
        public Microsoft.DirectX.Vector3 pos;
        public Microsoft.DirectX.Vector2 TexCoord;
        public AJVertex(Microsoft.DirectX.Vector3 pos, float texx, float texy)
        {
            this.pos = pos;
            this.TexCoord.X = texx;
            this.TexCoord.Y = texy;
        }
    }
}
