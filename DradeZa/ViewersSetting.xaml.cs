/*
 * A dialog that edits one ViewNode. The first constructor creates a new view and sets adding. The
 * second edits an existing view in place. LoadView fills the viewer-type combo from the ViewerType
 * enum and the node combo from Measurement.Nodes, then shows the view's current values. OK checks
 * and stores the input, and registers the view with the measurement only when adding. For a new
 * view, a failed OK or a Cancel calls View.Delete.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Solronor.BusController;
using Solronor.Devices;
using Solronor.MeasureControl;


namespace DradeZa
{
    /// <summary>
    /// Interakční logika pro ViewersSetting.xaml
    /// </summary>
    public partial class ViewersSetting : Window
    { 
        ViewNode View;
        MeasureControl Measurement;

        /// <summary>
        /// Only the first constructor sets this, after LoadView has run. It stays false when an
        /// existing view is being edited.
        /// </summary>
        bool adding;

        public ViewersSetting(MeasureControl measure)
        {
            InitializeComponent();
            View = new ViewNode();
            Measurement = measure;
            LoadView();
            adding = true;
        }


        public ViewersSetting(MeasureControl measure, ViewNode view)
        {
            InitializeComponent();

            View = view;
            Measurement = measure;

            LoadView();

        }

        private void LoadView()
        {

            cElement.Items.Clear();
            foreach (ViewerType t in Enum.GetValues(typeof(ViewerType)))
            {
                cElement.Items.Add(t);
            }


            cNode.Items.Clear();
            foreach (MeasureNode node in Measurement.Nodes)
            {
                cNode.Items.Add(node);
            }

            cNode.SelectedItem = View.Node;
            cElement.SelectedItem = View.ViewerType;

            tMax.Text = View.MaximalValue.ToString();
            tMin.Text = View.MinimalValue.ToString();
        
        
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // Every validation failure is raised as an ApplicationException. The catch below
                // shows the message in a message box.
                if (cNode.SelectedItem == null || cElement.SelectedItem == null) throw new ApplicationException("Všechny vybírací položky musí být nastavené");

                decimal minimum, maximum;


                // Both values are parsed before either is stored, so a bad maximum leaves View
                // unchanged.
                if (!decimal.TryParse(tMin.Text, out minimum)) throw new ApplicationException("Nepodařilo se překódovat minimální hodnotu na číslo");
                if (!decimal.TryParse(tMax.Text, out maximum)) throw new ApplicationException("Nepodařilo se překódovat maximální hodnotu na číslo");

                View.MinimalValue = minimum;
                View.MaximalValue = maximum;

                // NodeID goes first, so a display rebuilt for a new type is built on the new node.
                View.NodeID = ((MeasureNode)cNode.SelectedItem).ID;
                View.ViewerType = (ViewerType)cElement.SelectedItem;

                

                // Only new views are registered with the measurement. An existing view has already
                // been changed through the fields set above.
                if (adding) Measurement.AddViewer(View);

                // Setting DialogResult to true tells a ShowDialog caller that the values were
                // saved.
                DialogResult = true;
                this.Close();
            }
            catch (ApplicationException err)
            {
                MessageBox.Show(err.Message, "Nastavování zobrazovače", MessageBoxButton.OK, MessageBoxImage.Error);
                // For a new view, an error discards the ViewNode created in the constructor.
                if (adding) View.Delete();
            }
        }


        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel closes without setting DialogResult. For a new view, it first discards the
            // ViewNode created for it.
            if (adding) View.Delete();
            this.Close();
        }


    }
}
