/*
 * Holds editable logger settings and decides which input controls the form shows. Three selection
 * properties have hand-written setters that store the choice and also flip paired Visibility and
 * enabled flags. These flags cover the start-time, stop-time and stop-count inputs, and whether
 * the start and stop ways appear as combo boxes or as text. Choosing manual mode also forces the
 * start and stop ways to their manual values through their own setters. A value that matches no
 * branch leaves the flags as they were, so the current flags depend on the order of earlier
 * selections.
 */
using GalaSoft.MvvmLight;
using FlashLink.Converters;
using FlashLink.Util;
using FlashLink.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace FlashLink.Model
{
    /// <summary>
    /// 参数模型
    /// </summary>
    public class ParametersModel:CustomViewModel
    {
        /// <summary>
        /// 用户名称
        /// </summary>
        public string UserName
        {
            get { return this.GetPropertyValue<string>("UserName"); }
            set { this.SetPropertyValue<string>(value, "UserName"); }
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return this.GetPropertyValue<string>("Title"); }
            set { this.SetPropertyValue<string>(value, "Title"); }
        }

        /// <summary>
        /// Until it is set this holds 0, EnumStopWay.None, which matches no branch in the setter.
        /// </summary>
        EnumStopWay stopModeSelectedValue;
        /// <summary>
        /// 停机方式
        /// </summary>
        public EnumStopWay StopModeSelectedValue
        {
            get
            {
                return stopModeSelectedValue;
            }

            set
            {
                stopModeSelectedValue = value;

                //按记录次数停机
                if (value == EnumStopWay.StopByTimes)
                {
                    // Stop by count shows and enables only the count input; the time input is
                    // hidden and disabled.
                    this.StopTimeVisiable = Visibility.Collapsed;
                    this.StopTimeEnable = false;

                    this.StopTimesVisiable = Visibility.Visible;
                    this.StopTimesEnable = true;
                }
                //存储器满停止
                else if (value == EnumStopWay.StopByFullMemory)
                {
                    // Full memory, and first-in-first-out below, need neither input, so both pairs
                    // are hidden and disabled.
                    this.StopTimeEnable = false;
                    this.StopTimeVisiable = Visibility.Collapsed;

                    this.StopTimesVisiable = Visibility.Collapsed;
                    this.StopTimesEnable = false;
                }
                //定时停机
                else if (value == EnumStopWay.TimeToStop)
                {
                    // Timed stop mirrors stop by count: the time input is on and the count input
                    // is off.
                    this.StopTimeVisiable = Visibility.Visible;
                    this.StopTimeEnable = true;

                    this.StopTimesVisiable = Visibility.Collapsed;
                    this.StopTimesEnable = false;
                }
                //先进先出
                else if (value == EnumStopWay.FirstInFirstOut)
                {
                    this.StopTimeEnable = false;
                    this.StopTimeVisiable = Visibility.Collapsed;

                    this.StopTimesVisiable = Visibility.Collapsed;
                    this.StopTimesEnable = false;
                }

                // ManualStop and None match no branch, so the four flags keep their earlier
                // values. RaisePropertyChanged for the selection runs only after the flags are
                // written.
                RaisePropertyChanged(() => StopModeSelectedValue);
            }
        }

        /// <summary>
        /// 记录次数
        /// </summary>
        public int StopTimes
        {
            // Nothing here clears StopTimes or StopTime when another stop way is picked, so the
            // old value stays held.
            get { return this.GetPropertyValue<int>("StopTimes"); }
            set { this.SetPropertyValue<int>(value, "StopTimes"); }
        }

        /// <summary>
        /// 定时停机时间
        /// </summary>
        public DateTime? StopTime
        {
            // Nullable, so an unset stop time is null.
            get { return this.GetPropertyValue<DateTime?>("StopTime"); }
            set { this.SetPropertyValue<DateTime?>(value, "StopTime"); }
        }

        /// <summary>
        /// 报警属性集合
        /// </summary>
        public ObservableCollection<WarningProperty> WarningPropertyList
        {
            // Each entry holds one pair of limits as text plus an enable flag; nothing here parses
            // or compares them.
            get { return this.GetPropertyValue<ObservableCollection<WarningProperty>>("WarningPropertyList"); }
            set { this.SetPropertyValue<ObservableCollection<WarningProperty>>(value, "WarningPropertyList"); }
        }

        /// <summary>
        /// 显示刷新率
        /// </summary>
        public EnumPowerPatterns ShowRefreshSelectedValue
        {
            // Typed as EnumPowerPatterns, so its choices are None, StandardMode and
            // LowerPowerMode.
            get { return this.GetPropertyValue<EnumPowerPatterns>("ShowRefreshSelectedValue"); }
            set { this.SetPropertyValue<EnumPowerPatterns>(value, "ShowRefreshSelectedValue"); }
        }

        /// <summary>
        /// 时间间隔
        /// </summary>
        public TimeSpan? TimeInterval
        {
            // Nullable, so an unset interval is null.
            get { return this.GetPropertyValue<TimeSpan?>("TimeInterval"); }
            set { this.SetPropertyValue<TimeSpan?>(value, "TimeInterval"); }
        }

        /// <summary>
        /// Until it is set this holds 0, EnumStartupMode.None, which matches neither branch in the
        /// setter.
        /// </summary>
        EnumStartupMode savedModeSelectedValue;
        /// <summary>
        /// 启动方式
        /// </summary>
        public EnumStartupMode SavedModeSelectedValue
        {
            get
            {
                return savedModeSelectedValue;
            }

            set
            {
                savedModeSelectedValue = value;

                if(value== EnumStartupMode.ManualMode)
                {
                    // Manual mode shows the start and stop ways as text instead of combo boxes,
                    // and hides and disables the start-time, stop-time and stop-count inputs.
                    this.StartModeComboboxVisible = Visibility.Collapsed;
                    this.StartModeTextVisible = Visibility.Visible;

                    this.StartTimeEnable = false;
                    this.StartTimeVisible = Visibility.Collapsed;

                    this.StopTimeEnable = false;
                    this.StopTimeVisiable = Visibility.Collapsed;
                    this.StopTimesEnable = false;
                    this.StopTimesVisiable = Visibility.Collapsed;

                    this.StopModeComboboxVisible = Visibility.Collapsed;
                    this.StopModeTextVisible = Visibility.Visible;

                    // These chained assignments run after the flags above. ManualStartup and
                    // ManualStop match no branch in their setters, so they change the selections
                    // without touching any flag. Assigning a value that does match, such as
                    // TimingStartup, would re-enable an input hidden above.
                    this.StartModeSelectedValue = EnumStartupWay.ManualStartup;
                    this.StopModeSelectedValue = EnumStopWay.ManualStop;

                }
                else if(value== EnumStartupMode.AutoMode)
                {
                    // Auto mode only swaps the text back to combo boxes; the start and stop
                    // selections and the time and count flags keep their previous values until
                    // those selections are set again.
                    this.StartModeComboboxVisible = Visibility.Visible;
                    this.StartModeTextVisible = Visibility.Collapsed;

                    this.StopModeComboboxVisible = Visibility.Visible;
                    this.StopModeTextVisible = Visibility.Collapsed;
                }
                RaisePropertyChanged(() => SavedModeSelectedValue);
            }
        }

        private EnumStartupWay startModeSelectedValue;
        /// <summary>
        /// 如果是自动启动是否定时启动
        /// </summary>
        public EnumStartupWay StartModeSelectedValue
        {
            get
            {
                return startModeSelectedValue;
            }

            set
            {
                startModeSelectedValue = value;
                if(value== EnumStartupWay.TimingStartup)
                {
                    // Timed start is the only choice that shows and enables the start-time input.
                    this.StartTimeEnable = true;
                    this.StartTimeVisible = Visibility.Visible;
                }
                else if(value== EnumStartupWay.StartupImmediately)
                {
                    // Immediate start hides the input. None, ManualStartup and PCStartup match no
                    // branch and leave the flags as they were.
                    this.StartTimeEnable = false;
                    this.StartTimeVisible = Visibility.Collapsed;
                }
                RaisePropertyChanged(() => StartModeSelectedValue);
            }
        }

        /// <summary>
        /// 定时启动时间
        /// </summary>
        public DateTime? StartTime
        {
            // Kept even while the start-time input is hidden; nothing here clears it.
            get { return this.GetPropertyValue<DateTime?>("StartTime"); }
            set { this.SetPropertyValue<DateTime?>(value, "StartTime"); }
        }

        #region 启动方式
        /// <summary>
        /// 启动方式选择下拉框显示
        /// </summary>
        public Visibility StartModeComboboxVisible
        {
            // The flags in this region are written by the three selection setters above. Each
            // Visibility flag has an enabled or text twin that those setters change together.
            get { return this.GetPropertyValue<Visibility>("StartModeComboboxVisible"); }
            set { this.SetPropertyValue<Visibility>(value, "StartModeComboboxVisible"); }
        }

        /// <summary>
        /// 启动方式文本显示
        /// </summary>
        public Visibility StartModeTextVisible
        {
            get { return this.GetPropertyValue<Visibility>("StartModeTextVisible"); }
            set { this.SetPropertyValue<Visibility>(value, "StartModeTextVisible"); }
        }

        /// <summary>
        /// 停机方式下拉框显示
        /// </summary>
        public Visibility StopModeComboboxVisible
        {
            get { return this.GetPropertyValue<Visibility>("StopModeComboboxVisible"); }
            set { this.SetPropertyValue<Visibility>(value, "StopModeComboboxVisible"); }
        }

        /// <summary>
        /// 停机方式文本显示
        /// </summary>
        public Visibility StopModeTextVisible
        {
            get { return this.GetPropertyValue<Visibility>("StopModeTextVisible"); }
            set { this.SetPropertyValue<Visibility>(value, "StopModeTextVisible"); }
        }

        /// <summary>
        /// 启动方式选择控制
        /// </summary>
        public bool StartTimeEnable
        {
            get { return this.GetPropertyValue<bool>("StartTimeEnable"); }
            set { this.SetPropertyValue<bool>(value, "StartTimeEnable"); }
        }
        /// <summary>
        /// 启动方式选择显示
        /// </summary>
        public Visibility StartTimeVisible
        {
            get { return this.GetPropertyValue<Visibility>("StartTimeVisible"); }
            set { this.SetPropertyValue<Visibility>(value, "StartTimeVisible"); }
        }

        /// <summary>
        /// 停机方式时间控制
        /// </summary>
        public bool StopTimeEnable
        {
            get { return this.GetPropertyValue<bool>("StopTimeEnable"); }
            set { this.SetPropertyValue<bool>(value, "StopTimeEnable"); }
        }
        /// <summary>
        /// 停机方式时间状态
        /// </summary>
        public Visibility StopTimeVisiable
        {
            get { return this.GetPropertyValue<Visibility>("StopTimeVisiable"); }
            set { this.SetPropertyValue<Visibility>(value, "StopTimeVisiable"); }
        }

        /// <summary>
        /// 停机方式记录次数控制
        /// </summary>
        public bool StopTimesEnable
        {
            get { return this.GetPropertyValue<bool>("StopTimesEnable"); }
            set { this.SetPropertyValue<bool>(value, "StopTimesEnable"); }
        }
        /// <summary>
        /// 停机方式记录次数状态
        /// </summary>
        public Visibility StopTimesVisiable
        {
            get { return this.GetPropertyValue<Visibility>("StopTimesVisiable"); }
            set { this.SetPropertyValue<Visibility>(value, "StopTimesVisiable"); }
        }
        #endregion

    }
    /// <summary>
    /// 报警属性设置
    /// </summary>
    public class WarningProperty
    {
        /// <summary>
        /// 上限值
        /// </summary>
        public string UpperLimit { get; set; }

        /// <summary>
        /// 下限值
        /// </summary>
        public string LowerLimit { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        public bool Enable { get; set; }
    }
}
