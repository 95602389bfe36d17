/*
 * Describes one channel: its parameter, data type and unit, data range length, the value range
 * from MinValue to MaxValue, and whether alarms apply, with their low and high limits.
 */
using FlashLink.Util;

namespace FlashLink.Model
{
    public class ChainModel
    {
        public string ChainParameter { get; set; }

        public EnumChainDataType ChainDataType { get; set; }

        public EnumChainUnit ChainUnit { get; set; }

        public int DataRangeLength { get; set; }

        public double MinValue { get; set; }

        public double MaxValue { get; set; }

        public bool Alarm { get; set; }

        public double MinAlarm { get; set; }

        public double MaxAlarm { get; set; }
    }
}
