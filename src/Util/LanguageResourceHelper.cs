/*
 * Keeps the current language and swaps the Chinese or English resource dictionary in the
 * application resources, then refreshes the view models that hold language text; GetMessage reads
 * text from whichever dictionary is loaded.
 */
using System;
using System.Linq;
using System.Windows;
using FlashLink.config;

namespace FlashLink.Util
{
    /// <summary>
    /// 语言资源：取文本，切换中英文
    /// </summary>
    public static class LanguageResourceHelper
    {
        /// <summary>
        /// 当前语言，GetDescription按它取枚举描述
        /// </summary>
        public static string CurrentLanguage { get; set; } = GlobalConstants.LanguageChinese;

        /// <summary>
        /// 取语言资源里的文本，可在工作线程调用
        /// </summary>
        public static string GetMessage(string key)
        {
            var app = Application.Current;
            // Invoke runs the lookup on the UI thread and waits for it. A missing key, or a
            // resource that is not a string, returns the key itself.
            return app.Dispatcher.Invoke(() => app.TryFindResource(key) as string) ?? key;
        }

        public static void SetLanguageToChinese()
        {
            SetLanguage(GlobalConstants.LanguageChinese, GlobalConstants.LanguageChineseSource);
        }

        public static void SetLanguageToEnglish()
        {
            SetLanguage(GlobalConstants.LanguageEnglish, GlobalConstants.LanguageEnglishSource);
        }

        private static void SetLanguage(string language, string source)
        {
            CurrentLanguage = language;
            var mergedDictionaries = Application.Current.Resources.MergedDictionaries;
            // Only one language dictionary is kept: the loaded one is found by its source string
            // and removed before the new one is added.
            var old = mergedDictionaries.FirstOrDefault(e => e.Source != null &&
                (e.Source.OriginalString == GlobalConstants.LanguageChineseSource || e.Source.OriginalString == GlobalConstants.LanguageEnglishSource));
            if (old != null)
            {
                mergedDictionaries.Remove(old);
            }
            mergedDictionaries.Add(new ResourceDictionary { Source = new Uri(source, UriKind.Relative) });

            // Null while MainWindow is still building the locator; MainWindow refreshes these two
            // view models itself afterwards.
            if (MainWindow.Locator != null)
            {
                MainWindow.Locator.ParametersViewModel.UpdateLanguage();
                MainWindow.Locator.SystemViewModel.UpdateLanguage();
            }
        }
    }
}
