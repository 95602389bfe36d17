/*
 * Defines the application class and shows any exception left unhandled on the UI dispatcher to the
 * user.
 */
using System.Windows;
using System.Windows.Threading;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace FlashLink
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // ToString gives the exception type, message and stack trace.
            System.Windows.MessageBox.Show(e.Exception.ToString());
        }
    }
}
