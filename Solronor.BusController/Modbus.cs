/*
 * Drives a Modbus RTU exchange over the serial port held in _port. SendBytes waits out a short
 * pause, appends a CRC-16 and writes the frame, and RecieveBytes reads the reply byte by byte,
 * picking how many bytes to expect from the function code, then checks and strips the CRC. Port
 * settings can only be changed while the port is closed, so set them, call Open, pair SendBytes
 * with RecieveBytes, then Close. Device exception replies are CRC-checked first and then turned
 * into typed exceptions by getException.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO.Ports;
namespace Solronor.BusController
{
    public class Modbus : BusControllerBase
    {
        protected SerialPort _port;

        /// <summary>
        /// Busy-waits rather than sleeping, converting seconds to Stopwatch ticks; at 9600 baud
        /// SendBytes passes 44/9600 s, about 4.6 ms, and the CPU spins for that whole time.
        /// </summary>
        private static void NOP(double durationSeconds)
        {
            var durationTicks = Math.Round(durationSeconds * Stopwatch.Frequency);
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedTicks < durationTicks)
            {
            }
        }

        /// <summary>
        /// Virtual and called from both constructors, so an override runs before any subclass
        /// constructor body. The 500 ms ReadTimeout bounds each single ReadByte in RecieveBytes.
        /// </summary>
        protected virtual void InitializeComponents()
        {
            _port = new SerialPort();
            _port.ReadTimeout = 500;
            _port.WriteTimeout = 500;
        }


        public Modbus()
            : base()
        {
            InitializeComponents();
        }

        public Modbus(string portname)
            : base()
        {
            InitializeComponents();
            _port.PortName = portname;
        }

        public string PortName
        {
            get
            {
                return _port.PortName;
            }
            // Every setter throws OpenBusException while the port is open, so settings must be
            // applied before Open.
            set
            {
                if (isOpen)
                    throw new
                      OpenBusException("Trying to set port name value on opened port");
                _port.PortName = value;
            }
        }

        public int BaudRate
        {
            get
            {
                return _port.BaudRate;
            }
            set
            {
                if (isOpen)
                    throw new
                      OpenBusException("Trying to set BaudRate value on opened port");
                _port.BaudRate = value;
            }
        }

        public Parity Parity
        {
            get
            {
                return _port.Parity;
            }
            set
            {
                if (isOpen)
                    throw new
                    OpenBusException("Trying to set Parity value on opened port");
                _port.Parity = value;
            }
        }

        public StopBits StopBits
        {
            get
            {
                return _port.StopBits;
            }
            set
            {
                if (isOpen)
                    throw new
                    OpenBusException("Trying to set StopBits value on opened port");
                _port.StopBits = value;
            }
        }

        public override bool isOpen
        {
            get
            {
                return _port.IsOpen;
            }
        }

        internal uint CountCrc(byte[] data)
        {
            return CountCrc(data, data.Length);
        }

        /// <summary>
        /// CRC-16 with initial value 0xFFFF and reflected polynomial 0xA001, processing each byte
        /// low bit first over the first size bytes.
        /// </summary>
        internal uint CountCrc(byte[] data, int size)
        {
            UInt32 tempCRC = 0xFFFF;
            bool flag;
            for (int i = 0; i < size; i++)
            {
                tempCRC ^= data[i];
                for (int j = 0; j < 8; j++)
                {
                    flag = !((tempCRC & 1) == 0);
                    tempCRC >>= 1;
                    if (flag)
                    {
                        tempCRC ^= 0xA001;
                    }
                }
            }
            // по чему-то мистическому 1024 становится 4, а 4 становится 1024
            return ((tempCRC & 0x00FF) << 8) | ((tempCRC & 0xFF00) >> 8);
        }


        /// <summary>
        /// Expects a full frame whose last two bytes are the CRC; the checksum is computed over
        /// everything before them.
        /// </summary>
        protected void checkCRC(byte[] data)
        {
            uint crc = CountCrc(data, data.Length - 2);
            //for the bus byte from module
            if (crc != ((data[data.Length - 2] << 8) | data[data.Length - 1]))
                throw new CRCException("Error during checking CRC checkum");
        }

        /// <summary>
        /// Always throws: codes 0x01 to 0x04 map to specific types, and any other code becomes a
        /// plain ReadException that carries the code in its message.
        /// </summary>
        protected void getException(byte exc)
        {

            switch (exc)
            {
                case 0x01: throw new UnknownFunctionException
                    ("Unknown function has been send on the bus");
                case 0x02: throw new BadRegisterCountException
                    ("Bad register count in last command");
                case 0x03: throw new CommandException
                    ("Command exception - perhaps bad data");
                case 0x04: throw new InputOutOfRangeException
                    ("Input out of range - may be shortcuted or unplugged");
                default: throw new ReadException
                    ("Unknown exception, it wasnt be known from errorcode " + exc.ToString());
            }
        }

        public override void SendBytes(byte[] data)
        {
            try
            {
                // Waits a pause scaled to the baud rate before writing.
                NOP(44.0 / BaudRate);
                UInt32 crc = CountCrc(data);
                byte[] data2 = new byte[data.Length + 2];
                data.CopyTo(data2, 0);
                data2[data.Length] = (byte)(crc >> 8);
                data2[data.Length + 1] = (byte)(crc);
                // Any failure above, including a write timeout after 500 ms, is rewrapped as
                // WriteException.
                _port.Write(data2, 0, data2.Length);
            }
            catch (Exception ex)
            {
                throw new WriteException
                   ("An error during sending data " + data.ToString() + " to the bus", ex);
            }
        }

        public override byte[] RecieveBytes()
        {
            try
            {
                var answer = new List<byte>();
                var exception = false;
                byte exceptionByte = 0;

                // The first two bytes are the address and the function code; the function code
                // decides how much more to read.
                answer.Add((byte)_port.ReadByte());
                answer.Add((byte)_port.ReadByte());

                // Read replies carry a byte count. For example 01 03 02 00 0A plus two CRC bytes
                // is seven bytes, of which five are returned.
                if (answer[1] == 0x01 || answer[1] == 0x02 || answer[1] == 0x03 || answer[1] == 0x04 || answer[1] == 0x11)
                {
                    byte count = (byte)_port.ReadByte();
                    answer.Add(count);
                    for (int i = 0; i < count; i++)
                        answer.Add((byte)_port.ReadByte());

                    answer.Add((byte)_port.ReadByte());
                    answer.Add((byte)_port.ReadByte());
                }
                else if (answer[1] >= 128)
                {
                    exception = true;
                    exceptionByte = (byte)_port.ReadByte();
                    answer.Add(exceptionByte);
                    answer.Add((byte)_port.ReadByte());
                    answer.Add((byte)_port.ReadByte());

                }
                else if (answer[1] == 0x05 || answer[1] == 0x06 || answer[1] == 0x0F || answer[1] == 0x10)
                {
                    // Write replies echo the start register and the value or count, then the CRC.
                    for (int i = 0; i < 6; i++)
                        answer.Add((byte)_port.ReadByte());
                }
                else
                {
                    // For unlisted functions only one more byte is tried, and a timeout is
                    // ignored, so the CRC check may run on just two or three bytes.
                    try
                    {
                        answer.Add((byte)_port.ReadByte());
                    }
                    catch (TimeoutException) { }
                } 

                checkCRC(answer.ToArray());
                if (exception)
                    getException(exceptionByte);

                // Drops the two CRC bytes; address and function code stay in the result.
                byte[] data = new byte[answer.Count-2];
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = answer[i];
                }

                return data;
            }
            catch (CRCException) { throw; }
            catch (ReadException) { throw; }
            catch (Exception ex)
            {
                // Timeouts and port errors become ReadException, while CRC and ReadException types
                // pass through unchanged.
                throw new ReadException
                   ("Exception during waiting for data on the bus", ex);
            }
        }

        public override void Open()
        {
            try
            {
                _port.Open();
            }
            catch (Exception ex)
            {
                throw new OpenBusException
                   ("Unable to open serial port " + PortName, ex);
            }
        }

        public override void Close()
        {
            try
            {
                // Closing is best-effort: an InvalidOperationException from the port is swallowed.
                _port.Close();
            }
            catch (InvalidOperationException) { }
        }

        #region System overloads

        public override string ToString()
        {
            return string.Format("Modbus ({0}, {1}, {2}, {3})", PortName, BaudRate, Parity, StopBits);
        }
        #endregion

        public override string Name
        {
            get { return "Modbus"; }
        }

        /// <summary>
        /// Same text as ToString without the "Modbus" prefix.
        /// </summary>
        public override string Parameters
        {
            get { return string.Format("{0}, {1}, {2}, {3}", PortName, BaudRate, Parity, StopBits); }
        }
    }
}
