/*
 * Modal list of the measurement's viewers with add, edit, delete and reposition actions. The
 * selected viewer is highlighted via Mark(true) and tracked in LastSelected, and each path that
 * drops the selection (reselecting, refreshing, closing) unmarks it first. Add and edit open
 * ViewersSetting and refresh the list only when it is confirmed.
 */
using System.Windows;
using Solronor.MeasureControl;
using System.Windows.Controls;

namespace DradeZa
{
    /// <summary>
    /// Interaction logic for ViewersList.xaml
    /// </summary>
    public partial class ViewersList : Window
    {
        private MeasureControl Measurement;
        private Solronor.Devices.ViewNode LastSelected;

        /// <summary>
        /// The marked node is cleared before the items are, so no viewer stays highlighted and
        /// LastSelected never refers to an item that is no longer listed.
        /// </summary>
        private void RefreshItems(){
            if (LastSelected != null){
                LastSelected.Mark(false);
                LastSelected = null;
            }
            lViews.Items.Clear();
            foreach (Solronor.Devices.ViewNode node in Measurement.Viewers){
                lViews.Items.Add(node);
            }
        }

        public ViewersList(MeasureControl measure, bool CreateElement = false)
        {
            InitializeComponent();
            Measurement = measure;
            RefreshItems();
            // Lets the caller open the add dialog immediately after the window is built.
            if(CreateElement){
                btnAdd_Click(this, new RoutedEventArgs());
            }
        }

        private void lViews_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LastSelected != null)
            {
                LastSelected.Mark(false);
            }
            if (lViews.SelectedItem != null){
                LastSelected = (Solronor.Devices.ViewNode)lViews.SelectedItem;
                LastSelected.Mark(true);
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (LastSelected != null){
                LastSelected.Mark(false);
            }
        }

        private void btnMove_Click(object sender, RoutedEventArgs e)
        {
            if(LastSelected != null){
                // Moves the selected viewer back to position 0,0.
                LastSelected.PositionLeft = 0;
                LastSelected.PositionTop = 0;
            }
        }

        /// <summary>
        /// Double-click edits the selected viewer and does nothing if none is selected.
        /// </summary>
        private void lViews_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            btnEdit_Click(sender, new RoutedEventArgs());
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (LastSelected != null){
                if (MessageBox.Show("Opravdu chcete tento zobrazovač smazat?", "Smazání zobrazovače", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes){
                    // The list is rebuilt from Measurement.Viewers rather than by removing the
                    // single item, which also unmarks the deleted node.
                    Measurement.RemoveViewer(LastSelected);
                    RefreshItems();
                }
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            ViewersSetting vs = new ViewersSetting(Measurement);
            if((bool)vs.ShowDialog()){
                RefreshItems();
            }
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (LastSelected != null){
                ViewersSetting vs = new ViewersSetting(Measurement, LastSelected);
                if ((bool)vs.ShowDialog())
                {
                    RefreshItems();
                }
            }
        }
    }
}
