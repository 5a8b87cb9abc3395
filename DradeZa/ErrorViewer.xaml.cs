/*
 * Overlay that lists recent error messages and fades itself out. AddException shows the control,
 * appends a label and restarts a one-shot timer. When the timer fires on a worker thread,
 * TimerAction fades the opacity, then hides the control and clears the labels. The shared
 * stopTimer flag lets a new message cancel a fade that is in progress.
 */
using System;
using System.Windows.Controls;
using System.Threading;
using System.Windows;

namespace DradeZa
{
    /// <summary>
    /// Interaction logic for ErrorViewer.xaml
    /// </summary>
    public partial class ErrorViewer : UserControl
    {
        private const uint TimerInterval = 3000;
        private System.Threading.Timer timer;
        private bool stopTimer;
        private void TimerAction(System.Object sender)
        {
            stopTimer = false;
            
            // Disables the timer so it cannot fire again until AddException rearms it.
            timer.Change(System.Threading.Timeout.Infinite,TimerInterval);

            // Twenty steps of 0.05 every 100 ms give a fade of about two seconds, starting 3000 ms
            // after the last message.
            for (double i = 1; i > 0 && !stopTimer; i-=0.05){
                Dispatcher.BeginInvoke(new Action(() => this.Opacity = i));
                Thread.Sleep(100);    
            }
            if (stopTimer)
            {
                Dispatcher.BeginInvoke(new Action(() => this.Opacity = 1));
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(() => { this.Visibility = Visibility.Hidden; Panel.Children.Clear(); }));
            }
        }
        private AutoResetEvent autoEvent = new AutoResetEvent(false);
        public ErrorViewer()
        {
            InitializeComponent();
            this.Visibility = Visibility.Hidden;
            timer = new System.Threading.Timer(TimerAction, autoEvent, System.Threading.Timeout.Infinite, TimerInterval);
        }

        public void AddException(System.Exception e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Opacity = 1;
                stopTimer = true;
                this.Visibility = Visibility.Visible;
                timer.Change(TimerInterval, 0);
                string message = e.Message;
                Label l = new Label();
                l.Content = message;
                Panel.Children.Add(l);
                // Keeps only the four newest messages.
                while (Panel.Children.Count > 4)
                {
                    Panel.Children.RemoveAt(0);
                }
            }));
        }
    }
}
