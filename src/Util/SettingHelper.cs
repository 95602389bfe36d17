/*
 * Loads and saves settings as JSON files in a DlogConfig folder under SpecialFolder.Personal. For
 * the mail and common settings, GetSetting falls back to a bundled copy in the application's
 * config folder; any other missing file yields a new T. SaveSetting creates the folder and file as
 * needed, then overwrites the file.
 */
using System;
using System.Configuration;
using System.IO;
using System.Resources;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static System.Environment;

namespace FlashLink.Util
{
    public static class SettingHelper
    {
        public static string MailSettingPath = Path.Combine(GetFolderPath(SpecialFolder.Personal), "DlogConfig", "mailsetting.json");

        public static string CommonSettingPath = Path.Combine(GetFolderPath(SpecialFolder.Personal), "DlogConfig", "commonSetting.json");

        /// <summary>
        /// Read once when the class initializes: if the CacheFolder app setting is missing,
        /// Path.Combine gets null and throws, which shows up as TypeInitializationException on
        /// first use.
        /// </summary>
        public static string CacheFolder = Path.Combine(GetFolderPath(SpecialFolder.Personal), "DlogConfig", ConfigurationManager.AppSettings["CacheFolder"]);

        public static string ScreenshotPng = Path.Combine(CacheFolder, "screenshot.png");

        public static string AttachmentExcel = Path.Combine(CacheFolder, "Excel.xls");

        public static string AttachmentPdf = Path.Combine(CacheFolder, "Pdf.pdf");

        public static T GetSetting<T>(string path) where T : new()
        {
            if (!File.Exists(path))
            {
                // Paths match by exact string equality with the two fields, so another spelling of
                // the same path gets no fallback; a missing fallback file makes StreamReader
                // throw.
                if (path == MailSettingPath)
                {
                    path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config", "mailsetting.json");
                }
                else if (path == CommonSettingPath)
                {
                    path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config", "commonSetting.json");
                }
                else
                {
                    return new T();
                }
            }

            //使用StreamReader读取文本
            using (var streamReader = new StreamReader(path, Encoding.UTF8))
            {
                //使用JsonTextReader读取Json数据
                using (var jsonReader = new JsonTextReader(streamReader))
                {
                    //转换成JsonToken
                    JToken token = JToken.ReadFrom(jsonReader);
                    //再转为Json字符串
                    string serializeObject = JsonConvert.SerializeObject(token);

                    // The file is parsed to a JToken, turned back into text and then deserialized
                    // into T; an empty or malformed file throws JsonReaderException from
                    // JToken.ReadFrom.
                    return JsonConvert.DeserializeObject<T>(serializeObject);
                }
            }

        }

        public static void SaveSetting<T>(T setting, string path)
        {
            var dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            if (!File.Exists(path))
            {
                // File.Create returns an open stream; disposing it at once frees the handle so
                // that WriteAllText can open the file.
                File.Create(path).Dispose();
            }
            File.WriteAllText(path, JsonConvert.SerializeObject(setting), Encoding.UTF8);
        }
    }
}
