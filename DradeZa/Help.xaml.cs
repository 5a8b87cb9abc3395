/*
 * Code-behind for a help window whose only behaviour is a button handler that closes it.
 */
using System.Windows;
using System.Windows.Controls;

namespace DradeZa
{
    /// <summary>
    /// Interaction logic for Help.xaml
    /// </summary>
    public partial class Help : Window
    {
        public Help()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
