/*
 * Runs a measurement on a BackgroundWorker thread. After raising OnStart, it opens the buses and
 * starts logging, then refreshes all nodes every RefreshTime milliseconds until cancellation is
 * requested.
 */
using System;
using System.Threading;
using Solronor.Devices;
using System.ComponentModel;

using Solronor.MeasureControl;

namespace Solronor.MeasureControl
{
    public class MeasureRefresher: BackgroundWorker
    {

        protected MeasureControl Measurement = null;

        public event EventHandler OnStart;



        public MeasureRefresher(MeasureControl measure)
        {
            WorkerSupportsCancellation = true;
            Measurement = measure;
        }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            if (OnStart != null)
                OnStart(this, new EventArgs());
            Measurement.StartBuses();
            Measurement.StartLog();
            while (!CancellationPending)
            {
                Console.WriteLine("Refresh");
                Measurement.Refresh();
                // Cancellation is noticed only after the sleep, so stopping can take up to
                // RefreshTime milliseconds. Logging is not stopped here.
                System.Threading.Thread.Sleep(Measurement.RefreshTime);
            }
            e.Cancel = true;
            base.OnDoWork(e);
            Console.WriteLine("Cancel");
        }

    }
}
