using System.ComponentModel;

namespace FlashLink.Model
{
    /// <summary>
    /// 绝对湿度单位
    /// </summary>
    public enum EnumUnit
    {
        /// <summary>
        /// 无数据
        /// </summary>
        [Description("无数据")]
        None = 0,
        /// <summary>
        /// 摄氏度
        /// </summary>
        [Description("摄氏度|Celsius")]
        Celsius = 1,
        /// <summary>
        /// 华摄氏度
        /// </summary>
        [Description("华摄氏度|Fahrenheit")]
        Fahrenheit = 2,
    }
}
