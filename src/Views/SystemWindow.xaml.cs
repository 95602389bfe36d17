/*
 * Settings window that loads the download settings into the shared SystemViewModel when it opens,
 * and opens the mail dialog modally from the add button.
 */
using System.Windows;
using System.Windows.Controls;

namespace FlashLink.Views
{
    /// <summary>
    /// SystemWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SystemWindow : Window
    {
        public SystemWindow()
        {
            InitializeComponent();

            MainWindow.Locator.SystemViewModel.LoadDownloadSetting();
        }

        private void AddClick(object sender, RoutedEventArgs e)
        {
            SystemAddEditMailDialog addEditMailDialog = new SystemAddEditMailDialog();
            addEditMailDialog.ShowDialog();
        }
    }
}
