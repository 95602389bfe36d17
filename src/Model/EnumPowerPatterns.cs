using System.ComponentModel;

namespace FlashLink.Model
{
    /// <summary>
    /// 省电模式
    /// </summary>
    public enum EnumPowerPatterns
    {
        /// <summary>
        /// 无数据
        /// </summary>
        [Description("无数据")]
        None = 0,
        /// <summary>
        /// 正常模式|Standard Mode
        /// </summary>
        [Description("正常模式|Standard Mode")]
        StandardMode = 1,
        /// <summary>
        /// 低功耗模式|Lower Power Mode
        /// </summary>
        [Description("低功耗模式|Lower Power Mode")]
        LowerPowerMode = 2,
    }
}
