// Stand-in for Managed DirectX 1.1 (Direct3D and D3DX enums). Own code written from the callers in
// 001_TTDotNet, not the original: only the values the game names, numbered as in the Direct3D 9 headers.
using System;

namespace Microsoft.DirectX.Direct3D
{
    public enum DeviceType { Hardware = 1, Reference = 2, Software = 3 }

    [Flags]
    public enum CreateFlags { SoftwareVertexProcessing = 0x20, HardwareVertexProcessing = 0x40, MixedVertexProcessing = 0x80 }

    public enum SwapEffect { Discard = 1, Flip = 2, Copy = 3 }
    public enum DepthFormat { Unknown = 0, D24S8 = 75, D24X8 = 77, D16 = 80 }
    public enum MultiSampleType { None = 0 }
    /// <summary>
    /// Format, like MultiSampleType and most other enums in this stub, holds only a few of the
    /// members that Managed DirectX defines, so code that names any other member, such as another
    /// surface format, does not compile against it.
    /// </summary>
    public enum Format { Unknown = 0, A8R8G8B8 = 21, X8R8G8B8 = 22 }

    [Flags]
    public enum PresentFlag { None = 0, LockableBackBuffer = 1, DiscardDepthStencil = 2 }

    public enum PresentInterval { Default = 0, One = 1, Immediate = unchecked((int)0x80000000) }

    [Flags]
    public enum ClearFlags { Target = 1, ZBuffer = 2, Stencil = 4 }

    [Flags]
    public enum SpriteFlags { None = 0, DoNotSaveState = 1, DoNotModifyRenderState = 2, ObjectSpace = 4, Billboard = 8, AlphaBlend = 16 }

    public enum FillMode { Point = 1, WireFrame = 2, Solid = 3 }
    public enum Cull { None = 1, Clockwise = 2, CounterClockwise = 3 }
    public enum Blend { Zero = 1, One = 2, SourceColor = 3, InvSourceColor = 4, SourceAlpha = 5, InvSourceAlpha = 6 }
    public enum TextureFilter { None = 0, Point = 1, Linear = 2, Anisotropic = 3 }
    public enum TextureStageStates { TextureTransform = 24 }
    public enum TextureTransform { Disable = 0, Count1 = 1, Count2 = 2, Count3 = 3, Count4 = 4, Projected = 256 }
    public enum PrimitiveType { PointList = 1, LineList = 2, LineStrip = 3, TriangleList = 4, TriangleStrip = 5, TriangleFan = 6 }

    [Flags]
    public enum Usage { None = 0, RenderTarget = 1, DepthStencil = 2, WriteOnly = 8, Dynamic = 0x200 }

    public enum Pool { Default = 0, Managed = 1, SystemMemory = 2, Scratch = 3 }

    [Flags]
    public enum LockFlags { None = 0, ReadOnly = 0x10, NoOverwrite = 0x1000, Discard = 0x2000 }

    [Flags]
    public enum VertexFormats { None = 0, Position = 0x2, Normal = 0x10, Diffuse = 0x40, Specular = 0x80, Texture1 = 0x100 }

    public enum DeclarationType { Float1 = 0, Float2 = 1, Float3 = 2, Float4 = 3, Color = 4, Unused = 17 }
    public enum DeclarationMethod { Default = 0 }
    public enum DeclarationUsage
    {
        Position = 0, BlendWeight = 1, BlendIndices = 2, Normal = 3, PointSize = 4, TextureCoordinate = 5,
        Tangent = 6, BiNormal = 7, TessellateFactor = 8, PositionTransformed = 9, Color = 10, Fog = 11, Depth = 12, Sample = 13
    }

    [Flags]
    public enum ShaderFlags { None = 0, Debug = 1, SkipValidation = 2, SkipOptimization = 4 }

    [Flags]
    public enum FX { None = 0, DoNotSaveState = 1, DoNotSaveShaderState = 2, DoNotSaveSamplerState = 4 }

    [Flags]
    public enum MeshFlags { Use32Bit = 0x1, SystemMemory = 0x110, Managed = 0x220 }

    /// <summary>Top and Left are 0, as in D3DX.</summary>
    [Flags]
    public enum DrawTextFormat
    {
        Top = 0, Left = 0, Center = 0x1, Right = 0x2, VerticalCenter = 0x4, Bottom = 0x8,
        WordBreak = 0x10, SingleLine = 0x20, NoClip = 0x100
    }
}
