using System;
using Microsoft.Xna.Framework;
using TTXNA.src.Util;

namespace TTXNA.src.Engine.World
{
	/// <summary>
	/// An object that exists in the game world
	/// </summary>
	public abstract class GameObject
	{
		protected ObjectInfo objectInfo;
		private Vector3 objectLocation;
		private Vector3 objectRotation;

		/// <summary>
		/// Creates the new GameObject and adds it to the graphics world
		/// </summary>
		public GameObject(Vector3 location)
		{
			objectLocation = location;
			TTXNAGame.graphicsWorld.AddObject(this);
		}

		/// <summary>
		/// Name of the object
		/// </summary>
		public string Name
		{
			get { return objectInfo.Name; }
			set { objectInfo.Name = value; }
		}

		/// <summary>
		/// Location of the object
		/// </summary>
		public Vector3 Location
		{
			get { return objectLocation; }
			set { objectLocation = value; }
		}

		/// <summary>
		/// The rotation of an object
		/// </summary>
		public Vector3 Rotation
		{
			get { return objectRotation; }
			set { objectRotation = value; }
		}

		/// <summary>
		/// Information about the object
		/// </summary>
		public ObjectInfo Info
		{
			get { return objectInfo; }
		}

		public Coordinate ObjectCoordinate
		{
			// The grid uses X and Z because Y is height. Math.Round rounds halves to even, so 2.5
			// gives 2 and 3.5 gives 4.
			get { return new Coordinate((int)Math.Round(objectLocation.X), (int)Math.Round(objectLocation.Z)); }
		}
		public TTXNA.src.Util.DDDCoordinate ObjectDDDCoordinate
		{
			// Only the height is multiplied by HeightScale before rounding; X and Z stay in grid
			// units.
			get { return new TTXNA.src.Util.DDDCoordinate((int)Math.Round(objectLocation.X), (int)Math.Round(objectLocation.Y * TTXNAGame.HeightScale), (int)Math.Round(objectLocation.Z)); }
		}
	}
}
