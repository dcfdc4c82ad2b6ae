/*
 * Base for objects placed in the world: it keeps a location and a rotation and mirrors each change
 * onto its instanced mesh, which is identified within the shared mesh by the instance's GUID. The
 * constructor only stores the location, so a mesh must be set through SetMesh or Mesh before
 * Location or Rotation is assigned. The coordinate properties round the position to whole tiles.
 */
using System;
using TTDotNet.Util;
using Microsoft.DirectX;
using TTDotNet.Engine.ThreeDEngine;

namespace TTDotNet.Engine
{
    /// <summary>
    /// Class all game objects derive from.
    /// </summary>
    public class GameObject
    {
        protected InstancedMesh objectMesh;
        protected ObjectInfo objectInfo;
        private Vector3 objectLocation;
        private Vector3 objectRotation;

        public GameObject(Vector3 location)
        {
            this.objectLocation = location;
        }

        protected void SetMesh(InstancedMesh mesh)
        {
            this.objectMesh = mesh;
        }

        public string Name
        {
            get
            {
                return objectInfo.Name;
            }
            set
            {
                objectInfo.Name = value;
            }
        }

        public Vector3 Location
        {
            get
            {
                return this.objectLocation;
            }
            set
            {
                objectLocation = value;
                objectMesh.Mesh.MoveInstance(value, objectMesh.GUID);
            }
        }

        public Vector3 Rotation
        {
            get
            {
                return this.objectRotation;
            }
            set
            {
                this.objectRotation = value;
                objectMesh.Mesh.RotateInstanceTo(value, objectMesh.GUID);
            }
        }

        public InstancedMesh Mesh
        {
            get
            {
                return objectMesh;
            }
            set
            {
                objectMesh = value;
            }
        }

        public Coordinate ObjectCoordinate
        {
            get
            {
                // Math.Round rounds halves to even by default, so a location of (4.6, y, 2.5)
                // gives tile (5, 2).
                return new Coordinate((int) Math.Round(objectLocation.X), (int) Math.Round(objectLocation.Z));
            }
        }

        public DDDCoordinate ObjectDDDCoordinate
        {
            get
            {
                // Y is multiplied back by Game.heightScale, the inverse of the division applied
                // when objects are placed at tile heights.
                return new DDDCoordinate((int) Math.Round(objectLocation.X), (int) Math.Round(objectLocation.Y * Game.heightScale), (int) Math.Round(objectLocation.Z));
            }
        }
    }
}
