/*
 * Drives the bus both directly and through nodes. The inputs are raw requests to the device
 * program, hand-written replies on private pseudo-terminal pairs, and full refreshes. The tests
 * check that each device exception code, a bad checksum and silence become the matching exception
 * or display error, and that triggers and device descriptions follow the device.
 */
using System;
using System.IO.Ports;
using Solronor.BusController;
using Solronor.Devices;
using Xunit;

namespace DradeZa.Tests
{
    public class ModbusTests : BusTestBase
    {
        public ModbusTests(BusFixture fixture) : base(fixture) { }

        /// <summary>
        /// Function 0x05 gets exception 0x01, an unmapped start register gets 0x02, a count of 0
        /// gets 0x03 and a "fault" value gets 0x04. Address 0x22 gets no reply at all.
        /// </summary>
        [Theory]
        [InlineData("", new byte[] { 1, 0x05, 0, 1, 0, 1 }, typeof(UnknownFunctionException))]
        [InlineData("", new byte[] { 1, 0x03, 0x20, 0, 0, 1 }, typeof(BadRegisterCountException))]
        [InlineData("", new byte[] { 1, 0x03, 0, 1, 0, 0 }, typeof(CommandException))]
        [InlineData("01 0001 fault", new byte[] { 1, 0x03, 0, 1, 0, 1 }, typeof(InputOutOfRangeException))]
        [InlineData("", new byte[] { 0x22, 0x11 }, typeof(ReadException))]
        public void DeviceErrorsAndSilenceBecomeTypedExceptions(string mapLine, byte[] request, Type expected)
        {
            Fixture.WriteMap(Fixture.Sample + mapLine + "\n");
            var bus = OpenBus();
            bus.SendBytes(request);
            // ThrowsAny accepts any ReadException subclass and IsType then demands the exact type,
            // so the silent case passes only as a plain ReadException.
            Assert.IsType(expected, Assert.ThrowsAny<ReadException>(() => bus.RecieveBytes()));
        }

        [Fact]
        public void ReplyWithAWrongChecksumIsACrcError()
        {
            // This pair has nothing on its device end, so the test writes the reply itself.
            var bus = OpenBus(Fixture.PtyPair("crc", out var deviceEnd));
            using (var device = new SerialPort(deviceEnd))
            {
                device.Open();
                device.Write(new byte[] { 1, 0x03, 2, 0, 1, 0x12, 0x34 }, 0, 7);
                Assert.Throws<CRCException>(() => bus.RecieveBytes());
            }
        }

        [Theory]
        [InlineData(new byte[] { 1, 0x01, 1, 5, 0x91, 0x8B })]
        [InlineData(new byte[] { 1, 0x06, 0, 1, 0, 3, 0x98, 0x0B })]
        public void RepliesToOtherFunctionsAreReadWhole(byte[] reply)
        {
            // The function number goes into the pair's name, so each case gets fresh ports.
            var bus = OpenBus(Fixture.PtyPair("reply" + reply[1], out var deviceEnd));
            using (var device = new SerialPort(deviceEnd))
            {
                device.Open();
                device.Write(reply, 0, reply.Length);
                // RecieveBytes returns the frame without its last two bytes, the CRC.
                Assert.Equal(reply[..^2], bus.RecieveBytes());
            }
        }

        [Fact]
        public void PortSettingsAreLockedWhileOpen()
        {
            var bus = OpenBus();
            Assert.Throws<OpenBusException>(() => bus.BaudRate = 19200);
        }
    }

    public class NodeTests : BusTestBase
    {
        public NodeTests(BusFixture fixture) : base(fixture) { }

        /// <summary>
        /// A "fault" in register 0001 gives exception 0x04 on channel 0. Removing register 0003
        /// gives 0x02 on channel 1.
        /// </summary>
        [Theory]
        [InlineData("01 0001 0000", "01 0001 fault", 0, ValueErrors.InputOutOfRange)]
        [InlineData("01 0003 FFFF", "", 1, ValueErrors.BadRegisterCount)]
        public void DeviceErrorsReachTheDisplayAsTheirCodes(string mapLine, string changedTo, byte channel, ValueErrors expected)
        {
            AddNode(AddDevice(), channel);
            Measurement.StartBuses();
            // Replace only works where the sample holds exactly that line. StartBuses has already
            // identified the device against the unchanged map.
            Fixture.WriteMap(Fixture.Sample.Replace(mapLine, changedTo));

            Measurement.Refresh();

            Assert.Equal((0m, expected), Viewers[0].Last);
        }

        [Fact]
        public void NodeWithoutAReadyDeviceReportsItsError()
        {
            AddNode(AddDevice(), 0);
            AddNode(null, 0);

            Measurement.Refresh();

            // Without StartBuses the device was never identified. The node with no device reports
            // UnknownError.
            Assert.Equal((0m, ValueErrors.Identify), Viewers[0].Last);
            Assert.Equal((0m, ValueErrors.UnknownError), Viewers[1].Last);
        }

        [Fact]
        public void DescriptionComesFromTheDefinitionsFile()
        {
            var shipped = System.IO.File.ReadAllText(DeviceIdentificator.DefinicePath);
            try
            {
                // DefinicePath is shared, so the shipped file is restored in finally even when an
                // assertion fails.
                System.IO.File.WriteAllText(DeviceIdentificator.DefinicePath, "<definice>"
                    + "<Pristroj typ=\"0A\" verze=\"03\" value=\"Teploměr\"><Parametr name=\"rozsah\">0-100</Parametr></Pristroj>"
                    + "<Linear a0x00=\"0000\" a0x20=\"0000\" nazev=\"Pt100\" /></definice>");
                var device = AddDevice();
                Measurement.StartBuses();
                Assert.Equal("Teploměr - Pt100", device.Description);

                // The override replaces the identification word, so when StartBuses identifies
                // again it matches no entry and both parts fall back.
                Fixture.WriteMap(Fixture.Sample + "01 id 0B01\n");
                Measurement.StartBuses();
                Assert.Equal("Přístroj SOLRONOR - Neznámá linearizace", device.Description);
            }
            finally
            {
                System.IO.File.WriteAllText(DeviceIdentificator.DefinicePath, shipped);
            }
        }

        class CountingTrigger : TriggerBase
        {
            public int Actions;
            public override void DoAction() => Actions++;
        }

        [Fact]
        public void TriggerActsOnGoodValuesOnly()
        {
            var node = AddNode(AddDevice(), 0);
            var trigger = new CountingTrigger();
            node.OnValueChange += trigger.ValueChangedDelegate;
            Measurement.StartBuses();

            Measurement.Refresh();
            Assert.Equal(1, trigger.Actions);

            Fixture.WriteMap(Fixture.Sample + "01 0001 fault\n");
            Measurement.Refresh();
            Assert.Equal(1, trigger.Actions);

            Fixture.WriteMap(Fixture.Sample);
            // With no condition the trigger does not act either, even on a good value.
            trigger.condition = null;
            Measurement.Refresh();
            Assert.Equal(1, trigger.Actions);
        }
    }
}
