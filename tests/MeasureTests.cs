/*
 * Runs the measurement against the Modbus device program on the shared bus port and checks what
 * the TestViewer displays and the log file receive. The cases are corrected values after a
 * refresh, the background refresher up to its cancellation, one log line per tick until logging
 * stops, removal of a bus together with what hangs on it, and the lower limit of RefreshTime.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Solronor.Devices;
using Solronor.MeasureControl;
using Xunit;

namespace DradeZa.Tests
{
    public class MeasureTests : BusTestBase
    {
        public MeasureTests(BusFixture fixture) : base(fixture) { }

        [Fact]
        public void RefreshBringsCorrectedValuesOfBothChannels()
        {
            var device = AddDevice();
            AddNode(device, 0);
            AddNode(device, 1);
            // Coefficient 2 and constant -1 turn the 123.45 of channel 0 into 123.45 × 2 − 1 =
            // 245.9.
            AddNode(device, 0, 2, -1);

            Measurement.StartBuses();
            Measurement.Refresh();

            Assert.Equal((123.45m, ValueErrors.None), Viewers[0].Last);
            Assert.Equal((-6.78m, ValueErrors.None), Viewers[1].Last);
            Assert.Equal((245.9m, ValueErrors.None), Viewers[2].Last);

            // The appended line overrides register 0002 of address 01, because a later map line
            // wins and the map is read again for each request. The next refresh shows 150 on
            // channel 0.
            Fixture.WriteMap(Fixture.Sample + "01 0002 3A98\n");
            Measurement.Refresh();
            Assert.Equal((150m, ValueErrors.None), Viewers[0].Last);
        }

        [Fact]
        public void RefresherDeliversValuesUntilCancelledThenStopIsShown()
        {
            AddNode(AddDevice(), 0);
            Measurement.RefreshTime = 100;
            var refresher = new MeasureRefresher(Measurement);
            var completed = new ManualResetEventSlim();
            var cancelled = false;
            refresher.RunWorkerCompleted += (sender, e) => { cancelled = e.Cancelled; completed.Set(); };

            refresher.RunWorkerAsync();
            // The test waits for at least two good readings, so the refresher has gone round more
            // than once before it is cancelled.
            Assert.True(SpinWait.SpinUntil(() => Viewers[0].Values.Count(v => v.Value == 123.45m) >= 2, 10000));
            refresher.CancelAsync();
            Assert.True(completed.Wait(5000));
            Assert.True(cancelled);

            Measurement.StopMeasure();
            Assert.Equal((0m, ValueErrors.Stop), Viewers[0].Last);
        }

        [Fact]
        public void RunningLogAppendsALinePerTickUntilStopped()
        {
            AddNode(AddDevice(), 0);
            Measurement.StartBuses();
            Measurement.Refresh();
            var log = Path.Combine(Fixture.Folder, "log.csv");
            Measurement.LogFile = log;
            Measurement.Frequency = 1;

            Measurement.StartLog();
            Assert.True(SpinWait.SpinUntil(() => Lines(log).Length >= 2, 5000));
            Measurement.StopLog();
            var written = Lines(log).Length;
            // The wait outlasts one tick at Frequency 1, so an unchanged line count shows that
            // logging really stopped.
            Thread.Sleep(1500);

            Assert.Equal(written, Lines(log).Length);
            // The value's decimal separator may be a dot or a comma.
            Assert.Matches("^[^;]+;T0;123[.,]45;$", Lines(log)[0]);
        }

        static string[] Lines(string path)
        {
            if (!File.Exists(path))
                return new string[0];
            // The file is opened with FileShare.ReadWrite so reading does not fail while the log
            // is still open for writing.
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd().Split('\n', System.StringSplitOptions.RemoveEmptyEntries).Select(l => l.TrimEnd('\r')).ToArray();
        }

        [Fact]
        public void RemovingABusTakesItsDevicesNodesAndDisplaysOnly()
        {
            var device = AddDevice();
            AddNode(device, 0);
            AddNode(device, 1);
            // The second device sits on its own bus at /dev/null, and that bus must survive the
            // removal.
            var other = AddNode(AddDevice("/dev/null"), 0);

            Measurement.RemoveBusControler(Measurement.Buses[0]);

            Assert.Single(Measurement.Buses);
            Assert.Equal(new[] { other }, Measurement.Nodes);
            Assert.Equal(other.ID, Assert.Single(Measurement.Viewers).NodeID);
            Assert.Equal(new[] { true, true, false }, Viewers.Select(v => v.Destroyed));
        }

        [Fact]
        public void RefreshTimeIsAtLeast100()
        {
            Measurement.RefreshTime = 20;
            Assert.Equal(100, Measurement.RefreshTime);
        }
    }
}
