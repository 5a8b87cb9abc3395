// Stand-in for the serial Modbus RTU transducers that the program reads: no device is here.
// It answers Modbus requests on a serial port (one end of a socat pseudo-terminal pair) from a
// register map, which it reads again for every request.
// Usage: ModbusDevice <port> <map file>
using System.Globalization;
using System.IO.Ports;

if (args.Length != 2)
{
    Console.Error.WriteLine("Usage: ModbusDevice <port> <map file>");
    return 1;
}

var port = new SerialPort(args[0]);
port.Open();
Console.WriteLine("Listening on " + args[0]);

while (true)
{
    var reply = Answer(ReadRequest(port), LoadMap(args[1]));
    if (reply != null)
        port.Write(reply, 0, reply.Length);
}

// A request ends at a silent gap on the line.
static byte[] ReadRequest(SerialPort port)
{
    var request = new List<byte>();
    port.ReadTimeout = SerialPort.InfiniteTimeout;
    request.Add((byte)port.ReadByte());
    port.ReadTimeout = 20;
    try
    {
        while (true)
            request.Add((byte)port.ReadByte());
    }
    catch (TimeoutException) { }
    return request.ToArray();
}

// Lines "address register value" in hex; "id" as the register of the 0x11 word, "fault" as a
// value that answers exception 0x04, "#" starts a comment. A later line overrides an earlier one.
static Dictionary<string, string> LoadMap(string path)
{
    var map = new Dictionary<string, string>();
    foreach (var line in File.ReadAllLines(path))
    {
        var words = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length != 3)
            continue;
        var register = words[1].ToLowerInvariant() == "id" ? "id" : Hex(words[1]).ToString("X4");
        map[Hex(words[0]).ToString("X2") + " " + register] = words[2].ToLowerInvariant();
    }
    return map;
}

static ushort Hex(string text)
{
    return ushort.Parse(text, NumberStyles.HexNumber);
}

static byte[] Answer(byte[] request, Dictionary<string, string> map)
{
    if (request.Length < 4 || Crc(request, request.Length - 2) != (request[^2] | request[^1] << 8))
        return null;
    var address = request[0].ToString("X2") + " ";
    if (!map.Keys.Any(k => k.StartsWith(address)))
        return null;

    var function = request[1];
    if (function == 0x11)
        return map.TryGetValue(address + "id", out var id)
            ? Framed(request[0], 0x11, 2, (byte)(Hex(id) >> 8), (byte)Hex(id))
            : Framed(request[0], 0x91, 0x02);
    if (function != 0x03 || request.Length != 8)
        return Framed(request[0], (byte)(function | 0x80), 0x01);

    var start = request[2] << 8 | request[3];
    var count = request[4] << 8 | request[5];
    if (count == 0 || count > 125)
        return Framed(request[0], 0x83, 0x03);

    var data = new List<byte> { request[0], 0x03, (byte)(2 * count) };
    for (var register = start; register < start + count; register++)
    {
        if (!map.TryGetValue(address + register.ToString("X4"), out var value))
            return Framed(request[0], 0x83, 0x02);
        if (value == "fault")
            return Framed(request[0], 0x83, 0x04);
        var word = Hex(value);
        data.Add((byte)(word >> 8));
        data.Add((byte)word);
    }
    return Framed(data.ToArray());
}

// Appends the Modbus CRC, low byte first.
static byte[] Framed(params byte[] data)
{
    var crc = Crc(data, data.Length);
    return data.Append((byte)crc).Append((byte)(crc >> 8)).ToArray();
}

static int Crc(byte[] data, int length)
{
    var crc = 0xFFFF;
    for (var i = 0; i < length; i++)
    {
        crc ^= data[i];
        for (var bit = 0; bit < 8; bit++)
            crc = (crc & 1) != 0 ? crc >> 1 ^ 0xA001 : crc >> 1;
    }
    return crc;
}
