/*
 * Modal settings window for a Modbus serial bus. The constructor fills the port, parity, stop-bit
 * and baud-rate boxes. Edit or New must then bind a bus and select its current values, and Dialog
 * shows the window. On OK the choices are written back to the bound bus object itself, which is
 * reopened with them. Value returns that same object, and Result tells whether OK succeeded.
 */
using System;
using System.Windows;
using Solronor.BusController;
using System.Windows.Controls;
using System.IO.Ports;

namespace DradeZa.BusSetting
{
    /// <summary>
    /// Interaction logic for Modbus.xaml
    /// </summary>
    public partial class Modbus : Window, ISettingWindow<BusControllerBase>
    {
        /// <summary>
        /// The bus being edited. Edit or New assigns it, and OK changes it in place.
        /// </summary>
        private Solronor.BusController.Modbus bus;
        private bool result;

        private void SetItems(ComboBox c, System.Array data)
        {
            c.Items.Clear();
            foreach (object o in data)
            {
                c.Items.Add(o);
            }
        }

        /// <summary>
        /// Must run after the constructor has filled the boxes, since it selects among the items
        /// already listed there.
        /// </summary>
        private void LoadBus()
        {
            cPort.SelectedItem = bus.PortName;
            cParity.SelectedItem = bus.Parity;
            cBaudRate.SelectedItem = bus.BaudRate;
            cStopBits.SelectedItem = bus.StopBits;
        }


        public Modbus()
        {
            InitializeComponent();
            SetItems(cPort, System.IO.Ports.SerialPort.GetPortNames());
            SetItems(cParity, System.Enum.GetValues(typeof(Parity)));
            SetItems(cStopBits, System.Enum.GetValues(typeof(StopBits)));
            // Baud rates are added as boxed ints, so bOK_Click can unbox the selection with (int).
            SetItems(cBaudRate, new int[]{19200, 9600, 4800, 2400,1200});
        }

        #region Interface implementation

        public void Edit(BusControllerBase bus)
        {
            this.bus = (Solronor.BusController.Modbus)bus;
            LoadBus();
        }

        public BusControllerBase Value
        {
            get
            {
                return bus; 
            }
        }

        public void New()
        {
            bus = new Solronor.BusController.Modbus();
            LoadBus();
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cPort.SelectedItem == null || cParity.SelectedItem == null || cStopBits.SelectedItem == null || cBaudRate.SelectedItem == null)
                {
                    throw new ApplicationException("Všechna pole musí být nastavená.");
                }

                // An open bus is closed first so that the new port settings take effect when it is
                // reopened below.
                if (bus.isOpen)
                {
                    bus.Close();
                }

                bus.PortName = (string)cPort.SelectedItem;
                bus.Parity = (Parity)cParity.SelectedItem;
                bus.BaudRate = (int)cBaudRate.SelectedItem;
                bus.StopBits = (StopBits)cStopBits.SelectedItem;
                // A failure to open is only reported: the new settings stay on the bus and the
                // dialog still closes as confirmed.
                try
                {
                    bus.Open();
                }
                catch (OpenBusException excOpen)
                {
                    MessageBox.Show("Nepodařilo se otevřít tuto sběrnici. Změny však byly uloženy.\r\n" + excOpen.ToString(), "Otevření sběrnice", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                Close();
                result = true;
            }
            catch (ApplicationException exc)
            {
                MessageBox.Show(exc.Message, "Ukládání Modbus sběrnice", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public bool Dialog()
        {
            ShowDialog();
            return Result;
        }

        public bool Result
        {
            get
            {
                return result;
            }
        }
        #endregion
    }
}
