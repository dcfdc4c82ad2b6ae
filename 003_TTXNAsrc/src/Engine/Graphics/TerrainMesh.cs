/*
 * Defines two small value types. The first is a terrain vertex holding a position, normal and
 * texture coordinate. The second is the result of picking on the grid: a tile coordinate, a corner
 * vertex and a tile side.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TTXNA.src.Engine.World;
using TTXNA.src.Util;

namespace TTXNA.src.Engine.Graphics
{
	/// <summary>
	/// UNFINISHED class for storing terrain in a mesh
	/// </summary>
	public struct TerrainVertex
	{
		private Vector3 position;
		private Vector3 normal;
		/// <summary>
		/// The texture coordinate has no property, so it can only be set through the constructor.
		/// </summary>
		private Vector2 texCoord;
		public TerrainVertex(Vector3 position, Vector3 normal, Vector2 textureCoordinate)
		{
			this.position = position;
			this.normal = normal;
			this.texCoord = textureCoordinate;
		}
		/// <summary>
		/// These setters change only this struct instance. Setting X on a copy returned from a
		/// property or a collection leaves the stored vertex unchanged.
		/// </summary>
		public float X
		{ 
			get { return position.X; } 
			set { position.X = value; } 
		}
		public float Y
		{ 
			get { return position.Y; } 
			set { position.Y = value; } 
		}
		public float Z
		{ 
			get { return position.Z; } 
			set { position.Z = value; } 
		}
		public Vector3 Position
		{
			get { return position; }
			set { position = value; }
		}
		public Vector3 Normal
		{
			get { return normal; }
			set { normal = value; }
		}
	}
	/// <summary>
	/// A default instance holds the default value of each of its three fields.
	/// </summary>
	public struct GridPickData
	{
		Coordinate coordinate;
		Coordinate vertex;
		RotateType side;
		public GridPickData(Coordinate coordinate, Coordinate vertex, RotateType side)
		{
			this.coordinate = coordinate;
			this.vertex = vertex;
			this.side = side;
		}
		public Coordinate Coord { get { return coordinate; } }
		public Coordinate CornerVertex { get { return vertex; } }
		public RotateType TileSide { get { return side; } }
	}
}
