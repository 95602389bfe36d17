/*
 * A modal chooser. Each of three buttons stores type 1, 2 or 3 and closes the dialog with a true
 * result; Cancel closes it with the type left at 0.
 */
using System.Windows;
using System.Windows.Controls;

namespace FlashLink.Views
{
    /// <summary>
    /// ChooseVerificationType.xaml 的交互逻辑
    /// </summary>
    public partial class ChooseVerificationType : Window
    {
        /// <summary>
        /// 0 means nothing was chosen; read it after ShowDialog returns.
        /// </summary>
        public int VerificationType = 0;
        public ChooseVerificationType()
        {
            InitializeComponent();
        }
        private void WD_Click(object sender, RoutedEventArgs e)
        {
            VerificationType = 1;
            // Setting DialogResult on a window shown by ShowDialog closes it and makes ShowDialog
            // return true.
            DialogResult = true;
        }

        private void SD_Click(object sender, RoutedEventArgs e)
        {
            VerificationType = 2;
            DialogResult = true;
        }

        private void WSD_Click(object sender, RoutedEventArgs e)
        {
            VerificationType = 3;
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without a DialogResult makes ShowDialog return false.
            Close();
        }
    }
}
