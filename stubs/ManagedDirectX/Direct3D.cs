// Stand-in for Managed DirectX 1.1 (Direct3D device, resources and buffers). Own code written from the
// callers in 001_TTDotNet, not the original. The device lives on its window: the back buffer is a
// System.Drawing bitmap of the window's client size that Clear, Sprite and Font draw into and Present
// puts on the window. 3D drawing (streams, primitives, render states, transforms) draws nothing.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Microsoft.DirectX
{
    /// <summary>The view of a locked buffer: writes land in the buffer's bytes. Not writable once closed.</summary>
    public sealed class GraphicsStream : Stream
    {
        private readonly byte[] store;
        private readonly int start, size;
        private readonly bool readOnly;
        private long position;
        private bool closed;

        internal GraphicsStream(byte[] store, int start, int size, bool readOnly)
        {
            this.store = store; this.start = start; this.size = size; this.readOnly = readOnly;
        }

        public override bool CanRead { get { return !closed; } }
        public override bool CanSeek { get { return !closed; } }
        public override bool CanWrite { get { return !closed && !readOnly; } }
        public override long Length { get { return size; } }

        public override long Position
        {
            get { return position; }
            set { if (value < 0) throw new ArgumentOutOfRangeException("value"); position = value; }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            Position = (origin == SeekOrigin.Begin ? 0 : origin == SeekOrigin.Current ? position : size) + offset;
            return position;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (closed) throw new ObjectDisposedException("GraphicsStream");
            int n = (int)Math.Max(0, Math.Min(count, size - position));
            Buffer.BlockCopy(store, start + (int)position, buffer, offset, n);
            position += n;
            return n;
        }

        /// <summary>Bytes past the end of the locked range are dropped.</summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            if (closed) throw new ObjectDisposedException("GraphicsStream");
            if (readOnly) throw new NotSupportedException("The buffer was locked read-only.");
            int n = (int)Math.Max(0, Math.Min(count, size - position));
            Buffer.BlockCopy(buffer, offset, store, start + (int)position, n);
            position += count;
        }

        /// <summary>Writes the elements of an array of blittable values (vertices, indices) as raw bytes.</summary>
        public void Write(Array data)
        {
            byte[] bytes = ToBytes(data);
            Write(bytes, 0, bytes.Length);
        }

        public override void Flush() { }
        public override void SetLength(long value) { throw new NotSupportedException(); }

        protected override void Dispose(bool disposing) { closed = true; base.Dispose(disposing); }

        internal static byte[] ToBytes(Array data)
        {
            if (data == null) throw new ArgumentNullException("data");
            byte[] bytes = new byte[data.Length * Marshal.SizeOf(data.GetType().GetElementType())];
            GCHandle pin = GCHandle.Alloc(data, GCHandleType.Pinned);
            try { Marshal.Copy(pin.AddrOfPinnedObject(), bytes, 0, bytes.Length); }
            finally { pin.Free(); }
            return bytes;
        }
    }
}

namespace Microsoft.DirectX.Direct3D
{
    public class PresentParameters
    {
        public bool Windowed { get; set; }
        public SwapEffect SwapEffect { get; set; }
        public bool EnableAutoDepthStencil { get; set; }
        public DepthFormat AutoDepthStencilFormat { get; set; }
        public MultiSampleType MultiSample { get; set; }
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public Format BackBufferFormat { get; set; }
        public int BackBufferCount { get; set; }
        public IntPtr DeviceWindowHandle { get; set; }
        public PresentFlag PresentFlag { get; set; }
        public PresentInterval PresentationInterval { get; set; }

        internal PresentParameters Copy() { return (PresentParameters)MemberwiseClone(); }
    }

    public struct Viewport
    {
        public int X, Y, Width, Height;
        public float MinZ, MaxZ;
    }

    /// <summary>Render states are kept and read back; nothing is drawn with them.</summary>
    public class RenderStates
    {
        public FillMode FillMode { get; set; } = FillMode.Solid;
        public Cull CullMode { get; set; } = Cull.CounterClockwise;
        public bool Lighting { get; set; } = true;
        public bool ZBufferEnable { get; set; } = true;
        public bool AlphaBlendEnable { get; set; }
        public Blend SourceBlend { get; set; } = Blend.One;
        public Blend DestinationBlend { get; set; } = Blend.Zero;
    }

    public class Transforms
    {
        public Matrix World { get; set; } = Matrix.Identity;
        public Matrix View { get; set; } = Matrix.Identity;
        public Matrix Projection { get; set; } = Matrix.Identity;
        public Matrix Texture0 { get; set; } = Matrix.Identity;
    }

    public class SamplerStateManager
    {
        public TextureFilter MagFilter { get; set; } = TextureFilter.Point;
        public TextureFilter MinFilter { get; set; } = TextureFilter.Point;
        public TextureFilter MipFilter { get; set; } = TextureFilter.None;
        public int MaxAnisotropy { get; set; } = 1;
    }

    public class SamplerStateManagerCollection
    {
        private readonly SamplerStateManager[] samplers = new SamplerStateManager[16];

        public SamplerStateManager this[int index]
        {
            get { return samplers[index] ?? (samplers[index] = new SamplerStateManager()); }
        }
    }

    public class Device : IDisposable
    {
        private readonly Control window;
        private readonly PresentParameters parameters;
        private Bitmap backBuffer;
        private Graphics canvas;

        /// <summary>
        /// The adapter, deviceType and behaviorFlags arguments are ignored in this stub, and no
        /// hardware device is made. In Direct3D they pick the adapter, the device type and how
        /// vertices are processed, and creation fails when that combination cannot be made.
        /// </summary>
        public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags,
            params PresentParameters[] presentationParameters)
        {
            if (presentationParameters == null || presentationParameters.Length == 0 || presentationParameters[0] == null)
                throw new ArgumentNullException("presentationParameters");
            parameters = presentationParameters[0].Copy();
            window = renderWindow ?? Control.FromHandle(parameters.DeviceWindowHandle);
            if (window == null) throw new ArgumentNullException("renderWindow");
            CreateBackBuffer(BackBufferSize());
            window.Resize += OnWindowResize;
            RenderState = new RenderStates();
            Transform = new Transforms();
            SamplerState = new SamplerStateManagerCollection();
        }

        /// <summary>Raised before the back buffer follows a resize of the window; Cancel keeps the old one.</summary>
        public event CancelEventHandler DeviceResizing;

        /// <summary>Raised after the back buffer was remade at the window's new client size.</summary>
        public event EventHandler DeviceReset;

        public RenderStates RenderState { get; private set; }
        public Transforms Transform { get; private set; }
        public SamplerStateManagerCollection SamplerState { get; private set; }
        public VertexDeclaration VertexDeclaration { get; set; }
        public VertexFormats VertexFormat { get; set; }
        public IndexBuffer Indices { get; set; }
        public bool Disposed { get; private set; }

        /// <summary>A copy of the parameters; a windowed device reports the window's client size as its back buffer.</summary>
        public PresentParameters PresentationParameters
        {
            get
            {
                PresentParameters p = parameters.Copy();
                Size size = BackBufferSize();
                p.BackBufferWidth = size.Width;
                p.BackBufferHeight = size.Height;
                return p;
            }
        }

        public Viewport Viewport
        {
            get
            {
                Size size = BackBufferSize();
                return new Viewport { Width = size.Width, Height = size.Height, MaxZ = 1 };
            }
        }

        /// <summary>The back-buffer bitmap's drawing surface, shared by Clear, Sprite and Font.</summary>
        internal Graphics Canvas
        {
            get
            {
                if (canvas == null && backBuffer != null)
                {
                    canvas = Graphics.FromImage(backBuffer);
                    canvas.InterpolationMode = InterpolationMode.Bilinear;
                    canvas.PixelOffsetMode = PixelOffsetMode.Half;
                }
                return canvas;
            }
        }

        public void Clear(ClearFlags flags, Color color, float zdepth, int stencil)
        {
            // Only the target is cleared in this stub: the ZBuffer and Stencil flags, zdepth and
            // stencil have no effect. In Direct3D, Clear also fills the depth buffer with zdepth
            // and the stencil buffer with stencil when those flags are set.
            if ((flags & ClearFlags.Target) != 0 && Canvas != null) Canvas.Clear(color);
        }

        public void BeginScene() { }
        public void EndScene() { }

        /// <summary>Puts the back-buffer bitmap on the window.</summary>
        public void Present()
        {
            if (backBuffer == null || window.IsDisposed || !window.IsHandleCreated) return;
            if (canvas != null) canvas.Flush();
            using (Graphics g = window.CreateGraphics())
            {
                Size client = window.ClientSize;
                if (client == backBuffer.Size) g.DrawImageUnscaled(backBuffer, 0, 0);
                else g.DrawImage(backBuffer, new Rectangle(Point.Empty, client));
            }
        }

        public void SetStreamSource(int streamNumber, VertexBuffer streamData, int offsetInBytes) { }
        public void SetStreamSource(int streamNumber, VertexBuffer streamData, int offsetInBytes, int stride) { }
        public void SetStreamSourceFrequency(int streamNumber, int divider) { }
        /// <summary>
        /// The texture is not bound to the stage in this stub. In Direct3D it stays bound to that
        /// stage for the draw calls that follow.
        /// </summary>
        public void SetTexture(int stage, BaseTexture texture) { }
        /// <summary>
        /// The stage state is dropped in this stub. In Direct3D it is stored on the device and used
        /// by later draws.
        /// </summary>
        public void SetTextureStageState(int stage, TextureStageStates state, int value) { }
        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex,
            int numVertices, int startIndex, int primCount) { }

        public void Dispose()
        {
            if (Disposed) return;
            Disposed = true;
            window.Resize -= OnWindowResize;
            if (canvas != null) canvas.Dispose();
            if (backBuffer != null) backBuffer.Dispose();
            canvas = null;
            backBuffer = null;
        }

        private Size BackBufferSize()
        {
            if (!parameters.Windowed && parameters.BackBufferWidth > 0 && parameters.BackBufferHeight > 0)
                return new Size(parameters.BackBufferWidth, parameters.BackBufferHeight);
            Size client = window.ClientSize;
            if (client.Width > 0 && client.Height > 0) return client;
            return backBuffer != null ? backBuffer.Size : new Size(1, 1);   // minimised: keep the last size
        }

        private void CreateBackBuffer(Size size)
        {
            if (canvas != null) canvas.Dispose();
            if (backBuffer != null) backBuffer.Dispose();
            canvas = null;
            backBuffer = new Bitmap(size.Width, size.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
        }

        /// <summary>Remakes the back buffer at the window's size and raises DeviceReset; this device is never lost.</summary>
        public void Reset(params PresentParameters[] presentationParameters)
        {
            // The presentationParameters passed in are ignored in this stub, and the size always
            // comes from BackBufferSize. In Direct3D, Reset applies the new parameters, such as a
            // new back-buffer size or format.
            CreateBackBuffer(BackBufferSize());
            if (DeviceReset != null) DeviceReset(this, EventArgs.Empty);
        }

        private void OnWindowResize(object sender, EventArgs e)
        {
            Size size = BackBufferSize();
            if (Disposed || (backBuffer != null && size == backBuffer.Size)) return;
            CancelEventArgs resizing = new CancelEventArgs();
            if (DeviceResizing != null) DeviceResizing(this, resizing);
            if (resizing.Cancel) return;
            Reset(parameters);
        }
    }

    public class DeviceLostException : Exception
    {
        public DeviceLostException() : base("The Direct3D device is lost.") { }
    }

    public abstract class Resource : IDisposable
    {
        public bool Disposed { get; private set; }

        public void Dispose()
        {
            if (Disposed) return;
            Disposed = true;
            Free();
        }

        protected virtual void Free() { }
    }

    public abstract class BaseTexture : Resource { }

    public struct SurfaceDescription
    {
        public int Width, Height;
        public Format Format;
    }

    /// <summary>A texture holds its image as a System.Drawing bitmap, which Sprite draws.</summary>
    public class Texture : BaseTexture
    {
        private readonly int width, height;

        internal Texture(Bitmap image)
        {
            Image = image;
            width = image.Width;
            height = image.Height;
        }

        internal Bitmap Image { get; private set; }

        /// <summary>The size of mip level <paramref name="level"/>: level 0 is the image's own size.</summary>
        public SurfaceDescription GetLevelDescription(int level)
        {
            if (level < 0 || level > 30 || (width >> level) == 0 && (height >> level) == 0) throw new ArgumentOutOfRangeException("level");
            return new SurfaceDescription { Width = Math.Max(1, width >> level), Height = Math.Max(1, height >> level), Format = Format.A8R8G8B8 };
        }

        protected override void Free() { Image.Dispose(); }
    }

    public class Surface : Resource
    {
        internal Surface() { }
    }

    /// <summary>Shared by vertex and index buffers: the bytes of a buffer, locked as a stream or set from an array.</summary>
    internal static class BufferBytes
    {
        internal static GraphicsStream Lock(byte[] store, int offsetToLock, int sizeToLock, LockFlags flags)
        {
            if (offsetToLock < 0 || offsetToLock > store.Length) throw new ArgumentOutOfRangeException("offsetToLock");
            int size = sizeToLock == 0 ? store.Length - offsetToLock : Math.Min(sizeToLock, store.Length - offsetToLock);
            return new GraphicsStream(store, offsetToLock, size, (flags & LockFlags.ReadOnly) != 0);
        }

        internal static void SetData(byte[] store, object data, int lockAtOffset)
        {
            Array array = data as Array;
            if (array == null) throw new ArgumentException("SetData takes an array of vertices or indices.", "data");
            using (GraphicsStream stream = Lock(store, lockAtOffset, 0, LockFlags.None)) stream.Write(array);
        }
    }

    public class VertexBuffer : Resource
    {
        private readonly byte[] store;

        public VertexBuffer(Type vertexType, int numVerts, Device device, Usage usage, VertexFormats vertexFormat, Pool pool)
            : this(numVerts * Marshal.SizeOf(vertexType), vertexFormat) { }

        internal VertexBuffer(int sizeInBytes, VertexFormats vertexFormat)
        {
            store = new byte[sizeInBytes];
            VertexFormat = vertexFormat;
        }

        public int SizeInBytes { get { return store.Length; } }
        internal VertexFormats VertexFormat { get; private set; }

        /// <summary>A size of 0 locks from the offset to the end.</summary>
        public GraphicsStream Lock(int offsetToLock, int sizeToLock, LockFlags flags)
        {
            return BufferBytes.Lock(store, offsetToLock, sizeToLock, flags);
        }

        /// <summary>
        /// Lock in this stub hands out a view straight onto the stored bytes, so Unlock has nothing
        /// to do. In Direct3D the buffer stays locked until Unlock is called.
        /// </summary>
        public void Unlock() { }
        /// <summary>
        /// The flags are ignored in this stub. In Direct3D they are passed to the lock that SetData
        /// takes on the buffer.
        /// </summary>
        public void SetData(object data, int lockAtOffset, LockFlags flags) { BufferBytes.SetData(store, data, lockAtOffset); }
    }

    public class IndexBuffer : Resource
    {
        private readonly byte[] store;

        public IndexBuffer(Type typeIndex, int numberIndices, Device device, Usage usage, Pool pool)
        {
            store = new byte[numberIndices * Marshal.SizeOf(typeIndex)];
        }

        public int SizeInBytes { get { return store.Length; } }

        public GraphicsStream Lock(int offsetToLock, int sizeToLock, LockFlags flags)
        {
            return BufferBytes.Lock(store, offsetToLock, sizeToLock, flags);
        }

        public void Unlock() { }
        public void SetData(object data, int lockAtOffset, LockFlags flags) { BufferBytes.SetData(store, data, lockAtOffset); }
    }

    public struct VertexElement
    {
        public static readonly VertexElement VertexDeclarationEnd =
            new VertexElement(0xFF, 0, DeclarationType.Unused, DeclarationMethod.Default, DeclarationUsage.Position, 0);

        public short Stream, Offset;
        public DeclarationType DeclarationType;
        public DeclarationMethod DeclarationMethod;
        public DeclarationUsage DeclarationUsage;
        public byte UsageIndex;

        public VertexElement(short stream, short offset, DeclarationType declType, DeclarationMethod declMethod,
            DeclarationUsage declUsage, byte usageIndex)
        {
            Stream = stream; Offset = offset; DeclarationType = declType;
            DeclarationMethod = declMethod; DeclarationUsage = declUsage; UsageIndex = usageIndex;
        }
    }

    public class VertexDeclaration : Resource
    {
        public VertexDeclaration(Device device, VertexElement[] elements)
        {
            if (elements == null) throw new ArgumentNullException("elements");
            Declaration = (VertexElement[])elements.Clone();
        }

        public VertexElement[] Declaration { get; private set; }
    }

    public static class CustomVertex
    {
        /// <summary>Position and one texture coordinate: 20 bytes.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PositionTextured
        {
            public const VertexFormats Format = VertexFormats.Position | VertexFormats.Texture1;
            public const int StrideSize = 20;

            public float X, Y, Z, Tu, Tv;

            public PositionTextured(float xvalue, float yvalue, float zvalue, float u, float v)
            {
                X = xvalue; Y = yvalue; Z = zvalue; Tu = u; Tv = v;
            }
        }
    }
}
