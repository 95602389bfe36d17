/*
 * Reads a data logger over the serial port helper held by MainWindow: its settings, channel setup,
 * hardware details and stored readings. It decodes the byte replies into DeviceParametersData,
 * TotalDataList and DataList, and builds per-channel statistics and the property tree shown beside
 * the chart. ConnectDevice and QuickSetting call LoadDeviceData, then LoadChainProperty, then
 * LoadDeviceHardwareInfo; LoadData pages through the readings and parses them with
 * ConstructDataModel. TotalDataList keeps every downloaded reading, and DataList is the possibly
 * filtered view the statistics and graph use. Other views learn of changes only through Messenger
 * tokens such as "RenderGraph" and "MsgInitDataGridColumn".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FlashLink.Model;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using ZedGraph;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using System.Drawing;
using GalaSoft.MvvmLight.Messaging;
using FlashLink.CustomException;
using System.Diagnostics;
using NLog;
using System.Collections.ObjectModel;
using System.Threading;
using FlashLink.Util;
using System.Threading.Tasks;

namespace FlashLink.ViewModel
{
	//图表区域
	public class ChartViewModel : CustomViewModel
	{
		/// <summary>
		/// Written to by QuickSetting on any failure and by LoadData when a retried page still
		/// fails.
		/// </summary>
		private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		#region Property
		//当前的设备参数
		public DeviceParameters DeviceParametersData
		{
			// LoadDeviceData, LoadChainProperty and LoadDeviceHardwareInfo all write into this one
			// instance in place. The order of ChainsInfo is the channel order used by parsing,
			// statistics and colours.
			get { return GetPropertyValue<DeviceParameters>(); }
			set { SetPropertyValue<DeviceParameters>(value); }
		}

		//树形结构的属性数据
		public ObservableCollection<TreeNode> TreeNodes
		{
			get { return GetPropertyValue<ObservableCollection<TreeNode>>(); }
			set { SetPropertyValue<ObservableCollection<TreeNode>>(value); }
		}

		//数据与图表的相关数据，实际只有一条数据
		public ObservableCollection<DataRelatedModel> DataRelatedInfoList
		{
			// LoadDeviceDataForDataTable clears this and adds one entry each time it runs.
			get { return GetPropertyValue<ObservableCollection<DataRelatedModel>>(); }
			set { SetPropertyValue<ObservableCollection<DataRelatedModel>>(value); }
		}

		//表格数据
		public ObservableCollection<DataModel> DataList
		{
			// Replaced with a new collection, not edited, by Filter, ResetFilter and LoadData;
			// CalculateDataStatistice and the first and last record dates read from it.
			get { return GetPropertyValue<ObservableCollection<DataModel>>(); }
			set { SetPropertyValue<ObservableCollection<DataModel>>(value); }
		}

		/// <summary>
		/// Backing field, so the constructor and other readers can get the value without running
		/// the setter's side effects.
		/// </summary>
		private bool fahrenheitChecked;
		public bool FahrenheitChecked
		{
			get { return fahrenheitChecked; }
			// Each assignment saves the choice to the common setting file, converts the limits and
			// readings of loaded temperature channels, recomputes statistics and asks the graph to
			// redraw. Assigning the value it already has converts nothing: UpdateTemperatureUnit
			// only picks channels still in the other unit.
			set
			{
				fahrenheitChecked = value;
				var commonSetting = SettingHelper.GetSetting<CommonSetting>(SettingHelper.CommonSettingPath);
				commonSetting.IsFahrenheit = value;
				SettingHelper.SaveSetting<CommonSetting>(commonSetting, SettingHelper.CommonSettingPath);
				UpdateTemperatureUnit(value);
				CalculateDataStatistice();
				GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(null, "RenderGraph");
			}
		}

		/// <summary>
		/// Holds all readings from the last download in the order they were read, with retried
		/// pages appended at the end. Filter and ResetFilter build DataList from it.
		/// </summary>
		public List<DataModel> TotalDataList { get; set; }

		//主界面点击导出数据按钮弹框相关Command
		public ICommand ShowExportDialogCommand { get; set; }

		//主界面点击过滤按钮弹框相关Command
		public ICommand ShowFilterDialogCommand { get; set; }

		/// <summary>
		/// Restores the unfiltered data; see ResetFilter.
		/// </summary>
		public ICommand ResetFilterCommand { get; set; }

		//快速设置按钮Command
		public ICommand QuickSettingCommand { get; set; }

		#endregion

		/// <summary>
		/// Channel types whose raw device values are in tenths. LoadChainProperty divides their
		/// limits by 10, so a raw 255 becomes 25.5. LoadData builds the same set of types inline as
		/// divideList.
		/// </summary>
		EnumChainDataType[] Divide10Unit = new EnumChainDataType[] { EnumChainDataType.Temperature, EnumChainDataType.Humidity, EnumChainDataType.Gas_Pressure, EnumChainDataType.Pressure };

		//显示图表据的颜色
		private System.Drawing.Color[] colorArray = new System.Drawing.Color[] {
			System.Drawing.Color.Blue,
			System.Drawing.Color.Red,
			System.Drawing.Color.Green,
			System.Drawing.Color.Orange,
			System.Drawing.Color.Black,
			System.Drawing.Color.Yellow,
			System.Drawing.Color.RosyBrown,
			System.Drawing.Color.Pink
		};

		/// <summary>
		/// Wires the four commands, creates empty collections and adds the two root tree nodes,
		/// device properties and channel properties. ResetTreeViewData later fills them.
		/// </summary>
		public ChartViewModel()
		{
			ShowExportDialogCommand = new RelayCommand(ShowExportDialog);
			ShowFilterDialogCommand = new RelayCommand(ShowFilterDialog);
			ResetFilterCommand = new RelayCommand(ResetFilter);
			QuickSettingCommand = new RelayCommand(QuickSetting);
			DeviceParametersData = new DeviceParameters();
			TreeNodes = new ObservableCollection<TreeNode>();
			TreeNodes.Add(new TreeNode() { NodeName = LanguageResourceHelper.GetMessage("ChartTreeElementDeviceProperty") });//设备属性
			TreeNodes.Add(new TreeNode() { NodeName = LanguageResourceHelper.GetMessage("ChartTreeElementChainProperty") });//通道属性
			DataList = new ObservableCollection<DataModel>();
			TotalDataList = new List<DataModel>();

			DataRelatedInfoList = new ObservableCollection<DataRelatedModel>();
			var setting = SettingHelper.GetSetting<CommonSetting>(SettingHelper.CommonSettingPath);
			// Goes through the property, not the field, so startup also saves the setting back,
			// runs the unit conversion and sends "RenderGraph".
			FahrenheitChecked = setting.IsFahrenheit;
		}




		//弹出数据导出对话框
		private void ShowExportDialog()
		{
			// Modal; the call returns only after the dialog closes.
			var dialog = new Views.DataExportDialog();
			dialog.ShowDialog();
		}

		//弹出数据过滤对话框
		private void ShowFilterDialog()
		{
			var dialog = new Views.DataFilterDialog();
			dialog.ShowDialog();
		}

		private void ResetFilter()
		{
			// A fresh collection drops any time filter. Statistics are then recomputed for the
			// full set.
			DataList = new ObservableCollection<DataModel>(TotalDataList);
			CalculateDataStatistice();
			GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(null, "RenderGraph");
		}

		//快速设置
		private void QuickSetting()
		{
			// Reads the device's current settings and writes them straight back through
			// ParametersViewModel. Any failure in the connect, read or save steps is logged and
			// reported to the user as a failed save.
			try
			{
				// Opens the port only if it is closed, so an existing connection is reused.
				if (!MainWindow.SerialPortHelperInstance.IsOpen)
					MainWindow.SerialPortHelperInstance.TryConnectionSerial();

				LoadDeviceData();
				LoadChainProperty();
				LoadDeviceHardwareInfo();

				// LoadConfig must take the freshly read parameters before Save, or the save writes
				// whatever the parameters screen held before.
				var parametersObj = MainWindow.Locator.ParametersViewModel;
				parametersObj.LoadConfig(DeviceParametersData);
				parametersObj.Save();
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				System.Windows.MessageBox.Show(LanguageResourceHelper.GetMessage("MessageSaveFailed"));
			}
		}

		/// <summary>
		/// 显示正在连接设备的提示状态
		/// </summary>
		public bool IsConnecting { get; set; }

		/// <summary>
		/// 连接设备 加载配置信息等
		/// </summary>
		public void ConnectDevice()
		{
			try
			{
				// The finally block clears this flag whether the connection succeeds or the
				// exception is rethrown.
				IsConnecting = true;

				if (!MainWindow.SerialPortHelperInstance.IsOpen)
					MainWindow.SerialPortHelperInstance.TryConnectionSerial();

				// The status label is changed only through the dispatcher, so this method can run
				// on a worker thread while the serial reads block.
				System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
				  {
					  MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
					  mainWindow.StatusLabel.Content = LanguageResourceHelper.GetMessage("InLoading");
				  }));

				// Order matters: LoadChainProperty needs StartedChainCount from LoadDeviceData,
				// and re-reads basic info itself if that count is still zero.
				LoadDeviceData();
				LoadChainProperty();
				LoadDeviceHardwareInfo();

				// Sent after the channels are loaded, so grid columns can be built from the new
				// ChainsInfo.
				GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(null, "MsgInitDataGridColumn");
				System.Windows.Application.Current.Dispatcher.Invoke(() =>
				{
					// Tree rebuild, status text and parameter screen load all run on the UI
					// thread, after all serial reads are done.
					ResetTreeViewData();
					MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
					mainWindow.StatusLabel.Content = LanguageResourceHelper.GetMessage("Completed");

					var parametersObj = MainWindow.Locator.ParametersViewModel;
					parametersObj.LoadConfig(DeviceParametersData);
				});
			}
			catch (Exception)
			{
				// Errors go to the caller unchanged; only IsConnecting is reset here.
				throw;
			}
			finally
			{
				IsConnecting = false;
			}
		}
		//载入传感器数据
		public void LoadDeviceData()
		{
			// The reply is read at fixed offsets up to index 105, so it must hold at least 106
			// bytes or GetRange or the indexer throws. Fields whose byte matches none of the
			// listed codes keep the value from the previous read.
			List<byte> result = MainWindow.SerialPortHelperInstance.GetDeviceBasicInfo();
			// Bytes 0–29 hold the user name and 30–59 the title, decoded with the process's
			// default encoding.
			DeviceParametersData.UserName = Encoding.Default.GetString(result.GetRange(0, 30).GetValidByteArray());
			DeviceParametersData.Title = Encoding.Default.GetString(result.GetRange(30, 30).GetValidByteArray());
			DeviceParametersData.DeviceAddress = result[60];
			DeviceParametersData.FerrMeInitFlag = result[61];
			DeviceParametersData.ManufacturerID = result[62];
			// Byte 63: 0 maps to enum value 1, and any other byte to 2.
			DeviceParametersData.StartupMode = (EnumStartupMode)((result[63] == 0x00) ? 1 : 2);
			// Byte 64 is inverted compared with byte 63: 0 gives status value 2, anything else 1.
			DeviceParametersData.WorkStatus = (EnumWorkStatus)((result[64] == 0x00) ? 2 : 1);
			// Any code other than 01–04 leaves StartupWay as it was.
			if (result[65] == 0x01) //65	启动方式：01：立即启动	02：定时启动	03：手动启动	04：PC启动
			{
				DeviceParametersData.StartupWay = EnumStartupWay.StartupImmediately;
			}
			else if (result[65] == 0x02)
			{
				DeviceParametersData.StartupWay = EnumStartupWay.TimingStartup;
			}
			else if (result[65] == 0x03)
			{
				DeviceParametersData.StartupWay = EnumStartupWay.ManualStartup;
			}
			else if (result[65] == 0x04)
			{
				DeviceParametersData.StartupWay = EnumStartupWay.PCStartup;
			}
			// Any code other than 01–05 leaves StopWay as it was.
			if (result[66] == 0x01) //66		停止方式：01：存满存储器自动停止	02：定时停止	03：先进先出	04：存满N次自动停止 05：手动停止
			{
				DeviceParametersData.StopWay = EnumStopWay.StopByFullMemory;
			}
			else if (result[66] == 0x02)
			{
				DeviceParametersData.StopWay = EnumStopWay.TimeToStop;
			}
			else if (result[66] == 0x03)
			{
				DeviceParametersData.StopWay = EnumStopWay.FirstInFirstOut;
			}
			else if (result[66] == 0x04)
			{
				DeviceParametersData.StopWay = EnumStopWay.StopByTimes;
			}
			else if (result[66] == 0x05)
			{
				DeviceParametersData.StopWay = EnumStopWay.ManualStop;
			}
			// An unlisted code leaves DowntimeReason as it was.
			if (result[67] == 0xFF)    //67	0xFF：未停止过	0x01：手动停止	02	存满存储器自动停止	03	定时自动停止	04	PC停止	05	定时启动但未到时间	06	到达最大运行次数	88	按键启动但未到按键时间
			{
				DeviceParametersData.DowntimeReason = EnumDowntimeReason.NotStop;
			}
			else if (result[67] == 0x01)
			{
				DeviceParametersData.DowntimeReason = EnumDowntimeReason.ManualStop;
			}
			else if (result[67] == 0x02)
			{
				DeviceParametersData.DowntimeReason = EnumDowntimeReason.FullMemoryStop;
			}
			else if (result[67] == 0x03)
			{
				DeviceParametersData.DowntimeReason = EnumDowntimeReason.TimingStop;
			}
			else if (result[67] == 0x04)
			{
				DeviceParametersData.DowntimeReason = EnumDowntimeReason.PCStop;
			}
			else if (result[67] == 0x05)
			{
				DeviceParametersData.DowntimeReason = EnumDowntimeReason.TimeStartupAndNotYet;
			}
			else if (result[67] == 0x06)
			{
				DeviceParametersData.DowntimeReason = EnumDowntimeReason.ReachMaxTimes;
			}
			else if (result[67] == 0x88)
			{
				DeviceParametersData.DowntimeReason = EnumDowntimeReason.KeyToStartAndNotYet;
			}
			// Byte 68: only 0x01 gives value 1; every other byte gives 2.
			DeviceParametersData.PowerPatterns = (EnumPowerPatterns)((result[68] == 0x01) ? 1 : 2);    //工作模式
																									   //已保存的时间间隔
			var tempTimeInterval = result.GetRange(69, 4);
			// Bytes 69–72 arrive most significant first. BitConverter reads them in machine order,
			// which is little-endian on usual PCs, so they are reversed first. For example 00 00
			// 00 3C becomes 3C 00 00 00, which reads as 60 seconds.
			tempTimeInterval.Reverse();
			DeviceParametersData.SavedTimeInterval = BitConverter.ToInt32(tempTimeInterval.ToArray(), 0);  //记录间隔
			// Byte 73 is stored as its decimal text, for example 0x0A becomes "10".
			DeviceParametersData.MemoryOverflowTimes = result[73].ToString();

			// Byte 74 is a mask of consecutive channel bits starting at bit 0: 0x07 has three low
			// bits set, so three channels. Any other pattern leaves StartedChainCount unchanged.
			if (result[74] == 0x01)
			{
				DeviceParametersData.StartedChainCount = 1;
			}
			else if (result[74] == 0x03)
			{
				DeviceParametersData.StartedChainCount = 2;
			}
			else if (result[74] == 0x07)
			{
				DeviceParametersData.StartedChainCount = 3;
			}
			else if (result[74] == 0x0F)
			{
				DeviceParametersData.StartedChainCount = 4;
			}
			else if (result[74] == 0x1F)
			{
				DeviceParametersData.StartedChainCount = 5;
			}
			else if (result[74] == 0x3F)
			{
				DeviceParametersData.StartedChainCount = 6;
			}
			else if (result[74] == 0x7F)
			{
				DeviceParametersData.StartedChainCount = 7;
			}
			else if (result[74] == 0xFF)
			{
				DeviceParametersData.StartedChainCount = 8;
			}
			// The system screen's channel list is rebuilt as 1..StartedChainCount, for example
			// [1,2,3] for three channels.
			MainWindow.Locator.SystemViewModel.ChannelNumberList = new ObservableCollection<int>();
			for (int i = 1; i <= DeviceParametersData.StartedChainCount; i++)
			{
				MainWindow.Locator.SystemViewModel.ChannelNumberList.Add(i);
			}

			try
			{
				// Bytes 75–80 hold the year as an offset from 2000, then month, day, hour, minute
				// and second. An impossible value such as month 0 makes the DateTime constructor
				// throw, and the date becomes DateTime.MinValue.
				DeviceParametersData.SavedStartupDateTime = new DateTime(2000 + result[75], result[76], result[77], result[78], result[79], result[80]);
			}
			catch (Exception)
			{
				DeviceParametersData.SavedStartupDateTime = DateTime.MinValue;
			}
			// A zero year byte means no timed start is set, and the previous TimeStartupDateTime
			// is kept.
			if (result[81] != 0x00)
			{
				try
				{
					DeviceParametersData.TimeStartupDateTime = new DateTime(2000 + result[81], result[82], result[83], result[84], result[85], result[86]);
				}
				catch (Exception)
				{
					DeviceParametersData.TimeStartupDateTime = DateTime.MinValue;
				}
			}
			// Same layout as the timed start, bytes 87–92; a zero year byte leaves
			// TimeStopDateTime untouched.
			if (result[87] != 0x00)
			{
				try
				{
					DeviceParametersData.TimeStopDateTime = new DateTime(2000 + result[87], result[88], result[89], result[90], result[91], result[92]);
				}
				catch (Exception)
				{
					DeviceParametersData.TimeStopDateTime = DateTime.MinValue;
				}
			}
			//93	存储器记录时第一页
			//95	存储器记录结束页
			//97	停止编号 0xFF：未停止过
			//99	已保存的记录个数
			//103	背光模式 0：独立寄存	1：信息记录	2：USB 供电记录
			//104   背光亮度	10~240秒
			//105   温度制式  0x11 是摄氏度;0x20 是华氏度
			DeviceParametersData.MemoryRecordPageNumber = result.GetRange(93, 2).BytesToInt();
			DeviceParametersData.MemoryRecordOffset = result.GetRange(95, 2).BytesToInt();
			DeviceParametersData.StopNumber = result.GetRange(97, 2).BytesToInt();
			// The saved record count spans four bytes, 99–102, unlike the two-byte page fields
			// before it.
			DeviceParametersData.SavedNumber = result.GetRange(99, 4).BytesToInt();
			// A backlight code other than 0–2 leaves BacklightMode unchanged.
			if (result[103] == 0x00)
			{
				DeviceParametersData.BacklightMode = EnumBacklightMode.StandaloneRecording;
			}
			else if (result[103] == 0x01)
			{
				DeviceParametersData.BacklightMode = EnumBacklightMode.MessageRecording;
			}
			else if (result[103] == 0x02)
			{
				DeviceParametersData.BacklightMode = EnumBacklightMode.USBRecording;
			}
			DeviceParametersData.BacklightTime = result[104];

			// Only 0x11 counts as Celsius; every other byte, not just 0x20, is taken as
			// Fahrenheit. The system screen's unit selection is set to match.
			if (result[105] == 0x11)
			{
				DeviceParametersData.Unit = EnumUnit.Celsius;
				MainWindow.Locator.SystemViewModel.TemperatureUnitSelected = EnumUnit.Celsius;
			}
			else
			{
				DeviceParametersData.Unit = EnumUnit.Fahrenheit;
				MainWindow.Locator.SystemViewModel.TemperatureUnitSelected = EnumUnit.Fahrenheit;
			}
		}

		//载入通道属性
		public void LoadChainProperty()
		{
			// If the count is still zero after this re-read, the loop below does nothing and
			// ChainsInfo ends up empty.
			if (DeviceParametersData.StartedChainCount == 0)
			{
				LoadDeviceData();
			}

			DeviceParametersData.ChainsInfo.Clear();

			for (int i = 1; i <= DeviceParametersData.StartedChainCount; i++)
			{
				// One request per channel, numbered from 1, in the order the channels are later
				// parsed and shown.
				List<byte> result = MainWindow.SerialPortHelperInstance.GetChainInfo(i);
				ChainModel data = new ChainModel();
				// Byte 0 is kept as text. Later code builds property names "Chain" +
				// ChainParameter + "Value" and checks for "1".."8", so it must be a channel number
				// from 1 to 8.
				data.ChainParameter = result[0].ToString();    //通道号
				data.ChainDataType = ParseChainDataType(result[1]);    //通道类型
				// Temperature channels ignore the device's unit byte and follow the user's
				// Fahrenheit choice instead.
				if (data.ChainDataType == EnumChainDataType.Temperature)
				{
					if (FahrenheitChecked)
					{
						data.ChainUnit = EnumChainUnit.Fahrenheit;
					}
					else
					{
						data.ChainUnit = EnumChainUnit.Celsius;
					}
				}
				else
				{
					data.ChainUnit = ParseChainUnit(result[2]);    //通道单位
				}
				data.DataRangeLength = result[3]; //字节长度

				// Divisor for the limits below: 10 for types in Divide10Unit, otherwise 1.
				double unitTag = 1;
				if (Divide10Unit.Contains(data.ChainDataType))
				{
					unitTag = 10;
				}
				// Bytes 5–6 and 7–8 hold the range, byte 13 the alarm switch, and 15–16 and 17–18
				// the alarm limits. With the divisor 10, a raw 250 reads as 25.0.
				data.MinValue = result.GetRange(5, 2).BytesToInt() / unitTag; //测量范围下限
				data.MaxValue = result.GetRange(7, 2).BytesToInt() / unitTag; //测量范围上限
				data.Alarm = result[13] == 0x00 ? false : true;  //是否报警开启
				data.MinAlarm = result.GetRange(15, 2).BytesToInt() / unitTag; //报警下限
				data.MaxAlarm = result.GetRange(17, 2).BytesToInt() / unitTag; //报警上限
				// Limits from the device are in Celsius and are converted here when Fahrenheit is
				// chosen, for example 25.0 becomes 77.0.
				if (data.ChainUnit == EnumChainUnit.Fahrenheit)
				{
					data.MinValue = UpdateTemperatureValue(data.MinValue, true);
					data.MaxValue = UpdateTemperatureValue(data.MaxValue, true);
					data.MinAlarm = UpdateTemperatureValue(data.MinAlarm, true);
					data.MaxAlarm = UpdateTemperatureValue(data.MaxAlarm, true);
				}

				DeviceParametersData.ChainsInfo.Add(data);

				// Blocks the calling thread for 10 ms between channel requests.
				Task.Delay(10).Wait();
			}
		}

		/// <summary>
		/// 载入设备的硬件信息
		/// </summary>
		public void LoadDeviceHardwareInfo()
		{
			//解析设备型号
			List<byte> result = MainWindow.SerialPortHelperInstance.GetDeviceHardwareInfo(true);
			// Two reply layouts, told apart by length. With 25 bytes, the serial number has 9
			// bytes, the version is at 20 and the capacity at 21–24. Otherwise the serial has 8
			// bytes, the version is at 19 and the capacity at 20–23. The version is built from the
			// first two decimal digits of the byte, so 23 becomes "2.3".
			if (result.Count == 25)
			{
				DeviceParametersData.DeviceMode = Encoding.Default.GetString(result.GetRange(0, 9).GetValidByteArray());
				DeviceParametersData.SerialNumber = Encoding.Default.GetString(result.GetRange(9, 9).GetValidByteArray());
				DeviceParametersData.Version = result[20].ToString()[0] + "." + result[20].ToString()[1];
				DeviceParametersData.MemoryCapacity = result.GetRange(21, 4).BytesToInt();
			}
			else
			{
				DeviceParametersData.DeviceMode = Encoding.Default.GetString(result.GetRange(0, 9).GetValidByteArray());
				DeviceParametersData.SerialNumber = Encoding.Default.GetString(result.GetRange(9, 8).GetValidByteArray());
				DeviceParametersData.Version = result[19].ToString()[0] + "." + result[19].ToString()[1];
				DeviceParametersData.MemoryCapacity = result.GetRange(20, 4).BytesToInt();
			}
			
		}

		/// <summary>
		/// 显示正在载入数据的状态
		/// </summary>
		public bool IsLoadingData { get; set; }

		//载入传感器的测量数据
		public void LoadData(CancellationTokenSource source)
		{
			//1.初始化数据模型
			//2.读取数据并丢进数据模型，并计算平均值最大值最小值
			try
			{
				// Steps: get the page count, read each page, retry the pages that timed out once,
				// convert Fahrenheit channels, sort into DataList, then compute statistics and the
				// header and notify the views. Errors are shown in a message box, not thrown.
				IsLoadingData = true;
				ProcessViewModel viewModel = MainWindow.Locator.ProcessViewModel;
				//1.获得数据的总长度 
				var packageCountData = MainWindow.SerialPortHelperInstance.GetDataTotalPackagesCount(); //要求PC 读取记录总数指令
				// Number of pages to request; the loop below asks for pages 1..pageCount.
				int pageCount = packageCountData.BytesToInt();

				// DataList and the progress model are bound to the UI, so they are reset on the UI
				// thread.
				System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
				{
					DataList.Clear();
					viewModel.InitViewModel(pageCount);
				}));

				decimal percentage = 0;
				int chainCount = DeviceParametersData.ChainsInfo.Count;

				// Bytes of channel values in each record, after the 6 time bytes. For example, two
				// channels of 2 bytes each give 4, so each record is 10 bytes.
				int totalDataValueLength = DeviceParametersData.ChainsInfo.Sum(e => e.DataRangeLength);

				List<double> divideList = new List<double>();
				// One divisor per channel, in ChainsInfo order; ConstructDataModel divides channel
				// n's raw value by divideList[n-1].
				DeviceParametersData.ChainsInfo.ForEach(e =>
				{
					if (e.ChainDataType == EnumChainDataType.Temperature
					  || e.ChainDataType == EnumChainDataType.Humidity
					  || e.ChainDataType == EnumChainDataType.Gas_Pressure
					  || e.ChainDataType == EnumChainDataType.Pressure)
					{
						divideList.Add(10);
					}
					else
					{
						divideList.Add(1);
					}
				});


				// Pages whose read timed out with SerialNoResponseException; each gets one more
				// try after the main loop.
				var exceptionPageList = new List<short>();

				// A new list replaces the old one, so earlier readings are gone even if this
				// download is cancelled.
				TotalDataList = new List<DataModel>();

				//2.根据数据包的大小一次读取
				for (short packageIndex = 1; packageIndex <= pageCount; packageIndex++)
				{
					// On cancel the method returns without sorting, statistics, messages or
					// closing the progress window; TotalDataList keeps only the pages read so far.
					if (source.Token.IsCancellationRequested)
					{
						return;
					}

					//读取数据包 
					List<byte> completeData = new List<byte>();
					// Only a no-response timeout is deferred for retry; any other exception ends
					// the download and reaches the outer handlers.
					try
					{
						completeData = MainWindow.SerialPortHelperInstance.GetData(packageIndex);

					}
					catch (SerialNoResponseException)
					{
						//记录读取失败的索引
						exceptionPageList.Add(packageIndex);
						//去读取下一页数据
						continue;
					}
					catch (Exception)
					{
						throw;
					}
					List<DataModel> resolveData = ConstructDataModel(completeData, totalDataValueLength, chainCount, divideList);
					if (resolveData.Any())
					{
						TotalDataList.AddRange(resolveData);
					}
					// Progress adds 100/pageCount each page on the UI thread. With 3 pages the
					// decimal total ends just below 100, so (int) gives 99, and it is set to 100
					// after the loop.
					System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
					{
						viewModel.Value++;
						percentage += new decimal(100) / pageCount;
						viewModel.Percentage = (int)percentage;
					}));
				}
				// Retried pages are appended after all others. A second failure is only logged,
				// and that page's readings are missing.
				if (exceptionPageList.Any())
				{
					//对读取失败的页进行二次读取
					exceptionPageList.ForEach(pageIndex =>
					{
						try
						{
							List<byte> completeData = MainWindow.SerialPortHelperInstance.GetData(pageIndex);
							List<DataModel> resolveData = ConstructDataModel(completeData, totalDataValueLength, chainCount, divideList);
							if (resolveData.Any())
							{
								TotalDataList.AddRange(resolveData);
							}
						}
						catch (Exception)
						{
							Logger.Error($"第二次读取数据失败，数据包编号:{pageIndex}");
						}
					});

				}
				System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
				{
					viewModel.Percentage = 100;
				}));
				//华氏度通道的读数由摄氏度换算
				DeviceParametersData.ChainsInfo.Where(o => o.ChainUnit == EnumChainUnit.Fahrenheit).ToList().ForEach(o =>
				{
					// The device sends Celsius readings. Each Fahrenheit channel's Chain{n}Value
					// property is found by name and converted for every record, while the
					// missing-value markers pass through unchanged.
					var property = typeof(DataModel).GetProperty("Chain" + o.ChainParameter + "Value");
					TotalDataList.ForEach(e => property.SetValue(e, UpdateTemperatureValue((double)property.GetValue(e), true)));
				});
				//解析完成排序后再进行丢进数据列表里
				var orderData = TotalDataList.OrderBy(o => o.RecordDateTime);
				// Only DataList is sorted by time; TotalDataList stays in read order.
				DataList = new ObservableCollection<DataModel>(orderData);

				// true makes CalculateDataStatistice rebuild the statistics rows and reassign
				// colours for the new download.
				CalculateDataStatistice(true);

				// Must follow CalculateDataStatistice, which sets the first and last record dates
				// this header copies.
				LoadDeviceDataForDataTable(true);

				GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(null, "MsgInitDataGridColumn");
				GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(null, "RenderGraph");

				GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(null, "MsgProgressWindowClose");
			}
			catch (SerialIsReadingException se)
			{
				// A read already in progress is reported, and the progress window is closed here;
				// any error while closing it is ignored.
				System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
				{
					System.Windows.Forms.MessageBox.Show(se.Message);
					MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
					if (mainWindow.ProcessWindow != null)
					{
						try
						{
							mainWindow.ProcessWindow.Close();
						}
						catch (Exception) { }
					}

				}));
			}
			catch (Exception ex)
			{
				// Other errors only show their message; the progress window is not closed in this
				// branch.
				System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
				{
					System.Windows.Forms.MessageBox.Show(ex.Message);
				}));
			}
			finally
			{
				IsLoadingData = false;
			}
		}

		//刷新表头数据的状态
		public void LoadDeviceDataForDataTable(bool isDownload)
		{
			// Clearing and adding happen on the UI thread, while the entry itself is built on the
			// calling thread.
			System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				DataRelatedInfoList.Clear();
			}));

			//已加载数据与图形相关信息
			DataRelatedModel dataRelatedModel = new DataRelatedModel();
			dataRelatedModel.SerialNumber = DeviceParametersData.SerialNumber;
			// isDownload only chooses the source label: device download or imported file.
			dataRelatedModel.DataSource = isDownload ? LanguageResourceHelper.GetMessage("DownloadHeaderStr") : LanguageResourceHelper.GetMessage("ImportHeaderStr");    //强制导入
			dataRelatedModel.ChannelNumber = DeviceParametersData.ChainsInfo.Count.ToString();
			dataRelatedModel.DataInterval = DeviceParametersData.SavedTimeIntervalDesc;
			// Counts all downloaded readings, not the filtered DataList.
			dataRelatedModel.TotalCount = TotalDataList.Count.ToString();
			dataRelatedModel.CurveStartTime = DeviceParametersData.FirstRecordDate;
			dataRelatedModel.CurveEndTime = DeviceParametersData.LastRecordData;
			System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				DataRelatedInfoList.Add(dataRelatedModel);
			}));
		}

		//计算测量的数据
		public void CalculateDataStatistice(bool initColor = false)
		{
			// The first and last dates come from DataList's order, so they are correct only if
			// DataList is sorted. For each channel, readings equal to -3276.7 or -32767 are
			// skipped as missing, a raw -32767 before and after division by 10. Max, min, rounded
			// mean and population variance around that rounded mean are then computed.
			try
			{
				var parameters = DeviceParametersData;
				// Both become null when DataList is empty.
				parameters.FirstRecordDate = DataList.FirstOrDefault()?.RecordDateTime.ToString("yyyy-MM-dd HH:mm:ss");
				parameters.LastRecordData = DataList.LastOrDefault()?.RecordDateTime.ToString("yyyy-MM-dd HH:mm:ss");

				// The statistics rows are also rebuilt when their count no longer matches the
				// channel count, for example after a reconnect to a device with more channels.
				initColor = initColor || DeviceParametersData.DataStatisticeList.Count != DeviceParametersData.ChainsInfo.Count;
				if (initColor)
				{
					System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
					{
						DeviceParametersData.DataStatisticeList.Clear();
					}));
				}


				var chainLength = DeviceParametersData.ChainsInfo.Count;
				int index = 0;
				var chainStr = LanguageResourceHelper.GetMessage("ChainStr");
				DeviceParametersData.ChainsInfo.ForEach(o =>
				{
					// index is the 1-based position in ChainsInfo and picks Chain{index}Value,
					// matching how ConstructDataModel fills values by position.
					index++;
					//获得当前设备位于容器的设备数据对象
					DataStatistice data;

					if (initColor)
					{
						data = new DataStatistice();

						System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
						{
							DeviceParametersData.DataStatisticeList.Add(data);
						}));

					}
					else
					{
						// Reuses the existing row, keeping the user's colour and Enable choices.
						data = DeviceParametersData.DataStatisticeList[index - 1];
					}

					data.ChainName = chainStr + o.ChainParameter;
					data.ChainDataType = o.ChainDataType.GetDescription();

					if (initColor)
					{
						// Eight colours, one per possible channel position: position 1 is blue,
						// position 2 red, and so on.
						var color = colorArray[index - 1];
						data.Color = System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
						data.Enable = true;
					}

					IEnumerable<DataModel> selectDataModel = null;
					if (index == 1)
					{
						// A lazy query, so each Max, Min, Average, Sum and Count below re-reads
						// DataList.
						selectDataModel = DataList.Where(e => e.Chain1Value != -3276.7 && e.Chain1Value != -32767);
						if (selectDataModel.Any())
						{
							data.MaxValue = selectDataModel.Max(e => e.Chain1Value);
							data.MinValue = selectDataModel.Min(e => e.Chain1Value);
							data.AverageValue = Math.Round(selectDataModel.Average(e => e.Chain1Value), 1);
							// Example: readings 20 and 22 give a mean of 21, squared deviations 1
							// + 1 = 2, and 2 / 2 = 1.0.
							data.Variance = Math.Round(selectDataModel.Sum(e => (Math.Pow(e.Chain1Value - data.AverageValue, 2))) / selectDataModel.Count(), 1);
						}
					}
					else if (index == 2)
					{
						selectDataModel = DataList.Where(e => e.Chain2Value != -3276.7 && e.Chain2Value != -32767);
						if (selectDataModel.Any())
						{
							data.MaxValue = selectDataModel.Max(e => e.Chain2Value);
							data.MinValue = selectDataModel.Min(e => e.Chain2Value);
							data.AverageValue = Math.Round(selectDataModel.Average(e => e.Chain2Value), 1);
							data.Variance = Math.Round(selectDataModel.Sum(e => (Math.Pow(e.Chain2Value - data.AverageValue, 2))) / selectDataModel.Count(), 1);
						}
					}
					else if (index == 3)
					{
						selectDataModel = DataList.Where(e => e.Chain3Value != -3276.7 && e.Chain3Value != -32767);
						if (selectDataModel.Any())
						{
							data.MaxValue = selectDataModel.Max(e => e.Chain3Value);
							data.MinValue = selectDataModel.Min(e => e.Chain3Value);
							data.AverageValue = Math.Round(selectDataModel.Average(e => e.Chain3Value), 1);
							data.Variance = Math.Round(selectDataModel.Sum(e => (Math.Pow(e.Chain3Value - data.AverageValue, 2))) / selectDataModel.Count(), 1);
						}
					}
					else if (index == 4)
					{
						selectDataModel = DataList.Where(e => e.Chain4Value != -3276.7 && e.Chain4Value != -32767);
						if (selectDataModel.Any())
						{
							data.MaxValue = selectDataModel.Max(e => e.Chain4Value);
							data.MinValue = selectDataModel.Min(e => e.Chain4Value);
							data.AverageValue = Math.Round(selectDataModel.Average(e => e.Chain4Value), 1);
							data.Variance = Math.Round(selectDataModel.Sum(e => (Math.Pow(e.Chain4Value - data.AverageValue, 2))) / selectDataModel.Count(), 1);
						}
					}
					else if (index == 5)
					{
						selectDataModel = DataList.Where(e => e.Chain5Value != -3276.7 && e.Chain5Value != -32767);
						if (selectDataModel.Any())
						{
							data.MaxValue = selectDataModel.Max(e => e.Chain5Value);
							data.MinValue = selectDataModel.Min(e => e.Chain5Value);
							data.AverageValue = Math.Round(selectDataModel.Average(e => e.Chain5Value), 1);
							data.Variance = Math.Round(selectDataModel.Sum(e => (Math.Pow(e.Chain5Value - data.AverageValue, 2))) / selectDataModel.Count(), 1);
						}
					}
					else if (index == 6)
					{
						selectDataModel = DataList.Where(e => e.Chain6Value != -3276.7 && e.Chain6Value != -32767);
						if (selectDataModel.Any())
						{
							data.MaxValue = selectDataModel.Max(e => e.Chain6Value);
							data.MinValue = selectDataModel.Min(e => e.Chain6Value);
							data.AverageValue = Math.Round(selectDataModel.Average(e => e.Chain6Value), 1);
							data.Variance = Math.Round(selectDataModel.Sum(e => (Math.Pow(e.Chain6Value - data.AverageValue, 2))) / selectDataModel.Count(), 1);
						}
					}
					else if (index == 7)
					{
						selectDataModel = DataList.Where(e => e.Chain7Value != -3276.7 && e.Chain7Value != -32767);
						if (selectDataModel.Any())
						{
							data.MaxValue = selectDataModel.Max(e => e.Chain7Value);
							data.MinValue = selectDataModel.Min(e => e.Chain7Value);
							data.AverageValue = Math.Round(selectDataModel.Average(e => e.Chain7Value), 1);
							data.Variance = Math.Round(selectDataModel.Sum(e => (Math.Pow(e.Chain7Value - data.AverageValue, 2))) / selectDataModel.Count(), 1);
						}
	}
					else if (index == 8)
					{
						selectDataModel = DataList.Where(e => e.Chain8Value != -3276.7 && e.Chain8Value != -32767);
						if (selectDataModel.Any())
						{
							data.MaxValue = selectDataModel.Max(e => e.Chain8Value);
							data.MinValue = selectDataModel.Min(e => e.Chain8Value);
							data.AverageValue = Math.Round(selectDataModel.Average(e => e.Chain8Value), 1);
							data.Variance = Math.Round(selectDataModel.Sum(e => (Math.Pow(e.Chain8Value - data.AverageValue, 2))) / selectDataModel.Count(), 1);
						}
					}

					// Example: max 26.4 and min 20.0 give MaximumDiff 6.4 and Fluctuate "±3.2".
					if (selectDataModel.Any())
					{
						data.MaximumDiff = Math.Round(data.MaxValue - data.MinValue, 1);
						data.Fluctuate = "±" + Math.Round((data.MaxValue - data.MinValue) / 2, 2);
					}
					else
					{
						// A channel with no valid readings shows zeros instead of keeping the old
						// figures.
						data.MaxValue = 0;
						data.MinValue = 0;
						data.AverageValue = 0;
						data.Variance = 0;
						data.MaximumDiff = 0;
						data.Fluctuate = "±0";
					}
				});
			}
			catch (Exception)
			{
				throw;
			}

		}

		//重置设备树属性
		public void ResetTreeViewData()
		{
			// Rebuilds both tree branches from DeviceParametersData using localised label
			// prefixes, so it must run after the load methods.
			var chainStr = LanguageResourceHelper.GetMessage("ChainStr");
			var StartSaveTimeStr = LanguageResourceHelper.GetMessage("RecordPropertyStartupTimeStr");
			var nameStr = LanguageResourceHelper.GetMessage("BasicPropertyUserNameStr");
			var titleStr = LanguageResourceHelper.GetMessage("BasicPropertyTitleStr");
			var MemoryCapacityStr = LanguageResourceHelper.GetMessage("ChartTreeElementMemoryCapacity");
			var WorkStatusStr = LanguageResourceHelper.GetMessage("ChartTreeElementWorkStatus");
			var StartModeStr = LanguageResourceHelper.GetMessage("RecordPropertyStartupModeStr");
			var StopModeStr = LanguageResourceHelper.GetMessage("RecordPropertyStopModeStr");
			var PowerModeStr = LanguageResourceHelper.GetMessage("MonitorPropertyDisplayRefreshStr");
			var FrequencyStr = LanguageResourceHelper.GetMessage("MonitorPropertyRecordIntervalStr");
			var WorkModeStr = LanguageResourceHelper.GetMessage("RecordPropertyRecordModeStr");
			var tsRecordNum = LanguageResourceHelper.GetMessage("ChartTreeElementRecordNumber");
			var remainingTimeStr = LanguageResourceHelper.GetMessage("ChartTreeElementRemaningTime");
			var DowntimeReasonStr = LanguageResourceHelper.GetMessage("ChartTreeElementDowntimeReason");
			var StartingChainStr = LanguageResourceHelper.GetMessage("ChartTreeElementStartingChain");



			var dataTypeStr = LanguageResourceHelper.GetMessage("ChartTreeElementDataType");
			var unitStr = LanguageResourceHelper.GetMessage("ChartTreeElementUnit");
			var alarmStr = LanguageResourceHelper.GetMessage("ChartTreeElementAlarm");
			var highStr = LanguageResourceHelper.GetMessage("ChartTreeElementHighAlarmLimit");
			var lowStr = LanguageResourceHelper.GetMessage("ChartTreeElementLowAlarmLimit");
			var upperRangeStr = LanguageResourceHelper.GetMessage("ChartTreeElementUpperRange");
			var lowerRangeStr = LanguageResourceHelper.GetMessage("ChartTreeElementLowerRange");

			var startStr = LanguageResourceHelper.GetMessage("StatusStart");
			var closeStr = LanguageResourceHelper.GetMessage("StatusClose");

			var dayStr = LanguageResourceHelper.GetMessage("DayStr");
			var hourStr = LanguageResourceHelper.GetMessage("HourStr");
			var minStr = LanguageResourceHelper.GetMessage("MiniuteStr");
			var secondStr = LanguageResourceHelper.GetMessage("SecondStr");



			// A new collection replaces the old one rather than clearing it, so the bound tree
			// gets a new source.
			TreeNodes = new ObservableCollection<TreeNode>();
			TreeNodes.Add(new TreeNode() { NodeName = LanguageResourceHelper.GetMessage("ChartTreeElementDeviceProperty") });//设备属性
			TreeNodes.Add(new TreeNode() { NodeName = LanguageResourceHelper.GetMessage("ChartTreeElementChainProperty") });//通道属性

			TreeNodes[0].ChildNodes.Add(new TreeNode() { NodeName = StartSaveTimeStr + DeviceParametersData.SavedStartupDateTime.ToString("yyyy-MM-dd HH:mm:ss") });
			TreeNodes[0].ChildNodes.Add(new TreeNode() { NodeName = nameStr + DeviceParametersData.UserName });
			TreeNodes[0].ChildNodes.Add(new TreeNode() { NodeName = titleStr + DeviceParametersData.Title });

			TreeNodes[0].ChildNodes.Add(new TreeNode() { NodeName = MemoryCapacityStr + DeviceParametersData.MemoryCapacity });
			TreeNodes[0].ChildNodes.Add(new TreeNode() { NodeName = WorkStatusStr + DeviceParametersData.WorkStatus.GetDescription() });
			TreeNodes[0].ChildNodes.Add(new TreeNode() { NodeName = StartModeStr + DeviceParametersData.StartupWay.GetDescription() });
			TreeNodes[0].ChildNodes.Add(new TreeNode() { NodeName = StopModeStr + DeviceParametersData.StopWay.GetDescription() });
			TreeNodes[0].ChildNodes.Add(new TreeNode() { NodeName = PowerModeStr + DeviceParametersData.PowerPatterns.GetDescription() });
			// The interval is in seconds: 60 shows as 00:01:00.
			TreeNodes[0].ChildNodes.Add(new TreeNode() { NodeName = FrequencyStr + new TimeSpan(0, 0, DeviceParametersData.SavedTimeInterval) });
			TreeNodes[0].ChildNodes.Add(new TreeNode() { NodeName = WorkModeStr + DeviceParametersData.StartupMode.GetDescription() });
			TreeNodes[0].ChildNodes.Add(new TreeNode() { NodeName = tsRecordNum + DeviceParametersData.SavedNumber });

			// Remaining time is free records times interval. If more records are saved than fit,
			// zero is shown. For example, 1000 free records at 60 s give 60000 s, shown as 0 days
			// 16 h 40 min 0 s. The cast to long keeps the product from overflowing int.
			if (DeviceParametersData.MemoryCapacity - DeviceParametersData.SavedNumber < 0)
			{
				var tsRemaining = new TimeSpan(0, 0, 0);

				TreeNodes[0].ChildNodes.Add(new TreeNode()
				{
					NodeName = remainingTimeStr + tsRemaining.Days + dayStr + tsRemaining.Hours + hourStr + tsRemaining.Minutes + minStr + tsRemaining.Seconds + secondStr
				});
			}
			else
			{
				var tsRemaining = TimeSpan.FromSeconds((long)(DeviceParametersData.MemoryCapacity - DeviceParametersData.SavedNumber) * DeviceParametersData.SavedTimeInterval);

				TreeNodes[0].ChildNodes.Add(new TreeNode()
				{
					NodeName = remainingTimeStr + tsRemaining.Days + dayStr + tsRemaining.Hours + hourStr + tsRemaining.Minutes + minStr + tsRemaining.Seconds + secondStr
				});
			}

			TreeNodes[0].ChildNodes.Add(new TreeNode() { NodeName = DowntimeReasonStr + DeviceParametersData.DowntimeReason.GetDescription() });

			// SelectMany over the channel strings joins their characters, so channels "1","2","3"
			// show as "1,2,3".
			TreeNodes[1].ChildNodes.Add(new TreeNode()
			{
				NodeName = StartingChainStr + string.Join(",", DeviceParametersData.ChainsInfo.SelectMany(o => o.ChainParameter))
			});

			// Seven lines per channel: type, unit, alarm on or off, high and low alarm limits,
			// upper and lower range.
			DeviceParametersData.ChainsInfo.ForEach(o =>
				{
					TreeNodes[1].ChildNodes.Add(new TreeNode() { NodeName = chainStr + o.ChainParameter + dataTypeStr + "：" + o.ChainDataType.GetDescription() });
					TreeNodes[1].ChildNodes.Add(new TreeNode() { NodeName = chainStr + o.ChainParameter + unitStr + "：" + o.ChainUnit.GetDescription() });
					TreeNodes[1].ChildNodes.Add(new TreeNode() { NodeName = chainStr + o.ChainParameter + alarmStr + "：" + (o.Alarm ? startStr : closeStr) });

					TreeNodes[1].ChildNodes.Add(new TreeNode() { NodeName = chainStr + o.ChainParameter + highStr + "：" + o.MaxAlarm });
					TreeNodes[1].ChildNodes.Add(new TreeNode() { NodeName = chainStr + o.ChainParameter + lowStr + "：" + o.MinAlarm });

					TreeNodes[1].ChildNodes.Add(new TreeNode() { NodeName = chainStr + o.ChainParameter + upperRangeStr + "：" + o.MaxValue });
					TreeNodes[1].ChildNodes.Add(new TreeNode() { NodeName = chainStr + o.ChainParameter + lowerRangeStr + "：" + o.MinValue });
				});
		}


		/// <summary>
		/// Both ends are inclusive. Unlike ResetFilter, this does not recompute statistics.
		/// </summary>
		public void Filter(DateTime startTime, DateTime endTime)
		{
			DataList = new ObservableCollection<DataModel>(TotalDataList.Where(o => o.RecordDateTime >= startTime && o.RecordDateTime <= endTime));
			GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(null, "RenderGraph");
		}

		/// <summary>
		/// 解析byte集合获得真实的数据对象集合
		/// </summary>
		private List<DataModel> ConstructDataModel(List<byte> completeData, int totalDataValueLength, int chainCount, List<double> divideList)
		{
			// A page is a 2-byte length prefix followed by fixed-size records, each 6 time bytes
			// plus the channel values. With two channels a record is 10 bytes, so a 52-byte page
			// gives (52-2)/10 = 5 records; leftover bytes are ignored.
			var resultList = new List<DataModel>();
			//前两位是真实的数据长度 (不包含两字节的自身)
			var dataLength = completeData.GetRange(0, 2).BytesToInt();
			//6字节的时间 + 各个通道数值的长度
			var dataModelLength = 6 + totalDataValueLength;
			int modelCount = (completeData.Count - 2) / dataModelLength;

			for (int i = 0; i < modelCount; i++)
			{
				try
				{
					var dataModelByte = completeData.GetRange(2 + i * dataModelLength, dataModelLength);
					DataModel dataModel = new DataModel();
					//获得当前的年月日时分秒
					dataModel.RecordDateTime = new DateTime(2000 + dataModelByte[0], dataModelByte[1], dataModelByte[2],
						dataModelByte[3], dataModelByte[4], dataModelByte[5]);

					// Writes the record time to debug output when channel 1's scaled value is
					// below -3200, which is the missing-value range.
					if (dataModelByte.GetRange(6, 2).BytesToInt() / divideList[0] < -3200)
					{
						Debug.WriteLine(dataModel.RecordDateTime);
					}

					// With no channels, the result is empty before any record is added.
					if (chainCount == 0)
					{
						return resultList;
					}
					else if (chainCount == 1)
					{
						// Each channel takes 2 bytes, starting at offset 6, in ChainsInfo order,
						// divided by its entry in divideList.
						dataModel.Chain1Value = dataModelByte.GetRange(6, 2).BytesToInt() / divideList[0];
					}
					else if (chainCount == 2)
					{
						dataModel.Chain1Value = dataModelByte.GetRange(6, 2).BytesToInt() / divideList[0];
						dataModel.Chain2Value = dataModelByte.GetRange(8, 2).BytesToInt() / divideList[1];
					}
					else if (chainCount == 3)
					{
						dataModel.Chain1Value = dataModelByte.GetRange(6, 2).BytesToInt() / divideList[0];
						dataModel.Chain2Value = dataModelByte.GetRange(8, 2).BytesToInt() / divideList[1];
						dataModel.Chain3Value = dataModelByte.GetRange(10, 2).BytesToInt() / divideList[2];
					}
					else if (chainCount == 4)
					{
						dataModel.Chain1Value = dataModelByte.GetRange(6, 2).BytesToInt() / divideList[0];
						dataModel.Chain2Value = dataModelByte.GetRange(8, 2).BytesToInt() / divideList[1];
						dataModel.Chain3Value = dataModelByte.GetRange(10, 2).BytesToInt() / divideList[2];
						dataModel.Chain4Value = dataModelByte.GetRange(12, 2).BytesToInt() / divideList[3];
					}
					else if (chainCount == 5)
					{
						dataModel.Chain1Value = dataModelByte.GetRange(6, 2).BytesToInt() / divideList[0];
						dataModel.Chain2Value = dataModelByte.GetRange(8, 2).BytesToInt() / divideList[1];
						dataModel.Chain3Value = dataModelByte.GetRange(10, 2).BytesToInt() / divideList[2];
						dataModel.Chain4Value = dataModelByte.GetRange(12, 2).BytesToInt() / divideList[3];
						dataModel.Chain5Value = dataModelByte.GetRange(14, 2).BytesToInt() / divideList[4];
					}
					else if (chainCount == 6)
					{
						dataModel.Chain1Value = dataModelByte.GetRange(6, 2).BytesToInt() / divideList[0];
						dataModel.Chain2Value = dataModelByte.GetRange(8, 2).BytesToInt() / divideList[1];
						dataModel.Chain3Value = dataModelByte.GetRange(10, 2).BytesToInt() / divideList[2];
						dataModel.Chain4Value = dataModelByte.GetRange(12, 2).BytesToInt() / divideList[3];
						dataModel.Chain5Value = dataModelByte.GetRange(14, 2).BytesToInt() / divideList[4];
						dataModel.Chain6Value = dataModelByte.GetRange(16, 2).BytesToInt() / divideList[5];
					}
					else if (chainCount == 7)
					{
						dataModel.Chain1Value = dataModelByte.GetRange(6, 2).BytesToInt() / divideList[0];
						dataModel.Chain2Value = dataModelByte.GetRange(8, 2).BytesToInt() / divideList[1];
						dataModel.Chain3Value = dataModelByte.GetRange(10, 2).BytesToInt() / divideList[2];
						dataModel.Chain4Value = dataModelByte.GetRange(12, 2).BytesToInt() / divideList[3];
						dataModel.Chain5Value = dataModelByte.GetRange(14, 2).BytesToInt() / divideList[4];
						dataModel.Chain6Value = dataModelByte.GetRange(16, 2).BytesToInt() / divideList[5];
						dataModel.Chain7Value = dataModelByte.GetRange(18, 2).BytesToInt() / divideList[6];
					}
					else if (chainCount == 8)
					{
						dataModel.Chain1Value = dataModelByte.GetRange(6, 2).BytesToInt() / divideList[0];
						dataModel.Chain2Value = dataModelByte.GetRange(8, 2).BytesToInt() / divideList[1];
						dataModel.Chain3Value = dataModelByte.GetRange(10, 2).BytesToInt() / divideList[2];
						dataModel.Chain4Value = dataModelByte.GetRange(12, 2).BytesToInt() / divideList[3];
						dataModel.Chain5Value = dataModelByte.GetRange(14, 2).BytesToInt() / divideList[4];
						dataModel.Chain6Value = dataModelByte.GetRange(16, 2).BytesToInt() / divideList[5];
						dataModel.Chain7Value = dataModelByte.GetRange(18, 2).BytesToInt() / divideList[6];
						dataModel.Chain8Value = dataModelByte.GetRange(20, 2).BytesToInt() / divideList[7];
					}

					// A record that throws, such as one with an impossible date, is skipped
					// silently, and parsing goes on with the next.
					resultList.Add(dataModel);
				}
				catch (Exception)
				{
				}
			}
			return resultList;
		}

		/// <summary>
		/// Maps the channel type byte from the channel info reply; any code not listed gives None.
		/// </summary>
		private EnumChainDataType ParseChainDataType(byte data)
		{
			switch (data)
			{
				case 0x00:
					return EnumChainDataType.None;
				case 0x01:
					return EnumChainDataType.Temperature;
				case 0x02:
					return EnumChainDataType.Humidity;
				case 0x03:
					return EnumChainDataType.PH;
				case 0x04:
					return EnumChainDataType.Light;
				case 0x05:
					return EnumChainDataType.Pressure;
				case 0x06:
					return EnumChainDataType.Voltage_DC;
				case 0x07:
					return EnumChainDataType.Voltage_AC;
				case 0x08:
					return EnumChainDataType.Electricity_DC;
				case 0x09:
					return EnumChainDataType.Electricity_AC;
				case 0x0A:
					return EnumChainDataType.Pulse;
				case 0x0B:
					return EnumChainDataType.Count;
				case 0x0C:
					return EnumChainDataType.SwitchingValue;
				case 0x0D:
					return EnumChainDataType.Co2;
				case 0x0E:
					return EnumChainDataType.Rainfall;
				case 0x0F:
					return EnumChainDataType.WindSpeed;
				case 0x10:
					return EnumChainDataType.WindDirection;
				case 0x11:
					return EnumChainDataType.Noise;
				case 0x12:
					return EnumChainDataType.Ammonia;
				case 0x13:
					return EnumChainDataType.EC;
				case 0x14:
					return EnumChainDataType.PPB;
				case 0x15:
					return EnumChainDataType.Power;
				case 0x16:
					return EnumChainDataType.CO;
				case 0x17:
					return EnumChainDataType.O2;
				case 0x18:
					return EnumChainDataType.Gas_Pressure;
				case 0x19:
					return EnumChainDataType.Soil_Moisture;
				default:
					return EnumChainDataType.None;
			}
		}

		/// <summary>
		/// Maps the unit byte; the codes are not consecutive (0x20 is Fahrenheit, 0x2A–0x2E are AC
		/// units), and any other code gives None.
		/// </summary>
		private EnumChainUnit ParseChainUnit(byte data)
		{
			switch (data)
			{
				case 0x00:
					return EnumChainUnit.None;
				case 0x01:
					return EnumChainUnit.Celsius;
				case 0x02:
					return EnumChainUnit.Celsius100;
				case 0x03:
					return EnumChainUnit.Celsius1000;
				case 0x20:
					return EnumChainUnit.Fahrenheit;
				case 0x04:
					return EnumChainUnit.RH;
				case 0x05:
					return EnumChainUnit.PH;
				case 0x06:
					return EnumChainUnit.LUX1000;
				case 0x07:
					return EnumChainUnit.LUX10;
				case 0x08:
					return EnumChainUnit.LUX;
				case 0x09:
					return EnumChainUnit.MPa;
				case 0x0A:
					return EnumChainUnit.KPa;
				case 0x0B:
					return EnumChainUnit.Pa;
				case 0x0C:
					return EnumChainUnit.KV_DC;
				case 0x0D:
					return EnumChainUnit.V_DC;
				case 0x0E:
					return EnumChainUnit.mV_DC;
				case 0x2A:
					return EnumChainUnit.KV_AC;
				case 0x2B:
					return EnumChainUnit.V_AC;
				case 0x2C:
					return EnumChainUnit.mV_AC;
				case 0x21:
					return EnumChainUnit.A_DC;
				case 0x22:
					return EnumChainUnit.mA_DC;
				case 0x2D:
					return EnumChainUnit.A_AC;
				case 0x2E:
					return EnumChainUnit.ma_AC;
				case 0x0F:
					return EnumChainUnit.Times;
				case 0x10:
					return EnumChainUnit.PPM;
				case 0x11:
					return EnumChainUnit.PPM10;
				case 0x12:
					return EnumChainUnit.PPM1000;
				case 0x13:
					return EnumChainUnit.CubicMetersPerHour;
				case 0x14:
					return EnumChainUnit.MetersPerSecond;
				case 0x15:
					return EnumChainUnit.Radian;
				case 0x16:
					return EnumChainUnit.db;
				case 0x17:
					return EnumChainUnit.UsPerCM;
				case 0x18:
					return EnumChainUnit.UsPerCM10;
				case 0x19:
					return EnumChainUnit.PPB;
				case 0x1A:
					return EnumChainUnit.W;
				case 0x1B:
					return EnumChainUnit.KW;
				case 0x1C:
					return EnumChainUnit.KW10;
				case 0x1D:
					return EnumChainUnit.MW;
				case 0x1E:
					return EnumChainUnit.Pencentage;
				case 0x31:
					return EnumChainUnit.hpa;
				default:
					return EnumChainUnit.None;
			}
		}

		/// <summary>
		/// Converts every channel currently in the opposite temperature unit: its unit, alarm
		/// limits and range, then the matching Chain{n}Value of every reading in TotalDataList.
		/// Channels already in the target unit are left alone, so a repeat call changes nothing.
		/// </summary>
		private void UpdateTemperatureUnit(bool updateToFahrenheit)
		{
			EnumChainUnit sourceUnit = EnumChainUnit.Fahrenheit;
			EnumChainUnit target = EnumChainUnit.Celsius;
			
			if (updateToFahrenheit)
			{
				sourceUnit = EnumChainUnit.Celsius;
				target = EnumChainUnit.Fahrenheit;
			}

			// Evaluated lazily, but the filter is read only once, by the foreach below.
			var list = DeviceParametersData.ChainsInfo.Where(o => o.ChainUnit == sourceUnit);
			var chainParamList = new List<string>();
			foreach (var data in list)
			{
				data.ChainUnit = target;
				data.MaxAlarm = UpdateTemperatureValue(data.MaxAlarm, updateToFahrenheit);
				data.MinAlarm = UpdateTemperatureValue(data.MinAlarm, updateToFahrenheit);
				data.MaxValue = UpdateTemperatureValue(data.MaxValue, updateToFahrenheit);
				data.MinValue = UpdateTemperatureValue(data.MinValue, updateToFahrenheit);
				// Collected channel numbers choose which ChainNValue fields to convert below.
				chainParamList.Add(data.ChainParameter);
			}
			// Lets the grid rebuild column headers with the new unit.
			GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(null, "MsgInitDataGridColumn");
			

			foreach (var item in TotalDataList)
			{
				if (chainParamList.Contains("1"))
				{
					item.Chain1Value = UpdateTemperatureValue(item.Chain1Value, updateToFahrenheit);
				}
				if (chainParamList.Contains("2"))
				{
					item.Chain2Value = UpdateTemperatureValue(item.Chain2Value, updateToFahrenheit);
				}
				if (chainParamList.Contains("3"))
				{
					item.Chain3Value = UpdateTemperatureValue(item.Chain3Value, updateToFahrenheit);
				}
				if (chainParamList.Contains("4"))
				{
					item.Chain4Value = UpdateTemperatureValue(item.Chain4Value, updateToFahrenheit);
				}
				if (chainParamList.Contains("5"))
				{
					item.Chain5Value = UpdateTemperatureValue(item.Chain5Value, updateToFahrenheit);
				}
				if (chainParamList.Contains("6"))
				{
					item.Chain6Value = UpdateTemperatureValue(item.Chain6Value, updateToFahrenheit);
				}
				if (chainParamList.Contains("7"))
				{
					item.Chain7Value = UpdateTemperatureValue(item.Chain7Value, updateToFahrenheit);
				}
				if (chainParamList.Contains("8"))
				{
					item.Chain8Value = UpdateTemperatureValue(item.Chain8Value, updateToFahrenheit);
				}
			}

			// Rebuilt so the tree shows the converted limits and the new unit.
			ResetTreeViewData();
		}


		/// <summary>
		/// F = 32 + C × 1.8 and C = (F − 32) / 1.8, rounded to one decimal with Math.Round's
		/// default to-even rule. Example: 36.6 °C gives 97.88, shown as 97.9. The markers -3276.7
		/// and -32767 are returned as they are.
		/// </summary>
		internal static double UpdateTemperatureValue(double value, bool updateToFahrenheit)
		{
			double result;

			if (value == -3276.7 || value == -32767)
			{
				return value;
			}
			if (updateToFahrenheit)
			{
				result = 32D + value * 1.8D;
			}
			else
			{
				result = (value - 32D) / 1.8D;
			}
			return Math.Round(result, 1);

		}


	}

}
