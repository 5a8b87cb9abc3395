/*
 * Modal window for the measurement's general settings: refresh interval, frequency, log file path
 * and background image. The constructor copies the current values from the MeasureControl into the
 * form. The open and target buttons only store the chosen image and path in fields, and nothing
 * reaches the control until OK validates the input and applies it all at once. A separate button
 * replaces the device definition file by downloading it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace DradeZa
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : Window
    {
        private Solronor.MeasureControl.MeasureControl Measurement;
        /// <summary>
        /// Log file path, held here until OK so that cancelling leaves the control's path
        /// unchanged.
        /// </summary>
        private string path = "";
        /// <summary>
        /// Background image picked by bOpen_Click; null means the background is left as it is.
        /// </summary>
        private BitmapSource source;

        public Settings(Solronor.MeasureControl.MeasureControl control)
        {
            InitializeComponent();
            Measurement = control;
            tTime.Text = Measurement.RefreshTime.ToString();
            tFreq.Text = Measurement.Frequency.ToString();
            path = Measurement.LogFile;
            lPath.Content = path;
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            try{
                int time, freq;
                // Both numbers are parsed, and the interval is checked against the control's
                // minimum, before anything is assigned, so invalid input leaves the control
                // unchanged and the window open.
                if (!Int32.TryParse(tTime.Text, out time)){
                    throw new ApplicationException("Chyba při převodu intervalu");
                }
                if (time < Solronor.MeasureControl.MeasureControl.MinimalRefreshTime){
                    throw new ApplicationException("Interval menší než " + Solronor.MeasureControl.MeasureControl.MinimalRefreshTime.ToString());
                }
                
                if (!Int32.TryParse(tFreq.Text, out freq))
                {
                    throw new ApplicationException("Chyba při převodu frekvence");
                }

                // A new background is placed at the top-left corner.
                if (source != null){
                    Measurement.Background = source;
                    Measurement.BackgroundLeft = 0;
                    Measurement.BackgroundTop = 0;
                }
                Measurement.RefreshTime = time;
                Measurement.Frequency = freq;
                Measurement.LogFile = path;
                DialogResult = true;
                Close();
            }
            catch (ApplicationException exc)
            {
                MessageBox.Show(exc.Message, "Nastavení", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
            catch (Exception)
            {
                MessageBox.Show("Nepodařilo se provést nastavení", "Nastavení", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void bOpen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                dialog.Filter = "Obrázky (*.jpg, *.png, *.bmp)|*.jpg;*.png;*.bmp|Všechny soubory (*.*)|*.*";
                if ((bool)dialog.ShowDialog())
                {
                    // The image is loaded from the file's URI; a failure here is reported by the
                    // catch below.
                    source = new BitmapImage(new Uri(dialog.FileName));
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Nepodařilo se načíst tento obrázek", "Změna pozadí", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }

        private void bDownload_Click(object sender, RoutedEventArgs e)
        {
            System.Net.WebClient client = new System.Net.WebClient();
            try
            {
                // Overwrites the definition file at DeviceIdentificator.DefinicePath; only network
                // errors are caught and reported.
                client.DownloadFile(new Uri("http://www.vendor.example/cz/prg/data.xml"), Solronor.Devices.DeviceIdentificator.DefinicePath);
                MessageBox.Show("Definiční soubor byl obnoven", "Aktualizace definičního souboru", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (System.Net.WebException exc)
            {
                MessageBox.Show("Nepodařilo se stáhnout soubor: \r\n" + exc.Message, "Aktualizace definičního souboru", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }

        private void bTarget_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            // Starts from the current path; the new one is kept only in the field until OK.
            dialog.FileName = path;
            dialog.Filter = "CSV soubory (*.csv)|*.csv|Všechny soubory (*.*)|*.*";
            if ((bool)dialog.ShowDialog())
            {
                path = dialog.FileName;
                lPath.Content = path;
            }
        }
    }
}
