/*
 * Draws many copies of one mesh file in a single batch with a shader. Each copy is placed by a
 * position in an array that the effect reads, and is turned by rewriting that copy's own vertices.
 * Construction loads the effect and the mesh, builds one pair of batch buffers per attribute range
 * holding batchSize copies of that range, and then registers the object with the scene. Instances
 * are added, moved, turned and removed by a random Guid that lookup maps to a slot; slot k's
 * position is instanceData[k], and its vertices are copy k in every batch buffer. ReloadResources
 * rebuilds the buffers, which drops the turns baked into them, and then bakes the stored rotations
 * back in.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.Samples.DirectX.UtilityToolkit;

using System.Collections.Generic;
using TTDotNet.Util;
using TTDotNet.Components;
using TTDotNet.Engine.UI;

namespace TTDotNet.Engine.ThreeDEngine
{
    public class AJMesh : AJObject
    {
        /// <summary>
        /// Filled only on the first load and kept across reloads; a texture entry stays null when
        /// its material names no texture file.
        /// </summary>
        private Material[] _meshMaterials;
        private Texture[] _meshTextures;
        private Mesh _mesh;
        private string _meshFile;
        /// <summary>
        /// Model-space corners of the mesh's bounding box, set by ComputeBB; the Get size methods
        /// scale their differences.
        /// </summary>
        private Vector3 low, high;

        /// <summary>
        /// Source of the 16 random bytes that each new instance id is made from.
        /// </summary>
        private System.Random rng = new System.Random();

        private VertexDeclaration instanceDeclaration;
        /// <summary>
        /// Number of copies built into every batch buffer, and also the most instances this object
        /// holds, since instanceData has this many slots and AddNewInstance refuses more.
        /// </summary>
        private int batchSize = 240;
        private int numInstances = 0;
        /// <summary>
        /// Slot k holds the world position of the instance in slot k as (x, y, z, 0); slots at and
        /// past numInstances are not drawn.
        /// </summary>
        private Vector4[] instanceData;

        /// <summary>
        /// Maps an instance id to its slot, which is also its copy number in the batch buffers.
        /// </summary>
        private Dictionary<Guid, int> lookup;
        /// <summary>
        /// Each id's position, kept for picking.
        /// </summary>
        private Dictionary<Guid, Vector3> positionData;
        /// <summary>
        /// Each id's rotation in degrees, always the turn currently baked into that id's vertices.
        /// </summary>
        private Dictionary<Guid, Vector3> rotationData;

        private TTDotNet.Util.ObjectType objectType;

        #region Shader
        /// <summary>
        /// Window of instanceData for the batch being drawn, handed to the effect's InstanceData
        /// parameter.
        /// </summary>
        Vector4[] batchInstanceData;
        Effect effect;
        EffectHandle worldViewProjHandle;
        EffectHandle instanceDataHandle;
        EffectHandle tex0Handle;

        /// <summary>
        /// One index buffer and one vertex buffer per attribute range, each holding batchSize
        /// copies of that range laid end to end.
        /// </summary>
        private IndexBuffer[] batchIndexBuffer;
        private VertexBuffer[] batchVertexBuffer;

        /// <summary>
        /// The mesh's attribute table; entry i goes with batch buffer i and texture i.
        /// </summary>
        AttributeRange[] range;
        private Texture zomgzred;
        #endregion

        public AJMesh(string meshPath, TTDotNet.Util.ObjectType type)
        {

            positionData = new Dictionary<Guid, Vector3>();
            rotationData = new Dictionary<Guid, Vector3>();
            SetupEffect();
            SetupMesh(Utility.FindMediaFile(meshPath));
            objectType = type;
            // Registration comes last, so the object is only handed on once its mesh and buffers
            // exist.
            Game.gameWorld.Scene.AddObject(this);
        }

        private void SetupEffect()
        {
            ShaderFlags flags = ShaderFlags.None;
            string fileName = "data/ManagedInstancing.fx";

            // The effect is taken through the global resource cache; the three handles name the
            // parameters Render sets each frame: the view-projection matrix, the per-slot
            // positions and the texture.
            effect = ResourceCache.GetGlobalInstance().CreateEffectFromFile(Game.device, Utility.FindMediaFile(fileName), null, null, flags, null);
            instanceDataHandle = effect.GetParameter(null, "InstanceData");
            worldViewProjHandle = effect.GetParameter(null, "WorldViewProjection");
            tex0Handle = effect.GetParameter(null, "Tex0");
        }

        private void SetupMesh(string path)
        {
            _meshFile = path;

            // LoadResources must run before ComputeBB, which reads _mesh; the two arrays are then
            // sized by batchSize.
            LoadResources();
            ComputeBB();

            batchInstanceData = new Vector4[batchSize];
            instanceData = new Vector4[batchSize];
            lookup = new Dictionary<Guid, int>();


        }
        protected override void ComputeRadius()
        {
            // Radius of a sphere around every mesh vertex, in model space; the computed centre is
            // not kept.
            using (VertexBuffer vb = _mesh.VertexBuffer)
            {
                GraphicsStream data = vb.Lock(0, 0, 0);
                Vector3 center;
                radius = Geometry.ComputeBoundingSphere(data, _mesh.NumberVertices, _mesh.VertexFormat, out center);
                vb.Unlock();
            }
        }

        public override void SetScaling(Vector3 newScale)
        {
            // mySize is rebuilt after the base call, so the Get size methods read the scaling that
            // call leaves.
            base.SetScaling(newScale);
            mySize = new Vector3(GetWidth(), GetHeight(), GetLength());
        }

        public override void ScaleBy(Vector3 scaleFactor)
        {
            base.ScaleBy(scaleFactor);
            mySize = new Vector3(GetWidth(), GetHeight(), GetLength());
        }
        private void ComputeBB()
        {
            // Read-only lock, since the vertices are only scanned.
            GraphicsStream gs = _mesh.VertexBuffer.Lock(0, 0, LockFlags.ReadOnly);
            Geometry.ComputeBoundingBox(gs, _mesh.NumberVertices, _mesh.VertexBuffer.Description.VertexFormat, out low, out high);
            _mesh.VertexBuffer.Unlock();
        }

        public float GetWidth()
        {
            // Example: low.X = -1, high.X = 3 and scaling 2 give a width of 8.
            return Math.Abs(low.X - high.X) * myScaling.X;
        }

        public float GetHeight()
        {

            return Math.Abs(low.Y - high.Y) * myScaling.Y;
        }

        public float GetLength()
        {

            return Math.Abs(low.Z - high.Z) * myScaling.Z;
        }

        

        public override void ReloadResources()
        {
            // LoadResources rebuilds the batch vertex buffers from the untouched mesh, so every
            // copy is unturned afterwards while rotationData still holds the old angles;
            // ReloadRotationData brings the two back in line.
            LoadResources();
            ReloadRotationData();
        }

        private void ReloadRotationData()
        {
            // Keys are copied out because the loop writes to rotationData, which would break an
            // enumeration over its own key collection.
            Guid[] keys = new Guid[rotationData.Keys.Count];
            rotationData.Keys.CopyTo(keys, 0);
            foreach (Guid key in keys)
            {
                Vector3 val = new Vector3(rotationData[key].X, rotationData[key].Y, rotationData[key].Z);
                // Zeroing the stored angle makes RotateInstanceTo turn by the whole angle,
                // matching the freshly unturned vertices; an instance with a zero angle gets a
                // zero difference, and nothing changes.
                rotationData[key] = new Vector3();
                RotateInstanceTo(val, key);
            }
        }

        private void LoadResources()
        {

            ExtendedMaterial[] mtrl = null;

            Game.device.RenderState.ZBufferEnable = true;

            // A reload replaces the mesh, so the old one is disposed first.
            if (_mesh != null) _mesh.Dispose();
            try
            {
                // The mesh is read back by ComputeBB, ComputeRadius and CreateBuffers; Use32Bit
                // matters because CreateBuffers reads the index buffer as int values.
                _mesh = Mesh.FromFile(_meshFile, MeshFlags.SystemMemory | MeshFlags.Use32Bit, Game.device, out mtrl);
            }
            catch (Exception e)
            {
                // A load failure is shown in a message box and then rethrown, so the caller still
                // gets the exception.
                MessageBox.Show("Error Loading mesh: \n " + e.Message);
                throw;
            }

            // Only the first load builds materials and textures; a reload keeps the ones already
            // loaded.
            if (_meshTextures == null)
            {
                _meshTextures = new Texture[mtrl.Length];
                _meshMaterials = new Material[mtrl.Length];
                for (int i = 0; i < mtrl.Length; i++)
                {
                    _meshMaterials[i] = mtrl[i].Material3D;
                    _meshMaterials[i].Ambient = _meshMaterials[i].Diffuse;
                    if (mtrl[i].TextureFilename != null && mtrl[i].TextureFilename != string.Empty)
                    {
                        _meshTextures[i] = TextureLoader.FromFile(Game.device, Utility.FindMediaFile(mtrl[i].TextureFilename));
                    }
                }
            }
            

            CreateBuffers();
        }

        public override void Render(AJCamera camera)
        {
            InstancedRender(camera);
        }

        private void InstancedRender(AJCamera camera)
        {
            Game.device.RenderState.Lighting = false;
            Game.device.RenderState.CullMode = Cull.None;

            // The world part is identity, so each copy's placement does not come from this matrix
            // but from the instance positions handed to the effect.
            effect.SetValue(worldViewProjHandle, Matrix.Identity * camera.View * camera.Projection);

            // numInstances never exceeds batchSize, so numBatches is 0 below 240 instances and 1
            // at exactly 240; for example, 5 instances give 0 full batches.
            int numBatches = numInstances / batchSize;

            Game.device.VertexDeclaration = instanceDeclaration;

            for (int k = 0; k < numBatches; k++)
            {
                Array.Copy(instanceData, k * batchSize, batchInstanceData, 0, batchSize);
                
                effect.SetValue(instanceDataHandle, batchInstanceData);

                // Each attribute range is drawn from its own buffers with the texture at the same
                // index, once for every pass of technique 0.
                for (int i = 0; i < range.Length; i++)
                {
                    Game.device.SetStreamSource(0, batchVertexBuffer[i], 0);
                    Game.device.Indices = batchIndexBuffer[i];
                    effect.SetValue(tex0Handle, _meshTextures[i]);

                    int numPasses = effect.Begin(0);
                    for (int p = 0; p < numPasses; p++)
                    {
                        effect.BeginPass(p);
                        // A full batch draws FaceCount triangles for each of the batchSize copies.
                        Game.device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, range[i].VertexCount * batchSize,
                                0, range[i].FaceCount * batchSize);
                        effect.EndPass();
                    }
                    effect.End();
                }
            }

            // Example: 5 instances leave a remainder of 5; their positions fill batchInstanceData
            // slots 0 to 4, and the other slots keep older values.
            int remainder = numInstances - numBatches * batchSize;
            Array.Copy(instanceData, numBatches * batchSize, batchInstanceData, 0, remainder);
            
            effect.SetValue(instanceDataHandle, batchInstanceData);

            for (int i = 0; i < range.Length; i++)
            {
                Game.device.SetStreamSource(0, batchVertexBuffer[i], 0);
                Game.device.Indices = batchIndexBuffer[i];
                effect.SetValue(tex0Handle, _meshTextures[i]);

                int numPasses = effect.Begin(0);
                for (int p = 0; p < numPasses; p++)
                {
                    effect.BeginPass(p);
                    // Only FaceCount * remainder triangles are drawn; copy i's indices follow
                    // those of copies 0 to i-1, so this draws exactly copies 0 to remainder-1 and
                    // never reaches the stale slots past them.
                    Game.device.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                               0,
                               0,
                               range[i].VertexCount * batchSize,
                               0,
                               range[i].FaceCount * remainder
                            );
                    effect.EndPass();
                }
                effect.End();
            }
        }

        private void CreateBuffers()
        {
            // With an empty attribute table no buffers are built, and Render's range loops draw
            // nothing.
            range = _mesh.GetAttributeTable();

            if (range.Length > 0)
            {
                VertexElement[] decl = ShaderInstancingVertex.Declaration;
                // A reload replaces the declaration and the buffers, so the old ones are disposed
                // first.
                if (instanceDeclaration != null) instanceDeclaration.Dispose();
                instanceDeclaration = new VertexDeclaration(Game.device, decl);
                int iData = 0;
                int iIndex = 0;
                // Buffers from an earlier load are disposed before they are replaced; on the first
                // load batchIndexBuffer is null and the loop is skipped.
                for (int b = 0; batchIndexBuffer != null && b < batchIndexBuffer.Length; b++)
                {
                    batchIndexBuffer[b].Dispose();
                    batchVertexBuffer[b].Dispose();
                }
                batchIndexBuffer = new IndexBuffer[range.Length];
                batchVertexBuffer = new VertexBuffer[range.Length];
                int j = 0;
                int iFace = 0;
                foreach (AttributeRange a in range)
                {

                    // Room for batchSize copies of the range, at three int indices per face; for
                    // example, 240 copies of a 100-face range need 72000 indices.
                    batchIndexBuffer[j] = new IndexBuffer(typeof(int), batchSize * a.FaceCount * 3, Game.device, Usage.WriteOnly,
                                                          Pool.Default);
                    batchVertexBuffer[j] = new VertexBuffer(typeof(ShaderInstancingVertex), batchSize * a.VertexCount,
                                                            Game.device, Usage.Dynamic,
                                                            ShaderInstancingVertex.Format, Pool.Default);


                    //required data from original meshes
                    GraphicsStream vStream = _mesh.LockVertexBuffer(LockFlags.None);
                    // Copy k's vertices start at k * VertexCount; with 12 vertices per range, copy
                    // 3's fifth vertex (i = 4) lands at 40.
                    ShaderInstancingVertex[] data = new ShaderInstancingVertex[batchSize * a.VertexCount];
                    for (int k = 0; k < batchSize; k++)
                    {
                        // Rewinding to the range's first vertex for each copy reads the same
                        // source vertices batchSize times.
                        vStream.Position = a.VertexStart * _mesh.NumberBytesPerVertex;

                        for (int i = 0; i < a.VertexCount; i++)
                        {
                            iData = k * a.VertexCount + i;

                            // Each mesh vertex must begin with a position, a normal and a texture
                            // coordinate in this layout, since only those are read.
                            CustomVertex.PositionNormalTextured vertex =
                                (CustomVertex.PositionNormalTextured)
                                vStream.Read(typeof(CustomVertex.PositionNormalTextured));

                            // The stride is worked out as stream length over vertex count, and the
                            // bytes past the three read fields are skipped; for example, a 40-byte
                            // stride with a 32-byte read skips 8.
                            vStream.Position += vStream.Length / _mesh.NumberVertices -
                                                CustomVertex.PositionNormalTextured.StrideSize;


                            // The second vector carries the copy number k in X, the same number as
                            // the instanceData slot that belongs to copy k.
                            data[iData] = new ShaderInstancingVertex(vertex, new Vector4(k, 0, 0, 0));
                        }
                    }

                    batchVertexBuffer[j].SetData(data, 0, LockFlags.None);
                    batchVertexBuffer[j].Unlock();
                    _mesh.UnlockVertexBuffer();

                    IndexBuffer oldIB = _mesh.IndexBuffer;
                    // Each range's indices are read from the range's own first face; the offset is
                    // in bytes.
                    int[] oldIndices = (int[])oldIB.Lock(a.FaceStart * 3 * sizeof(int), typeof(int), LockFlags.ReadOnly, a.FaceCount * 3);
                    int[] newIndices = new int[batchSize * a.FaceCount * 3];

                    //arrange indices
                    for (int i = 0; i < batchSize; i++)
                    {
                        // iIndex is added and then subtracted again, so k - iIndex runs from 0 to
                        // FaceCount * 3 - 1 for every range.
                        for (int k = iIndex; k < iIndex + a.FaceCount * 3; k++)
                        {
                            // Copy i's indices fill positions from i * FaceCount * 3 onward.
                            // Example: with 10 faces, copy 2 starts at 60, and with VertexStart 20
                            // and VertexCount 12, an old index of 25 becomes 25 - 20 + 24 = 29.
                            iFace = i * (a.FaceCount * 3) + (k - iIndex);
                            // Mesh indices count from the mesh's first vertex, this buffer's from
                            // the range's, so VertexStart is taken off; copy i's indices are then
                            // shifted by i * VertexCount, so they point into copy i's vertices.
                            newIndices[iFace] = oldIndices[k - iIndex] - a.VertexStart + i * a.VertexCount;
                        }
                    }
                    iIndex += a.FaceCount * 3;

                    batchIndexBuffer[j].SetData(newIndices, 0, LockFlags.None);
                    batchIndexBuffer[j].Unlock();
                    _mesh.IndexBuffer.Unlock();
                    j++;
                }
            }
        }

        public Guid AddNewInstance(Vector3 position)
        {
            Guid guid = Guid.Empty;
            // When every slot is taken, nothing is stored and Guid.Empty is returned, so that
            // value marks a refused add.
            if (numInstances < batchSize)
            {
                // The new instance takes the next free slot, whose vertices are unturned:
                // CreateBuffers builds them that way and RemoveInstance leaves the freed last slot
                // unturned, which matches the zero rotation stored below.
                instanceData[numInstances] = new Vector4(position.X, position.Y, position.Z, 0);

                byte[] byteArray = new byte[16];
                rng.NextBytes(byteArray);
                // The id is built from 16 random bytes, not by Guid.NewGuid.
                guid = new Guid(byteArray);
                positionData[guid] = position;
                rotationData[guid] = new Vector3();
                lookup[guid] = numInstances;
                numInstances++;
            }
            return guid;
        }

        public void MoveInstance(Vector3 position, Guid instance)
        {

            // Both the stored position and the slot the effect reads are updated; an unknown id
            // throws instead of being ignored.
            if (lookup.ContainsKey(instance))
            {
                positionData[instance] = position;
                instanceData[lookup[instance]] = new Vector4(position.X, position.Y, position.Z, 0);

            }
            else
            {
                throw new Exception("This instance does not exist!\n" + instance.ToString() + " is not in the lookup table.");
            }
        }

        //absolute rotation
        public void RotateInstanceTo(Vector3 rotation, Guid instance)
        {


            // Angles are in degrees, and only the difference from the stored angle is applied,
            // since the vertices already carry the stored turn; an unknown id throws
            // KeyNotFoundException here. Example: stored Y 90 and target Y 45 give dY = -45.
            float dX = rotation.X - rotationData[instance].X;
            float dY = rotation.Y - rotationData[instance].Y;
            float dZ = rotation.Z - rotationData[instance].Z;

            if (dX == 0 && dY == 0 && dZ == 0)
                return;

            rotationData[instance] = rotation;
            int stride = Marshal.SizeOf(typeof(ShaderInstancingVertex));
            for (int i = 0; i < range.Length; i++)
            {
                int numVerts = range[i].VertexCount;
                // The copy number equals the slot, so the slot's vertices in each range start at
                // VertexCount * slot; the lock turns offset and size into bytes with the stride.
                int offset = range[i].VertexCount * lookup[instance];
                GraphicsStream gs = batchVertexBuffer[i].Lock(offset * stride, numVerts * stride, LockFlags.None);
                for (int j = 0; j < numVerts; j++)
                {
                    ShaderInstancingVertex vert = (ShaderInstancingVertex)gs.Read(typeof(ShaderInstancingVertex));
                    Vector4 position = new Vector4(vert.Position.X, vert.Position.Y, vert.Position.Z, 0);
                    // The turns are about the model origin and are applied in the order X, then Y,
                    // then Z.
                    position = Vector4.Transform(position, Matrix.RotationX(Geometry.DegreeToRadian(dX)));
                    position = Vector4.Transform(position, Matrix.RotationY(Geometry.DegreeToRadian(dY)));
                    position = Vector4.Transform(position, Matrix.RotationZ(Geometry.DegreeToRadian(dZ)));
                    // The read moved past the whole vertex, so stepping back one stride puts the
                    // 12-byte write at the vertex's first bytes, which replaces Position only
                    // while Position is the struct's first field; the step after it moves on to
                    // the next vertex.
                    gs.Position -= stride;
                    Vector3 position2 = new Vector3(position.X, position.Y, position.Z);
                    gs.Write(position2);
                    gs.Position += (stride - Marshal.SizeOf(typeof(Vector3)));
                }

                batchVertexBuffer[i].Unlock();
            }
        }

        /// <summary>
        /// Later slots are shifted down one and their lookup entries renumbered, and the removed id
        /// leaves positionData and rotationData. Rotations are baked into each slot's vertices, so
        /// copies from the removed slot on are turned back to zero before the shift and turned
        /// again in their new slots after it, which also leaves the freed last slot unturned.
        /// </summary>
        public void RemoveInstance(Guid instance)
        {
            if (lookup.ContainsKey(instance))
            {
                int index = lookup[instance];
                // turns is a snapshot, so RotateInstanceTo can rewrite rotationData during both
                // loops while the old angles stay available for turning back.
                Dictionary<Guid, Vector3> turns = new Dictionary<Guid, Vector3>(rotationData);
                foreach (Guid key in turns.Keys)
                {
                    // Example: with five slots, removing slot 2 unturns the copies in slots 2, 3
                    // and 4.
                    if (lookup[key] >= index) RotateInstanceTo(new Vector3(), key);
                }
                // Every later slot moves down one, through the end of the array.
                for (int i = index; i < instanceData.Length - 1; i++)
                {
                    Vector4 temp = instanceData[i + 1];
                    instanceData[i] = new Vector4(temp.X, temp.Y, temp.Z, temp.W);
                }
                lookup.Remove(instance);
                positionData.Remove(instance);
                rotationData.Remove(instance);
                foreach (Guid key in turns.Keys)
                {
                    // The removed id is checked first because its lookup entry is gone and reading
                    // it would throw; in the example, slots 3 and 4 become 2 and 3 and are turned
                    // back to their saved angles.
                    if (key != instance && lookup[key] > index)
                    {
                        lookup[key]--;
                        RotateInstanceTo(turns[key], key);
                    }
                }
                numInstances--;
            }
        }

        /// <summary>
        /// The ray is moved into each copy's local space with its inverse world matrix; the nearest
        /// hit wins, and intInf is that hit's.
        /// </summary>
        public override PickData Pick(Vector3 rayStart, Vector3 rayDirection, AJCamera camera,
                           out IntersectInformation intInf)
        {
            Guid[] keys = new Guid[positionData.Keys.Count];
            positionData.Keys.CopyTo(keys, 0);
            bool ret = false;
            Guid nearest = Guid.Empty;
            intInf = new IntersectInformation();
            foreach (Guid guid in keys)
            {
                // Yaw is the Y angle and pitch the X angle; the world matrix rotates first and
                // then translates.
                Matrix rotMat = Matrix.RotationYawPitchRoll(Geometry.DegreeToRadian(rotationData[guid].Y),
                                                                      Geometry.DegreeToRadian(rotationData[guid].X),
                                                                      Geometry.DegreeToRadian(rotationData[guid].Z));
                Matrix world = rotMat * Matrix.Translation(positionData[guid]);

                Matrix invWorld = Matrix.Invert(world);

                // The start point takes the translation, and the direction takes only the
                // rotation; renormalising keeps hit distances in world units.
                Vector3 tRayStart = Vector3.TransformCoordinate(rayStart, invWorld);
                Vector3 tRayDirection = Vector3.TransformNormal(rayDirection, invWorld);
                tRayDirection.Normalize();

                IntersectInformation hit;
                // Rotation and translation keep lengths, so local distances compare as world ones.
                if (_mesh.Intersect(tRayStart, tRayDirection, out hit) && (ret == false || hit.Dist < intInf.Dist))
                {
                    ret = true;
                    intInf = hit;
                    nearest = guid;
                }

            }

            // With no hit, the id is Guid.Empty, the flag is false and intInf stays default.
            return new PickData(nearest, ret);

        }

        public TTDotNet.Util.ObjectType ObjectType
        {
            get { return objectType; }
        }
    }
}
