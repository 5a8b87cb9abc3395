/*
 * Modal window that edits a Modbus device's address as hexadecimal text. Edit or New binds a
 * device and shows its address, and Dialog shows the window. OK validates the text and writes it
 * back to the bound device, which Value returns; Result tells whether OK succeeded.
 */
using System;
using System.Windows;
using Solronor.Devices;
using System.Windows.Controls;

namespace DradeZa.DevSetting
{
    /// <summary>
    /// Interaction logic for ModbusDevice.xaml
    /// </summary>
    public partial class ModbusDevice : Window, ISettingWindow<GenericDeviceBase>
    {
        private bool result;
        private Solronor.Devices.ModbusDevice device;

        public ModbusDevice()
        {
            InitializeComponent();
        }

        #region Interface
        public void Edit(GenericDeviceBase element)
        {
            device = (Solronor.Devices.ModbusDevice)element;
            LoadDevice();
        }

        private void LoadDevice()
        {
            // Shown as uppercase hex padded to two digits; for example, address 10 becomes "A" and
            // then "0A".
            tAdresa.Text = device.Address.ToString("X").PadLeft(2, '0');
        }

        public void New()
        {
            device = new Solronor.Devices.ModbusDevice();
            LoadDevice();
        }

        public Solronor.Devices.GenericDeviceBase Value
        {
            get
            {
                return device;
            }
        }

        public bool Result
        {
            get
            {
                return result;
            }
        }

        public bool Dialog()
        {
            ShowDialog();
            return Result;
        }
        #endregion

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                byte x;
                // Parsing as a byte rejects anything too large for one byte; for example, "100"
                // (256) fails here and shows the format message.
                if (!byte.TryParse(tAdresa.Text, System.Globalization.NumberStyles.HexNumber, null, out x))
                {
                    throw new ApplicationException("Špatný formát adresy");
                }
                // Values that parse but fall outside 1..127, such as "0" or "FF" (255), are
                // rejected, and the window stays open.
                if (x < 0x01 || x > 0x7f)
                {
                    throw new ApplicationException("Povolený rozsah adresy je 1..127");
                }

                device.Address = x;
                Close();
                result = true;
            }
            catch(ApplicationException exc)
            {
                MessageBox.Show(exc.Message, "Ukládání Modbus zařízení" , MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }   
    }
}
