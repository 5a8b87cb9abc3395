/*
 * Lists the nodes of a MeasureControl passed in by the caller. Add, edit, double-click and delete
 * either open a NodeSettings dialog or remove the selected node, and the list is refilled only
 * when the change is confirmed.
 */
#region Using directives

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Solronor.Devices;
using Solronor.MeasureControl;
using System.ComponentModel;
using Microsoft.Win32;

#endregion

namespace DradeZa
{
	/// <summary>
	/// Interaction logic for NodeList.xaml
	/// </summary>
	public partial class NodeList : Window
	{
		/// <summary>
		/// Holds the caller's instance, not a copy, so node changes made here act on that same
		/// measurement.
		/// </summary>
		private MeasureControl Measurement;

		public NodeList(MeasureControl mes, bool CreateNew = false)
		{
			InitializeComponent();

			Measurement = mes;
			ReloadItems();
			// Runs after ReloadItems so that a node added and confirmed here already shows when
			// the window appears.
			if (CreateNew) 
				btnAdd_Click(this, new RoutedEventArgs());
		}

		/// <summary>
		/// Clears and refills the list from Measurement.Nodes, so any current selection is lost on
		/// each reload.
		/// </summary>
		protected void ReloadItems()
		{
			lNodes.Items.Clear();
			foreach (var item in Measurement.Nodes)
			{
				lNodes.Items.Add(item);
			}
		}

		private void lNodes_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (lNodes.SelectedIndex >= 0)
			{
				var frm = new NodeSettings(Measurement, (MeasureNode)lNodes.SelectedItem);
				if (frm.ShowDialog() == true)
				{
					// refresh data
					ReloadItems();
				}
			}
		}

		private void btnEdit_Click(object sender, RoutedEventArgs e)
		{
			if (lNodes.SelectedIndex >= 0)
			{
				var frm = new NodeSettings(Measurement, (MeasureNode)lNodes.SelectedItem);
				if (frm.ShowDialog() == true)
				{
					// refresh data
					ReloadItems();
				}
			}
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		private void btnAdd_Click(object sender, RoutedEventArgs e)
		{
			var frm = new NodeSettings(Measurement);
			if (frm.ShowDialog() == true)
			{
				ReloadItems();
			}
		}

		private void btnDelete_Click(object sender, RoutedEventArgs e)
		{
			// SelectedIndex is -1 when nothing is selected, so no question is asked and nothing is
			// removed.
			if ((lNodes.SelectedIndex >= 0) && (MessageBox.Show("Opravdu chcete tento uzel odstranit a s ním všechny přidružené zobrazovače?", "Smazání uzlu", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes))
			{
				Measurement.RemoveNode((MeasureNode)lNodes.SelectedItem);
				ReloadItems();
			}
		}

	}
}
