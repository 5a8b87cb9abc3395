/*
 * A dialog that lists the devices of one bus and lets the user add Modbus devices, edit them or
 * delete them. The Measurement object and the bus are passed in by the caller. After each change,
 * ReloadDevices refills the list. If any device is not yet initialized, it starts the
 * measurement's buses on a background thread and then refreshes the list once more.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Solronor.Devices;
using System.Threading;
using Solronor.MeasureControl;

namespace DradeZa
{
    /// <summary>
    /// Interaction logic for DevicesList.xaml
    /// </summary>
    public partial class DevicesList : Window
    {
        BusControl Bus;
        MeasureControl Measurement;

        /// <summary>
        /// The doInit flag controls whether uninitialized devices may trigger bus start-up. An
        /// empty bus counts as fully initialized, so no thread is started for it.
        /// </summary>
        protected void ReloadDevices(bool doInit = true)
        {
            bool allInitialized = true;

            lDevices.Items.Clear();

            foreach (GenericDeviceBase dev in Bus.DevicesList)
            {
                lDevices.Items.Add(dev);

                allInitialized = allInitialized && dev.Initialized;
            }

            if (!allInitialized && doInit)
            {
                // StartBuses runs off the UI thread so the window stays responsive. The follow-up
                // reload is marshalled through the Dispatcher because lDevices belongs to the UI
                // thread. It passes false, so devices that are still uninitialized cannot start
                // another thread.
                new Thread(delegate()
                {
                    Measurement.StartBuses();
                    this.Dispatcher.BeginInvoke((Action)(() => { ReloadDevices(false); }));
                }) { Name = "Initialization thread" }.Start();
            }
        }

        public DevicesList(MeasureControl meas, BusControl bus)
        {
            InitializeComponent();

            Bus = bus;
            Measurement = meas;

            ReloadDevices();
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Reloading after an edit checks initialization again, so editing may start the buses
            // again.
            if ((lDevices.SelectedItem != null) && (new DradeZa.DevSetting.DeviceIdentificator().EditElement(((GenericDeviceBase)(lDevices.SelectedItem))))) ReloadDevices();

        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // A null result means no device was created, and the bus is left unchanged.
            GenericDeviceBase anDevice = new DradeZa.DevSetting.DeviceIdentificator().CreateElement(typeof(ModbusDevice));
            if (anDevice != null)
            {
                Bus.AddDevice(anDevice);
                ReloadDevices();
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (lDevices.SelectedItem != null)
            {
                if (MessageBox.Show("Opravdu chcete smazat toto zařízení včetně všech jejeho uzlů a zobrazovačů?", "Smazání zařízení", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    Measurement.RemoveDevice(Bus, ((GenericDeviceBase)(lDevices.SelectedItem)));
                    ReloadDevices();
                }
            }
        }

        /// <summary>
        /// A double-click behaves exactly like the Edit button.
        /// </summary>
        private void lDevices_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            btnEdit_Click(sender, new RoutedEventArgs());
        }
        
    }
}
