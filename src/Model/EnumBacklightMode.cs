using System;
using System.ComponentModel;

namespace FlashLink.Model
{
    /// <summary>
    /// 背光模式|Backlight mode
    /// </summary>
    public enum EnumBacklightMode
    {
        /// <summary>
        /// 无数据
        /// </summary>
        [Description("无数据")]
        None = 0,
        /// <summary>
        /// 单机记录仪
        /// </summary>
        [Description("单机记录仪|Single machine recorder")]
        StandaloneRecording = 1,
        /// <summary>
        /// 短信记录仪
        /// </summary>
        [Description("短信记录仪|Short message recorder")]
        MessageRecording = 2,
        /// <summary>
        /// USB类型设备
        /// </summary>
        [Description("USB类型设备|USB device")]
        USBRecording = 3,
    }
}
