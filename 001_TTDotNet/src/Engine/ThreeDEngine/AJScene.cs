/*
 * Holds one GameGrid kept apart as the terrain, plus a list of all other objects. Rendering and
 * resource reloading handle the grid first, then each object. Picking casts a ray from the camera
 * through the mouse position, either into the grid or against objects of one ObjectType, and keeps
 * the nearest hit. The grid must be added before rendering, reloading or grid picking.
 */
using System;
using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Drawing;

using TTDotNet.Engine.Networks;
using TTDotNet.Util;

namespace TTDotNet.Engine.ThreeDEngine
{
	public class AJScene
	{
		public GameGrid mainGrid;
		public ArrayList WorldObjects = new ArrayList();
		
		public AJScene()
		{
		}

		public void AddObject(AJObject newObject)
		{
		    // The exact type is compared, so a subclass of GameGrid goes into WorldObjects, and a
		    // second GameGrid replaces the first.
		    if(newObject.GetType() == typeof(GameGrid)) 
		    	mainGrid = (GameGrid)newObject;
		    else 
		    	WorldObjects.Add(newObject);
		}
		
		public void RemoveObject(AJObject oldObject)
		{
			WorldObjects.Remove(oldObject);
		}
		
		public void ReloadResources()
		{
			mainGrid.ReloadResources();
			
			foreach(AJObject item in WorldObjects)
			{
				item.ReloadResources();
			}
		}
		
		public void Render(AJCamera camera)
		{
			mainGrid.Render(camera);

			// Set after the grid draws, these states stay in force for the objects and for
			// whatever renders next.
			Game.device.RenderState.Lighting   = false;
			Game.device.RenderState.CullMode   = Cull.CounterClockwise;
		
			foreach(AJObject item in WorldObjects)
			{
				item.Render(camera);
			}
		}
        
        public ObjectInstance Pick(AJCamera camera, Point mouseLoc, ObjectType type)
        {
            Vector3 vRayStart = GetRayStart(camera);
            Vector3 vRayDirection = GetRayDirection(camera, mouseLoc );

            // Returned unchanged when nothing of the requested type is hit, so callers test its
            // GUID against Guid.Empty.
            ObjectInstance closestObject = new ObjectInstance(null, Guid.Empty);

            IntersectInformation closestIntersect;
            float closestDisance = float.MaxValue;

            for (int i = 0; i < WorldObjects.Count; i++)
            {
                AJObject obj = ((AJObject)WorldObjects[i]);

                if (obj.ObjectType != type) continue;

                ObjectInstance info = obj.Pick(vRayStart, vRayDirection, camera, out closestIntersect);
                // A hit counts only with a non-empty GUID, and the smaller intersection distance
                // wins.
                if (info.GUID != Guid.Empty && closestIntersect.Dist < closestDisance)
                {
                    closestDisance = closestIntersect.Dist;
                    closestObject = info;
                }
            }

            return closestObject;
        }

        public GridPickData PickGrid(Point mouseLoc, AJCamera camera)
        {
            Vector3 vRayStart = GetRayStart(camera);
            Vector3 vRayDirection = GetRayDirection(camera, mouseLoc);

            return mainGrid.Pick(vRayStart, vRayDirection, camera );
        }

        private Vector3 GetRayDirection(AJCamera camera, Point point)
        {
            Vector3 v = new Vector3();

            // Compute the vector of the pick ray in screen space
            v.X = ((((2.0f * point.X) / Game.device.PresentationParameters.BackBufferWidth) - 1) / camera.Projection.M11);
            // Each pixel maps into -1 to 1; on an 800-wide buffer, x = 400 gives 0, the centre
            // line. Y is negated because screen rows grow downward.
            v.Y = -((((2.0f * point.Y) / Game.device.PresentationParameters.BackBufferHeight) - 1)/ camera.Projection.M22);
            v.Z = 1.0f;

            Vector3 vPickRayDir = Vector3.Empty;
            
            // Get the inverse view matrix
            Matrix m = camera.View;

            // Only the 3x3 rotation part of the inverse is applied below, so the direction does
            // not pick up the camera's translation.
            m.Invert();

            // Transform the screen space pick ray into 3D space
            vPickRayDir.X  = v.X*m.M11 + v.Y*m.M21 + v.Z*m.M31;
            vPickRayDir.Y  = v.X*m.M12 + v.Y*m.M22 + v.Z*m.M32;
            vPickRayDir.Z  = v.X*m.M13 + v.Y*m.M23 + v.Z*m.M33;

            return vPickRayDir;
        }

        private Vector3 GetRayStart(AJCamera camera)
        {
            Vector3 rayStart;

            Matrix m = camera.View;

            m.Invert();

            // The fourth row of the inverted view matrix is its translation, which is the camera's
            // world position.
            rayStart.X = m.M41;
            rayStart.Y = m.M42;
            rayStart.Z = m.M43;

            return rayStart;
        }
	}
}
