/*
 * Caches meshes by file path, so repeated placements of the same model become instances of one
 * AJMeshH rather than new meshes. The first request for a path creates the mesh along with its
 * first instance. Later requests add an instance to the last mesh stored for that path. Each call
 * returns the mesh paired with the new instance's GUID.
 */
using System;
using System.Collections.Generic;

using TTDotNet.Util;

using Microsoft.DirectX;

namespace TTDotNet.Engine.ThreeDEngine
{
    public class MeshManager
    {
        private Dictionary<string, List<AJMeshH>> meshes;
        
        public MeshManager()
        {
            meshes = new Dictionary<string,List<AJMeshH>>();
        }

        public InstancedMesh CreateMesh(string meshPath, Vector3 position, Vector3 rotation, ObjectType type)
        {
            AJMeshH mesh;
            Guid objGuid = Guid.Empty;

            if (meshes.ContainsKey(meshPath))
            {
                InstancedMesh im = AlreadyExists(meshPath, position, rotation, type);
                mesh = im.Mesh;
                objGuid = im.GUID;
            }
            else
            {
                meshes[meshPath] = new List<AJMeshH>();
                mesh = new AJMeshH(meshPath, type);
                meshes[meshPath].Add(mesh);
                objGuid = mesh.AddNewInstance(position, rotation);
            }

            return new InstancedMesh(mesh, objGuid);

        }

        private InstancedMesh AlreadyExists(string meshPath, Vector3 position, Vector3 rotation, ObjectType type)
        {
            List<AJMeshH> tempMeshes = meshes[meshPath];

            // Only CreateMesh fills these lists, adding one mesh per new path, so the last entry
            // is also the only one.
            AJMeshH lastMesh = tempMeshes[tempMeshes.Count - 1];

            Guid guid = Guid.Empty;
            guid = lastMesh.AddNewInstance(position, rotation);

            return new InstancedMesh(lastMesh, guid);
        }
    }
}
