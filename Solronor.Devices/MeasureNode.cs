using System;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using Solronor.BusController;

namespace Solronor.Devices
{
    public class TChannel
    {
        public string ChannelName { get; set; }
        /// <summary>
        /// Byte channel index that matches MeasureNode.Channel.
        /// </summary>
        public byte Value { get; set; }
    }
	public delegate void ValueChangedDelegate(MeasureNode node, decimal value, ValueErrors error);
	public delegate void NameChangedDelegate(MeasureNode node, string value);

	public enum ValueErrors
	{
		None,
		UnknownError,
		BadRegisterCount,
		CommandException,
		UnknownFunction,
		InputOutOfRange,
		Stop,
		Identify,
	}


    /// <summary>
    /// Uzel sítě Solronor
    /// </summary>
	[Serializable]
	public class MeasureNode
	{
        /// <summary>
        /// Instance projektu rawetu
        /// </summary>
		private string deviceID = "";
		private GenericDeviceBase device;
		[XmlIgnore()]
		public GenericDeviceBase Device
		{
			get { return device; }
			set { device = value; }
		}

		private string _id;
        /// <summary>
        /// GUID uzlu, který by měl zůstat neměnný
        /// </summary>
		public string ID
		{
			get
			{	
				// A GUID is created lazily on first read, so a node loaded without an ID still
				// gets a stable one.
				if (_id == null)
					_id = Guid.NewGuid().ToString();
				return _id;
			}
			set
			{
				_id = value;
			}
		}
        /// <summary>
        /// Vrací GUID instance, nebo poku až uloží do daného genericdevice objektu
        /// </summary>
		public string DeviceID
		{
			// Once a device is attached its own ID wins over the stored deviceID.
			get
			{
				if (device != null)
					return device.ID;
				else
					return deviceID;
			}
			set
			{
				// Changing the ID after attaching a device would break the link, so it is refused.
				if (device != null)
					throw new InvalidOperationException("This operation is not allowed, device is allready assigned");
				else
					deviceID = value;
			}
		}

        /// <summary>
        /// jméno uzlu
        /// </summary>
		private string _name = "";
		public string Name
		{
			get
			{	
				return _name;
			}
			set
			{
				_name = value;
				if (OnNameChangedCallback != null)
					OnNameChangedCallback(this, value);
			}
		}

        /// <summary>
        /// Jednotky
        /// </summary>
		public string unit = "";

        /// <summary>
        /// Kanál s daty
        /// </summary>
		public byte Channel = 0;

        /// <summary>
        /// Konstanta násobení hodnot kanál
        /// </summary>
		public decimal koeficient = 1;
        /// <summary>
        /// Konstanta hodnot po násobení kanálem
        /// </summary>
		public decimal constant = 0;

		ValueChangedDelegate OnValueChangeCallback;
		public event ValueChangedDelegate OnValueChange
		{
			add
			{
				OnValueChangeCallback += value;
			}
			remove
			{
				OnValueChangeCallback -= value;
			}
		}

        /// <summary>
        /// Nastavíme hodnotu s chybovym návratem
        /// </summary>
		protected void SetValue(decimal value)
		{
			// Value and error reach subscribers through the same callback, and an error always
			// reports the value as 0.
			if (OnValueChangeCallback != null)
				OnValueChangeCallback(this, value, ValueErrors.None);
		}

        /// <summary>
        /// Nastavíme hodnotu s chybovym návratem
        /// </summary>
		protected void SetValue(ValueErrors error)
		{
			if (OnValueChangeCallback != null)
				OnValueChangeCallback(this, 0, error);
		}

		NameChangedDelegate OnNameChangedCallback;
		public event NameChangedDelegate OnNameChanged
		{
			add
			{
				OnNameChangedCallback += value;
			}
			remove
			{
				OnNameChangedCallback -= value;
			}
		}


        /// <summary>
        /// Tato metoda je volána při načítání projektu, musí předpokládat že se v paměti už nachází hledaná instance projektu
        /// </summary>
        /// <param name="enumDevices">List instancí GenericDeviceBase potomků kde se hledá</param>
		public void SetDevices(IEnumerable<GenericDeviceBase> enumDevices)
		{

			// Matching uses the deviceID field, so a device attached before this call is replaced
			// by the match.
			var retval = from b in enumDevices
						 where b.ID == deviceID
						 select b;

			if (retval.Count() > 0)
			{
				device = retval.First();
				return;
			}
			else
			{
				// A project referring to a missing device stops loading here instead of leaving
				// the node unbound.
				throw new OpenBusException("This device is not instanced (ID: " + deviceID + ")");
			}
		}

        /// <summary>
        /// Vynuceně obnoví datový uzel zatáhnutím dat z senzoru
        /// </summary>
		public void RefreshValue()
		{
            // Known bus errors become error codes for subscribers; any other exception still
            // propagates to the caller.
            try
            {
                if (device == null)
					throw new ReadException("This device is not instanced (ID: " + deviceID + ")");

				// Corrected value is raw times koeficient plus constant; raw 12.5 with koeficient
				// 2 and constant -1 gives 24.
				SetValue(Convert.ToDecimal(device.ReadValue(Channel)) * koeficient + constant);
            }
            catch (BadRegisterCountException e)
            {
                SetValue(ValueErrors.BadRegisterCount);
            }
            catch (Solronor.BusController.CommandException e)
            {
                SetValue(ValueErrors.CommandException);
            }
            catch (UnknownFunctionException e)
            {
                SetValue(ValueErrors.UnknownFunction);
            }
            catch (InputOutOfRangeException e)
            {
                SetValue(ValueErrors.InputOutOfRange);
            }
            catch (DeviceUnidentifieException e)
            {
                SetValue(ValueErrors.Identify);
            }
            catch (ReadException e)
            {
                SetValue(ValueErrors.UnknownError);
            }
            catch (WriteException e)
            {
                SetValue(ValueErrors.UnknownError);
            }
		}

		public override string ToString()
		{
			// Throws if no device is attached.
			return string.Format("{0}\r\n{1}", Name, device.ToLongString());
		}

        /// <summary>
        /// Zatáhne datový uzel
        /// </summary>
		public void Stop()
		{
			// Subscribers see Stop with value 0, the same way as any other error.
			SetValue(ValueErrors.Stop);
		}
	}
}
