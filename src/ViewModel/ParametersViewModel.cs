/*
 * Backs the device parameters page. LoadConfig copies a DeviceParameters into ParamModel and
 * builds one WarningProperty per chain. Save validates every chain's alarm limits and the
 * low-power interval, asks for confirmation, then writes each setting through the main window's
 * serial port helper in a fixed sequence. Export and Import move ParamModel to and from a JSON
 * file picked in a dialog, and Import replaces the whole model. UpdateLanguage rebuilds the label
 * dictionaries bound to the comboboxes.
 */
using FlashLink.Model;
using FlashLink.Util;
using GalaSoft.MvvmLight.Command;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace FlashLink.ViewModel
{
    public class ParametersViewModel : CustomViewModel
    {
        #region Variable
        public ParametersModel ParamModel { get => GetPropertyValue<ParametersModel>(); set => SetPropertyValue(value); }
        public Dictionary<EnumPowerPatterns, string> ShowRefreshDic { get => GetPropertyValue<Dictionary<EnumPowerPatterns, string>>(); set => SetPropertyValue(value); }
        public Dictionary<EnumStartupMode, string> SavedModeDic { get => GetPropertyValue<Dictionary<EnumStartupMode, string>>(); set => SetPropertyValue(value); }
        public Dictionary<EnumStartupWay, string> StartModeDic { get => GetPropertyValue<Dictionary<EnumStartupWay, string>>(); set => SetPropertyValue(value); }
        public Dictionary<EnumStopWay, string> StopModeDic { get => GetPropertyValue<Dictionary<EnumStopWay, string>>(); set => SetPropertyValue(value); }
        /// <summary>
        /// Number of chains in the last loaded configuration, taken from LoadConfig.
        /// </summary>
        public int ChainCount { get => GetPropertyValue<int>(); set => SetPropertyValue(value); }
        #endregion

        public ParametersViewModel()
        {
            SaveCommand = new RelayCommand(Save);
            ExportCommand = new RelayCommand(Export);
            ImportCommand = new RelayCommand(Import);
            ParamModel = new ParametersModel();
            // The list must exist before LoadConfig clears it and before Save enumerates it.
            ParamModel.WarningPropertyList = new System.Collections.ObjectModel.ObservableCollection<WarningProperty>();
            ParamModel.StartModeComboboxVisible = Visibility.Collapsed;
            ParamModel.StartModeTextVisible = Visibility.Visible;
            ParamModel.StopModeComboboxVisible = Visibility.Collapsed;
            ParamModel.StopModeTextVisible = Visibility.Visible;
            ParamModel.StopTimeVisiable = Visibility.Visible;
            ParamModel.StopTimesVisiable = Visibility.Collapsed;
        }

        #region Command
        public ICommand SaveCommand { get; set; }
        public ICommand ExportCommand { get; set; }
        public ICommand ImportCommand { get; set; }
        #endregion

        #region Commnad Function
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        public void Save()
        {
            try
            {
                var app = (MainWindow)Application.Current.MainWindow;
                // Dispatcher.Invoke runs the update on the UI thread and waits for it, so the
                // status shows before validation starts.
                Application.Current.Dispatcher.Invoke(() => { app.StatusLabel.Content = LanguageResourceHelper.GetMessage("InSeting"); });
                var chainStr = LanguageResourceHelper.GetMessage("ChainStr");
                // One-based chain number for the messages, advanced for every entry so it matches
                // the list position.
                var index = 1;
                var hasError = false;
                // Each entry reports only its first failing rule, but the loop continues, so every
                // faulty chain gets its own message before Save returns.
                ParamModel.WarningPropertyList.ToList().ForEach(e =>
                {
                    if (string.IsNullOrEmpty(e.LowerLimit) || string.IsNullOrEmpty(e.UpperLimit))
                    {
                        MessageBox.Show($"{chainStr}{index} {LanguageResourceHelper.GetMessage("MessageUL_Not_Empty")}");
                        hasError = true;
                    }
                    else if (!decimal.TryParse(e.LowerLimit, out var lowerLimit) || !e.LowerLimit.IsValidNumber() || lowerLimit * 10 > 32767 || lowerLimit * 10 < -32767)
                    {
                        MessageBox.Show($"{chainStr}{index} {LanguageResourceHelper.GetMessage("MessageLow_Valid_Failed")}");
                        hasError = true;
                    }
                    else if (!decimal.TryParse(e.UpperLimit, out var upperLimit) || !e.UpperLimit.IsValidNumber() || upperLimit * 10 > 32767 || upperLimit * 10 < -32767)
                    {
                        MessageBox.Show($"{chainStr}{index} {LanguageResourceHelper.GetMessage("MessageUpper_Valid_Failed")}");
                        hasError = true;
                    }
                    else if (lowerLimit > upperLimit)
                    {
                        MessageBox.Show($"{chainStr}{index} {LanguageResourceHelper.GetMessage("MessageLow_Cannot_Upper")}");
                        hasError = true;
                    }
                    index++;
                });
                if (hasError) return;
                // Low power mode needs an interval of at least 10 seconds; an empty TimeInterval
                // throws on .Value, and the catch below reports a failed save.
                if (ParamModel.ShowRefreshSelectedValue == EnumPowerPatterns.LowerPowerMode && ParamModel.TimeInterval.Value.TotalSeconds < 10)
                {
                    MessageBox.Show(LanguageResourceHelper.GetMessage("Message_LowPowerIntervalRestrict"));
                    return;
                }
                // Cancel returns before anything is written to the device.
                if (MessageBox.Show(LanguageResourceHelper.GetMessage("MessageParameterSavedConfirm"), "", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel) return;
                // The writes run in this order; if one throws, the earlier ones are already
                // applied and the later ones are skipped.
                MainWindow.SerialPortHelperInstance.SaveNameAndTitle(ParamModel.UserName, ParamModel.Title);
                MainWindow.SerialPortHelperInstance.SavePowerMode(ParamModel.ShowRefreshSelectedValue);
                // The cast drops fractional seconds, e.g. 12.7 seconds is sent as 12.
                MainWindow.SerialPortHelperInstance.SaveTimeInterval((int)ParamModel.TimeInterval.Value.TotalSeconds);
                MainWindow.SerialPortHelperInstance.SaveSavedMode(ParamModel.SavedModeSelectedValue);
                MainWindow.SerialPortHelperInstance.SaveStartupWay(ParamModel.StartModeSelectedValue, ParamModel.StartTime);
                MainWindow.SerialPortHelperInstance.SaveStopWay(ParamModel.StopModeSelectedValue, ParamModel.StopTime, ParamModel.StopTimes);
                // Pairs the edited limits with the chain info currently held by the chart view
                // model.
                MainWindow.SerialPortHelperInstance.SaveChainAlarmProperty(ParamModel.WarningPropertyList.ToList(), MainWindow.Locator.ChartViewModel.DeviceParametersData.ChainsInfo);
                MainWindow.SerialPortHelperInstance.SaveDateTimeNow();
                MainWindow.SerialPortHelperInstance.ResetDeviceData();
                // Blocks the calling thread for one second before reporting success.
                Task.Delay(1000).Wait();
                MessageBox.Show(LanguageResourceHelper.GetMessage("MessageSaveSuccess"));
            }
            catch (Exception e)
            {
                Logger.Error(e);
                MessageBox.Show(LanguageResourceHelper.GetMessage("MessageSaveFailed"));
            }
            finally
            {
                // Runs after validation errors, cancel and exceptions as well, so the status label
                // always ends at the completed text.
                Application.Current.Dispatcher.Invoke(() => { var app = (MainWindow)Application.Current.MainWindow; app.StatusLabel.Content = LanguageResourceHelper.GetMessage("Completed"); });
            }
        }
        public void Export()
        {
            try
            {
                var dialog = new System.Windows.Forms.SaveFileDialog();
                dialog.DefaultExt = "json";//添加的扩展名称，没有框最前面的“.”
                dialog.AddExtension = true;
                dialog.Filter = "json files(*.json)|*.json|All files(*.*)|*.*";//文件类型
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var filePath = dialog.FileName;
                    // A write failure lands in the catch, which logs it and shows the
                    // export-failed message.
                    SettingHelper.SaveSetting(ParamModel, filePath);
                    MessageBox.Show(LanguageResourceHelper.GetMessage("MessageExportSuccess"));
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                MessageBox.Show(LanguageResourceHelper.GetMessage("MessageExportFailed"));
            }
        }
        public void Import()
        {
            try
            {
                var dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.DefaultExt = "json";//添加的扩展名称，没有框最前面的“.”
                dialog.AddExtension = true;
                dialog.Filter = "json files(*.json)|*.json|All files(*.*)|*.*";//文件类型
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var filePath = dialog.FileName;
                    // Replaces the model object through the setter, which notifies bindings of the
                    // new model; the old WarningPropertyList is no longer referenced by
                    // ParamModel.
                    ParamModel = SettingHelper.GetSetting<ParametersModel>(filePath);
                    MessageBox.Show(LanguageResourceHelper.GetMessage("MessageImportSuccess"));
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                MessageBox.Show(LanguageResourceHelper.GetMessage("MessageImportFailed"));
            }
        }
        /// <summary>
        /// New dictionary instances are built on every call, so the setter's equality check sees a
        /// different reference and raises a notification, and bound lists pick up the descriptions
        /// again.
        /// </summary>
        public void UpdateLanguage()
        {
            ShowRefreshDic = new Dictionary<EnumPowerPatterns, string>()
                    {
                    { EnumPowerPatterns.StandardMode, EnumPowerPatterns.StandardMode.GetDescription() },
                    { EnumPowerPatterns.LowerPowerMode, EnumPowerPatterns.LowerPowerMode.GetDescription() }
            };
            SavedModeDic = new Dictionary<EnumStartupMode, string>()
                    {
                    { EnumStartupMode.ManualMode, EnumStartupMode.ManualMode.GetDescription() },
                    { EnumStartupMode.AutoMode, EnumStartupMode.AutoMode.GetDescription() }
            };
            StartModeDic = new Dictionary<EnumStartupWay, string>()
                    {
                    { EnumStartupWay.TimingStartup, EnumStartupWay.TimingStartup.GetDescription() },
                    { EnumStartupWay.StartupImmediately, EnumStartupWay.StartupImmediately.GetDescription() }
            };
            StopModeDic = new Dictionary<EnumStopWay, string>()
                    {
                    { EnumStopWay.StopByTimes, EnumStopWay.StopByTimes.GetDescription() },
                    { EnumStopWay.StopByFullMemory, EnumStopWay.StopByFullMemory.GetDescription() },
                    { EnumStopWay.TimeToStop, EnumStopWay.TimeToStop.GetDescription() },
                    { EnumStopWay.FirstInFirstOut, EnumStopWay.FirstInFirstOut.GetDescription() }
            };
        }

        public void LoadConfig(DeviceParameters param)
        {
            ParamModel.UserName = param.UserName;
            ParamModel.Title = param.Title;
            ParamModel.ShowRefreshSelectedValue = param.PowerPatterns;
            // The stored interval is in seconds, e.g. 90 becomes 00:01:30.
            ParamModel.TimeInterval = new TimeSpan(0, 0, param.SavedTimeInterval);
            ParamModel.SavedModeSelectedValue = param.StartupMode;
            ParamModel.StartModeSelectedValue = param.StartupWay;
            ParamModel.StartTime = param.TimeStartupDateTime;
            ParamModel.StopModeSelectedValue = param.StopWay;
            ParamModel.StopTime = param.TimeStopDateTime;
            ParamModel.StopTimes = param.StopNumber;
            ChainCount = param.ChainsInfo.Count;
            // Cleared and refilled in chain order, so entry i is chain i+1 in Save's messages.
            ParamModel.WarningPropertyList.Clear();
            param.ChainsInfo.ForEach(o =>
            {
                var item = new WarningProperty();
                // 记录仪按摄氏度保存报警值，华氏度显示的通道换算回摄氏度
                item.LowerLimit = (o.ChainUnit == EnumChainUnit.Fahrenheit ? ChartViewModel.UpdateTemperatureValue(o.MinAlarm, false) : o.MinAlarm).ToString();
                item.UpperLimit = (o.ChainUnit == EnumChainUnit.Fahrenheit ? ChartViewModel.UpdateTemperatureValue(o.MaxAlarm, false) : o.MaxAlarm).ToString();
                // The chain's alarm flag goes into Enable as is.
                item.Enable = o.Alarm;
                ParamModel.WarningPropertyList.Add(item);
            });
        }

        #endregion
    }
}
