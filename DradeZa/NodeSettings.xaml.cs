/*
 * Edits one measurement node in a dialog, or builds a new one and adds it to the measurement. The
 * constructor fills the controls from the node, and choosing a device refills the channel list
 * from that device. OK checks and parses every input before writing any of them back, and Cancel
 * closes without touching the node.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Solronor.Devices;
using Solronor.MeasureControl;

namespace DradeZa
{
    /// <summary>
    /// Interakční logika pro NodeSettings.xaml
    /// </summary>
    public partial class NodeSettings : Window
    {
        MeasureNode Node;
        MeasureControl Measurement;

        bool adding;

        public NodeSettings(MeasureControl measure)
            : this(measure, new MeasureNode())
        {
            // Only the create constructor sets this. In add mode the node is registered on OK.
            adding = true;
        }

        public NodeSettings(MeasureControl measure, MeasureNode node)
        {
            // InitializeComponent has to run before LoadNode, which fills the named controls.
            InitializeComponent();

            Node = node;
            Measurement = measure;

            LoadNode();
        }

        private void LoadNode()
        {
            tName.Text = Node.Name;

            cDevice.Items.Clear();
            foreach (GenericDeviceBase dev in Measurement.GetDevices())
            {
                cDevice.Items.Add(dev);
            }
            // Selecting the device fills the channel box through cDevice_SelectionChanged.
            cDevice.SelectedItem = Node.Device;
            // This runs after the selection above has filled cChannel. If no channel value equals
            // Node.Channel, nothing is selected and OK will refuse.
            foreach (TChannel channel in cChannel.Items)
            {
                if (channel.Value == Node.Channel) cChannel.SelectedItem = channel;
            }

            tUnit.Text = Node.unit;
            // The decimals are written in the current culture, the same culture decimal.TryParse
            // in bOK_Click uses to read them back.
            tKoeficient.Text = Node.koeficient.ToString();
            tConstant.Text = Node.constant.ToString();
        }

        private void cDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The list is cleared before the null check, so a deselected device leaves no channel
            // to pick.
            cChannel.Items.Clear();
            if (cDevice.SelectedItem == null) return;
            foreach (TChannel channel in ((GenericDeviceBase)cDevice.SelectedItem).GetChannels())
            {
                cChannel.Items.Add(channel);
            }
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Every check comes before the first write to Node, so a rejected input leaves the
                // node unchanged and the window open with the message.
                if (cDevice.SelectedItem == null || cChannel.SelectedItem == null) throw new ApplicationException("Zařízení a kanál musí být vybrané");

                decimal koeficient, constant;
                if (!decimal.TryParse(tKoeficient.Text, out koeficient)) throw new ApplicationException("Nepodařilo se překódovat koeficient na číslo");
                if (!decimal.TryParse(tConstant.Text, out constant)) throw new ApplicationException("Nepodařilo se překódovat konstantu na číslo");

                Node.Name = tName.Text;
                // The Device setter is used, because DeviceID refuses once a device is attached.
                Node.Device = (GenericDeviceBase)cDevice.SelectedItem;
                Node.Channel = ((TChannel)cChannel.SelectedItem).Value;
                Node.unit = tUnit.Text;
                Node.koeficient = koeficient;
                Node.constant = constant;

                // Only a new node is added, because an edited node is already in the list and
                // would appear twice.
                if (adding) Measurement.Nodes.Add(Node);

                DialogResult = true;
                this.Close();
            }
            catch (ApplicationException err)
            {
                MessageBox.Show(err.Message, "Nastavování uzlu", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            // No DialogResult is set here, and in add mode the new node is never added to the
            // measurement.
            this.Close();
        }
    }
}
