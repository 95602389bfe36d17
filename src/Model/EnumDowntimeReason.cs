using System.ComponentModel;

namespace FlashLink.Model
{
    /// <summary>
    /// 停机原因|Shut down reason
    /// </summary>
    public enum EnumDowntimeReason
    {
        /// <summary>
        /// 无数据
        /// </summary>
        [Description("无数据")]
        None = 0,
        /// <summary>
        /// 未停止|Not Stop
        /// </summary>
        [Description("未停止|Not Stop")]
        NotStop = 1,
        /// <summary>
        /// 手动停止|Manual Stop
        /// </summary>
        [Description("手动停止|Manual Stop")]
        ManualStop = 2,
        /// <summary>
        /// 记满停止
        /// </summary>
        [Description("记满停止|Stop by full memory")]
        FullMemoryStop = 3,
        /// <summary>
        /// 定时停止| Time to stop
        /// </summary>
        [Description("定时停止| Time to stop")]
        TimingStop = 4,
        /// <summary>
        /// PC停机|PC shoutdown
        /// </summary>
        [Description("PC停机|PC shoutdown")]
        PCStop = 5,
        /// <summary>
        /// 定时启动，还未启动
        /// </summary>
        [Description("定时启动，还未启动|Timed start, not started yet")]
        TimeStartupAndNotYet = 6,
        /// <summary>
        /// 达到设定的记录次数停止
        /// </summary>
        [Description("达到设定的记录次数停止|The set number of times the record is reached is stopped")]
        ReachMaxTimes = 7,
        /// <summary>
        /// 按键启动，但还未启动，所处的停机状态
        /// </summary>
        [Description("按键启动，但还未启动，所处的停机状态|The shutdown state in which a button is pressed to start, but not yet started")]
        KeyToStartAndNotYet = 8
    }
}
