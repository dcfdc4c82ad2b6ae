using System;
using System.Collections.Generic;

using System.Drawing;
using System.Runtime.InteropServices;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using Microsoft.Samples.DirectX.UtilityToolkit;

using TTDotNet.Util;

namespace TTDotNet.Engine.ThreeDEngine
{
    /// <summary>
    /// Draws every copy of one loaded mesh with a single instanced draw per attribute range. Copies
    /// are addressed by the Guid handed out on add, and only copies inside the viewable land
    /// rectangle are sent to the GPU.
    /// </summary>
    public class AJMeshH : AJObject
    {
        /// <summary>
        /// Holds the materials for the mesh
        /// </summary>
        private Material[] _meshMaterials;

        /// <summary>
        /// Holds the textures for the mesh
        /// </summary>
        private Texture[] _meshTextures;

        /// <summary>
        /// The actual mesh
        /// </summary>
        private Mesh _mesh;

        /// <summary>
        /// Path to the mesh
        /// </summary>
        private string _meshFile;

        private VertexDeclaration instanceDeclaration;

        /// <summary>
        /// Vertex declaration used for instancing
        /// </summary>
        public static readonly VertexElement[] Declaration = new VertexElement[]
        {
            new VertexElement( 0, 0, DeclarationType.Float3,
                DeclarationMethod.Default, DeclarationUsage.Position, 0),
            new VertexElement( 0, sizeof(float)*3, DeclarationType.Float3,
                DeclarationMethod.Default, DeclarationUsage.Normal, 0),
            new VertexElement( 0, sizeof(float)*6, DeclarationType.Float2,
                DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 0),
            //position of each instance
            new VertexElement( 1, 0, DeclarationType.Float4,
                DeclarationMethod.Default, DeclarationUsage.Color, 0 ),
            //rotation of each instance
            new VertexElement( 2, 0, DeclarationType.Float4,
                DeclarationMethod.Default, DeclarationUsage.Depth, 0 ),
            VertexElement.VertexDeclarationEnd
        };

        /// <summary>
        /// The handle to the worldViewProj in the shader
        /// </summary>
        private EffectHandle worldViewProjHandle;

        /// <summary>
        /// THe handle to the texture in the shader
        /// </summary>
        private EffectHandle tex0Handle;

        private Effect effect = null;

        private AttributeRange[] range;

        /// <summary>
        /// Parallel to the instance lists, with one flag per copy at the same index; FrustumTest
        /// indexes it directly, so every add must also add here.
        /// </summary>
        private List<bool> visibleInstances;

        /// <summary>
        /// Holds each instance's position data
        /// </summary>
        private List<Vector4> instancePositionList;

        /// <summary>
        /// Holds each instance's rotation data
        /// </summary>
        private List<Vector4> instanceRotationList;

        /// <summary>
        /// A list of all the visible instances for quicker updating of the
        /// instance vertex buffers
        /// </summary>
        private List<Vector4> instancePositionListVisible;
        private List<Vector4> instanceRotationListVisible;

        /// <summary>
        /// Vertex buffer to hold position instance data for the GPU
        /// </summary>
        private VertexBuffer instancePositionBuffer;

        /// <summary>
        /// Vertex buffer to hold rotation instance data for the GPU
        /// </summary>
        private VertexBuffer instanceRotationBuffer;

        /// <summary>
        /// Gets the size in bytes of a vector 4 to make sizing buffers more
        /// accurate
        /// </summary>
        private int vector4Size;

        /// <summary>
        /// Lookup to find index of an instance to edit
        /// </summary>
        private Dictionary<Guid, int> lookup;

        /// <summary>
        /// Creates a new instancable mesh
        /// </summary>
        /// <param name="meshPath">Path to the .x file to load</param>
        public AJMeshH(string meshPath, ObjectType type)
            :base (type)
        {
            // Bytes per Vector4 (16), used to convert buffer sizes in bytes to copy counts.
            vector4Size = Marshal.SizeOf(typeof(Vector4));

            _meshFile = meshPath;

            SetupMesh(Utility.FindMediaFile(meshPath));


            SetupEffect();


            CreateInstanceData();

            // Buffers start with room for one copy; Render grows or shrinks them as the visible
            // count changes.
            CreateDataBuffer(1);

            lookup = new Dictionary<Guid, int>();
            // Registers with the scene only after all buffers and lists exist, since the scene may
            // call Render at any point afterwards.
            Game.gameWorld.Scene.AddObject(this);
        }

        /// <summary>
        /// Sets up the lists for storing the instance data
        /// </summary>
        private void CreateInstanceData()
        {
            instancePositionList = new List<Vector4>();
            instanceRotationList = new List<Vector4>();
            instancePositionListVisible = new List<Vector4>();
            instanceRotationListVisible = new List<Vector4>();

            visibleInstances = new List<bool>();
        }

        /// <summary>
        /// Creates the vertex buffers that will hold instancing data for the mesh
        /// </summary>
        /// <param name="num">Data that will be held in the buffers</param>
        private void CreateDataBuffer(int num)
        {
            if (instancePositionBuffer != null && !instancePositionBuffer.Disposed)
            {
                instancePositionBuffer.Dispose();
            }

            if (instanceRotationBuffer != null && !instanceRotationBuffer.Disposed)
            {
                instanceRotationBuffer.Dispose();
            }

            // A failed create is swallowed, leaving the old, already disposed buffers in the
            // fields.
            try
            {
                instancePositionBuffer = new VertexBuffer(typeof(Vector4), num, Game.device, Usage.WriteOnly,
                    VertexFormats.Diffuse, Pool.Default);

                instanceRotationBuffer = new VertexBuffer(typeof(Vector4), num, Game.device, Usage.WriteOnly,
                    VertexFormats.Diffuse, Pool.Default);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets up the shader for the mesh
        /// </summary>
        private void SetupEffect()
        {
            ShaderFlags shaderFlags = 0;

            string path = "data/ManagedInstancingHardware.fx";

            effect = Microsoft.Samples.DirectX.UtilityToolkit.ResourceCache.GetGlobalInstance().
                CreateEffectFromFile(Game.device, Utility.FindMediaFile(path), null, null, shaderFlags, null);

            worldViewProjHandle = effect.GetParameter(null, "WorldViewProjection");
            tex0Handle = effect.GetParameter(null, "Tex0");
        }

        /// <summary>
        /// Sets the path to the mesh and loads it from file
        /// </summary>
        /// <param name="path">Path to the .x file for the mesh</param>
        private void SetupMesh(string path)
        {
            _meshFile = path;
            LoadResources();
        }

        /// <summary>
        /// Loads the mesh from file
        /// </summary>
        private void LoadResources()
        {
            ExtendedMaterial[] mtrl = null;
            Game.device.RenderState.ZBufferEnable = true;

            // Load the mesh
            try
            {
                _mesh = Mesh.FromFile(_meshFile, MeshFlags.Use32Bit, Game.device, out mtrl);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("Error Loading mesh: \n " + e.Message);
                // Without a mesh there are no materials to read below, so the error goes on up.
                throw;
            }


            // Make sure there are materials 
            if (_meshTextures == null)
            {
                _meshTextures = new Texture[mtrl.Length];
                _meshMaterials = new Material[mtrl.Length];

                // Extract the materials and load the textures.
                for (int i = 0; i < mtrl.Length; i++)
                {
                    _meshMaterials[i] = mtrl[i].Material3D;
                    // Ambient is copied from diffuse so lit and unlit sides match the material
                    // colour.
                    _meshMaterials[i].Ambient = _meshMaterials[i].Diffuse;

                    if (mtrl[i].TextureFilename != null && mtrl[i].TextureFilename != string.Empty)
                        _meshTextures[i] = TextureLoader.FromFile(Game.device,
                            Utility.FindMediaFile(mtrl[i].TextureFilename));
                }
            }

            instanceDeclaration = new VertexDeclaration(Game.device, AJMeshH.Declaration);

            // One entry per material subset; Render draws each range with the texture at the same
            // index.
            range = _mesh.GetAttributeTable();
        }

        private bool first = true;

        private List<int> visibleOnes = new List<int>();

        private bool viewableChanged = false;

        /// <summary>
        /// Does the frustum testing for object's bounding volumes to cull
        /// if needed
        /// </summary>
        /// <param name="camera">Camera to test against</param>
        private bool FrustumTest(AJCamera camera)
        {
            Rectangle rec = GameGrid.viewableLand;
            bool result = false;

            List<int> vis = new List<int>();
            for (int i = 0; i < instancePositionList.Count; i++)
            {
                Vector4 pos = instancePositionList[i];
                bool inArea =  (pos.X >= rec.Left && pos.X < rec.Right && pos.Z >= rec.Top && pos.Z < rec.Bottom);

                bool viewable;
                if (inArea)
                {
                    viewable = (camera.IsInViewFrustum(pos.X, pos.Y, pos.Z, 1f));
                    // Overrides the camera test, so every copy inside the land rectangle counts as
                    // visible.
                    viewable = true;
                    if (viewable)
                    {
                        visibleInstances[i] = true;
                        vis.Add(i);
                    }
                }
                else
                    visibleInstances[i] = false;
            }

            bool a = true;
            // Same count and same indices in the same order, with no position or rotation changed,
            // means the buffers already hold this frame's data.
            if (vis.Count == visibleOnes.Count)
            {
                for (int i = 0; i < vis.Count; i++)
                {
                    if (!vis[i].Equals(visibleOnes[i]) )
                    {
                        result = true;
                        break;
                    }

                    try
                    {
                        // Compares against the previous frame's visible list, which is rebuilt
                        // only below, after this check.
                        if (!instancePositionList[vis[i]].Equals(instancePositionListVisible[i])
                            || !instanceRotationList[vis[i]].Equals(instanceRotationListVisible[i]))
                        {
                            result = true;
                            break;
                        }
                    }
                    catch (Exception) { }
                }
            }
            else
                result = true;

            instancePositionListVisible.Clear();
            instanceRotationListVisible.Clear();
            for (int i = 0; i < instanceRotationList.Count; i++)
            {
                if (visibleInstances[i])
                {
                    instancePositionListVisible.Add(instancePositionList[i]);
                    instanceRotationListVisible.Add(instanceRotationList[i]);
                }
            }
            // Copied, so later edits to vis cannot alter the list kept for the next frame's
            // comparison.
            visibleOnes = new List<int>(vis);
            return result;
        }

        /// <summary>
        /// Instanced rendering function for the hardware instancing 
        /// of the mesh
        /// </summary>
        /// <param name="camera">Camera to frustum test and view from</param>
        public override void Render(AJCamera camera)
        {

            bool updateBuffers = FrustumTest(camera);


            //Check to see if the buffer size is larger than the data to hold
            if (instancePositionBuffer.SizeInBytes < instancePositionListVisible.Count * vector4Size)
            {
                //generate a new buffer with better sizes
                int dataSize = instancePositionBuffer.SizeInBytes / vector4Size;
                // Grows by about 10% past the old size, or to the needed count if larger. A
                // 10-slot buffer with 12 visible copies becomes max(12, 12) = 12 slots.
                CreateDataBuffer(Math.Max(instancePositionListVisible.Count, (int)(dataSize * 1.1f) + 1));
            }
            else if (instancePositionBuffer.SizeInBytes / 3 > instancePositionListVisible.Count * vector4Size)
            {
                //generate a new buffer with better sizing
                CreateDataBuffer(instancePositionListVisible.Count + 1);
            }


            // A newly created buffer starts empty, so buffers are refilled only when FrustumTest
            // reports a change.
            if (updateBuffers)
            {
                instancePositionBuffer.Lock(0, 0, 0);
                instancePositionBuffer.SetData(instancePositionListVisible.ToArray(), 0, 0);
                instancePositionBuffer.Unlock();

                instanceRotationBuffer.Lock(0, 0, 0);
                instanceRotationBuffer.SetData(instanceRotationListVisible.ToArray(), 0, 0);
                instanceRotationBuffer.Unlock();
            }

            // Turn Culling off
            Game.device.RenderState.CullMode = Cull.None;


            if (instancePositionListVisible.Count > 0)
            {
                Game.device.VertexDeclaration = instanceDeclaration;
                // Bit 30 marks stream 0 as indexed data drawn Count times; bit 31 on streams 1 and
                // 2 marks per-instance data that advances one element per copy. The stride of 16
                // is one float4.
                Game.device.SetStreamSourceFrequency(0, (1 << 30) | instancePositionListVisible.Count);
                Game.device.SetStreamSource(0, _mesh.VertexBuffer, 0, _mesh.NumberBytesPerVertex);

                Game.device.SetStreamSourceFrequency(1, (1 << 31) | 1);
                Game.device.SetStreamSource(1, instancePositionBuffer, 0, vector4Size);

                Game.device.SetStreamSourceFrequency(2, (1 << 31) | 1);
                Game.device.SetStreamSource(2, instanceRotationBuffer, 0, vector4Size);

                Game.device.Indices = _mesh.IndexBuffer;

                // One matrix for all copies; each copy's own position and rotation are applied in
                // the shader from streams 1 and 2.
                effect.SetValue(worldViewProjHandle, Matrix.Scaling(myScaling) * camera.View * camera.Projection);

                for (int i = 0; i < range.Length; i++)
                {
                    effect.SetValue(tex0Handle, _meshTextures[i]);

                    int numPasses = effect.Begin(FX.None);

                    for (int j = 0; j < numPasses; j++)
                    {
                        effect.BeginPass(j);

                        Game.device.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                            0, range[i].VertexStart, range[i].VertexCount, range[i].FaceStart * 3, range[i].FaceCount);

                        effect.EndPass();
                    }
                    effect.End();
                }

                // Frequencies go back to 1 so later non-instanced draws on this device are not
                // repeated.
                Game.device.SetStreamSourceFrequency(0, 1);
                Game.device.SetStreamSourceFrequency(1, 1);
                Game.device.SetStreamSourceFrequency(2, 1);
            }
        }

        private Random rng = new Random();

        /// <summary>
        /// Adds a new mesh instance to the static mesh
        /// </summary>
        /// <param name="position">Position in world to add instance to</param>
        /// <param name="rotation">Rotation of the instance (in degrees)</param>
        public Guid AddNewInstance(Vector3 position, Vector3 rotation)
        {
            // The Guid is built from Random bytes, not Guid.NewGuid, so repeats are possible; a
            // repeated Guid overwrites its lookup entry.
            Guid guid = Guid.Empty;
            instancePositionList.Add(new Vector4(position.X, position.Y, position.Z, 0.0f));
            // Rotations are stored in radians, in the layout the shader reads from stream 2.
            instanceRotationList.Add(new Vector4(Geometry.DegreeToRadian(rotation.X),
                Geometry.DegreeToRadian(rotation.Y), Geometry.DegreeToRadian(rotation.Z), 0.0f));

            visibleInstances.Add(false);
            byte[] r = new byte[16];
            rng.NextBytes(r);
            guid = new Guid(r);
            lookup[guid] = instancePositionList.Count - 1;

            return guid;
        }

        /// <summary>
        /// Moves a specific instance to another position
        /// </summary>
        /// <param name="position">Position to move instance to</param>
        /// <param name="instance">GUID of the instance to change position of</param>
        public void MoveInstance(Vector3 position, Guid instance)
        {
            if (lookup.ContainsKey(instance))
            {
                int spot = lookup[instance];
                Vector4 toEdit = instancePositionList[spot];
                toEdit.X = position.X;
                toEdit.Y = position.Y;
                toEdit.Z = position.Z;
                instancePositionList[spot] = toEdit;
            }
        }

        /// <summary>
        /// Sets the rotation of a specific instance
        /// </summary>
        /// <param name="rotation">New rotation of instance</param>
        /// <param name="instance">THe guid of the instance to rotate</param>
        public void RotateInstanceTo(Vector3 rotation, Guid instance)
        {
            if (lookup.ContainsKey(instance))
            {
                int spot = lookup[instance];

                Vector4 toEdit = instanceRotationList[spot];
                toEdit.X = Geometry.DegreeToRadian(rotation.X);
                toEdit.Y = Geometry.DegreeToRadian(rotation.Y);
                toEdit.Z = Geometry.DegreeToRadian(rotation.Z);

                instanceRotationList[spot] = toEdit;
            }
        }

        /// <summary>
        /// Tests the ray against each copy in its own object space. When several copies are hit,
        /// the nearest is returned, with intInf from its test.
        /// </summary>
        public override ObjectInstance Pick(Vector3 rayStart, Vector3 rayDirection, AJCamera camera, out IntersectInformation intInf)
        {
            ObjectInstance hit = new ObjectInstance(null, Guid.Empty);
            bool pick = false;

            intInf = new IntersectInformation();

            Vector3 pos = Vector3.Empty;

            foreach (Guid id in lookup.Keys)
            {
                Vector4 P = instancePositionList[lookup[id]];
                Vector4 R = instanceRotationList[lookup[id]];
                pos.X = P.X;
                pos.Y = P.Y;
                pos.Z = P.Z;
                // Yaw comes from Y and pitch from X, matching the order Direct3DX expects. R is
                // already in radians, as AddNewInstance and RotateInstanceTo store it.
                Matrix matrix = Matrix.RotationYawPitchRoll(R.Y, R.X, R.Z) * 
                    Matrix.Translation(pos);

                Matrix invMatrix = Matrix.Invert(matrix);

                Vector3 rayStartTransform = Vector3.TransformCoordinate(rayStart, invMatrix);
                Vector3 rayDirectionTransform = Vector3.TransformNormal(rayDirection, invMatrix);
                rayDirectionTransform.Normalize();

                //Transform the mouse ray into object space as the mesh will be in object space
                IntersectInformation test;
                pick = _mesh.Intersect(rayStartTransform, rayDirectionTransform, out test);

                if (pick && (hit.GUID == Guid.Empty || test.Dist < intInf.Dist))
                {
                    hit = new ObjectInstance(this, id);
                    intInf = test;
                }
            }
            return hit;
        }
    }


    /// <summary>
    /// Container of the InstancedMesh data and GUID to edit the mesh with
    /// </summary>
    public struct InstancedMesh
    {
        private AJMeshH mesh;
        private Guid instanceID;

        /// <summary>
        /// Creates an instance of an InstanceMesh
        /// </summary>
        /// <param name="ajmesh">Parent mesh</param>
        /// <param name="iID">GUID of instance</param>
        public InstancedMesh(AJMeshH ajmesh, Guid iID)
        {
            mesh = ajmesh;
            instanceID = iID;
        }
        
        public AJMeshH Mesh
        {
            get { return mesh; }
        }
        public Guid GUID
        {
            get { return instanceID;}
        }
    }
}
