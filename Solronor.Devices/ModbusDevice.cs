using System;
using System.Xml.Serialization;
using Solronor.BusController;
using System.Collections.Generic;

namespace Solronor.Devices
{
    /// <summary>
    /// Modbus senzor který komunikuje přes přímou komunikaci s buy pomocí modbus 
    /// </summary>
    [Serializable]
    public partial class ModbusDevice : GenericDeviceBase
    {
		// adresa
		private byte address = 1;
		public byte Address
		{
			get
			{	
				return address;
			}
			set
			{
				address = value;
				// A new address invalidates any earlier Init, which must be run again.
				initialized = false;
			}
		}

        /// <summary>
        /// Sběrnice je potřeba pro naše potomky
        /// </summary>
		[XmlIgnore]
		public Modbus Modbus;

        /// <summary>
        /// Identifikace samotného RAWETu
        /// </summary>
		DeviceIdentificator identificator;

        public decimal DecimalConstant = 1;

        /// <summary>
        /// Prázdný konstruktor
        /// </summary>
        public ModbusDevice() { }

        /// <summary>
        /// Konstruktor nastaví pro práci sběrnici
        /// </summary>
        public ModbusDevice(Modbus modbus)
        {
            Modbus = modbus;
        }

        /// <summary>
        /// Metoda připraví strukturu pro odeslání dat
        /// </summary>
        /// <param name="dataAddr">Adresa kde začít brát data v rawetu</param>
        /// <param name="length">Délka dat kolik bytů brát</param>
        /// <returns></returns>
        private byte[] MakeReadCommand(UInt16 dataAddr, byte length)
        {
            // Layout is address, function 0x03, start register high and low, then register count
            // in bytes 4 and 5; byte 4 stays zero, so count must fit in one byte.
            byte[] packet = new byte[6];
            //source address = destination adress
            packet[0] = Address;
            //source function = destination function
            packet[1] = 0x03;
            //data start
            packet[2] = (byte)(dataAddr >> 8);
            packet[3] = (byte)(dataAddr & 0xFF);
            packet[5] = length;
            return packet;
        }

        /// <summary> 
        /// Načte 2 bajty typu signed short
        /// </summary>
        internal Int16 ReadShort(UInt16 dataAddr)
        {
            return (Int16)ReadUShort(dataAddr);
        }

        /// <summary> 
        /// Načte 2 bajty typu unsigned short
        /// </summary>
        internal UInt16 ReadUShort(UInt16 dataAddr)
        {
            var packet = MakeReadCommand(dataAddr, 1);
            Modbus.SendBytes(packet);
            var data = Modbus.RecieveBytes();

            if (data[0] != Address)
                throw new ReadException("There is an problem in answer - it has answered device with address " +
                 data[0].ToString() + " distinct device " + Address.ToString());

            // Reply bytes 3 and 4 hold the register big-endian, after address, function and byte
            // count.
            return (UInt16)(data[3] << 8 | data[4]);
        }
        /// <summary> 
        /// Načte 4 bajty typu unsigned int
        /// </summary>
        internal UInt32 ReadUInt(UInt16 dataAddr)
        {
            var packet = MakeReadCommand(dataAddr, 2);
            Modbus.SendBytes(packet);
            var data = Modbus.RecieveBytes();

            if (data[0] != Address)
                throw new ReadException("There is an problem in answer - it has answered device with address " +
                 data[0].ToString() + " distinct device " + Address.ToString());

            // Two registers are joined big-endian, with reply bytes 3 to 6 as the high to low
            // bytes.
            return (UInt32)(data[3] << 24 | data[4] << 16 | data[5] << 8 | data[6]);
        }

        /// <summary> 
        /// Načte 4 bajty typu signed int
        /// </summary>
        internal Int32 ReadInt(UInt16 dataAddr)
        {
            // The cast reinterprets the bits, so 0xFFFFFFFF becomes -1.
            return (Int32)ReadUInt(dataAddr);
        }

        /// <summary>
        /// Identifikuej si zařízení
        /// ID se pro projekt nikde nepoužívá, může sloužit pro "vestavěný" HW
        /// </summary>
        /// <returns></returns>
        internal UInt16 Identify()
        {
            var bytes = new byte[] { Address, 0x11 };
            Modbus.SendBytes(bytes);
            var data = Modbus.RecieveBytes();

            if (data[0] != Address)
                throw new ReadException("There is an problem in answer - it has answered device with address " +
                 data[0].ToString() + " distinct device " + Address.ToString());

            return (UInt16)(data[3] << 8 | data[4]);
        }

        /// <summary>
        /// Metoda koukne jestli je bus otevřený a pokud ano nastaví se na stav inicializováno
        /// Předtím zatáhne identifikaci zařízení přes DeviceIdentificator a počet desetinných míst
        /// </summary>
		public override void Init()
		{
			// Cleared first, so a closed bus or a failed read leaves the device uninitialized.
			initialized = false;
            if (!Modbus.isOpen)
                return;

            var deviceId = Identify();
            var iData00 = ReadUShort(0x1000);
            var iData20 = ReadUShort(0x1020);           
            identificator = new DeviceIdentificator(deviceId, iData00, iData20);
            var options = ReadUShort(0x1009);
            // Bits 6 and 7 of register 0x1009 give the decimal places, 0 to 3; 0x00C0 gives 3, so
            // DecimalConstant becomes 0.001.
            options = (ushort)((options >> 6) & 3);

            DecimalConstant = 1;
            for (UInt16 i = 0; i < options; i++)
                DecimalConstant /= 10;

            initialized = true;

		}

        /// <summary> 
        /// Obsluha samotného čtení jedné hodnouty channel může být 1 nebo 0 dle datové adresy samotného zařízení
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public override double ReadValue(uint channel)
        {

            // ReadValue works only after a successful Init has built the identificator.
            if (identificator == null)
                throw new DeviceUnidentifieException();

            Int32 value;
            // Channel 0 reads from register 1; any other channel reads from register 3.
            if (channel == 0)
                value = ReadInt(1);
            else
                value = ReadInt(3);

            // Raw 12345 with two decimal places gives 123.45.
            return Convert.ToDouble(value * DecimalConstant);
        }

        /// <summary>
        /// Nastavení sběrnice tato metoda kouká na typ sběrnice a pokud to je modbus, nastavý se to sem, jinak se hodí z exception
        /// </summary>
        /// <param name="bus"></param>
		public override void SetBus(BusController.BusControllerBase bus)
		{
			try
			{
                // A bus that is not Modbus fails the cast and is rethrown as OpenBusException.
                Modbus = (Modbus)bus;
				initialized = false;
			}
			catch (Exception e)
			{
				throw new OpenBusException("Unacceptable bus type for this device", e);
			}
		}

         /// <summary>
        /// Název zařízení s jeho adresou
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("Modbus device (0x{0})", Address.ToString("X").PadLeft(2, '0'));
        }

        /// <summary>
        /// Vrací popis samotného zařízení, jeho definici za RAVETU ale i linearizaci 
        /// </summary>
        public override string Description
        {
            get
            {
                if (identificator == null)
                    return "Sběrnice nebyla inicializována";
                 return String.Format("{0} - {1}", identificator.Name, identificator.Linearization);
            }
        }

        /// <summary>
        /// Vratí textový popis snímače 
        /// </summary>
        /// <returns></returns>
		public override string ToLongString()
		{
			return string.Format("{0}\r\n{1}", ToString(), Modbus.ToString());
		}

        /// <summary>
        /// Vrací popis sběrnice
        /// </summary>
		public override string Bus
		{
			get
			{
				return Modbus.ToString();
			}
		}

        public override IEnumerable<TChannel> GetChannels()
        {
            // Always offers two channels, values 0 and 1, named "Channel 1" and "Channel 2".
            for (int i = 0; i < 2; i++)
            {
                TChannel chan = new TChannel();
                chan.ChannelName = "Channel " + (i + 1).ToString();
                chan.Value = (byte)i;
                yield return chan;
            }
        }
    }
}
