/*
 * Plain text details of one recording for display: serial number, data source, channel number,
 * data interval, total count and curve start and end times, all strings without change
 * notification.
 */
using System;

namespace FlashLink.Model
{
    public class DataRelatedModel 
    {
        public String SerialNumber { get; set; }

        public String DataSource { get; set; }

        public String ChannelNumber { get; set; }

        public String DataInterval { get; set; }

        public String TotalCount { get; set; }

        public String CurveStartTime { get; set; }

        public String CurveEndTime { get; set; }
    }
}
