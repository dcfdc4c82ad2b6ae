// Stand-in for Managed DirectX 1.1 (the D3DX helpers: Sprite, Font, TextureLoader, Mesh, Geometry, Effect).
// Own code written from the callers in 001_TTDotNet, not the original. Sprite and Font draw with
// System.Drawing into the device's back-buffer bitmap; Mesh reads text .x files; effects draw nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using Drawing2D = System.Drawing.Drawing2D;

namespace Microsoft.DirectX.Direct3D
{
    /// <summary>Ray-triangle results: distance along the ray and the barycentric weights of p1 (U) and p2 (V).</summary>
    public struct IntersectInformation
    {
        public int FaceIndex { get; set; }
        public float U { get; set; }
        public float V { get; set; }
        public float Dist { get; set; }
    }

    public static class Geometry
    {
        public static float DegreeToRadian(float degree) { return (float)(degree * Math.PI / 180.0); }
        public static float RadianToDegree(float radian) { return (float)(radian * 180.0 / Math.PI); }

        /// <summary>Two-sided ray-triangle test (Moller-Trumbore, as D3DXIntersectTri): hit when u, v >= 0,
        /// u + v <= 1 and the distance t >= 0, with the hit point rayPos + t * rayDir.</summary>
        public static bool IntersectTri(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 rayPos, Vector3 rayDir,
            out IntersectInformation intersectInformation)
        {
            intersectInformation = new IntersectInformation();
            Vector3 edge1 = p1 - p0, edge2 = p2 - p0;
            Vector3 pvec = Vector3.Cross(rayDir, edge2);
            float det = Vector3.Dot(edge1, pvec);
            if (det == 0) return false;                       // ray parallel to the triangle
            float inv = 1 / det;
            Vector3 tvec = rayPos - p0;
            float u = Vector3.Dot(tvec, pvec) * inv;
            if (u < 0 || u > 1) return false;
            Vector3 qvec = Vector3.Cross(tvec, edge1);
            float v = Vector3.Dot(rayDir, qvec) * inv;
            if (v < 0 || u + v > 1) return false;
            float t = Vector3.Dot(edge2, qvec) * inv;
            if (t < 0) return false;
            intersectInformation.U = u;
            intersectInformation.V = v;
            intersectInformation.Dist = t;
            return true;
        }
    }

    /// <summary>Draws textures into the device's back buffer under <see cref="Transform"/> (scale, rotation, translation).</summary>
    public class Sprite : IDisposable
    {
        private readonly Device device;

        public Sprite(Device device)
        {
            if (device == null) throw new ArgumentNullException("device");
            this.device = device;
            Transform = Matrix.Identity;
        }

        public Matrix Transform { get; set; }

        /// <summary>
        /// Begin and End do nothing in this stub: each Draw paints at once into the back-buffer
        /// bitmap, whereas the D3DX sprite gathers draws between Begin and End and sends them to
        /// the device as a batch.
        /// </summary>
        public void Begin(SpriteFlags flags) { }
        public void End() { }
        public void Dispose() { }

        internal Drawing2D.Matrix DrawingTransform
        {
            get
            {
                Matrix t = Transform;
                return new Drawing2D.Matrix(t.M11, t.M12, t.M21, t.M22, t.M41, t.M42);
            }
        }

        /// <summary>Draws srcRectangle of the texture (all of it when empty) with its <paramref name="center"/> at
        /// <paramref name="position"/>, then through Transform, tinted by <paramref name="color"/>.</summary>
        public void Draw(Texture srcTexture, Rectangle srcRectangle, Vector3 center, Vector3 position, Color color)
        {
            Graphics g = device.Canvas;
            if (srcTexture == null || srcTexture.Disposed || g == null) return;
            Rectangle src = srcRectangle.IsEmpty ? new Rectangle(Point.Empty, srcTexture.Image.Size) : srcRectangle;
            Drawing2D.GraphicsState state = g.Save();
            using (ImageAttributes attributes = new ImageAttributes())
            {
                g.Transform = DrawingTransform;
                g.TranslateTransform(position.X - center.X, position.Y - center.Y);   // applied before Transform
                attributes.SetWrapMode(Drawing2D.WrapMode.TileFlipXY);   // no faded edges when scaled
                if (color.ToArgb() != -1)
                {
                    ColorMatrix tint = new ColorMatrix();
                    tint.Matrix00 = color.R / 255f; tint.Matrix11 = color.G / 255f;
                    tint.Matrix22 = color.B / 255f; tint.Matrix33 = color.A / 255f;
                    attributes.SetColorMatrix(tint);
                }
                g.DrawImage(srcTexture.Image, new Rectangle(Point.Empty, src.Size), src.X, src.Y, src.Width, src.Height,
                    GraphicsUnit.Pixel, attributes);
            }
            g.Restore(state);
        }
    }

    /// <summary>Draws text with a System.Drawing font into the device's back buffer.</summary>
    public class Font : IDisposable
    {
        private readonly Device device;
        private readonly System.Drawing.Font font;

        public Font(Device device, System.Drawing.Font font)
        {
            if (device == null) throw new ArgumentNullException("device");
            if (font == null) throw new ArgumentNullException("font");
            this.device = device;
            this.font = (System.Drawing.Font)font.Clone();
        }

        /// <summary>
        /// Does nothing in this stub, whereas D3DX renders the glyphs of the text into its glyph
        /// cache ahead of DrawText.
        /// </summary>
        public void PreloadText(string text) { }
        public void Dispose() { font.Dispose(); }

        /// <summary>Draws the text in rect, aligned by format, under the sprite's transform when a sprite is
        /// given. Returns the height of the text.</summary>
        public int DrawText(Sprite sprite, string text, Rectangle rect, DrawTextFormat format, Color color)
        {
            Graphics g = device.Canvas;
            if (g == null || string.IsNullOrEmpty(text)) return 0;
            bool noClip = (format & DrawTextFormat.NoClip) != 0;
            Drawing2D.GraphicsState state = g.Save();
            try
            {
                g.Transform = sprite != null ? sprite.DrawingTransform : new Drawing2D.Matrix();
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                using (StringFormat sf = new StringFormat())
                using (Brush brush = new SolidBrush(color))
                {
                    sf.Alignment = (format & DrawTextFormat.Center) != 0 ? StringAlignment.Center
                        : (format & DrawTextFormat.Right) != 0 ? StringAlignment.Far : StringAlignment.Near;
                    sf.LineAlignment = (format & DrawTextFormat.VerticalCenter) != 0 ? StringAlignment.Center
                        : (format & DrawTextFormat.Bottom) != 0 ? StringAlignment.Far : StringAlignment.Near;
                    if ((format & DrawTextFormat.WordBreak) == 0) sf.FormatFlags |= StringFormatFlags.NoWrap;
                    if (noClip) sf.FormatFlags |= StringFormatFlags.NoClip;
                    if (noClip || (rect.Width > 0 && rect.Height > 0))
                        g.DrawString(text, font, brush, rect, sf);
                    return (int)Math.Ceiling(g.MeasureString(text, font, Math.Max(0, rect.Width), sf).Height);
                }
            }
            finally { g.Restore(state); }
        }
    }

    public static class TextureLoader
    {
        /// <summary>Loads the image with System.Drawing. A .tga gives a blank image of the size in its header.</summary>
        public static Texture FromFile(Device device, string srcFile)
        {
            if (srcFile == null) throw new ArgumentNullException("srcFile");
            if (!File.Exists(srcFile)) throw new FileNotFoundException("Texture file not found: " + srcFile, srcFile);
            // A .tga file gives only a blank 32-bit image sized by the header's little-endian
            // width (bytes 12 and 13) and height (bytes 14 and 15), whereas D3DX also reads the
            // pixels of a TGA file.
            if (string.Equals(Path.GetExtension(srcFile), ".tga", StringComparison.OrdinalIgnoreCase))
            {
                byte[] header = new byte[18];
                using (FileStream fs = File.OpenRead(srcFile))
                    if (fs.Read(header, 0, header.Length) < header.Length) throw new InvalidDataException("Truncated TGA header: " + srcFile);
                int width = header[12] | header[13] << 8, height = header[14] | header[15] << 8;
                if (width == 0 || height == 0) throw new InvalidDataException("TGA header gives no size: " + srcFile);
                return new Texture(new Bitmap(width, height, PixelFormat.Format32bppArgb));
            }
            using (Image image = Image.FromFile(srcFile))
                return new Texture(new Bitmap(image));
        }
    }

    public struct Material
    {
        public Color Diffuse { get; set; }
        public Color Ambient { get; set; }
        public Color Specular { get; set; }
        public Color Emissive { get; set; }
        public float SpecularSharpness { get; set; }
    }

    public struct ExtendedMaterial
    {
        public Material Material3D { get; set; }
        public string TextureFilename { get; set; }
    }

    public struct AttributeRange
    {
        public int AttributeId, FaceStart, FaceCount, VertexStart, VertexCount;
    }

    /// <summary>A triangle mesh read from the first Mesh block of a text .x file, kept on the CPU for picking.</summary>
    public class Mesh : IDisposable
    {
        private readonly Vector3[] positions;
        private readonly int[] triangles;        // three vertex indices per face

        private Mesh(Vector3[] positions, int[] triangles, VertexBuffer vertexBuffer, IndexBuffer indexBuffer, int stride)
        {
            this.positions = positions;
            this.triangles = triangles;
            VertexBuffer = vertexBuffer;
            IndexBuffer = indexBuffer;
            NumberBytesPerVertex = stride;
        }

        public VertexBuffer VertexBuffer { get; private set; }
        public IndexBuffer IndexBuffer { get; private set; }
        public int NumberBytesPerVertex { get; private set; }
        public int NumberVertices { get { return positions.Length; } }
        public int NumberFaces { get { return triangles.Length / 3; } }
        public VertexFormats VertexFormat { get { return VertexBuffer.VertexFormat; } }

        /// <summary>One range over all faces and vertices.</summary>
        public AttributeRange[] GetAttributeTable()
        {
            // A single range with attribute 0 covers every face and vertex, whatever material each
            // face is given in the MeshMaterialList, whereas D3DX gives one range for each
            // attribute of an attribute-sorted mesh.
            return new[] { new AttributeRange { FaceCount = NumberFaces, VertexCount = NumberVertices } };
        }

        /// <summary>The nearest face the ray hits (both sides count), with its distance and barycentrics.</summary>
        public bool Intersect(Vector3 rayPos, Vector3 rayDir, out IntersectInformation closestHit)
        {
            closestHit = new IntersectInformation();
            bool hit = false;
            for (int f = 0; f < NumberFaces; f++)
            {
                IntersectInformation info;
                if (Geometry.IntersectTri(positions[triangles[3 * f]], positions[triangles[3 * f + 1]],
                        positions[triangles[3 * f + 2]], rayPos, rayDir, out info) && (!hit || info.Dist < closestHit.Dist))
                {
                    info.FaceIndex = f;
                    closestHit = info;
                    hit = true;
                }
            }
            return hit;
        }

        public void Dispose()
        {
            VertexBuffer.Dispose();
            IndexBuffer.Dispose();
        }

        /// <summary>Reads vertices and faces (faces of more than three corners are fanned into triangles),
        /// per-vertex normals and texture coordinates when given, and the materials of its MeshMaterialList
        /// (one plain white material when there is none).</summary>
        public static Mesh FromFile(string filename, MeshFlags options, Device device, out ExtendedMaterial[] materials)
        {
            List<XNode> roots = XNode.ParseFile(filename);
            XNode mesh = XNode.Find(roots, n => n.Type == "Mesh");
            if (mesh == null) throw new InvalidDataException("No Mesh block in " + filename);

            int p = 0;
            int vertexCount = mesh.Int(p++);
            Vector3[] positions = new Vector3[vertexCount];
            for (int i = 0; i < vertexCount; i++, p += 3)
                positions[i] = new Vector3(mesh.Float(p), mesh.Float(p + 1), mesh.Float(p + 2));
            int faceCount = mesh.Int(p++);
            List<int> triangles = new List<int>();
            for (int f = 0; f < faceCount; f++)
            {
                int corners = mesh.Int(p++);
                for (int j = 1; j + 1 < corners; j++)
                    triangles.AddRange(new[] { mesh.Int(p), mesh.Int(p + j), mesh.Int(p + j + 1) });
                p += corners;
            }
            foreach (int index in triangles)
                if (index < 0 || index >= vertexCount) throw new InvalidDataException("Face index out of range in " + filename);

            XNode normals = mesh.Children.Find(n => n.Type == "MeshNormals");
            XNode texCoords = mesh.Children.Find(n => n.Type == "MeshTextureCoords");
            bool hasNormals = normals != null && normals.Int(0) == vertexCount;
            bool hasTexCoords = texCoords != null && texCoords.Int(0) == vertexCount;
            VertexFormats format = VertexFormats.Position | (hasNormals ? VertexFormats.Normal : 0) | (hasTexCoords ? VertexFormats.Texture1 : 0);
            int stride = 12 + (hasNormals ? 12 : 0) + (hasTexCoords ? 8 : 0);

            // The device argument is not passed to the vertex buffer, and of the options only
            // Use32Bit is read (at the index buffer), whereas D3DX also uses the option flags to
            // choose the memory pool and usage of both buffers.
            VertexBuffer vb = new VertexBuffer(vertexCount * stride, format);
            using (GraphicsStream s = vb.Lock(0, 0, LockFlags.None))
            using (BinaryWriter w = new BinaryWriter(s))
                for (int i = 0; i < vertexCount; i++)
                {
                    w.Write(positions[i].X); w.Write(positions[i].Y); w.Write(positions[i].Z);
                    for (int k = 0; hasNormals && k < 3; k++) w.Write(normals.Float(1 + 3 * i + k));
                    for (int k = 0; hasTexCoords && k < 2; k++) w.Write(texCoords.Float(1 + 2 * i + k));
                }

            bool use32 = (options & MeshFlags.Use32Bit) != 0 || vertexCount > ushort.MaxValue;
            IndexBuffer ib = new IndexBuffer(use32 ? typeof(int) : typeof(short), triangles.Count, device, Usage.None, Pool.Default);
            if (use32) ib.SetData(triangles.ToArray(), 0, LockFlags.None);
            else ib.SetData(triangles.ConvertAll(i => (short)i).ToArray(), 0, LockFlags.None);

            materials = ReadMaterials(roots, mesh);
            return new Mesh(positions, triangles.ToArray(), vb, ib, stride);
        }

        private static ExtendedMaterial[] ReadMaterials(List<XNode> roots, XNode mesh)
        {
            List<ExtendedMaterial> result = new List<ExtendedMaterial>();
            XNode list = mesh.Children.Find(n => n.Type == "MeshMaterialList");
            foreach (XNode child in list != null ? list.Children : new List<XNode>())
            {
                XNode m = child.IsReference ? XNode.Find(roots, n => n.Type == "Material" && n.Name == child.Name) : child;
                if (m == null || m.Type != "Material") continue;
                XNode texture = m.Children.Find(n => string.Equals(n.Type, "TextureFilename", StringComparison.OrdinalIgnoreCase));
                result.Add(new ExtendedMaterial
                {
                    Material3D = new Material
                    {
                        Diffuse = m.Color(0, m.Float(3)),
                        Ambient = Color.Black,
                        SpecularSharpness = m.Float(4),
                        Specular = m.Color(5, 1),
                        Emissive = m.Color(8, 1)
                    },
                    TextureFilename = texture != null && texture.Values.Count > 0 ? texture.Values[0] : null
                });
            }
            if (result.Count == 0)
                result.Add(new ExtendedMaterial
                {
                    Material3D = new Material { Diffuse = Color.White, Ambient = Color.Black, Specular = Color.Black, Emissive = Color.Black }
                });
            return result.ToArray();
        }
    }

    /// <summary>A data object of a text .x file: type, optional name, its values in order, nested objects
    /// and references ({ Name }). Templates are skipped.</summary>
    internal sealed class XNode
    {
        internal string Type, Name;
        internal bool IsReference;
        internal readonly List<string> Values = new List<string>();
        internal readonly List<XNode> Children = new List<XNode>();

        internal int Int(int i) { return int.Parse(Value(i), CultureInfo.InvariantCulture); }
        internal float Float(int i) { return float.Parse(Value(i), NumberStyles.Float, CultureInfo.InvariantCulture); }

        internal Color Color(int i, float alpha)
        {
            Func<float, int> c = f => (int)Math.Round(Math.Max(0, Math.Min(1, f)) * 255);
            return System.Drawing.Color.FromArgb(c(alpha), c(Float(i)), c(Float(i + 1)), c(Float(i + 2)));
        }

        private string Value(int i)
        {
            if (i >= Values.Count) throw new InvalidDataException(Type + " block ends early in the .x file.");
            return Values[i];
        }

        internal static XNode Find(List<XNode> nodes, Predicate<XNode> match)
        {
            foreach (XNode n in nodes)
            {
                if (!n.IsReference && match(n)) return n;
                XNode found = Find(n.Children, match);
                if (found != null) return found;
            }
            return null;
        }

        internal static List<XNode> ParseFile(string path)
        {
            string text = File.ReadAllText(path);
            if (text.Length < 16 || !text.StartsWith("xof ", StringComparison.Ordinal))
                throw new InvalidDataException("Not a DirectX .x file: " + path);
            // Only the text format is read here: a binary or compressed .x file throws
            // NotSupportedException, whereas D3DX loads those formats too.
            if (text.Substring(8, 4) != "txt ")
                throw new NotSupportedException("Only text .x files are read; " + path + " is '" + text.Substring(8, 4).Trim() + "'.");
            List<string> tokens = Tokenize(text.Substring(16));
            List<XNode> roots = new List<XNode>();
            int at = 0;
            try
            {
                while (at < tokens.Count)
                {
                    if (tokens[at] == "template") { SkipBlock(tokens, ref at); continue; }
                    roots.Add(Parse(tokens, ref at));
                }
            }
            catch (ArgumentOutOfRangeException) { throw new InvalidDataException("Unbalanced braces in " + path); }
            return roots;
        }

        private static void SkipBlock(List<string> tokens, ref int at)
        {
            while (tokens[at] != "{") at++;
            for (int depth = 0; ; at++)
            {
                if (tokens[at] == "{") depth++;
                else if (tokens[at] == "}" && --depth == 0) { at++; return; }
            }
        }

        private static bool IsWord(string t) { return t.Length > 0 && (char.IsLetter(t[0]) || t[0] == '_'); }

        private static XNode Parse(List<string> tokens, ref int at)
        {
            XNode node = new XNode();
            if (tokens[at] == "{")                      // reference to a named object: { Name }
            {
                node.IsReference = true;
                if (tokens[++at] != "}") node.Name = tokens[at];
                while (tokens[at] != "}") at++;
                at++;
                return node;
            }
            node.Type = tokens[at++];
            if (tokens[at] != "{") node.Name = tokens[at++];
            if (tokens[at++] != "{") throw new InvalidDataException("Expected '{' after " + node.Type);
            while (tokens[at] != "}")
            {
                string t = tokens[at];
                if (t == "{" || IsWord(t) && (tokens[at + 1] == "{" || IsWord(tokens[at + 1]) && tokens[at + 2] == "{"))
                    node.Children.Add(Parse(tokens, ref at));
                else
                {
                    if (!t.StartsWith("<", StringComparison.Ordinal)) node.Values.Add(t.Trim('"'));   // <guid> skipped
                    at++;
                }
            }
            at++;
            return node;
        }

        /// <summary>Splits on white space, ',' and ';'; keeps braces and "quoted strings"; drops // and # comments.</summary>
        private static List<string> Tokenize(string s)
        {
            List<string> tokens = new List<string>();
            for (int i = 0; i < s.Length;)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c) || c == ',' || c == ';') i++;
                else if (c == '#' || c == '/' && i + 1 < s.Length && s[i + 1] == '/')
                    while (i < s.Length && s[i] != '\n') i++;
                else if (c == '{' || c == '}') { tokens.Add(c.ToString()); i++; }
                else if (c == '"')
                {
                    int end = s.IndexOf('"', i + 1);
                    if (end < 0) throw new InvalidDataException("Unterminated string in .x file.");
                    tokens.Add(s.Substring(i, end - i + 1));
                    i = end + 1;
                }
                else
                {
                    int start = i;
                    while (i < s.Length && !char.IsWhiteSpace(s[i]) && ",;{}\"".IndexOf(s[i]) < 0) i++;
                    tokens.Add(s.Substring(start, i - start));
                }
            }
            return tokens;
        }
    }

    /// <summary>A parameter of an effect, found by name.</summary>
    public class EffectHandle
    {
        internal EffectHandle(string name) { Name = name; }
        internal string Name { get; private set; }
        public override string ToString() { return Name; }
    }

    /// <summary>An effect loaded from a file that exists; it hands out parameter handles by name and draws nothing.</summary>
    public class Effect : IDisposable
    {
        private readonly Dictionary<string, EffectHandle> parameters = new Dictionary<string, EffectHandle>();

        internal Effect() { }

        /// <summary>
        /// Any name gives a handle, made once for each full dotted name and handed back on later
        /// calls, whereas D3DX returns null for a name the effect does not declare.
        /// </summary>
        public EffectHandle GetParameter(EffectHandle parameter, string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            string key = parameter == null ? name : parameter.Name + "." + name;
            EffectHandle handle;
            if (!parameters.TryGetValue(key, out handle)) parameters[key] = handle = new EffectHandle(key);
            return handle;
        }

        /// <summary>
        /// Both SetValue overloads ignore their arguments, whereas D3DX stores the value in the
        /// named parameter of the effect.
        /// </summary>
        public void SetValue(EffectHandle parameter, Matrix value) { }
        public void SetValue(EffectHandle parameter, BaseTexture value) { }

        /// <summary>Returns the number of passes: 1.</summary>
        public int Begin(FX flags) { return 1; }
        /// <summary>
        /// BeginPass, EndPass and End do nothing here, whereas D3DX applies the states and shaders
        /// of the pass in BeginPass.
        /// </summary>
        public void BeginPass(int pass) { }
        public void EndPass() { }
        public void End() { }
        public void Dispose() { }
    }

    public struct Macro
    {
        public string Name, Definition;
    }

    public abstract class Include { }

    public class EffectPool { }
}
