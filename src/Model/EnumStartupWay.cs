using System.ComponentModel;

namespace FlashLink.Model
{
    /// <summary>
    /// 启动方式|Startup mode
    /// </summary>
    public enum EnumStartupWay
    {
        /// <summary>
        /// 无数据
        /// </summary>
        [Description("无数据")]
        None=0,
        /// <summary>
        /// 立即启动|Immediate Start
        /// </summary>
        [Description("立即启动|Immediate Start")]
        StartupImmediately =1,
        /// <summary>
        /// 定时启动|Timing Start
        /// </summary>
        [Description("定时启动|Timing Start")]
        TimingStartup =2,
        /// <summary>
        /// 手动启动|Manual Start
        /// </summary>
        [Description("手动启动|Manual Start")]
        ManualStartup =3,
        /// <summary>
        /// PC启动|PC Start
        /// </summary>
        [Description("PC启动|PC Start")]
        PCStartup =4
    }
}
