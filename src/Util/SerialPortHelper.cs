/*
 * Drives a request-and-reply byte protocol with a device over one serial port. Each command method
 * (the Get… and Save… methods and ResetDeviceData) first claims the busy flag through
 * ThrowIfIsReading. It then builds a frame: a 0x3C head, a command pair, a length pair, the
 * payload, a byte from CustomExtension.CalculateSumOfBytes and a 0x3E tail. It writes the frame
 * through WritePort and blocks in GetSerialData, which polls the port, checks the reply with
 * CheckSum and returns only its payload. Each command's finally clears the flag, so commands run
 * one at a time. A separate polling thread can instead push raw incoming chunks to DataReceived.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using FlashLink.CustomException;
using FlashLink.Model;
using NLog;

namespace FlashLink.Util
{
    public class SerialPortHelper
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public SerialPort serialPort;

        public List<byte> BufferList = new List<byte>();
        public delegate void EventHandle(byte[] readBuffer);

        public event EventHandle DataReceived;
        /// <summary>
        /// Busy flag shared by all command methods: ThrowIfIsReading sets it and each command's
        /// finally clears it, so a second command started before the first returns gets
        /// SerialIsReadingException. It has nothing to do with the polling thread, which
        /// _keepReading controls.
        /// </summary>
        private bool IsReading = false;
        private Thread thread;
        /// <summary>
        /// Volatile so the ReadPort thread sees StopReading's write of false and leaves its loop;
        /// it also stops StartReading from starting a second thread.
        /// </summary>
        private volatile bool _keepReading;

        /// <summary>
        /// Sets 115200 baud, 8 data bits, one stop bit, and 200 ms read and write timeouts, after
        /// which Read and Write throw TimeoutException. PortName keeps the SerialPort default, so
        /// Open uses whatever name the caller or TryConnectionSerial assigned.
        /// </summary>
        public SerialPortHelper()
        {
            serialPort = new SerialPort();
            serialPort.BaudRate = 115200;
            serialPort.DataBits = 8;
            serialPort.StopBits = StopBits.One;
            serialPort.WriteTimeout = 200;
            serialPort.ReadTimeout = 200;
            thread = null;
            _keepReading = false;
        }

        public bool IsOpen => serialPort.IsOpen;

        /// <summary>
        /// Starts one background polling thread; calls made while _keepReading is already true do
        /// nothing, so at most one ReadPort loop runs per helper.
        /// </summary>
        private void StartReading()
        {
            if (!_keepReading)
            {
                _keepReading = true;
                thread = new Thread(ReadPort);
                thread.Start();
            }
        }

        private void StopReading()
        {
            if (_keepReading)
            {
                _keepReading = false;
                if (thread != null)
                {
                    // Join blocks the caller until the loop sees the cleared flag, which can take
                    // one 100 ms sleep plus any DataReceived handler still running.
                    thread.Join();
                }
                thread = null;
            }
        }

        /// <summary>
        /// Every 100 ms this reads whatever bytes are buffered and raises DataReceived with exactly
        /// that chunk on this background thread, so one reply may arrive split across several
        /// calls. GetSerialData reads from the same port buffer, so bytes taken here are not seen
        /// by a command waiting for its reply. A TimeoutException from Read drops that chunk, and
        /// polling goes on.
        /// </summary>
        private void ReadPort()
        {
            while (_keepReading)
            {
                if (serialPort.IsOpen)
                {
                    var len = serialPort.BytesToRead;
                    if (len > 0)
                    {
                        var readBuffer = new byte[len];
                        try
                        {
                            System.Windows.Forms.Application.DoEvents();

                            serialPort.Read(readBuffer, 0, len);

                            DataReceived?.Invoke(readBuffer);
                        }
                        catch (TimeoutException)
                        {
                        }
                    }
                }

                // The sleep runs whether or not data arrived; it sets the polling period and keeps
                // the loop from spinning while the port is closed.
                Thread.Sleep(100);
            }
        }

        /// <summary>
        ///     打开串口
        /// </summary>
        public void Open()
        {
            // Closing first lets Open be called on a port that is already open; SerialPort.Open on
            // an open port throws InvalidOperationException.
            Close();

            serialPort.Open();

            // SerialPort.Open reports failures by throwing, so this message shows only if Open
            // returned without an exception yet the port is still closed; any exception passes on
            // to the caller.
            if (!serialPort.IsOpen)
            {
                System.Windows.Forms.MessageBox.Show("串口打开失败！");
            }
        }

        /// <summary>
        ///     关闭串口
        /// </summary>
        public void Close()
        {
            serialPort.Close();
        }

      
        /// <summary>
        /// When the port is closed, the frame is dropped without an error, so the calling command
        /// fails only later, when GetSerialData hears nothing and throws SerialNoResponseException.
        /// </summary>
        public void WritePort(byte[] send, int offSet, int count)
        {
            if (IsOpen)
            {
                serialPort.Write(send, offSet, count);
            }
        }

        /// <summary>
        /// 程序采用自激活方式,加载一个一个的端口连
        /// </summary>
        public void TryConnectionSerial()
        {
            // Probes each port name the system reports, in the order returned. A port counts as
            // the device when it opens and a hardware-info request with wait false gets a reply
            // that passes CheckSum within one 0.6 s window. The first such port stays open and
            // selected, and later names are not tried.
            var portNames = SerialPort.GetPortNames();
            foreach (var name in portNames)
            {
                try
                {
                    serialPort.PortName = name;
                    serialPort.Open();

                    GetDeviceHardwareInfo(false);//尝试获取硬件数据，可以读到数据为适合
                }
                catch
                {
                    // Any failure (open error, silence, bad frame or a busy flag) closes the port
                    // so the next name can be assigned; SerialPort refuses a PortName change while
                    // the port is open.
                    serialPort.Close();
                    continue;
                }
                break;
            }
            // Reached with the port closed when every name failed or none exist; for example, an
            // empty GetPortNames array skips the loop and throws here.
            if (!serialPort.IsOpen)
            {
                throw new SerialNoResponseException("无法与设备建立连接！");
            }
        }

        /// <summary>
        ///     获取设备基本信息
        /// </summary>
        public List<byte> GetDeviceBasicInfo()
        {
            // This sits before the try, so when it throws because another command holds the flag,
            // the finally below does not run and the other command's flag stays set.
            ThrowIfIsReading();

            try
            {
                // Fixed request with no payload; the reply's payload, with the framing removed by
                // GetSerialData, is returned as is for the caller to decode.
                var send = CustomExtension.StringToByteArray("3C 00 01 00 02 3F 3E");
                WritePort(send, 0, send.Length);

                return GetSerialData();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Clears the busy flag on success and on every exception, including
                // SerialNoResponseException from GetSerialData.
                IsReading = false;
            }
        }

        /// <summary>
        ///     获取通道信息
        /// </summary>
        public List<byte> GetChainInfo(int chainNumber)
        {
            ThrowIfIsReading();

            try
            {
                // Eight-byte frame: five header bytes, one channel byte at index 5, the
                // CalculateSumOfBytes result at index 6 and the 0x3E tail at index 7.
                byte[] send = new byte[8];
                send[0] = byte.Parse("3C", System.Globalization.NumberStyles.HexNumber);
                send[1] = byte.Parse("00", System.Globalization.NumberStyles.HexNumber);
                send[2] = byte.Parse("02", System.Globalization.NumberStyles.HexNumber);
                send[3] = byte.Parse("00", System.Globalization.NumberStyles.HexNumber);
                send[4] = byte.Parse("03", System.Globalization.NumberStyles.HexNumber);
                // Only channels 1 to 8 set byte 5, each to its own number; any other value leaves
                // it at 0, the array default, and the frame is still sent.
                switch (chainNumber)
                {
                    case 1:
                        send[5] = byte.Parse("01", System.Globalization.NumberStyles.HexNumber);
                        break;
                    case 2:
                        send[5] = byte.Parse("02", System.Globalization.NumberStyles.HexNumber);
                        break;
                    case 3:
                        send[5] = byte.Parse("03", System.Globalization.NumberStyles.HexNumber);
                        break;
                    case 4:
                        send[5] = byte.Parse("04", System.Globalization.NumberStyles.HexNumber);
                        break;
                    case 5:
                        send[5] = byte.Parse("05", System.Globalization.NumberStyles.HexNumber);
                        break;
                    case 6:
                        send[5] = byte.Parse("06", System.Globalization.NumberStyles.HexNumber);
                        break;
                    case 7:
                        send[5] = byte.Parse("07", System.Globalization.NumberStyles.HexNumber);
                        break;
                    case 8:
                        send[5] = byte.Parse("08", System.Globalization.NumberStyles.HexNumber);
                        break;
                }
                // The list given to CalculateSumOfBytes is taken while bytes 6 and 7 are still
                // zero, so it holds the header and channel byte plus two zeros.
                send[6] = CustomExtension.CalculateSumOfBytes(send.ToList());
                send[7] = byte.Parse("3E", System.Globalization.NumberStyles.HexNumber);

                WritePort(send, 0, send.Length);

                return GetSerialData();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                IsReading = false;
            }
        }

        /// <summary>
        ///     获取设备硬件信息
        /// </summary>
        public List<byte> GetDeviceHardwareInfo(bool wait = true)
        {
            ThrowIfIsReading();

            try
            {
                var send = CustomExtension.StringToByteArray("3C 00 06 00 02 44 3E");
                WritePort(send, 0, send.Length);

                // Passing wait through lets TryConnectionSerial ask for a single listening window
                // instead of GetSerialData's five.
                return GetSerialData(wait);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                IsReading = false;
            }
        }

        /// <summary>
        ///     保存名称和标题
        /// </summary>
        public List<byte> SaveNameAndTitle(string name, string title)
        {
            ThrowIfIsReading();

            try
            {
                var sendList = new List<byte>();
                sendList.Add(byte.Parse("3C", System.Globalization.NumberStyles.HexNumber)); //帧头
                sendList.Add(byte.Parse("00", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("11", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("00", System.Globalization.NumberStyles.HexNumber)); //命令
                // This fifth byte is 0x3E, which is 62: the payload-plus-two length rule used in
                // SaveChainAlarmProperty gives this value if the name and title fields below are
                // 30 bytes each.
                sendList.Add(byte.Parse("3E", System.Globalization.NumberStyles.HexNumber)); //命令

                sendList.AddRange(CustomExtension.StringToByteArray(name, 30, true));
                sendList.AddRange(CustomExtension.StringToByteArray(title, 30, true));

                sendList.Add(CustomExtension.CalculateSumOfBytes(sendList));
                sendList.Add(byte.Parse("3E", System.Globalization.NumberStyles.HexNumber)); //帧尾

                WritePort(sendList.ToArray(), 0, sendList.Count);
                return GetSerialData();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                IsReading = false;
            }
        }

        /// <summary>
        /// 保存电源模式
        /// </summary>
        public List<byte> SavePowerMode(EnumPowerPatterns pattern)
        {
            ThrowIfIsReading();

            try
            {
                var sendList = new List<byte>();
                sendList.Add(byte.Parse("3C", System.Globalization.NumberStyles.HexNumber)); //帧头
                sendList.Add(byte.Parse("00", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("20", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("00", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("03", System.Globalization.NumberStyles.HexNumber)); //命令
                // Only LowerPowerMode and StandardMode add a payload byte; for any other value,
                // the checksum and tail follow the header directly.
                if (pattern == EnumPowerPatterns.LowerPowerMode)
                    sendList.Add(0x80);
                else if (pattern == EnumPowerPatterns.StandardMode)
                    sendList.Add(0x01);
                sendList.Add(CustomExtension.CalculateSumOfBytes(sendList));
                sendList.Add(byte.Parse("3E", System.Globalization.NumberStyles.HexNumber)); //帧尾


                WritePort(sendList.ToArray(), 0, sendList.Count);
                return GetSerialData();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                IsReading = false;
            }
        }

        /// <summary>
        /// 保存时间间隔
        /// </summary>
        public List<byte> SaveTimeInterval(int interval)
        {
            ThrowIfIsReading();

            try
            {
                var sendList = new List<byte>();
                sendList.Add(byte.Parse("3C", System.Globalization.NumberStyles.HexNumber)); //帧头
                sendList.Add(byte.Parse("00", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("16", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("00", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("06", System.Globalization.NumberStyles.HexNumber)); //命令
                // The interval goes through CustomExtension.IntToBytes with true; the 06 length
                // byte above means a four-byte payload under the payload-plus-two rule.
                sendList.AddRange(CustomExtension.IntToBytes(interval, true));
                sendList.Add(CustomExtension.CalculateSumOfBytes(sendList));
                sendList.Add(byte.Parse("3E", System.Globalization.NumberStyles.HexNumber)); //帧尾

                WritePort(sendList.ToArray(), 0, sendList.Count);
                return GetSerialData();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                IsReading = false;
            }
        }

        /// <summary>
        ///     保存是否记录启动参数
        /// </summary>
        public List<byte> SaveSavedMode(EnumStartupMode mode)
        {
            ThrowIfIsReading();

            try
            {
                var sendList = new List<byte>();
                sendList.Add(byte.Parse("3C", System.Globalization.NumberStyles.HexNumber)); //帧头
                sendList.Add(byte.Parse("00", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("21", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("00", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("03", System.Globalization.NumberStyles.HexNumber)); //命令
                // ManualMode sends 0 and AutoMode sends 1; other values add no payload byte.
                if (mode == EnumStartupMode.ManualMode)
                    sendList.Add(byte.Parse("00", System.Globalization.NumberStyles.HexNumber));
                else if (mode == EnumStartupMode.AutoMode)
                    sendList.Add(byte.Parse("01", System.Globalization.NumberStyles.HexNumber));
                sendList.Add(CustomExtension.CalculateSumOfBytes(sendList));
                sendList.Add(byte.Parse("3E", System.Globalization.NumberStyles.HexNumber)); //帧尾

                WritePort(sendList.ToArray(), 0, sendList.Count);
                return GetSerialData();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                IsReading = false;
            }
        }

        /// <summary>
        /// 保存启动方式
        /// </summary>
        public List<byte> SaveStartupWay(EnumStartupWay way, DateTime? startDate = null)
        {
            ThrowIfIsReading();
            
            try
            {
                var sendList = new List<byte>();
                sendList.Add(byte.Parse("3C", System.Globalization.NumberStyles.HexNumber)); //帧头
                sendList.Add(byte.Parse("00", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("14", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("00", System.Globalization.NumberStyles.HexNumber)); //命令
                // The length byte depends on the mode: 09 for TimingStartup (a mode byte and six
                // date bytes, plus two) and 03 for everything else (a mode byte plus two).
                if (way == EnumStartupWay.TimingStartup)
                    sendList.Add(byte.Parse("09", System.Globalization.NumberStyles.HexNumber));
                else
                    sendList.Add(byte.Parse("03", System.Globalization.NumberStyles.HexNumber));
                if (way == EnumStartupWay.ManualStartup)
                    sendList.Add(byte.Parse("03", System.Globalization.NumberStyles.HexNumber));
                else if (way == EnumStartupWay.PCStartup)
                    sendList.Add(byte.Parse("04", System.Globalization.NumberStyles.HexNumber));
                else if (way == EnumStartupWay.StartupImmediately)
                    sendList.Add(byte.Parse("01", System.Globalization.NumberStyles.HexNumber));
                else if (way == EnumStartupWay.TimingStartup)
                {
                    sendList.Add(byte.Parse("02", System.Globalization.NumberStyles.HexNumber));
                    // TimingStartup needs startDate: a null value makes .Value throw
                    // InvalidOperationException, and the finally still clears the flag. The year
                    // goes out as two digits through % 100, and the other fields already fit in a
                    // byte.
                    sendList.Add(((byte) (startDate.Value.Year%100)));
                    sendList.Add(((byte) (startDate.Value.Month)));
                    sendList.Add(((byte) (startDate.Value.Day)));
                    sendList.Add(((byte) (startDate.Value.Hour)));
                    sendList.Add(((byte) (startDate.Value.Minute)));
                    sendList.Add(((byte) (startDate.Value.Second)));
                }
                sendList.Add(CustomExtension.CalculateSumOfBytes(sendList));
                sendList.Add(byte.Parse("3E", System.Globalization.NumberStyles.HexNumber)); //帧尾

                WritePort(sendList.ToArray(), 0, sendList.Count);
                return GetSerialData();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                IsReading = false;
            }
        }

        /// <summary>
        /// 保存结束方式
        /// </summary>
        public List<byte> SaveStopWay(EnumStopWay way, DateTime? endDate = null, int count = 0)
        {
            ThrowIfIsReading();

            try
            {
                var sendList = new List<byte>();
                sendList.Add(byte.Parse("3C", System.Globalization.NumberStyles.HexNumber)); //帧头
                sendList.Add(byte.Parse("00", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("15", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("00", System.Globalization.NumberStyles.HexNumber)); //命令
                // Length byte: 05 for StopByTimes (a mode byte and an Int16 count, plus two), 09
                // for TimeToStop (a mode byte and six date bytes, plus two), and 03 otherwise.
                if (way == EnumStopWay.StopByTimes)
                    sendList.Add(byte.Parse("05", System.Globalization.NumberStyles.HexNumber));
                else if(way == EnumStopWay.TimeToStop)
                    sendList.Add(byte.Parse("09", System.Globalization.NumberStyles.HexNumber));
                else
                    sendList.Add(byte.Parse("03", System.Globalization.NumberStyles.HexNumber));
                if (way == EnumStopWay.StopByFullMemory)
                    sendList.Add(1);
                else if (way == EnumStopWay.TimeToStop)
                {
                    sendList.Add(2);
                    // TimeToStop needs endDate, since a null value throws
                    // InvalidOperationException at .Value; the year is cut to two digits as in
                    // SaveStartupWay.
                    sendList.Add(((byte) (endDate.Value.Year%100)));
                    sendList.Add(((byte) (endDate.Value.Month)));
                    sendList.Add(((byte) (endDate.Value.Day)));
                    sendList.Add(((byte) (endDate.Value.Hour)));
                    sendList.Add(((byte) (endDate.Value.Minute)));
                    sendList.Add(((byte) (endDate.Value.Second)));
                }
                else if (way == EnumStopWay.FirstInFirstOut)
                    sendList.Add(3);
               else if (way == EnumStopWay.StopByTimes)
                {
                    sendList.Add(4);
                    // The (Int16) cast is unchecked, so only counts from -32768 to 32767 go out
                    // unchanged; for example, 40000 becomes -25536.
                    sendList.AddRange(CustomExtension.ShortToBytes((Int16)count, true));
                }
               else if ( way == EnumStopWay.ManualStop)
                   sendList.Add(5);
                sendList.Add(CustomExtension.CalculateSumOfBytes(sendList));
                sendList.Add(byte.Parse("3E", System.Globalization.NumberStyles.HexNumber)); //帧尾


                WritePort(sendList.ToArray(), 0, sendList.Count);
                return GetSerialData();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                IsReading = false;
            }
        }

        /// <summary>
        /// 保存通道报警属性
        /// </summary>
        public List<byte> SaveChainAlarmProperty(List<WarningProperty> alarmList,List<ChainModel> channelInfos )
        {
            ThrowIfIsReading();

            try
            {
                var sendList = new List<byte>();
                sendList.Add(byte.Parse("3C", System.Globalization.NumberStyles.HexNumber)); //帧头
                sendList.Add(byte.Parse("00", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("1F", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("00", System.Globalization.NumberStyles.HexNumber)); //命令
                var dataRange = new List<byte>();
                var index = 0;
                // Walks alarmList in order, with index pointing at the matching entry of
                // channelInfos, so both lists must be in the same channel order. Each usable entry
                // adds an enable byte (1 or 0) to dataRange, followed by its lower and upper
                // limits from ShortToBytes.
                alarmList.ForEach(e =>
                {
                    // An entry missing either limit adds nothing but still advances index, which
                    // keeps later entries lined up with their channels.
                    if (string.IsNullOrEmpty(e.LowerLimit) || string.IsNullOrEmpty(e.UpperLimit))
                    {
                        index++;
                        return;
                    }

                    Decimal lowerLimit, upLimit;
                    // Limits that fail to parse also add nothing, and index still advances at the
                    // end of the lambda; Decimal.TryParse uses the current culture's number
                    // format.
                    if (Decimal.TryParse(e.LowerLimit, out lowerLimit) && Decimal.TryParse(e.UpperLimit, out upLimit))
                    {
                        if (e.Enable) 
                            dataRange.Add(1);
                        else
                            dataRange.Add(0);

                        var multiple = 1;
                        try
                        {
                            // Temperature, humidity, gas-pressure and pressure channels are scaled
                            // by 10, so one decimal place survives the integer conversion (25.3
                            // becomes 253); other types keep multiple at 1. If index runs past
                            // channelInfos, the empty catch leaves multiple at 1.
                            if (channelInfos[index].ChainDataType == EnumChainDataType.Temperature ||
                                channelInfos[index].ChainDataType == EnumChainDataType.Humidity ||
                                channelInfos[index].ChainDataType == EnumChainDataType.Gas_Pressure ||
                                channelInfos[index].ChainDataType == EnumChainDataType.Pressure)
                            {
                                multiple = 10;
                            }
                        }
                        catch (Exception)
                        {

                        }

                        // Convert.ToInt16 rounds to the nearest integer, with ties going to even
                        // (12.5 gives 12). Outside -32768 to 32767 it throws OverflowException,
                        // which aborts the whole save, so scaled channels accept limits up to
                        // about ±3276.7.
                        var convertLower = Convert.ToInt16(lowerLimit*multiple);
                        var convertUpper = Convert.ToInt16(upLimit*multiple);

                        dataRange.AddRange(CustomExtension.ShortToBytes(convertLower, true));
                        dataRange.AddRange(CustomExtension.ShortToBytes(convertUpper, true));
                    }
                    index++;
                });
                // The length byte is the payload size plus two; for example, if dataRange holds 10
                // bytes, it is 12. It follows the 00 byte added above, as in the other frames.
                sendList.Add((byte) (2 + dataRange.Count));
                sendList.AddRange(dataRange);
                sendList.Add(CustomExtension.CalculateSumOfBytes(sendList));
                sendList.Add(byte.Parse("3E", System.Globalization.NumberStyles.HexNumber)); //帧尾

                WritePort(sendList.ToArray(), 0, sendList.Count);
                return GetSerialData();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                IsReading = false;
            }
        }

        /// <summary>
        ///     保存当前日期时间（当前时间）
        /// </summary>
        public List<byte> SaveDateTimeNow()
        {
            ThrowIfIsReading();

            try
            {
                var sendList = new List<byte>();
                sendList.Add(byte.Parse("3C", System.Globalization.NumberStyles.HexNumber)); //帧头
                sendList.Add(byte.Parse("00", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("13", System.Globalization.NumberStyles.HexNumber)); //长度
                sendList.Add(byte.Parse("00", System.Globalization.NumberStyles.HexNumber)); //长度
                sendList.Add(byte.Parse("08", System.Globalization.NumberStyles.HexNumber)); //长度

                // Sends the PC's local clock, read once so all six fields come from the same
                // instant; the year goes out as its last two digits.
                var dt = DateTime.Now;
                sendList.Add((byte)(dt.Year % 100));
                sendList.Add((byte)dt.Month);
                sendList.Add((byte)dt.Day);
                sendList.Add((byte)dt.Hour);
                sendList.Add((byte)dt.Minute);
                sendList.Add((byte)dt.Second);

                sendList.Add(CustomExtension.CalculateSumOfBytes(sendList));
                sendList.Add(byte.Parse("3E", System.Globalization.NumberStyles.HexNumber)); //帧尾

                WritePort(sendList.ToArray(), 0, sendList.Count);
                return GetSerialData();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                IsReading = false;
            }
        }

        /// <summary>
        ///     保存温度单位
        /// </summary>
        public List<byte> SaveTemperatureUnit(EnumUnit unit)
        {
            ThrowIfIsReading();

            try
            {
                var sendList = new List<byte>();
                sendList.Add(byte.Parse("3C", System.Globalization.NumberStyles.HexNumber)); //帧头
                sendList.Add(byte.Parse("00", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("23", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("00", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("03", System.Globalization.NumberStyles.HexNumber)); //命令
                // Celsius sends 0x11 and Fahrenheit sends 0xAA; other values add no payload byte.
                if (unit == EnumUnit.Celsius)
                    sendList.Add(0x11);
                else if (unit == EnumUnit.Fahrenheit)
                    sendList.Add(0xAA);
                sendList.Add(CustomExtension.CalculateSumOfBytes(sendList));
                sendList.Add(byte.Parse("3E", System.Globalization.NumberStyles.HexNumber)); //帧尾

                WritePort(sendList.ToArray(), 0, sendList.Count);
                return GetSerialData();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                IsReading = false;
            }
        }

        /// <summary>
        ///     复原(彻底清除RM-0900+数据及设定）
        /// </summary>
        public List<byte> ResetDeviceData()
        {
            ThrowIfIsReading();

            try
            {
                var send = CustomExtension.StringToByteArray("3C 00 1E 00 02 5C 3E");
                WritePort(send, 0, send.Length);

                return GetSerialData();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                IsReading = false;
            }
        }

        public List<byte> GetDataTotalPackagesCount()
        {
            ThrowIfIsReading();

            try
            {
                var send = CustomExtension.StringToByteArray("3C 00 19 00 02 57 3E");
                WritePort(send, 0, send.Length);
                return GetSerialData();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                IsReading = false;
            }
        }

        /// <summary>
        /// Requests one data package by number, sent through ShortToBytes; the length byte 04 means
        /// two payload bytes plus two. The finished sendList is reused unchanged for the resends
        /// below.
        /// </summary>
        public List<byte> GetData(Int16 packageNumber)
        {
            ThrowIfIsReading();

            try
            {
                var sendList = new List<byte>();
                sendList.Add(byte.Parse("3C", System.Globalization.NumberStyles.HexNumber)); //帧头
                sendList.Add(byte.Parse("00", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("1A", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("00", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("04", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.AddRange(CustomExtension.ShortToBytes(packageNumber, true));
                sendList.Add(CustomExtension.CalculateSumOfBytes(sendList));
                sendList.Add(byte.Parse("3E", System.Globalization.NumberStyles.HexNumber)); //帧尾

                WritePort(sendList.ToArray(), 0, sendList.Count);
                
                // The first try listens in 0.20 s windows. On SerialNoResponseException it waits
                // 200 ms, resends the same frame and listens in 0.30 s windows. A second failure
                // waits 300 ms and resends with 0.50 s windows, and a third failure propagates.
                // CheckSum also throws SerialNoResponseException, so a corrupted reply is resent
                // just like silence, and each try can span five windows because wait is true.
                try
                {
                    return GetSerialData(true, 0, 0.20);
                }
                catch (SerialNoResponseException)
                {
                    try
                    {
                        Task.Delay(200).Wait();

                        WritePort(sendList.ToArray(), 0, sendList.Count);
                        return GetSerialData(true, 0, 0.30);
                    }
                    catch (SerialNoResponseException)
                    {
                        Task.Delay(300).Wait();

                        WritePort(sendList.ToArray(), 0, sendList.Count);
                        return GetSerialData(true, 0, 0.50);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                IsReading = false;
            }
        }
       
        /// <summary>
        /// Payload: one channel byte, then an Int16 adjustment value through ShortToBytes, which
        /// gives the 05 length byte.
        /// </summary>
        public List<byte> SaveAdjustmentData(int chainNumber,Int16 adjustNumber)
        {
            ThrowIfIsReading();

            try
            {
                var sendList = new List<byte>();
                sendList.Add(byte.Parse("3C", System.Globalization.NumberStyles.HexNumber)); //帧头
                sendList.Add(byte.Parse("00", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("2F", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("00", System.Globalization.NumberStyles.HexNumber)); //命令
                sendList.Add(byte.Parse("05", System.Globalization.NumberStyles.HexNumber)); //命令
                // The cast keeps only the low eight bits of chainNumber, so 257 would go out as 1.
                sendList.Add((byte)chainNumber);
                sendList.AddRange(CustomExtension.ShortToBytes(adjustNumber, true));
                sendList.Add(CustomExtension.CalculateSumOfBytes(sendList));
                sendList.Add(byte.Parse("3E", System.Globalization.NumberStyles.HexNumber)); //帧尾

                WritePort(sendList.ToArray(), 0, sendList.Count);
                return GetSerialData();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                IsReading = false;
            }
        }

        /// <summary>
        /// 校验
        /// </summary>
        private void CheckSum(List<byte> list)
        {
            // Checks a reply frame. It must start with 0x28 and end with 0x29, and the byte before
            // the tail must equal the low eight bits of the sum of all earlier bytes, head
            // included. Either failure throws SerialNoResponseException, which callers cannot tell
            // apart from silence.
            var start = list[0];//帧头
            var end = list[list.Count - 1];//帧尾

            if (start != 0x28 || end != 0x29)
            {
                throw new SerialNoResponseException(string.Format("串口返回数据帧头帧尾格式不正确:{0}", list));
            }

            //和校验
            byte sum = 0;
            // Byte addition wraps modulo 256 in the default unchecked context; for example, 0x28,
            // 0xF0 and 0x20 add up to 0x38.
            foreach (var item in list.GetRange(0,list.Count - 2))
            {
                sum += item;
            }

            if (sum != list[list.Count - 2])
            {
                throw new SerialNoResponseException(string.Format("和校验不一致：{0}", list));
            }
        }

        /// <summary>
        /// 读取串口数据
        /// </summary>
        /// <param name="wait">是否等待返回值</param>
        /// <param name="waitCount">等待次数</param>
        /// <param name="waitSecond">等待时间总长</param>
        private List<byte> GetSerialData(bool wait = true, int waitCount = 0,double waitSecond = 0.6)
        {
            // Listens for one reply frame and returns its payload. After a 20 ms pause, it keeps
            // reading while bytes are waiting or until about waitSecond has passed, adding each
            // chunk to received; the code below then checks and unwraps the result.
            Task.Delay(20).Wait();

            var startTime = DateTime.Now;
            double totalSecond = 0;

            var received = new List<byte>();
            // The loop ends only when the window is over and nothing is buffered, so a device that
            // keeps sending extends the wait with no limit; a reply that arrives in pieces is
            // joined into one list.
            while (serialPort.BytesToRead > 0 || totalSecond <= waitSecond)
            {
                // Elapsed time is read before the 20 ms pause, so the last pass can run about 20
                // ms past waitSecond.
                totalSecond = (DateTime.Now - startTime).TotalSeconds;

                Task.Delay(20).Wait();

                if (serialPort.BytesToRead > 0)
                {
                    var len = serialPort.BytesToRead;
                    if (len > 0)
                    {
                        var readBuffer = new byte[len];
                        try
                        {
                            System.Windows.Forms.Application.DoEvents();
                            serialPort.Read(readBuffer, 0, len);
                            received.AddRange(readBuffer);
                        }
                        catch (TimeoutException)
                        {
                        }
                    }
                }
            }

            // With wait false, one silent window throws at once. With wait true the method
            // recurses, and the call made with waitCount 4 is the first where waitCount > 3 holds,
            // so five silent windows pass before SerialNoResponseException.
            if ((waitCount > 3 || !wait) && !received.Any())
            {
                throw new SerialNoResponseException();
            }
            // This recursion only listens again and sends nothing, so a lost request just uses up
            // the remaining windows.
            if (wait && received.Count == 0)
            {
                waitCount += 1;
                return GetSerialData(wait, waitCount, waitSecond);
            }
            {
                // Any non-empty data is taken as exactly one frame, so bytes left from an earlier
                // exchange land in the same list and are checked together with it.
                CheckSum(received);

                // Bytes 3 and 4 hold the length high byte first, and reversing them lets
                // BitConverter read them on a little-endian host. For a reply 28 a b 00 04 P Q S
                // 29, the length is 4, and GetRange(5, 2) returns P Q, dropping the checksum and
                // tail that the length also counts.
                var lengthBytes = received.GetRange(3, 2);
                lengthBytes.Reverse();
                var count = BitConverter.ToInt16(lengthBytes.ToArray(), 0);

                var resultList = received.GetRange(5, (count - 2));
                return resultList;
            }
        }

        /// <summary>
        /// 抛出是否正在读取
        /// </summary>
        private void ThrowIfIsReading()
        {
            // When a command is already in progress, this throws SerialIsReadingException and
            // leaves the flag alone; otherwise it claims the flag, and the caller's finally
            // releases it.
            if (IsReading)
            {
                throw new SerialIsReadingException("正在读取数据，请稍后再试");
            }

            IsReading = true;
        }
    }
}
