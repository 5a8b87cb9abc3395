/*
 * Holds a measurement setup: buses with their devices, measure nodes, viewer nodes and a
 * background image stored as PNG bytes for XML. Validate gives nodes the current device set and
 * gives viewers the node lookup and view callback. StartBuses opens buses and initialises devices,
 * and Refresh updates each node. While logging runs, a timer appends one CSV line of viewer data
 * per tick. Removal cascades from bus to devices to nodes to viewers, and exceptions are passed to
 * the ExceptionHandler event instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using Solronor.BusController;
using Solronor.Devices;

namespace Solronor.MeasureControl
{
    public delegate void ExceptionHandlerDelegate(Exception e);

    public class MeasureControl
    {
        public List<BusControl> Buses = new List<BusControl>();
        public List<MeasureNode> Nodes = new List<MeasureNode>();
        public List<ViewNode> Viewers = new List<ViewNode>();

        /// <summary>
        /// Milliseconds slept between refresh passes.
        /// </summary>
        private int refreshtime = 1000;

        [XmlIgnore]
        public BitmapSource Background;

        public int BackgroundLeft { get; set; }
        public int BackgroundTop { get; set; }

        /// <summary>
        /// An absent image is written as an empty array, and the setter ignores null or empty
        /// input, so Background then stays null.
        /// </summary>
        [XmlElement("BackgroundImage")]
        public byte[] BackgrounImageConverter
        {
            get
            {
                if (Background == null)
                    return new byte[0];
                MemoryStream vystup = new MemoryStream();
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(Background));
                encoder.Save(vystup);
                return vystup.ToArray();
            }
            set
            {
                if (value == null || value.Length == 0)
                    return;
                MemoryStream vs = new MemoryStream(value);
                PngBitmapDecoder pbd = new PngBitmapDecoder(vs, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);
                Background = pbd.Frames[0];
            }
        }

        private string logfile = "";
        /// <summary>
        /// Seconds between log lines; zero disables the log timer.
        /// </summary>
        private int frequency = 0;
        private Timer tmr = null;
        StreamWriter wr;

        public int Frequency
        {
            get { return frequency; }
            set 
            {
                frequency = value;
                LogChanged();
            }
        }

        /// <summary>
        /// Rebuilds the timer whenever Frequency or LogFile changes. The old timer is stopped and
        /// dropped, and a new one exists only when both are set; for example, Frequency 5 gives a
        /// 5000 ms interval. It starts at once only if logging already runs, otherwise StartLog
        /// starts it.
        /// </summary>
        private void LogChanged()
        {
            try
            {
                if (tmr != null)
                {
                    tmr.Stop();
                }
                if (Frequency == 0 || logfile == "")
                {
                    tmr = null;
                    return;
                }
                tmr = new Timer(1000 * Frequency);
                tmr.Elapsed += new ElapsedEventHandler(tmr_Elapsed);
                if (MeasureRun) tmr.Start(); else tmr.Stop();
            }
            catch (Exception ex)
            {
                CatchException(ex);
            }
        }

        void tmr_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Skips writing when logging is not running.
            if (!MeasureRun) return;
            try
            {
                // The file is opened in append mode and closed on every tick. Each tick adds one
                // line: the timestamp, then each viewer's CSVData, with every field followed by a
                // semicolon.
                wr = new System.IO.StreamWriter(LogFile, true);
                StringBuilder vystup = new StringBuilder();
                vystup.Append(DateTime.Now.ToString());
                vystup.Append(";");
                // Viewers are added and removed on the UI thread, so the list is locked while read.
                lock (Viewers)
                    foreach (ViewNode vn in Viewers)
                    {
                        vystup.Append(vn.CSVData());
                        vystup.Append(";");
                    }
                wr.WriteLine(vystup.ToString());
                wr.Close();
            }
            catch (Exception ex)
            {
                CatchException(ex);
                if (wr != null) wr.Close();
            }
        }

        public string LogFile { get { return logfile; } set { logfile = value; LogChanged(); } }
        public int RefreshTime {
            get { return refreshtime; }
            set 
            {
                refreshtime = value;
                // Values below the minimum are raised to it; for example, 20 becomes 100.
                if (value < MinimalRefreshTime) refreshtime = MinimalRefreshTime;
            }
        }

        public event ExceptionHandlerDelegate ExceptionHandler;

        /// <summary>
        /// With no subscriber, the exception is silently dropped.
        /// </summary>
        private void CatchException(Exception e)
        {
            if (ExceptionHandler != null) ExceptionHandler(e);
        }

        public const int MinimalRefreshTime = 100;

        public MeasureControl()
        {
        }

        /// <summary>
        /// Gives every node the devices of all buses and wires each viewer to GetNode and the view
        /// callback. The callback is also stored so AddViewer can pass it on; viewers added before
        /// any Validate get a null callback.
        /// </summary>
        public void Validate(GetViewerElementDelegate GetView)
        {
            Nodes.ForEach(b => b.SetDevices(GetDevices()));
            
            GetViewAction = GetView;
            foreach (ViewNode n in Viewers)
            {
                n.GetNodeCallback = new GetNodeByIDDelegate(GetNode);
                n.GetViewerCallback = GetView;
            }
        }

        public IEnumerable<BusControl> GetBusControllers()
        {
            foreach (BusControl bus in Buses)
            {
                yield return bus;
            }
        }

        /// <summary>
        /// Lazily yields devices in bus order, so it reflects the lists at the time it is
        /// enumerated.
        /// </summary>
        public IEnumerable<GenericDeviceBase> GetDevices()
        {
            foreach (BusControl bus in Buses)
            {
                foreach (GenericDeviceBase dev in bus.DevicesList)
                {
                    yield return dev;
                }
            }
        }

        /// <summary>
        /// Throws if no node has the ID; if several share it, the earliest in Nodes is returned.
        /// </summary>
        private MeasureNode GetNode(string ID)
        {
            return Nodes.Where(n => n.ID == ID).First();
        }

        public void Refresh()
        {
            foreach (MeasureNode n in Nodes)
            {
                try
                {
                    n.RefreshValue();
                }
                catch (Exception ex)
                {
                    CatchException(ex);
                }
            }
        }

        /// <summary>
        /// Opens every bus that is not yet open, then initialises every device. A failure in one
        /// bus or device is reported, and the rest still proceed.
        /// </summary>
        public void StartBuses()
        {
            foreach (BusControl control in Buses)
            {
                if (!control.Bus.isOpen)
                {
                    try
                    {
                        control.Bus.Open();
                    }
                    catch (Exception ex)
                    {
                        CatchException(ex);
                    }
                }
            }
            foreach (GenericDeviceBase dev in GetDevices())
            {
                try
                {
                    dev.Init();
                }
                catch (Exception ex)
                {
                    CatchException(ex);
                }
            }
        }

        /// <summary>
        /// Start writing to file
        /// </summary>
        public void StartLog()
        {
            // If no timer exists yet, only the flag is set; a timer created later by LogChanged
            // then starts at once.
            MeasureRun = true;
            if (tmr != null)
            {
                tmr.Start();
            }
        }

        /// <summary>
        /// Stop writing to file
        /// </summary>
        public void StopLog()
        {
            MeasureRun = false;
            if (tmr != null)
            {
                tmr.Stop();
            }    
        }

        [XmlIgnore]
        bool MeasureRun = false;

        /// <summary>
        /// Stops every node and then the log timer.
        /// </summary>
        public void StopMeasure()
        {
            Nodes.ForEach(b => b.Stop());
            StopLog();
        }


        private GetViewerElementDelegate GetViewAction;
        public void AddViewer(ViewNode viewer)
        {
            viewer.GetNodeCallback = new GetNodeByIDDelegate(GetNode);
            viewer.GetViewerCallback = GetViewAction;
            lock (Viewers) Viewers.Add(viewer);
        }

        public void AddBus(BusControllerBase bus)
        {
            BusControl busp = new BusControl();
            busp.Bus = bus;
            Buses.Add(busp);
        }

        /// <summary>
        /// Works on a copy because RemoveBusControler removes entries from Buses.
        /// </summary>
        public void Destroy()
        {
            List<BusControl> busy = new List<BusControl>(Buses);
            busy.ForEach(b => RemoveBusControler(b));
        }

        /// <summary>
        /// Closes the bus first. Each device is then removed through a copy of the device list,
        /// because RemoveDevice changes the original, and that removal also drops the device's
        /// nodes and viewers.
        /// </summary>
        public void RemoveBusControler(BusControl control)
        {
            control.Bus.Close();
            List<GenericDeviceBase> deviceslist = new List<GenericDeviceBase>();
            deviceslist.AddRange(control.DevicesList);
            deviceslist.ForEach(d => RemoveDevice(control, d));
            Buses.Remove(control);
        }

        public void RemoveDevice(BusControl control, GenericDeviceBase d)
        {

            // Nodes are matched by DeviceID and copied into a list before removal, since
            // RemoveNode changes Nodes.
            List<MeasureNode> nd = new List<MeasureNode>(Nodes.Where(n => n.DeviceID == d.ID));
            nd.ForEach(n => RemoveNode(n));
            control.DevicesList.Remove(d);
        }

        public void RemoveNode(MeasureNode node)
        {
            // Matching viewers are copied first, because RemoveViewer removes them from Viewers.
            List<ViewNode> nodeViewers = new List<ViewNode>(Viewers.Where(b => b.NodeID == node.ID));
            foreach (ViewNode viewer in nodeViewers)
            {
                RemoveViewer(viewer);
            }
            Nodes.Remove(node);
        }

        public void RemoveViewer(ViewNode viewer)
        {
            // The viewer is unmarked and told to delete itself before it leaves the list.
            viewer.Mark(false);
            viewer.Delete();
            lock (Viewers) Viewers.Remove(viewer);
        }

    }
}
