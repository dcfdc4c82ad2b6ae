using System;

namespace Microsoft.Samples.DirectX.UtilityToolkit
{
	/// <summary>
	/// General manual exception class.
	/// </summary>
	public class DirectXSampleException : System.ApplicationException
	{
		/// <summary>
		/// Create a new exception with the specified text.
		/// </summary>
		/// <param name="message"></param>
		public DirectXSampleException(string message) : base(message)
		{
		}

		/// <summary>
		/// Create a new exception with the specified text and inner exception.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="inner"></param>
		public DirectXSampleException(string message, Exception inner) : base(message, inner)
		{
		}
	}

	/// <summary>
	/// Manual exception class. Could not initialize Direct3D.
	/// </summary>
	public class NoDirect3DException : DirectXSampleException
	{
		/// <summary>
		/// Create a new exception with the specified text.
		/// </summary>
		public NoDirect3DException() : base("Could not initialize Direct3D. You may want to check that the latest version of DirectX is correctly installed on your system.")
		{
		}

		/// <summary>
		/// Create a new exception with the specified text and inner exception.
		/// </summary>
		/// <param name="inner"></param>
		public NoDirect3DException(Exception inner) : base("Could not initialize Direct3D. You may want to check that the latest version of DirectX is correctly installed on your system.", inner)
		{
		}
	}

	/// <summary>
	/// Manual exception class. Could not find any compatible Direct3D devices.
	/// </summary>
	public class NoCompatibleDevicesException : DirectXSampleException
	{
		/// <summary>
		/// Create a new exception with the specified text.
		/// </summary>
		public NoCompatibleDevicesException() : base("Could not find any compatible Direct3D devices.")
		{
		}

		/// <summary>
		/// Create a new exception with the specified text and inner exception.
		/// </summary>
		/// <param name="inner"></param>
		public NoCompatibleDevicesException(Exception inner) : base("Could not find any compatible Direct3D devices.", inner)
		{
		}
	}

	/// <summary>
	/// Manual exception class. Could not find required media.
	/// </summary>
	public class MediaNotFoundException : DirectXSampleException
	{
		/// <summary>
		/// Create a new exception with the specified text.
		/// </summary>
		public MediaNotFoundException() : base("Could not find required media. Ensure that the DirectX SDK is correctly installed.")
		{
		}

		/// <summary>
		/// Create a new exception with the specified text and inner exception.
		/// </summary>
		/// <param name="inner"></param>
		public MediaNotFoundException(Exception inner) : base("Could not find required media. Ensure that the DirectX SDK is correctly installed.", inner)
		{
		}
	}

	/// <summary>
	/// Manual exception class. Failed creating the Direct3D device.
	/// </summary>
	public class CreatingDeviceException : DirectXSampleException
	{
		/// <summary>
		/// Create a new exception with the specified text.
		/// </summary>
		public CreatingDeviceException() : base("Failed creating the Direct3D device.")
		{
		}

		/// <summary>
		/// Create a new exception with the specified text and inner exception.
		/// </summary>
		/// <param name="inner"></param>
		public CreatingDeviceException(Exception inner) : base("Failed creating the Direct3D device.", inner)
		{
		}
	}

	/// <summary>
	/// Manual exception class. Failed resetting the Direct3D device.
	/// </summary>
	public class ResettingDeviceException : DirectXSampleException
	{
		/// <summary>
		/// Create a new exception with the specified text.
		/// </summary>
		public ResettingDeviceException() : base("Failed resetting the Direct3D device.")
		{
		}

		/// <summary>
		/// Create a new exception with the specified text and inner exception.
		/// </summary>
		/// <param name="inner"></param>
		public ResettingDeviceException(Exception inner) : base("Failed resetting the Direct3D device.", inner)
		{
		}
	}

	/// <summary>
	/// Manual exception class. Failed creating Direct3D device objects.
	/// </summary>
	public class CreatingDeviceObjectsException : DirectXSampleException
	{
		/// <summary>
		/// Create a new exception with the specified text.
		/// </summary>
		public CreatingDeviceObjectsException() : base("Failed creating Direct3D device objects.")
		{
		}

		/// <summary>
		/// Create a new exception with the specified text and inner exception.
		/// </summary>
		/// <param name="inner"></param>
		public CreatingDeviceObjectsException(Exception inner) : base("Failed creating Direct3D device objects.", inner)
		{
		}
	}

	/// <summary>
	/// Manual exception class. Failed resetting Direct3D device objects.
	/// </summary>
	public class ResettingDeviceObjectsException : DirectXSampleException
	{
		/// <summary>
		/// Create a new exception with the specified text.
		/// </summary>
		public ResettingDeviceObjectsException() : base("Failed resetting Direct3D device objects.")
		{
		}

		/// <summary>
		/// Create a new exception with the specified text and inner exception.
		/// </summary>
		/// <param name="inner"></param>
		public ResettingDeviceObjectsException(Exception inner) : base("Failed resetting Direct3D device objects.", inner)
		{
		}
	}
}
