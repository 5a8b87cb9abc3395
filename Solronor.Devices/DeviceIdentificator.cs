/*
 * Looks up a device's display name, parameters and linearization name in the definice.xml file
 * that sits beside the assembly. The constructor passes an identification word and two optional
 * register values to LoadDevices, which reads the file again on every call. ModbusDevice.Init
 * supplies these values from the Identify reply and from registers 0x1000 and 0x1020. The name and
 * parameter table come from a Pristroj element only when exactly one matches; otherwise fixed
 * default texts are used.
 */
using System;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;

namespace Solronor.Devices
{
    /// <summary>
    /// Identifikuje zařízení zatažením definicí z XML
    /// </summary>
	public class DeviceIdentificator
	{
		public string Name { get { return value; } }
		public string Linearization { get { return linearization; } }
        private string linearization;

        /// <summary>
        /// Vrací cestu k XML s definicí zařízení
        /// </summary>
		public static string DefinicePath
		{
			get
			{
				// The file is expected in the assembly's folder.
				return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "definice.xml");
			}
		}

		private string value = "";
		private Dictionary<string, string> parameters = new Dictionary<string, string>();

        /// <summary>
        /// Identifikuje zařízení 
        /// </summary>
        /// <param name="id">Identifikace RAWETu</param>
        /// <param name="data00">Data z adresy 0x00</param>
        /// <param name="data20">Data z adresy 0x20</param>
		public DeviceIdentificator(ushort id, ushort? data00 = null, ushort? data20 = null)
		{
			XElement[] cached = LoadDevices(id, data00, data20);

            // With zero matches or several, the defaults also replace any linearization that
            // LoadDevices already found.
            if (cached.Length != 1)
            {
                value = "Přístroj SOLRONOR";
                linearization = "Neznámá linearizace";
            }

			if ( cached.Length == 1 )
				ParseXElement( cached[0] );
		}

        private XElement[] LoadDevices(ushort id, ushort? data00 = null, ushort? data20 = null)
        {
            // The high byte is the type and the low byte is the version, each as two uppercase hex
            // digits: id 0x0312 gives type "03" and version "12".
            var type = string.Format("{0:X}", (id & 0xFF00) >> 8).PadLeft(2, '0');
            var version = string.Format("{0:X}", id & 0xFF).PadLeft(2, '0');


            var document = XDocument.Load(DefinicePath);

            // Linearization is looked up only when both register values are given. Each is
            // formatted as four hex digits, so 0x1A gives "001A", and the last matching Linear
            // element wins.
            if (data00 != null && data20 != null)
            {
                string sData00 = string.Format("{0:X}", data00).PadLeft(4, '0');
                string sData20 = string.Format("{0:X}", data20).PadLeft(4, '0');

                foreach (var knownDevice in from el in document.Descendants("Linear")
                                            where el.Attribute("a0x00").Value.ToString() == sData00 && el.Attribute("a0x20").Value.ToString() == sData20
                                            select el)
                {
                    linearization = knownDevice.Attribute("nazev").Value.ToString();
                }
            }

            return document.Descendants("Pristroj").Where(b => b.Attribute("typ").Value.ToString() == type && b.Attribute("verze").Value.ToString() == version).ToArray();

        }
        private void ParseXElement(XElement device)
        {
            value = device.Attribute("value").Value.ToString();

            foreach (var element in device.Elements("Parametr"))
            {
                // Dictionary.Add throws if two Parametr elements have the same name.
                parameters.Add(
                        element.Attribute("name").Value.ToString(),
                        element.Value.ToString()
                );
            }
        }

		public override string ToString()
		{
            var sb = new StringBuilder();

            sb.AppendFormat("Value: {0}", value);

            foreach (var param in parameters)
            {
                sb.AppendLine();
                sb.AppendFormat("  [{0}] = \"{1}\"", param.Key, param.Value);
            }

            // Linearization stays null only when exactly one device matched and either no register
            // data was given or no Linear element matched.
            if (linearization != null)
            {
                sb.AppendLine();
                sb.AppendFormat("Linearization: {0}", linearization);
            }

            return sb.ToString();
		}
	}
}
