/*
 * Base type for world objects. It holds a position, a rotation kept in radians, a scaling, a size,
 * a radius and an object type fixed at construction. Its update, reload, render, radius and pick
 * hooks do nothing here; a picking call gets an empty result and an object added to the world
 * draws nothing unless these are overridden.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using TTXNA.src.Engine.World;
using TTXNA.src.Util;

namespace TTXNA.src.Engine.Graphics
{
    public class TTObject : TTUpdateable
    {
        #region Fields


        protected Vector3 myPosition = new Vector3(0, 0, 0);
        protected Vector3 myRotation = new Vector3(0, 0, 0);
        protected Vector3 myScaling = new Vector3(1, 1, 1);

        public Vector3 mySize = new Vector3(1, 1, 1);

        protected bool IsVisible = true;

        public float radius;

        private ObjectType objectType;

        #endregion Fields


        #region Properties
        public Vector3 Rotation
        {
            get
            {
                return new Vector3(myRotation.X,
                                              myRotation.Y,
                                              myRotation.Z);
            }
        }

        public ObjectType ObjectType
        {
            get
            {
                return objectType;
            }
        }
        #endregion Properties


        #region Constructors
        public TTObject(ObjectType type)
        {
            objectType = type;
        }
        #endregion Constructors

        #region Public Methods

        public void SetPosition(Vector3 newPos)
        {
            myPosition = newPos;
            // Lifts the stored position by half of mySize.Y, read at call time: size Y 2 and point
            // (5, 0, 5) store (5, 1, 5). Changing mySize later does not move it.
            myPosition.Y += mySize.Y/2;
        }

        public void SetRotation(Vector3 newRot)
        {
            // Input is in degrees and is kept in radians, which is what Rotation returns: 180
            // becomes about 3.1416.
            myRotation.X = MathHelper.ToRadians(newRot.X);
            myRotation.Y = MathHelper.ToRadians(newRot.Y);
            myRotation.Z = MathHelper.ToRadians(newRot.Z);
        }

        public virtual void SetScaling(Vector3 newScale)
        {
            myScaling = newScale;
        }

        public virtual void ScaleBy(Vector3 scaleFactor)
        {
            // Multiplies component by component, so scaling (2, 2, 2) scaled by (0.5, 1, 1)
            // becomes (1, 2, 2).
            myScaling.X *= scaleFactor.X;
            myScaling.Y *= scaleFactor.Y;
            myScaling.Z *= scaleFactor.Z;
        }

        public Vector3 GetPosition()
        {
            return myPosition;
        }

        /// <summary>
        /// Empty here, so radius stays 0 unless a subclass or caller sets it.
        /// </summary>
        protected virtual void ComputeRadius() {}

        public virtual void Update(GameTime elapsedTime)
        {}

        public virtual void ReloadResources() { }

        public virtual void Render(TTCamera camera) { }

        public virtual ObjectInstance Pick(Vector3 rayStart,
            Vector3 rayDirection, 
            TTCamera camera,
            out IntersectInformation intInf)
        {
            // The out parameter must be assigned, so a new IntersectInformation is returned
            // alongside an ObjectInstance built from null and Guid.Empty.
            intInf = new IntersectInformation();
            return new ObjectInstance(null, Guid.Empty);
        }

        #endregion Public Methods


    }
}
