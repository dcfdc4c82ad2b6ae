namespace TTDotNet.Engine.Terrain
{
	/// <summary>
	/// Represents a corner in the terrain with its height
	/// at a certain point.
	/// </summary>
	public class Corner
	{
		private int height;
		private Util.Direction compassPoint;

		public Corner( int height, Util.Direction dir )
		{
			this.height = height;
			this.compassPoint = dir;
		}
		
		public int Height
		{
			get { return height; }
			// Any int is stored; no height range is enforced here.
			set { height = value; }
		}

		/// <summary>
		/// Read-only, so a corner keeps the direction it was constructed with.
		/// </summary>
		public Util.Direction Direction
		{
			get { return compassPoint; }
		}
	}
}
