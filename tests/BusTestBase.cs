/*
 * Gives each bus test a fresh measurement whose displays are TestViewer objects, made through the
 * same factory path the program's windows use. Helpers add a bus with one device, a node with its
 * display, or a bare open bus. Dispose stops logging, destroys the measurement and closes the bare
 * buses. TestViewer records every value and error its node reports, so a test can check the last
 * one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Solronor.BusController;
using Solronor.Devices;
using Solronor.MeasureControl;
using Xunit;

namespace DradeZa.Tests
{
    /// <summary>
    /// Joins the parts as the main window and its setting windows do: a new measurement is
    /// validated with a display factory, then buses, devices, nodes and displays are added.
    /// </summary>
    [Collection("bus")]
    public abstract class BusTestBase : IDisposable
    {
        protected readonly BusFixture Fixture;
        protected readonly List<TestViewer> Viewers = new List<TestViewer>();
        protected readonly List<ViewerType> ViewerTypes = new List<ViewerType>();
        protected MeasureControl Measurement = new MeasureControl();
        readonly List<Modbus> buses = new List<Modbus>();

        protected BusTestBase(BusFixture fixture)
        {
            Fixture = fixture;
            // The fixture is shared by the whole "bus" collection and tests rewrite its map, so
            // each test starts again from the sample map.
            fixture.WriteMap(fixture.Sample);
            // Validate receives Factory, so every display added later becomes a TestViewer, and
            // Viewers[i] matches the i-th AddNode call.
            Measurement.Validate(Factory);
        }

        /// <summary>Stands in for MainWindow.ViewerCreator.</summary>
        protected IViewerElement Factory(ViewerType type)
        {
            var viewer = new TestViewer();
            Viewers.Add(viewer);
            ViewerTypes.Add(type);
            return viewer;
        }

        protected ModbusDevice AddDevice(string port = null)
        {
            // Each call adds a Modbus bus of its own, so two devices never share a bus object,
            // even on the same port.
            Measurement.AddBus(new Modbus(port ?? Fixture.BusPort));
            var device = new ModbusDevice();
            Measurement.Buses.Last().AddDevice(device);
            return device;
        }

        protected MeasureNode AddNode(GenericDeviceBase device, byte channel, decimal koeficient = 1, decimal constant = 0)
        {
            // Node names run T0, T1 and so on from the current node count, and the log test
            // matches on T0.
            var node = new MeasureNode { Name = "T" + Measurement.Nodes.Count, Device = device, Channel = channel, koeficient = koeficient, constant = constant };
            Measurement.Nodes.Add(node);
            Measurement.AddViewer(new ViewNode { NodeID = node.ID, MaximalValue = 1000 });
            return node;
        }

        protected Modbus OpenBus(string port = null)
        {
            var bus = new Modbus(port ?? Fixture.BusPort);
            // Buses opened here are not in the measurement, so Dispose closes them itself.
            buses.Add(bus);
            bus.Open();
            return bus;
        }

        public void Dispose()
        {
            Measurement.StopLog();
            Measurement.Destroy();
            foreach (var bus in buses)
                bus.Close();
        }
    }

    /// <summary>
    /// Stands in for the WPF displays: records what its node reports.
    /// </summary>
    public class TestViewer : IViewerElement
    {
        /// <summary>
        /// The queue is concurrent because the refresher reports values from its worker thread
        /// while the test reads them.
        /// </summary>
        public readonly ConcurrentQueue<(decimal Value, ValueErrors Error)> Values = new ConcurrentQueue<(decimal, ValueErrors)>();
        public MeasureNode Node;
        public bool Destroyed;

        /// <summary>
        /// Enumerable.Last throws on an empty queue, so the node must have reported before a test
        /// reads this.
        /// </summary>
        public (decimal Value, ValueErrors Error) Last => Values.Last();

        public void SetNode(MeasureNode node, ViewNode viewNode)
        {
            // Subscribes once, as ValueViewerBase does.
            if (Node == null)
                node.OnValueChange += (n, value, error) =>
                {
                    NodeValue = error == ValueErrors.None ? value.ToString() : error.ToString();
                    Values.Enqueue((value, error));
                };
            Node = node;
            ViewNode = viewNode;
        }

        public decimal MinimalValue { get; set; }
        public decimal MaximalValue { get; set; }
        public int PositionTop { get; set; }
        public int PositionLeft { get; set; }
        public string NodeName => Node.Name;
        public string NodeDescription => Node.Device.Name;
        public string NodeValue { get; private set; }
        public ViewNode ViewNode { get; private set; }
        public void OnDestroy() => Destroyed = true;
        public void SavePosition() { }
        public void Mark(bool value) { }
#pragma warning disable 67
        public event EventHandler MouseDoubleClick;
        public event EventHandler MouseDown;
        public event EventHandler DestroyHandler;
#pragma warning restore 67
    }
}
