using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Solronor.Devices
{
    /// <summary>
    /// Předepisuje chování zařízení který je schopný vracet nějakou absolutní hodnotu a dává i dost dalších možností na použití těchto zařízení
    /// Vychází z toho že zařízení mají nějaký identifikátor Bus a Name a Id, kde id se předpokládá že bude identifikovat interní adresu zařízení 
    /// uvnitř daného Busu
    /// Protected proměnná initialized opravdu nikde v této klasee není modifikována, předpokládá se že se využije v potomcích
    /// 
    /// </summary>
	[Serializable]
	[XmlInclude(typeof(ModbusDevice))]
	public abstract class GenericDeviceBase : BusController.ISettingable
	{
        /// <summary>
        /// Only subclasses set this; the base class just exposes it through Initialized.
        /// </summary>
        protected bool initialized;

        /// <summary>
        /// Odkaz na nadřízenou sběrnici, která pro inicializaci zařízení není povinná
        /// </summary>
		public abstract void SetBus(BusController.BusControllerBase bus);

        /// <summary>
        /// Vrací textový popis sběrnice
        /// </summary>
		public abstract string Bus { get; }

        /// <summary>
        /// Metoda inicializuje zařízení
        /// </summary>
		public abstract void Init();

        /// <summary>
        /// Each channel's Value is the number later passed to ReadValue.
        /// </summary>
        abstract public IEnumerable<TChannel> GetChannels();
        /// <summary>
        /// Metoda slouží pro načtení jedné hodnoty, zařízení bude vracet hodnotu z daného kanálu
        /// </summary>
        public abstract double ReadValue(uint channel);
        public abstract string FormatValue();

        /// <summary>
        /// Metoda vrací textový popis senzoru
        /// Data dostupná v tomto zařízení
        /// Text musí mít formát 
        /// Data1<b>
        /// Data2<b>
        /// atd
        /// této popis se využíje pro GUI
        /// </summary>
        public abstract string ToLongString();

        /// <summary>
        /// Vytvoříme se nové ID 
        /// </summary>
        public GenericDeviceBase()
        {
            // Every new instance gets a fresh GUID; deserialization then overwrites it through the
            // public setter, which is how MeasureNode finds its device again.
            ID = Guid.NewGuid().ToString();
        }

		public string ID { get; set; }

        /// <summary>
        /// stav inicializace
        /// </summary>
        public bool Initialized
        {
            get
            {
                return initialized;
            }
        }

        /// <summary>
        /// Vrací popis zařízení (meno)
        /// </summary>
		public string Name
		{
			get
			{
				// Name is whatever the subclass ToString returns, so ModbusDevice shows its
				// address here.
				return ToString();
			}
		}

        /// <summary>
        /// Vráti hlíšku o zařízení
        /// </summary>
		public virtual string Description
		{
			get
			{
				return "";
			}
		}
	}
}
