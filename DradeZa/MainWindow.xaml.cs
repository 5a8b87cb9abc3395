using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Solronor.Devices;
using Solronor.MeasureControl;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using GraphControl;
using System.Threading;
using System.IO;
using Microsoft.Win32;
using System.ComponentModel;

namespace DradeZa
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		//application fields

		/// <summary>
		/// Measurement structure
		/// </summary>
		public MeasureControl Measurement = new MeasureControl();
		/// <summary>
		/// Measurement cyclic refresher
		/// </summary>
		private MeasureRefresher Refresher = null;
		/// <summary>
		/// Error list
		/// </summary>
		public List<string> ErrorList = new List<string>();
		/// <summary>
		/// A viewer that is user controlled
		/// </summary>
		private IViewerElement MovingElement = null;
		/// <summary>
		/// Indicates that the background image of the main window is beeing moved - only its upper left edge is set in properties
		/// </summary>
		bool movingImage = false;
		/// <summary>
		/// Current filename path
		/// </summary>
		string currentPath = "";
		/// <summary>
		/// Offset of the moving object
		/// </summary>
		private Point MovingOffset;

		public MainWindow()
		{
			InitializeComponent();
			LoadSize();
			string[] args = System.Environment.GetCommandLineArgs();
			if (args.Length == 2)
			{
				//file to use is specified on commad line
				string path = args[1].Trim('"');
				// A quoted path keeps its quotes in the argument, so they are trimmed before
				// loading. Only exactly one argument counts as a file, because args[0] is the
				// program itself; with more arguments the last used file is loaded instead.
				LoadMeasurement(path);
				// LastFile is recorded even when loading fails. It only reaches disk through
				// Settings.Save in SaveSize on close.
				DradeZa.Properties.Settings.Default.LastFile = path;
			}
			else if (DradeZa.Properties.Settings.Default.LastFile != "")
			{
				//file to be loaded by default is set
				this.LoadMeasurement(DradeZa.Properties.Settings.Default.LastFile);
			}
			else
			{
				CreateMeasurement();
			}

			// check for available update
			VersionChecker.CheckVersion(errorViewer.AddException);
		}

		/// <summary>
		/// Handles locking of the GUI in Busy states
		/// </summary>
		private void SetBusyState(bool state)
		{
			// While measuring, loading, new files and bus or node edits are blocked. Viewer setup,
			// settings and saving stay available.
			rbStart.IsEnabled = !state;
			rbOpen.IsEnabled = !state;
			rmOpen.IsEnabled = !state;
			rbNew.IsEnabled = !state;
			rmNew.IsEnabled = !state;
			rbBus.IsEnabled = !state;
			rbNodes.IsEnabled = !state;
			rbBusNew.IsEnabled = !state;
			rbNodesNew.IsEnabled = !state;
			this.rbStop.IsEnabled = state;
		}

		/// <summary>
		/// Loads the position and size of the main window on load
		/// </summary>
		private void LoadSize()
		{
			// A rejected value stops the remaining assignments, and the XAML defaults stay for
			// those.
			try
			{
				Width = DradeZa.Properties.Settings.Default.WindowWidth;
				Height = DradeZa.Properties.Settings.Default.WindowHeight;
				Top = DradeZa.Properties.Settings.Default.WindowTop;
				Left = DradeZa.Properties.Settings.Default.WindowLeft;
				WindowState = DradeZa.Properties.Settings.Default.WindowState;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Saves the position and size of the main window on its close
		/// </summary>
		private void SaveSize()
		{
			try
			{
				DradeZa.Properties.Settings.Default.WindowWidth = Width;
				DradeZa.Properties.Settings.Default.WindowHeight = Height;
				DradeZa.Properties.Settings.Default.WindowTop = Top;
				DradeZa.Properties.Settings.Default.WindowLeft = Left;
				DradeZa.Properties.Settings.Default.WindowState = WindowState;
				// This also persists LastFile, which the file handlers only set in memory.
				DradeZa.Properties.Settings.Default.Save();
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.ToString());
			}
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			SaveSize();
		}

		/// <summary>
		/// Saves the measurement structure
		/// </summary>
		/// <param name="path">File to save data into</param>
		private void SaveMeasurement(string path)
		{
			try
			{
				var serializer = new XmlSerializer(Measurement.GetType());
				using (TextWriter writer = new StreamWriter(path, false))
				{
					serializer.Serialize(writer, Measurement);
				}
				// Title and path change only if the write completed without throwing.
				this.Title = "DradeZa - " + path;
				currentPath = path;
			}
			catch (Exception ex)
			{
				MessageBox.Show("Uložení souboru se nezdařilo\r\n" + ex.Message, "Uložení souboru", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// Loads the measurement structure
		/// </summary>
		/// <param name="path">File to load data from</param>
		private void LoadMeasurement(string path)
		{
			// Loading is all-or-nothing: the current structure is destroyed only after the new
			// file has deserialized. Any earlier failure ends in the message box and leaves the
			// old setup in place.
			try
			{
				// load new info
				if (this.Refresher != null && this.Refresher.IsBusy)
				{
					// A running refresher works on the current structure, so it must not be
					// replaced under it. This throws into the catch below and is shown to the
					// user.
					throw new ApplicationException("Napřed zastavte probíhající proces");
				}

				var ser = new XmlSerializer(Measurement.GetType());
				MeasureControl NewMs;
				// DTDs are rejected and no external resource is resolved while the file is read.
				using (TextReader reader = new StreamReader(path))
				using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
				{
					NewMs = (MeasureControl)ser.Deserialize(xmlReader);
				}
				if (NewMs == null)
				{
					throw new Exception("Nenačtený soubor");
				}
				// successfuly loaded, cleanup existing
				if (Measurement != null)
				{
					Measurement.Destroy();
				}
				// and use new
				Measurement = NewMs;
				// The handler is attached before Validate and StartBuses, so anything they report
				// through it reaches the error viewer.
				Measurement.ExceptionHandler += new ExceptionHandlerDelegate(errorViewer.AddException);
				// Validate creates its displays through ViewerCreator, which also puts each one
				// into maingrid.
				Measurement.Validate(new GetViewerElementDelegate(ViewerCreator));

				// A refresher is built around one structure, so every new structure needs its own.
				Refresher = new MeasureRefresher(Measurement);
				Refresher.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Refresher_RunWorkerCompleted);
				// refesh visuals
				iBackground.Source = Measurement.Background;
				iBackground.Margin = new Thickness(Measurement.BackgroundLeft, Measurement.BackgroundTop, 0, 0);

				// Opening the buses runs off the UI thread so the window stays responsive. It is a
				// foreground thread, so the process does not exit until it finishes.
				new System.Threading.Thread(() =>
				{
					this.Measurement.StartBuses();
				})
				{
					Name = "Initialization thread"
				}.Start();
				// update
				this.Title = "DradeZa - " + path;
				this.currentPath = path;
			}
			catch (Exception ex)
			{
				MessageBox.Show("Načítání souboru se nezdařilo\r\n" + ex.Message, "Otevření souboru", MessageBoxButton.OK, MessageBoxImage.Error);
				// After a failed load, a fresh structure is made only when there is nothing
				// usable. At startup Refresher is still null, so a bad last file still ends with
				// an empty setup.
				if (Measurement == null || Refresher == null)
				{
					CreateMeasurement();
				}
			}
		}

		/// <summary>
		/// Re-creates the measurement structure
		/// </summary>
		private void CreateMeasurement()
		{
			// This exception is not caught here. It goes to the caller, such as the New button
			// handler.
			if (this.Refresher != null && this.Refresher.IsBusy)
			{
				throw new ApplicationException("Napřed zastavte probíhající proces");
			}
			if (Measurement != null)
			{
				Measurement.Destroy();
			}
			// and use new
			Measurement = new MeasureControl();
			Measurement.ExceptionHandler += new ExceptionHandlerDelegate(errorViewer.AddException);
			Measurement.Validate(new GetViewerElementDelegate(ViewerCreator));
			if (Refresher != null && Refresher.IsBusy)
			{
				Refresher.CancelAsync();
			}
			Refresher = new MeasureRefresher(Measurement);
			Refresher.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Refresher_RunWorkerCompleted);
			// refesh visuals
			iBackground.Source = Measurement.Background;
			// update
			this.Title = "DradeZa - Nový soubor";
			// An empty path sends the next Save through Save As.
			this.currentPath = "";
		}

		/// <summary>
		/// This runs both after Stop and when the worker ends on its own, and it is the only place
		/// that unlocks the GUI again.
		/// </summary>
		private void Refresher_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			// measurement has stopped for some reason
			this.SetBusyState(false);
			this.Measurement.StopMeasure();
		}

		private IViewerElement ViewerCreator(ViewerType type)
		{
			ValueViewerBase viewer;
			switch (type)
			{
				case ViewerType.ViewerProgressVertical:
					viewer = new ViewerProgressVertical();
					break;
				case ViewerType.ViewerProgressHorizontal:
					viewer = new ValueViewerProgress();
					break;
				// Any other viewer type falls back to the plain value display.
				default:
					viewer = new ValueViewer();
					break;
			}
			// Top/Left alignment keeps the viewer at the grid's top-left corner instead of
			// stretching or centering in the single cell.
			viewer.VerticalAlignment = System.Windows.VerticalAlignment.Top;
			viewer.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
			viewer.DestroyHandler += viewer_OnDestroyHandler;
			viewer.MouseDoubleClick += viewer_OnMouseDoubleClick;
			viewer.MouseDown += viewer_OnMouseDown;

			maingrid.Children.Add(viewer);
			return viewer;
		}

		void viewer_OnMouseDown(object sender, EventArgs e)
		{
			this.MovingElement = (IViewerElement)sender;
			this.MovingElement.Mark(true);
			// This is the press point inside the viewer, subtracted on every move so the viewer
			// doesn't jump. For example, pressed at 10,5 with the mouse at 200,100, the corner
			// goes to 190,95.
			MovingOffset = Mouse.GetPosition((IInputElement)sender);
			// Capture goes to the grid so its MouseMove and MouseUp keep arriving when the cursor
			// leaves the viewer.
			maingrid.CaptureMouse();
		}

		void viewer_OnMouseDoubleClick(object sender, EventArgs e)
		{
			var node = ((IViewerElement)sender).ViewNode;
			if (node != null)
			{
				var frm = new ViewersSetting(Measurement, node);
				frm.ShowDialog();
			}
		}

		void viewer_OnDestroyHandler(object sender, EventArgs e)
		{
			maingrid.Children.Remove((UIElement)sender);
		}

		private void maingrid_MouseMove(object sender, MouseEventArgs e)
		{
			if (this.MovingElement != null)
			{
				Point pt = Mouse.GetPosition(maingrid);
				pt.Offset(-MovingOffset.X, -MovingOffset.Y);
				// Positions are whole pixels, and the fraction is truncated.
				this.MovingElement.PositionTop = (int)pt.Y;
				this.MovingElement.PositionLeft = (int)pt.X;
			}
			if (movingImage)
			{
				Point pt = Mouse.GetPosition(maingrid);
				pt.Offset(-MovingOffset.X, -MovingOffset.Y);
				iBackground.Margin = new Thickness(pt.X, pt.Y, 0, 0);
			}
		}

		private void maingrid_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if (MovingElement != null)
			{
				// The position is committed once, on release.
				this.MovingElement.SavePosition();
				maingrid.ReleaseMouseCapture();
				this.MovingElement.Mark(false);
				MovingElement = null;
			}
			if (movingImage)
			{
				movingImage = false;
				// Only here does the dragged offset reach Measurement, and with it the saved file.
				Measurement.BackgroundTop = (int)iBackground.Margin.Top;
				Measurement.BackgroundLeft = (int)iBackground.Margin.Left;
				maingrid.ReleaseMouseCapture();
			}
		}

		private void iBackground_MouseDown(object sender, MouseButtonEventArgs e)
		{
			movingImage = true;
			MovingOffset = Mouse.GetPosition((IInputElement)sender);
			maingrid.CaptureMouse();
		}

		private void btnStart_Click(object sender, RoutedEventArgs e)
		{
			// RunWorkerAsync throws if the worker is already running, and SetBusyState disables
			// Start to prevent that.
			this.Refresher.RunWorkerAsync();
			this.SetBusyState(true);
		}

		private void btnStop_Click(object sender, RoutedEventArgs e)
		{
			// This only requests cancellation. The buttons are restored in
			// Refresher_RunWorkerCompleted.
			this.Refresher.CancelAsync();
		}

		#region Windows
		private void bBus_Click(object sender, RoutedEventArgs e)
		{
			var frm = new BusSettings(Measurement);
			frm.ShowDialog();
		}

		private void rbBusNew_Click(object sender, RoutedEventArgs e)
		{
			var frm = new BusSettings(Measurement, true);
			frm.ShowDialog();
		}

		private void btnNodes_Click(object sender, RoutedEventArgs e)
		{
			var frm = new NodeList(Measurement);
			frm.ShowDialog();
		}

		private void rbNodesNew_Click(object sender, RoutedEventArgs e)
		{
			var frm = new NodeList(Measurement, true);
			frm.ShowDialog();
		}

		private void btnViews_Click(object sender, RoutedEventArgs e)
		{
			var frm = new ViewersList(Measurement);
			frm.ShowDialog();
		}

		private void rbViewsNew_Click(object sender, RoutedEventArgs e)
		{
			var frm = new ViewersList(Measurement, true);
			frm.ShowDialog();
		}

		/// <summary>
		/// Handles clicking on the help URL at the Help tab
		/// </summary>
		private void Hyperlink_Click(object sender, RoutedEventArgs e)
		{
			System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(((Hyperlink)sender).NavigateUri.ToString()) { UseShellExecute = true });
		}

		/// <summary>
		/// Handles the File->Open Measurement menu and clicking the open icon in the ribbon
		/// </summary>
		private void bOpen_Click(object sender, RoutedEventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Solronor Measure XML file (*.rmx)|*.rmx|All files (*.*)|*.*";
			if (dlg.ShowDialog() == true)
			{
				this.LoadMeasurement(dlg.FileName);
				DradeZa.Properties.Settings.Default.LastFile = dlg.FileName;
			}
		}

		/// <summary>
		/// Handles the File->Save Measurement menu and clicking the save icon in the ribbon
		/// </summary>
		private void bSave_Click(object sender, RoutedEventArgs e)
		{
			if (currentPath != "")
			{
				SaveMeasurement(currentPath);
				DradeZa.Properties.Settings.Default.LastFile = currentPath;
			}
			else
			{
				bSaveAs_Click(sender, e);
			}

		}

		/// <summary>
		/// Handles the File->New Measurement menu and clicking the new icon in the ribbon
		/// </summary>
		private void bNew_Click(object sender, RoutedEventArgs e)
		{
			CreateMeasurement();
		}

		/// <summary>
		/// Handles the clicking to the Tools->Settings button
		/// </summary>
		private void bSettings_Click(object sender, RoutedEventArgs e)
		{
			var frm = new Settings(this.Measurement);
			if (frm.ShowDialog().Value)
				// data might have been altered
			{
				// refresh background image
				iBackground.Source = Measurement.Background;
				iBackground.Margin = new Thickness(Measurement.BackgroundLeft, Measurement.BackgroundTop, 0, 0);
			}
		}

		/// <summary>
		/// Handles the File->Save Measurement as menu a clicking the save icon in the ribbon
		/// </summary>
		private void bSaveAs_Click(object sender, RoutedEventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			// The dialog starts at the last used file.
			dlg.FileName = DradeZa.Properties.Settings.Default.LastFile;
			dlg.Filter = "Solronor Measure XML file (*.rmx)|*.rmx|All files (*.*)|*.*";
			if (dlg.ShowDialog() == true)
			{
				SaveMeasurement(dlg.FileName);
				DradeZa.Properties.Settings.Default.LastFile = dlg.FileName;
			}
		}

		/// <summary>
		/// Handles clicking on the Help->About menu ans shows program version and product information
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void rmAbout_Click(object sender, RoutedEventArgs e)
		{
			Assembly asm = Assembly.GetExecutingAssembly();
			string ver = asm.GetName().Version.ToString();
			MessageBox.Show(string.Format("DradeZa je aplikací pro prezentaci výstupu převodníků firmy Solronor na sběrnici Modbus\r\n\r\n(c) 2015 Solronor s.r.o.\r\nVerze aplikace {0}", ver), "O aplikaci", MessageBoxButton.OK, MessageBoxImage.Information);
		}

		/// <summary>
		/// Handles clicking on the File->Exit menu and closes the program
		/// </summary>
		private void rmExit_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void rbHelp_Click(object sender, RoutedEventArgs e)
		{
			Help frm = new Help();
			frm.Show();
		}
		#endregion

	}
}
