/*
 * Stand-in for the serial temperature/humidity data logger, a device that is not rebuilt here. It
 * answers the logger's serial protocol on the device end of a pseudo-terminal pair (made with
 * socat), from a state kept in memory: every reply is built from that state, every save command
 * changes it, reset clears the records. The state comes from a JSON file named on the command
 * line, or from a test in process.
 *
 *   LoggerDevice.exe <state.json> <device end of the pty pair>
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace LoggerDevice
{
    public class ChannelState
    {
        public byte Type { get; set; }
        public byte Unit { get; set; }
        public short RangeLow { get; set; }
        public short RangeHigh { get; set; }
        public bool Alarm { get; set; }
        public short AlarmLow { get; set; }
        public short AlarmHigh { get; set; }
        public short Adjustment { get; set; }
    }

    public class RecordState
    {
        public DateTime Time { get; set; }
        public List<short> Values { get; set; } = new List<short>();
    }

    /// <summary>
    /// What the logger holds; numbers are kept as the logger sends them (x10 for temperature,
    /// humidity and pressure).
    /// </summary>
    public class LoggerState
    {
        public string Name { get; set; } = "";
        public string Title { get; set; } = "";
        public byte RecordMode { get; set; } = 1;
        public byte Working { get; set; } = 1;
        public byte StartWay { get; set; } = 1;
        public DateTime? TimedStart { get; set; }
        public byte StopWay { get; set; } = 1;
        public DateTime? TimedStop { get; set; }
        public short StopCount { get; set; }
        public byte StopReason { get; set; } = 0xFF;
        public byte Power { get; set; } = 0x01;
        public int Interval { get; set; } = 60;
        public DateTime Clock { get; set; } = DateTime.Now;
        public byte Unit { get; set; } = 0x11;
        public List<ChannelState> Channels { get; set; } = new List<ChannelState>();
        public string Model { get; set; } = "";
        public string SerialNumber { get; set; } = "";
        public byte Version { get; set; } = 10;
        public int Capacity { get; set; }
        public List<RecordState> Records { get; set; } = new List<RecordState>();
    }

    public class DataLogger
    {
        public const int RecordsPerPackage = 8;

        public LoggerState State { get; }

        public DataLogger(LoggerState state)
        {
            State = state;
        }

        public static void Main(string[] args)
        {
            var state = JsonConvert.DeserializeObject<LoggerState>(File.ReadAllText(args[0]));
            Console.WriteLine("Logger answering on " + args[1]);
            new DataLogger(state).Serve(args[1]);
        }

        /// <summary>
        /// Answers the frames that arrive on the port until it is closed.
        /// </summary>
        public void Serve(string portPath)
        {
            using (var port = new FileStream(portPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1))
            {
                var received = new List<byte>();
                var buffer = new byte[4096];
                try
                {
                    int count;
                    while ((count = port.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        received.AddRange(buffer.Take(count));
                        byte[] frame;
                        while ((frame = TakeFrame(received)) != null)
                        {
                            var reply = Handle(frame);
                            if (reply == null)
                                continue;
                            port.Write(reply, 0, reply.Length);
                            port.Flush();
                        }
                    }
                }
                catch (IOException)
                {
                    // the pty pair was closed
                }
            }
        }

        /// <summary>
        /// Takes one whole request (3C, command, length, payload, sum, 3E) off the front.
        /// </summary>
        private static byte[] TakeFrame(List<byte> received)
        {
            var start = received.IndexOf(0x3C);
            if (start < 0)
            {
                received.Clear();
                return null;
            }
            received.RemoveRange(0, start);
            if (received.Count < 5)
                return null;
            var total = 5 + (received[3] << 8 | received[4]);
            if (received.Count < total)
                return null;
            var frame = received.Take(total).ToArray();
            received.RemoveRange(0, total);
            return frame;
        }

        /// <summary>
        /// The reply to one request, or null where the logger stays silent (a wrong sum or tail,
        /// an unknown command).
        /// </summary>
        public byte[] Handle(byte[] frame)
        {
            var sum = (byte)frame.Take(frame.Length - 2).Sum(e => e);
            if (frame[frame.Length - 1] != 0x3E || frame[frame.Length - 2] != sum)
                return null;
            var command = frame[1] << 8 | frame[2];
            var data = frame.Skip(5).Take(frame.Length - 7).ToArray();
            List<byte> payload;
            switch (command)
            {
                case 0x01:
                    payload = BasicInfo();
                    break;
                case 0x02:
                    payload = ChannelInfo(data[0]);
                    break;
                case 0x06:
                    payload = HardwareInfo();
                    break;
                case 0x19:
                    payload = Short((State.Records.Count + RecordsPerPackage - 1) / RecordsPerPackage);
                    break;
                case 0x1A:
                    payload = Package(data[0] << 8 | data[1]);
                    break;
                default:
                    if (!Save(command, data))
                        return null;
                    payload = new List<byte>();
                    break;
            }
            var reply = new List<byte> { 0x28, frame[1], frame[2] };
            reply.AddRange(Short(payload.Count + 2));
            reply.AddRange(payload);
            reply.Add((byte)reply.Sum(e => e));
            reply.Add(0x29);
            return reply.ToArray();
        }

        private bool Save(int command, byte[] data)
        {
            switch (command)
            {
                case 0x11:
                    State.Name = Text(data, 0);
                    State.Title = Text(data, 30);
                    return true;
                case 0x13:
                    State.Clock = Date(data, 0);
                    return true;
                case 0x14:
                    State.StartWay = data[0];
                    State.TimedStart = data[0] == 2 ? Date(data, 1) : (DateTime?)null;
                    return true;
                case 0x15:
                    State.StopWay = data[0];
                    State.TimedStop = data[0] == 2 ? Date(data, 1) : (DateTime?)null;
                    if (data[0] == 4)
                        State.StopCount = (short)(data[1] << 8 | data[2]);
                    return true;
                case 0x16:
                    State.Interval = data[0] << 24 | data[1] << 16 | data[2] << 8 | data[3];
                    return true;
                case 0x1E:
                    State.Records.Clear();
                    return true;
                case 0x1F:
                    for (int i = 0; i * 5 < data.Length && i < State.Channels.Count; i++)
                    {
                        State.Channels[i].Alarm = data[i * 5] != 0;
                        State.Channels[i].AlarmLow = (short)(data[i * 5 + 1] << 8 | data[i * 5 + 2]);
                        State.Channels[i].AlarmHigh = (short)(data[i * 5 + 3] << 8 | data[i * 5 + 4]);
                    }
                    return true;
                case 0x20:
                    State.Power = data[0];
                    return true;
                case 0x21:
                    State.RecordMode = data[0];
                    return true;
                case 0x23:
                    State.Unit = data[0];
                    return true;
                case 0x2F:
                    State.Channels[data[0] - 1].Adjustment = (short)(data[1] << 8 | data[2]);
                    return true;
                default:
                    return false;
            }
        }

        private List<byte> BasicInfo()
        {
            var info = new List<byte>();
            info.AddRange(Padded(State.Name, 30));
            info.AddRange(Padded(State.Title, 30));
            info.AddRange(new byte[] { 0x01, 0x55, 0x01, State.RecordMode, State.Working, State.StartWay, State.StopWay, State.StopReason, State.Power });
            info.AddRange(Int(State.Interval));
            info.Add(0);
            info.Add((byte)((1 << State.Channels.Count) - 1));
            info.AddRange(DateBytes(State.Records.FirstOrDefault()?.Time));
            info.AddRange(DateBytes(State.TimedStart));
            info.AddRange(DateBytes(State.TimedStop));
            info.AddRange(Short(0));
            info.AddRange(Short(0));
            info.AddRange(Short(State.StopCount));
            info.AddRange(Int(State.Records.Count));
            info.AddRange(new byte[] { 0x00, 30, State.Unit });
            return info;
        }

        private List<byte> ChannelInfo(int channel)
        {
            var state = State.Channels[channel - 1];
            var info = new List<byte> { (byte)channel, state.Type, state.Unit, 2, 0 };
            info.AddRange(Short(state.RangeLow));
            info.AddRange(Short(state.RangeHigh));
            info.AddRange(new byte[] { 0, 0, 0, 0, (byte)(state.Alarm ? 1 : 0), 0 });
            info.AddRange(Short(state.AlarmLow));
            info.AddRange(Short(state.AlarmHigh));
            return info;
        }

        private List<byte> HardwareInfo()
        {
            var info = new List<byte>();
            info.AddRange(Padded(State.Model, 9));
            info.AddRange(Padded(State.SerialNumber, 9));
            info.AddRange(new byte[] { 0, 0, State.Version });
            info.AddRange(Int(State.Capacity));
            return info;
        }

        private List<byte> Package(int number)
        {
            var records = new List<byte>();
            foreach (var record in State.Records.Skip((number - 1) * RecordsPerPackage).Take(RecordsPerPackage))
            {
                records.AddRange(DateBytes(record.Time));
                record.Values.ForEach(e => records.AddRange(Short(e)));
            }
            var package = Short(records.Count);
            package.AddRange(records);
            return package;
        }

        private static string Text(byte[] data, int offset)
        {
            return Encoding.Default.GetString(data.Skip(offset).Take(30).TakeWhile(e => e != 0).ToArray());
        }

        private static DateTime Date(byte[] data, int offset)
        {
            return new DateTime(2000 + data[offset], data[offset + 1], data[offset + 2], data[offset + 3], data[offset + 4], data[offset + 5]);
        }

        private static byte[] Padded(string text, int length)
        {
            var bytes = new byte[length];
            var textBytes = Encoding.Default.GetBytes(text ?? "");
            Array.Copy(textBytes, bytes, Math.Min(length, textBytes.Length));
            return bytes;
        }

        private static byte[] DateBytes(DateTime? date)
        {
            if (date == null)
                return new byte[6];
            var value = date.Value;
            return new[] { (byte)(value.Year % 100), (byte)value.Month, (byte)value.Day, (byte)value.Hour, (byte)value.Minute, (byte)value.Second };
        }

        private static List<byte> Short(int value)
        {
            return new List<byte> { (byte)(value >> 8), (byte)value };
        }

        private static List<byte> Int(int value)
        {
            return new List<byte> { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }
    }
}
