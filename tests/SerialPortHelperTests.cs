/*
 * Runs SerialPortHelper against the DataLogger that LoggerFixture serves over a socat
 * pseudo-terminal pair. Every test in SerialPortHelperTests shares one fixture, so the open port
 * and the logger's State carry over from one test to the next. Reads are checked by slicing raw
 * reply frames at fixed byte offsets and decoding them with BytesToInt or the padding-trimming
 * Text helper. Writes are checked by reading the logger's State afterwards. SerialReplyTests use
 * no fixture: one connects with no logger answering, and the other feeds broken replies through a
 * pty pair of its own.
 */
using FlashLink.CustomException;
using FlashLink.Model;
using FlashLink.Util;
using LoggerDevice;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xunit;

namespace FlashLink.Tests
{
    public class SerialPortHelperTests : IClassFixture<LoggerFixture>
    {
        private readonly LoggerFixture fixture;

        public SerialPortHelperTests(LoggerFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// The logger's live state; tests change it directly to set up records and read it to see
        /// what a save sent.
        /// </summary>
        private LoggerState State => fixture.Logger.State;

        private static string Text(List<byte> reply, int offset, int length)
        {
            // GetValidByteArray cuts the slice at its first padding byte, so a 30-byte name field
            // compares equal to a short string such as "Cold room".
            return Encoding.Default.GetString(reply.GetRange(offset, length).GetValidByteArray());
        }

        [Fact]
        public void ConnectFindsTheLoggerAndReadsItsInfo()
        {
            var helper = fixture.Helper;
            // Closing first makes TryConnectionSerial scan from a closed port even if an earlier
            // test left the shared helper open.
            helper.Close();

            helper.TryConnectionSerial();

            // The scan must settle on the first free /dev/ttyUSBn, which the fixture linked to the
            // program end.
            Assert.Equal(fixture.Pair.ProgramEnd, helper.serialPort.PortName);
            // Basic info is a 106-byte frame: name in bytes 0–29, title in 30–59, interval as 4
            // bytes from 69, record count as 4 bytes from 99.
            var basic = helper.GetDeviceBasicInfo();
            Assert.Equal(106, basic.Count);
            Assert.Equal(State.Name, Text(basic, 0, 30));
            Assert.Equal(State.Title, Text(basic, 30, 30));
            Assert.Equal(State.Interval, basic.GetRange(69, 4).BytesToInt());
            Assert.Equal(0x07, basic[74]);
            Assert.Equal(State.Records.Count, basic.GetRange(99, 4).BytesToInt());

            // Channel numbers are 1-based: GetChainInfo(1) describes State.Channels[0], whose
            // range low sits in bytes 5–6 and whose alarm flag is byte 13.
            var chain = helper.GetChainInfo(1);
            Assert.Equal(1, chain[0]);
            Assert.Equal(0x01, chain[1]);
            Assert.Equal(2, chain[3]);
            Assert.Equal(-400, chain.GetRange(5, 2).BytesToInt());
            Assert.Equal(1, chain[13]);
            Assert.Equal(State.Channels[0].AlarmHigh, chain.GetRange(17, 2).BytesToInt());
            Assert.Equal(0x02, helper.GetChainInfo(2)[1]);

            // Hardware info is 25 bytes: model in 0–8, serial number in 9–17, version at 20 and
            // capacity as 4 bytes from 21, so 00 00 7D 00 reads as 32000.
            var hardware = helper.GetDeviceHardwareInfo(true);
            Assert.Equal(25, hardware.Count);
            Assert.Equal("TH20", Text(hardware, 0, 9));
            Assert.Equal("A12345678", Text(hardware, 9, 9));
            Assert.Equal(12, hardware[20]);
            Assert.Equal(32000, hardware.GetRange(21, 4).BytesToInt());
        }

        [Fact]
        public void SavedParametersComeBackFromTheLogger()
        {
            var helper = fixture.Connected();
            var startTime = new DateTime(2027, 1, 2, 3, 4, 5);
            var chainsInfo = new List<ChainModel>
            {
                new ChainModel { ChainParameter = "1", ChainDataType = EnumChainDataType.Temperature },
                new ChainModel { ChainParameter = "2", ChainDataType = EnumChainDataType.Humidity },
                new ChainModel { ChainParameter = "3", ChainDataType = EnumChainDataType.Pressure }
            };
            var alarms = new List<WarningProperty>
            {
                new WarningProperty { Enable = true, LowerLimit = "-5.5", UpperLimit = "8" },
                new WarningProperty { Enable = false, LowerLimit = "30", UpperLimit = "70.5" },
                new WarningProperty { Enable = true, LowerLimit = "12.5", UpperLimit = "40" }
            };
            // Adding a record before ResetDeviceData lets the zero record count read back below
            // show that the reset cleared it.
            State.Records.Add(new RecordState { Time = DateTime.Now, Values = new List<short> { 1, 2, 3 } });

            // ParametersViewModel.Save's order
            helper.SaveNameAndTitle("Freezer", "Lab 2");
            helper.SavePowerMode(EnumPowerPatterns.LowerPowerMode);
            helper.SaveTimeInterval(90);
            helper.SaveSavedMode(EnumStartupMode.ManualMode);
            helper.SaveStartupWay(EnumStartupWay.TimingStartup, startTime);
            helper.SaveStopWay(EnumStopWay.StopByTimes, null, 500);
            helper.SaveChainAlarmProperty(alarms, chainsInfo);
            helper.SaveDateTimeNow();
            helper.ResetDeviceData();

            var basic = helper.GetDeviceBasicInfo();
            Assert.Equal("Freezer", Text(basic, 0, 30));
            Assert.Equal("Lab 2", Text(basic, 30, 30));
            Assert.Equal(0x00, basic[63]);
            Assert.Equal(0x02, basic[65]);
            Assert.Equal(0x04, basic[66]);
            Assert.Equal(0x80, basic[68]);
            Assert.Equal(90, basic.GetRange(69, 4).BytesToInt());
            // The start time comes back as six single bytes: the year as an offset from 2000, then
            // month, day, hour, minute and second.
            Assert.Equal(new byte[] { 27, 1, 2, 3, 4, 5 }, basic.GetRange(81, 6));
            Assert.Equal(500, basic.GetRange(97, 2).BytesToInt());
            Assert.Equal(0, basic.GetRange(99, 4).BytesToInt());
            // SaveDateTimeNow sets the logger clock from the PC's current time, so a one-minute
            // tolerance absorbs the run time.
            Assert.True(Math.Abs((State.Clock - DateTime.Now).TotalMinutes) < 1);

            // read back as ChartViewModel.LoadChainProperty does: /10 for temperature, humidity, pressure
            var expected = new[] { (1, -5.5, 8.0), (0, 30.0, 70.5), (1, 12.5, 40.0) };
            for (int i = 0; i < expected.Length; i++)
            {
                var chain = helper.GetChainInfo(i + 1);
                // Limits travel in tenths: "-5.5" is sent as -55 and read back as -55 / 10.0 =
                // -5.5, and the enable flag is the byte 1 or 0.
                Assert.Equal(expected[i], (chain[13], chain.GetRange(15, 2).BytesToInt() / 10.0, chain.GetRange(17, 2).BytesToInt() / 10.0));
            }
        }

        [Fact]
        public void AlarmsLeaveOutAnEntryThatIsEmptyOrNotANumber()
        {
            var helper = fixture.Connected();
            var chainsInfo = new List<ChainModel>
            {
                new ChainModel { ChainParameter = "1", ChainDataType = EnumChainDataType.Count },
                new ChainModel { ChainParameter = "2", ChainDataType = EnumChainDataType.Temperature }
            };

            // the entry left out still counts as its channel, so the next one is scaled as temperature
            helper.SaveChainAlarmProperty(new List<WarningProperty>
            {
                new WarningProperty { Enable = true, LowerLimit = "", UpperLimit = "8" },
                new WarningProperty { Enable = true, LowerLimit = "-5.5", UpperLimit = "8" }
            }, chainsInfo);
            // The entry sent is scaled by ten as a temperature, so -5.5 and 8 arrive as -55 and
            // 80.
            Assert.Equal((-55, 80), ((int)State.Channels[0].AlarmLow, (int)State.Channels[0].AlarmHigh));

            // the length sent counts only the entries sent, so the logger takes the frame
            helper.SaveChainAlarmProperty(new List<WarningProperty>
            {
                new WarningProperty { Enable = true, LowerLimit = "abc", UpperLimit = "8" },
                new WarningProperty { Enable = false, LowerLimit = "30", UpperLimit = "70.5" }
            }, chainsInfo);
            // A disabled entry still sends its limits: 30 and 70.5 arrive as 300 and 705, with the
            // alarm flag cleared.
            Assert.Equal((false, 300, 705), (State.Channels[0].Alarm, (int)State.Channels[0].AlarmLow, (int)State.Channels[0].AlarmHigh));
        }

        [Fact]
        public void DownloadGivesBackEveryRecord()
        {
            var helper = fixture.Connected();
            var start = new DateTime(2026, 12, 1, 8, 0, 0);
            // Clearing drops records left by earlier tests. Whole-minute times survive the
            // second-resolution round trip, so the records compare exactly.
            State.Records.Clear();
            for (int i = 0; i < DataLogger.RecordsPerPackage * 2 + 3; i++)
            {
                // Record 0 gives -50 and record 5 gives -32767 on channel 2, which checks that
                // negative values keep their sign.
                State.Records.Add(new RecordState { Time = start.AddMinutes(i), Values = new List<short> { (short)(i * 10 - 50), (short)(i == 5 ? -32767 : 500 + i), 7 } });
            }

            // as ChartViewModel.LoadData and ConstructDataModel read them
            int pageCount = helper.GetDataTotalPackagesCount().BytesToInt();
            var records = new List<(DateTime, List<int>)>();
            for (short packageIndex = 1; packageIndex <= pageCount; packageIndex++)
            {
                var completeData = helper.GetData(packageIndex);
                // Each record is 6 time bytes plus 2 bytes for each of the 3 channels, 12 in all.
                // A package has a 2-byte header first, so a package of 3 records is 2 + 36 = 38
                // bytes.
                var modelLength = 6 + 3 * 2;
                for (int i = 0; i < (completeData.Count - 2) / modelLength; i++)
                {
                    var model = completeData.GetRange(2 + i * modelLength, modelLength);
                    records.Add((new DateTime(2000 + model[0], model[1], model[2], model[3], model[4], model[5]),
                        Enumerable.Range(0, 3).Select(c => model.GetRange(6 + c * 2, 2).BytesToInt()).ToList()));
                }
            }

            // Two full packages plus 3 leftover records make 3 packages.
            Assert.Equal(3, pageCount);
            Assert.Equal(State.Records.Select(e => (e.Time, e.Values.Select(v => (int)v).ToList())), records);
            Assert.Equal(-32767, records[5].Item2[1]);
            Assert.Equal(-50, records[0].Item2[0]);
        }

        [Fact]
        public void ChannelAdjustmentReachesTheLogger()
        {
            var helper = fixture.Connected();
            double adjustNumber = -1.5;

            // as SystemViewModel.SaveAdjustment sends it
            helper.SaveAdjustmentData(2, (short)(adjustNumber * 10));

            // The value is sent in tenths, so -1.5 becomes -15; channel 2 is State.Channels[1].
            Assert.Equal(-15, State.Channels[1].Adjustment);
        }
    }

    public class SerialReplyTests
    {
        [Fact]
        public void ConnectWithNoLoggerAnsweringThrows()
        {
            // With no logger serving any port, the scan finds nothing to answer and throws.
            Assert.Throws<SerialNoResponseException>(() => new SerialPortHelper().TryConnectionSerial());
        }

        [Theory]
        [InlineData("28 00 01 00 03 07 34 29")]
        [InlineData("27 00 01 00 03 07 32 29")]
        [InlineData("28 00 01 00 03 07 33 3E")]
        public void ABrokenReplyIsRefused(string reply)
        {
            var helper = new SerialPortHelper();
            // The program end lies in the temp folder rather than among the scanned serial ports,
            // so the test sets PortName and opens it directly instead of scanning.
            using (var pair = new PtyPair(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "program-" + Guid.NewGuid().ToString("N"))))
            {
                helper.serialPort.PortName = pair.ProgramEnd;
                helper.Open();
                try
                {
                    // The reply is written before the request and waits in the pty buffer until
                    // the helper reads it.
                    pair.Answer(CustomExtension.StringToByteArray(reply));
                    Assert.Throws<SerialNoResponseException>(() => helper.GetDeviceBasicInfo());
                }
                finally
                {
                    // The port is closed before the pair is disposed, even when the assertion
                    // fails, so socat is killed and the links are deleted with no open handle left
                    // on them.
                    helper.Close();
                }
            }
        }
    }
}
