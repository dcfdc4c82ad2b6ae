/*
 * Base class for scene objects that stores a position, a rotation in radians, a scaling, a size
 * and an object type. Subclasses override Render, Pick, ReloadResources, setTexture and
 * ComputeRadius, whose base versions do nothing or report no hit. ObjectInstance pairs an object
 * with a Guid, and the pair counts as empty when the Guid is Guid.Empty.
 */
using System;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using TTDotNet.Util;

namespace TTDotNet.Engine.ThreeDEngine
{
    public class AJObject
    {
        public float radius;
        protected Vector3 myPosition = new Vector3(0f, 0f, 0f);
        protected Vector3 myRotation = new Vector3(0f, 0f, 0f);
        protected Vector3 myScaling = new Vector3(1f, 1f, 1f);

        private ObjectType objectType;

        public Vector3 mySize = new Vector3(1f, 1f, 1f);
        protected bool IsVisible = true;

        public AJObject(ObjectType type)
        {
            this.objectType = type;
        }



        public virtual void ReloadResources() { }



        #region Set transformation method(s)
        public void SetPosition(Vector3 newPos)
        {
            myPosition = newPos;
            // The given point is treated as the object's base, so Y is raised by half the height;
            // a size Y of 2 placed at Y 0 is stored at Y 1. Set mySize before calling this,
            // because the offset uses the size at the time of the call.
            myPosition.Y = myPosition.Y + (this.mySize.Y/2);
        }

        public void SetRotation(Vector3 newRot)
        {
            // Callers pass degrees, and they are stored as radians.
            myRotation.X = Geometry.DegreeToRadian(newRot.X);
            myRotation.Y = Geometry.DegreeToRadian(newRot.Y);
            myRotation.Z = Geometry.DegreeToRadian(newRot.Z);
        }

        public void SetRotation(Axis axis, float rotateTo)
        {
            if (axis == Axis.X) myRotation.X = Geometry.DegreeToRadian(rotateTo);
            if (axis == Axis.Y) myRotation.Y = Geometry.DegreeToRadian(rotateTo);
            if (axis == Axis.Z) myRotation.Z = Geometry.DegreeToRadian(rotateTo);
        }

        /// <summary>
        /// Returns a new vector in radians, so changing it does not rotate the object.
        /// </summary>
        public Vector3 Rotation { get { return new Vector3(myRotation.X,myRotation.Y,myRotation.Z);} }

        public virtual void SetScaling(Vector3 newScale)
        {
            myScaling = newScale;
        }

        public virtual void ScaleBy(Vector3 scaleFactor)
        {
            // Scaling is multiplied per axis; for example, (2,1,1) scaled by (0.5,3,1) becomes
            // (1,3,1).
            myScaling.X *= scaleFactor.X;
            myScaling.Y *= scaleFactor.Y;
            myScaling.Z *= scaleFactor.Z;
        }
        #endregion

        #region Get values method(s)
        public Vector3 GetPosition()
        {
            return myPosition;
        }

        public ObjectType ObjectType
        {
            get { return objectType; }
        }
        #endregion

        public virtual void Render(AJCamera camera)
        {
            //this method is to be overridden in sub-clasess
        }

        public virtual ObjectInstance Pick(Vector3 rayStart, Vector3 rayDirection, AJCamera camera, out IntersectInformation intInf)
        {
            // The base version reports no hit: default intersection info and an instance with a
            // null object and Guid.Empty.
            intInf = new IntersectInformation();
            return new ObjectInstance(null, Guid.Empty);
        }

        protected virtual void ComputeRadius() { }

        public virtual void setTexture(Device Device, String path) { }
    }

    public struct ObjectInstance
    {
        AJObject obj;
        Guid guid;
        public ObjectInstance(AJObject obj, Guid guid) { this.obj = obj; this.guid = guid;}
        public AJObject Object { get { return obj; } }
        public Guid GUID { get { return guid; } set { guid = value; } }
        /// <summary>
        /// Emptiness depends only on the Guid, not on whether an object is attached.
        /// </summary>
        public bool IsEmpty { get { return guid == Guid.Empty; } }
    }
}
