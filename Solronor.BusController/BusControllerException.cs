/*
 * Defines the error types raised by the Modbus controller. CRCException and OpenBusException
 * derive from BusException, while UnknownFunctionException, BadRegisterCountException,
 * InputOutOfRangeException and DeviceUnidentifieException derive from ReadException. Each class
 * only forwards the usual constructors to its base, so the types differ by name alone and callers
 * tell failures apart by catch clause.
 */
using System;

namespace Solronor.BusController
{
    /// <summary>
    /// Thrown by Modbus.checkCRC when the checksum computed over a received frame differs from its
    /// last two bytes; RecieveBytes rethrows it unwrapped through its own catch clause.
    /// </summary>
    [Serializable]
    public class CRCException : BusException
    {
        public CRCException() : base() { }
        public CRCException(string message) : base(message) { }
        public CRCException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// The serialization constructor lets a [Serializable] exception be rebuilt from
        /// SerializationInfo; the same pattern repeats in every class here.
        /// </summary>
        protected CRCException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Thrown by the Modbus setters when the port is already open, and by Open, wrapping the serial
    /// port's own error, when opening fails.
    /// </summary>
    [Serializable]
    public class OpenBusException : BusException
    {
        public OpenBusException() : base() { }
        public OpenBusException(string message) : base(message) { }
        public OpenBusException(string message, Exception inner) : base(message, inner) { }

        protected OpenBusException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
          : base(info, context) { }
    }

    /// <summary>
    /// Raised by Modbus.getException for device exception code 0x01; as a ReadException it leaves
    /// RecieveBytes without being wrapped again.
    /// </summary>
    [Serializable]
    public class UnknownFunctionException : ReadException
    {
        public UnknownFunctionException() : base() { }
        public UnknownFunctionException(string message) : base(message) { }
        public UnknownFunctionException(string message, Exception inner) : base(message, inner) { }

        protected UnknownFunctionException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Matches device exception code 0x02 in Modbus.getException.
    /// </summary>
    [Serializable]
    public class BadRegisterCountException : ReadException
    {
        public BadRegisterCountException() : base() { }
        public BadRegisterCountException(string message) : base(message) { }
        public BadRegisterCountException(string message, Exception inner) : base(message, inner) { }

        protected BadRegisterCountException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Matches device exception code 0x04 in Modbus.getException.
    /// </summary>
    [Serializable]
    public class InputOutOfRangeException : ReadException
    {
        public InputOutOfRangeException() : base() { }
        public InputOutOfRangeException(string message) : base(message) { }
        public InputOutOfRangeException(string message, Exception inner) : base(message, inner) { }

        protected InputOutOfRangeException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class DeviceUnidentifieException : ReadException
    {
        public DeviceUnidentifieException() : base() { }
        public DeviceUnidentifieException(string message) : base(message) { }
        public DeviceUnidentifieException(string message, Exception inner) : base(message, inner) { }

        protected DeviceUnidentifieException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}
