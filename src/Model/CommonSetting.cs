/*
 * Settings shared by all windows and saved through SettingHelper; CustomWindow writes Language as
 * "Chinese" or "English".
 */
using System;

namespace FlashLink.Model
{
    public class CommonSetting
    {
        public string Language { get; set; }

        public bool AutoDownload { get; set; }

        public String SoftwareName { get; set; }

        public bool IsFahrenheit { get; set; }


    }
}
