/*
 * An empty class with only a parameterless constructor; it holds no data.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TTXNA.src.Util
{
	public class IntersectInformation
	{
		public IntersectInformation()
		{
		}
	}
}
