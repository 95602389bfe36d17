/*
 * Shared string constants: the names of the two supported languages, the paths of their XAML
 * language resource files, and two operation keys, LoadData and ExportPDF.
 */
namespace FlashLink.config
{
    public static class GlobalConstants
    {
        /// <summary>
        /// 系统支持的语言
        /// </summary>
        public const string LanguageEnglish = "English";
        public const string LanguageChinese= "Chinese";
        /// <summary>
        /// 语言资源文件路径
        /// </summary>
        public const string LanguageEnglishSource = "Language/en-us.xaml";
        public const string LanguageChineseSource = "Language/zh-cn.xaml";


        /// <summary>
        /// 操作状态
        /// </summary>
        public const string ProcessOperationLoadData = "LoadData";
        public const string ProcessOperationExportPDF = "ExportPDF";
    }
}
