/*
 * Bundles one device's parameters with its list of data records, so both can be handled as one
 * object.
 */
using FlashLink.Util;
using System.Collections.Generic;

namespace FlashLink.Model
{
    public class DLKFile
    {
        /// <summary>
        /// 设备信息
        /// </summary>
        public DeviceParameters DeviceInfo { get; set; }
        /// <summary>
        /// 数据
        /// </summary>
        public List<DataModel> DataList { get; set; }
    }
}
