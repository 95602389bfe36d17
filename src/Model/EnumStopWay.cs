using System.ComponentModel;

namespace FlashLink.Model
{
    /// <summary>
    /// 停机方式|Shut down mode
    /// </summary>
    public enum EnumStopWay
    {
        /// <summary>
        /// 无数据
        /// </summary>
        [Description("无数据")]
        None = 0,
        /// <summary>
        /// 存储器满停止|Stop when memory full
        /// </summary>
        [Description("存储器满停止|Stop when memory full")]
        StopByFullMemory =1,
        /// <summary>
        /// 定时停止|Time to stop
        /// </summary>
        [Description("定时停止|Time to stop")]
        TimeToStop =2,
        /// <summary>
        /// 先进先出|First-in first-out
        /// </summary>
        [Description("先进先出|First-in first-out")]
        FirstInFirstOut =3,
        /// <summary>
        /// 按记录次数停止|Stop by number
        /// </summary>
        [Description("按记录次数停止|Stop by number")]
        StopByTimes =4,
        /// <summary>
        /// 手动停止|Manual stop
        /// </summary>
        [Description("手动停止|Manual stop")]
        ManualStop =5
    }
}
