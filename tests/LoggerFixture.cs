using FlashLink.Util;
using LoggerDevice;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FlashLink.Tests
{
    /// <summary>
    /// A pseudo-terminal pair made with socat: the program opens one end, the logger the other.
    /// </summary>
    public sealed class PtyPair : IDisposable
    {
        private readonly Process socat;

        public string ProgramEnd { get; }

        public string DeviceEnd { get; } = Path.Combine(Path.GetTempPath(), "logger-" + Guid.NewGuid().ToString("N"));

        public PtyPair(string programEnd)
        {
            ProgramEnd = programEnd;
            socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={DeviceEnd} pty,raw,echo=0,link={ProgramEnd}") { UseShellExecute = false });
            for (int i = 0; i < 50 && !(File.Exists(DeviceEnd) && File.Exists(ProgramEnd)); i++)
                Thread.Sleep(100);
        }

        /// <summary>
        /// Writes to the device end, as a logger would answer.
        /// </summary>
        public void Answer(byte[] reply)
        {
            using (var device = new FileStream(DeviceEnd, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1))
                device.Write(reply, 0, reply.Length);
        }

        public void Dispose()
        {
            socat.Kill();
            socat.WaitForExit();
            File.Delete(ProgramEnd);
            File.Delete(DeviceEnd);
        }
    }

    /// <summary>
    /// The stand-in logger answering on a port linked where Mono looks for serial ports, and the
    /// program's SerialPortHelper that talks to it.
    /// </summary>
    public sealed class LoggerFixture : IDisposable
    {
        public PtyPair Pair { get; }

        public DataLogger Logger { get; }

        public SerialPortHelper Helper { get; } = new SerialPortHelper();

        public LoggerFixture()
        {
            var port = Enumerable.Range(0, 100).Select(i => "/dev/ttyUSB" + i).First(e => !File.Exists(e));
            Pair = new PtyPair(port);
            Logger = new DataLogger(new LoggerState
            {
                Name = "Cold room",
                Title = "Store 1",
                Model = "TH20",
                SerialNumber = "A12345678",
                Version = 12,
                Capacity = 32000,
                Channels = new List<ChannelState>
                {
                    new ChannelState { Type = 0x01, Unit = 0x01, RangeLow = -400, RangeHigh = 850, Alarm = true, AlarmLow = 20, AlarmHigh = 80 },
                    new ChannelState { Type = 0x02, Unit = 0x04, RangeLow = 0, RangeHigh = 1000, AlarmLow = 300, AlarmHigh = 700 },
                    new ChannelState { Type = 0x05, Unit = 0x0A, RangeLow = 0, RangeHigh = 2000, AlarmLow = 100, AlarmHigh = 500 }
                }
            });
            new Thread(() => Logger.Serve(Pair.DeviceEnd)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Connects as ChartViewModel does: only when the port is not open yet.
        /// </summary>
        public SerialPortHelper Connected()
        {
            if (!Helper.IsOpen)
                Helper.TryConnectionSerial();
            return Helper;
        }

        public void Dispose()
        {
            Helper.Close();
            Pair.Dispose();
        }
    }
}
