using System.ComponentModel;

namespace FlashLink.Model
{
    /// <summary>
    /// 记录仪当前工作状态
    /// </summary>
    public enum EnumWorkStatus
    {
        /// <summary>
        /// 无数据
        /// </summary>
        [Description("无数据")]
        None=0,
        /// <summary>
        /// 正在记录
        /// </summary>
        [Description("正在记录|Recording")]
        Recording =1,
        /// <summary>
        /// 停止状态
        /// </summary>
        [Description("停止状态|Stop")]
        Stoping =2
    }
}
