/*
 * Declares an exception type whose only constructor passes nothing to the base Exception.
 */
using System;

namespace TTDotNet.Engine.Exceptions
{
	public class CoordinateOutOfBoundsException : Exception
	{
		public CoordinateOutOfBoundsException() : base()
		{

		}
	}
}
