/*
 * Serializable application exception with the usual constructors: no arguments, a message, a
 * message with an inner exception, and the protected serialization constructor used when
 * deserializing.
 */
using System;
using Solronor.BusController;

namespace Solronor.Devices
{
	[Serializable]
	public class UnknownDeviceException : ApplicationException
	{
		public UnknownDeviceException() { }
		public UnknownDeviceException(string message) : base(message) { }
		public UnknownDeviceException(string message, Exception inner) : base(message, inner) { }
		protected UnknownDeviceException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
	}
}
