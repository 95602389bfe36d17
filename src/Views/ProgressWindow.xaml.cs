/*
 * Progress window that closes when a MsgProgressWindowClose message arrives and, for the LoadData
 * operation, cancels the main window's load when the user closes it instead. IsClosedByUser
 * records which of the two happened: the message clears it before closing, so Window_Closed cancels
 * only after a user close.
 */
using FlashLink.config;
using FlashLink.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace FlashLink.Views
{
    /// <summary>
    /// ProgressWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressWindow : Window
    {
        public string Operation { get; set; }

        private bool IsClosedByUser = true;

        public ProgressWindow()
        {
            InitializeComponent();

            Messenger.Default.Register<object>(this, "MsgProgressWindowClose", empty =>
             {
                 try
                 {
                     IsClosedByUser = false;

                     Application.Current.Dispatcher.Invoke(() => { this.Close(); });
                 }
                 catch (Exception)
                 {
                 }
             });
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Unregistering here releases this window's Messenger registration, for every operation.
            Messenger.Default.Unregister<object>(this, "MsgProgressWindowClose");
            if (Operation == GlobalConstants.ProcessOperationLoadData)
            {
                if (IsClosedByUser)
                {
                    MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
                    mainWindow.cancellationTokenSource.Cancel();
                }
            }
        }
    }
}
