/*
 * Holds one data logger's parameters: address and ids, start and stop settings, power and
 * backlight modes, record interval, memory position, model, serial number, channel list and
 * statistics. Some properties keep their value through the base class's GetPropertyValue and
 * SetPropertyValue, keyed by a string that repeats the property name in both accessors. Others are
 * auto-properties or plain backing fields. StartupMode, StartupWay, StopWay and SavedTimeInterval
 * each have a Desc twin: the main setter writes the twin, and the twin's getter ignores the stored
 * text and recomputes it from the main value, so reads of the two always agree.
 */
using FlashLink.Converters;
using FlashLink.Util;
using FlashLink.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace FlashLink.Model
{
    public class DeviceParameters:CustomViewModel
    {
        public string UserName
        {
            get { return this.GetPropertyValue<string>("UserName"); }
            set { this.SetPropertyValue<string>(value, "UserName"); }
        }

        /// <summary>
        /// 标题|Title
        /// </summary>
        public string Title { get; set; }


        /// <summary>
        /// 记录仪地址(1~254)当为255时为广播模式，PC 不再应答|
        /// Recorder address (1 ~ 254). When it is 255, it is broadcast mode, PC will not respond.
        /// </summary>
        public byte DeviceAddress { get; set; }

        /// <summary>
        /// Ferrmeinitflag 保留|Ferrmeinitflag reserved(0x55 已经初始化；其他还没初始化)
        /// </summary>
        public byte FerrMeInitFlag { get; set; }

        /// <summary>
        /// 厂家号(1~63)|Manufacturer ID (1 ~ 63)
        /// </summary>
        public byte ManufacturerID { get; set; }

        /// <summary>
        /// Backing field for StartupMode; until it is set it holds 0, which is
        /// EnumStartupMode.None.
        /// </summary>
        EnumStartupMode startupMode;
        /// <summary>
        /// 启动方式
        /// Start mode
        /// </summary>
        public EnumStartupMode StartupMode
        {
            get
            {
                return startupMode;
            }
            set
            {
                startupMode = value;
                // The field write above bypasses the base class, so this assignment to
                // StartupModeDesc is the one step that sends a StartupMode change through
                // SetPropertyValue.
                this.StartupModeDesc =  value.GetDescription();
            }
        }
        /// <summary>
        /// 启动方式描述
        /// </summary>
        public string StartupModeDesc
        {
            get
            {
                // Always rebuilt from StartupMode with GetDescription, so text written to this
                // property directly never shows up in reads.
                return this.StartupMode.GetDescription();
            }
            set { this.SetPropertyValue<string>(value, "StartupModeDesc"); }
        }

        /// <summary>
        /// 记录仪当前工作状态
        /// </summary>
        public EnumWorkStatus WorkStatus { get; set; }

        /// <summary>
        /// 启动方式|Startup mode
        /// </summary>
        public EnumStartupWay startupWay = EnumStartupWay.None;
        /// <summary>
        /// 启动方式
        /// Start mode
        /// </summary>
        public EnumStartupWay StartupWay
        {
            get
            {
                return startupWay;
            }
            set
            {
                // startupWay is a public field, so code that assigns it directly skips this setter
                // and its StartupWayDesc write, though StartupWayDesc still reads the new value.
                startupWay = value;
                this.StartupWayDesc = value.GetDescription();
            }
        }
        /// <summary>
        /// 启动方式描述
        /// Start mode description
        /// </summary>
        public string StartupWayDesc
        {
            get
            {
                // Rebuilt from StartupWay on every read; a field left at its initial None gives
                // the description of None.
                return this.StartupWay.GetDescription();
            }
            set { this.SetPropertyValue<string>(value, "StartupWayDesc"); }
        }

        /// <summary>
        /// Backing field for StopWay; until it is set it holds 0, which is EnumStopWay.None.
        /// </summary>
        EnumStopWay stopWay;
        /// <summary>
        /// 停机方式|Shut down mode
        /// </summary>
        public EnumStopWay StopWay
        {
            get
            {
                return stopWay;
            }
            set
            {
                stopWay = value;
                // Same pattern as StartupMode: this description write is what reaches
                // SetPropertyValue, while the StopWayDesc getter recomputes the text itself.
                this.StopWayDesc = value.GetDescription();
            }
        }
        /// <summary>
        /// 停机方式描述
        /// Shut down mode desc
        /// </summary>
        public string StopWayDesc
        {
            get
            {
                return this.StopWay.GetDescription();
            }
            set { this.SetPropertyValue<string>(value, "StopWayDesc"); }
        }

        /// <summary>
        /// 停机原因|Shut down reason
        /// </summary>
        public EnumDowntimeReason DowntimeReason { get; set; }

        /// <summary>
        /// 省电模式
        /// Power saving mode
        /// </summary>
        public EnumPowerPatterns PowerPatterns { get; set; }


        /// <summary>
        /// Record interval in whole seconds; the default 0 formats as "00:00:00".
        /// </summary>
        int savedTimeInterval = 0;
        /// <summary>
        /// 记录间隔(秒)|Record interval (seconds)
        /// </summary>
        public int SavedTimeInterval
        {
            get { return savedTimeInterval; }
            set
            {
                savedTimeInterval = value;
                // new TimeSpan(0, 0, value) splits seconds into days, hours, minutes and seconds:
                // 3661 gives "01:01:01", 90000 gives "1.01:00:00" and -5 gives "-00:00:05". Every
                // int value fits within the TimeSpan range, so the constructor does not throw
                // here.
                this.SavedTimeIntervalDesc = new TimeSpan(0, 0, value).ToString();
            }
        }
        /// <summary>
        /// 记录间隔描述|Record interval description
        /// </summary>
        public string SavedTimeIntervalDesc
        {
            get
            {
                // Recomputed on each read, so it matches SavedTimeInterval even if this property
                // was written with other text.
                return new TimeSpan(0, 0, this.SavedTimeInterval).ToString();
            }
            set
            {
                this.SetPropertyValue<string>(value, "SavedTimeIntervalDesc");
            }
        }

        /// <summary>
        /// 存储器溢出次数(先进先出)|Memory overflow times( First-in first-out )
        /// </summary>
        public string MemoryOverflowTimes { get; set; }

        /// <summary>
        /// 启动通道数|Number of starting channels
        /// </summary>
        public int StartedChainCount { get; set; }


        /// <summary>
        /// 首次启动时间|The time of first start
        /// </summary>
        public DateTime SavedStartupDateTime
        {
            get { return this.GetPropertyValue<DateTime>("SavedStartupDateTime"); }
            set { this.SetPropertyValue<DateTime>(value, "SavedStartupDateTime"); }
        }

        /// <summary>
        /// 用户上位机设置时间|User host computer set time
        /// </summary>
        public DateTime TimeStartupDateTime { get; set; }

        /// <summary>
        /// 停机时间|Downtime
        /// </summary>
        public DateTime TimeStopDateTime { get; set; }

        /// <summary>
        /// 存储页号|The save page number
        /// </summary>
        public int MemoryRecordPageNumber { get; set; }

        /// <summary>
        /// 存储偏移|The save offset
        /// </summary>
        public int MemoryRecordOffset { get; set; }


        /// <summary>
        /// 停机时间点|Downtime
        /// </summary>
        public int StopNumber
        {
            get
            {
                return this.GetPropertyValue<int>("StopNumber");
            }
            set
            {
                this.SetPropertyValue<int>(value, "StopNumber");
            }
        }

        public int SavedNumber { get; set; }

        /// <summary>
        /// 背光模式|Backlight mode
        /// </summary>
        public EnumBacklightMode BacklightMode { get; set; }

        /// <summary>
        /// 背光打开时间|Backlit open time
        /// </summary>
        public int BacklightTime { get; set; }

        /// <summary>
        /// 绝对湿度单位|Absolute humidity unit
        /// </summary>
        public EnumUnit Unit { get; set; }

        /// <summary>
        /// 设备型号|Device model
        /// </summary>
        public string DeviceMode
        {
            get { return this.GetPropertyValue<string>("DeviceMode"); }
            set { this.SetPropertyValue<string>(value, "DeviceMode"); }
        }

        /// <summary>
        /// 设备序列号|Device serial number
        /// </summary>
        public string SerialNumber
        {
            get { return this.GetPropertyValue<string>("SerialNumber"); }
            set { this.SetPropertyValue<string>(value, "SerialNumber"); }
        }

        /// <summary>
        /// 设备存储空间|Device storage space
        /// </summary>
        public int MemoryCapacity
        {
            get { return this.GetPropertyValue<int>("MemoryCapacity"); }
            set { this.SetPropertyValue<int>(value, "MemoryCapacity"); }
        }

        /// <summary>
        /// 路数|Number of chains
        /// </summary>
        public List<ChainModel> ChainsInfo { get; set; } = new List<ChainModel>();

        /// <summary>
        /// 设备版本|Device version
        /// </summary>
        public string Version
        {
            get { return this.GetPropertyValue<string>("Version"); }
            set { this.SetPropertyValue<string>(value, "Version"); }
        }

        /// <summary>
        /// 首条记录|First record
        /// </summary>
        public string FirstRecordDate
        {
            get { return this.GetPropertyValue<string>("FirstRecordDate"); }
            set { this.SetPropertyValue<string>(value, "FirstRecordDate"); }
        }

        /// <summary>
        /// 末尾记录|End recording
        /// </summary>
        public string LastRecordData
        {
            get { return this.GetPropertyValue<string>("LastRecordData"); }
            set { this.SetPropertyValue<string>(value, "LastRecordData"); }
        }

        /// <summary>
        /// 最大值列表|Maximum list
        /// </summary>
        public ObservableCollection<DataStatistice> DataStatisticeList
        {
            get { return this.GetPropertyValue<ObservableCollection<DataStatistice>>("DataStatisticeList"); }
            set { this.SetPropertyValue<ObservableCollection<DataStatistice>>(value, "DataStatisticeList"); }
        }

        /// <summary>
        /// 构造
        /// </summary>
        public DeviceParameters()
        {
            // Starts with an empty collection, so callers can add entries without a null check.
            // ChainsInfo gets its empty list from its initializer instead.
            DataStatisticeList = new ObservableCollection<DataStatistice>();
        }
    }
}
