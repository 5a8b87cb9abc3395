using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace DradeZa.Tests
{
    [CollectionDefinition("bus")]
    public class BusCollection : ICollectionFixture<BusFixture> { }

    /// <summary>
    /// Runs the Modbus device stand-in on one end of a socat pseudo-terminal pair; BusPort is the
    /// other end, the one the program is given.
    /// </summary>
    public sealed class BusFixture : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("dradeza").FullName;
        public readonly string Sample = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "device.map"));
        public readonly string BusPort;
        readonly List<Process> processes = new List<Process>();

        string MapPath => Path.Combine(Folder, "device.map");

        public BusFixture()
        {
            WriteMap(Sample);
            BusPort = PtyPair("bus", out var devicePort);
            var device = Start("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "ModbusDevice.dll")}\" \"{devicePort}\" \"{MapPath}\"");
            // The stand-in says so once its port is open.
            device.StandardOutput.ReadLine();
        }

        /// <summary>The stand-in reads the map again for every request.</summary>
        public void WriteMap(string text) => File.WriteAllText(MapPath, text);

        public string PtyPair(string name, out string deviceEnd)
        {
            var end = Path.Combine(Folder, name);
            deviceEnd = end + "-device";
            Start("socat", $"pty,raw,echo=0,link={end} pty,raw,echo=0,link={deviceEnd}");
            var waited = Stopwatch.StartNew();
            while (!(File.Exists(end) && File.Exists(deviceEnd)) && waited.ElapsedMilliseconds < 5000)
                Thread.Sleep(20);
            return end;
        }

        Process Start(string program, string arguments)
        {
            var process = Process.Start(new ProcessStartInfo(program, arguments) { RedirectStandardOutput = true });
            processes.Add(process);
            return process;
        }

        public void Dispose()
        {
            foreach (var process in processes)
                process.Kill(true);
            Directory.Delete(Folder, true);
        }
    }
}
