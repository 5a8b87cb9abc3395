/*
 * A window that lists the bus controllers of one MeasureControl and lets the user add, edit,
 * delete or open them. Every change goes through the measurement object (AddBus,
 * RemoveBusControler) or through BusIdentificator, and then ReloadItems rebuilds the list from
 * Measurement.GetBusControllers, so the list always shows the measurement's current state rather
 * than a local copy. Opening a bus shows a modal DevicesList for it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Solronor;
using Solronor.Devices;
using Solronor.MeasureControl;
using Solronor.BusController;

namespace DradeZa
{
    /// <summary>
    /// Interaction logic for BusSettings.xaml
    /// </summary>
    public partial class BusSettings : Window
    {
        List<BusControl> controllers;
        MeasureControl Measurement;

        /// <summary>
        /// Both the list box and the controllers list are cleared and refilled. The first bus is
        /// selected when there is at least one, so the edit and delete buttons have a target. With
        /// no buses, nothing is selected.
        /// </summary>
        private void ReloadItems()
        {
            controllers = new List<BusControl>();
            lBus.Items.Clear();

            foreach (BusControl bus in Measurement.GetBusControllers())
            {
                lBus.Items.Add(bus);
                controllers.Add(bus);
            }

            if (lBus.Items.Count >= 1) lBus.SelectedIndex = 0;
        }

        /// <summary>
        /// Measurement must be assigned before ReloadItems runs. With createNew set, the window
        /// opens the Modbus creation editor as soon as the existing buses are listed.
        /// </summary>
        public BusSettings(MeasureControl measurement, bool createNew=false)
        {
            this.Measurement = measurement;

            InitializeComponent();

            

            ReloadItems();

            if (createNew) AddBus(typeof(Modbus));
        }

        /// <summary>
        /// Opens a modal device list for the selected bus. Without a selection it does nothing.
        /// </summary>
        private void listBox1_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
                if (lBus.SelectedItem != null)
                {
                    DevicesList devicesList = new DevicesList(Measurement, ((BusControl)(lBus.SelectedItem)));
                    devicesList.ShowDialog();
                }
        }



        private void listBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
           
            // The list is reloaded only when EditElement returns true, so an edit that reports no
            // change leaves the list as it was.
            if ((lBus.SelectedItem != null) && (new DradeZa.BusSetting.BusIdentificator().EditElement(((BusControl)(lBus.SelectedItem)).Bus))) ReloadItems();
            
        }

        private void btnContent_Click(object sender, RoutedEventArgs e)
        {
            if (lBus.SelectedItem != null)
            {
                DevicesList devicesList = new DevicesList(Measurement, ((BusControl)(lBus.SelectedItem)));
                devicesList.ShowDialog();
            }
        }

        private void btnAddModbus_Click(object sender, RoutedEventArgs e)
        {
            AddBus(typeof(Modbus));
        }


        private void AddBus(Type type)
        {
            // A null result means no bus was created, and the measurement is left untouched.
            BusControllerBase bus = new DradeZa.BusSetting.BusIdentificator().CreateElement(type);

            if (bus != null)
            {
                Measurement.AddBus(bus);
                ReloadItems();
            }
        
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (lBus.SelectedItem != null)
            {
                // The user must confirm first. The prompt warns that the bus's devices, nodes and
                // viewers are removed along with it.
                if (MessageBox.Show("Opravdu chcete smazat tuto sběrnici včetně všech jejích zařízeních a uzlů a zobrazovačů?", "Smazání sběrnice", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    Measurement.RemoveBusControler((BusControl)(lBus.SelectedItem));
                    ReloadItems();
                }
            }
        }
    }
}
