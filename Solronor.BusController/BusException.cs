using System;

namespace Solronor.BusController
{
    /// <summary>
    /// Base of every bus error.
    /// </summary>
    [Serializable]
    public class BusException : ApplicationException
    {
        public BusException() : base() { }
        public BusException(string message) : base(message) { }
        public BusException(string message, Exception inner) : base(message, inner) { }

        protected BusException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Raised when a reply cannot be read from the bus; its subclasses carry the device
    /// exception codes.
    /// </summary>
    [Serializable]
    public class ReadException : BusException
    {
        public ReadException() : base() { }
        public ReadException(string message) : base(message) { }
        public ReadException(string message, Exception inner) : base(message, inner) { }

        protected ReadException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Raised when a request cannot be written to the bus.
    /// </summary>
    [Serializable]
    public class WriteException : BusException
    {
        public WriteException() : base() { }
        public WriteException(string message) : base(message) { }
        public WriteException(string message, Exception inner) : base(message, inner) { }

        protected WriteException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Device exception code 0x03.
    /// </summary>
    [Serializable]
    public class CommandException : ReadException
    {
        public CommandException() : base() { }
        public CommandException(string message) : base(message) { }
        public CommandException(string message, Exception inner) : base(message, inner) { }

        protected CommandException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}
