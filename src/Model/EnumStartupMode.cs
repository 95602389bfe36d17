using System.ComponentModel;

namespace FlashLink.Model
{
    /// <summary>
    /// 启动方式|Startup mode
    /// </summary>
    public enum EnumStartupMode
    {
        /// <summary>
        /// 无数据
        /// </summary>
        [Description("无数据")]
        None =0,
        /// <summary>
        /// 手动模式|Manual Mode
        /// </summary>
        [Description("手动模式|Manual Mode")]
        ManualMode=1,
        /// <summary>
        /// 自动模式|Auto Mode
        /// </summary>
        [Description("自动模式|Auto Mode")]
        AutoMode=2,
    }
}
