/*
 * Shows a clock that refreshes every second and, on button press, sends the current time to the
 * device through the shared serial helper. It then resets the device data, reconnects the chart
 * view model, reports success and closes. Any exception is logged, a failure message is shown and
 * the window stays open.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using FlashLink.Util;
using NLog;

namespace FlashLink.Views
{
    /// <summary>
    /// Interaction logic for TimeCalibrationWindow.xaml
    /// </summary>
    public partial class TimeCalibrationWindow : Window
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private DispatcherTimer ShowTimer;

        public TimeCalibrationWindow()
        {
            InitializeComponent();
            ShowTimer = new DispatcherTimer();
            ShowTimer.Tick += new EventHandler(ShowTimerFunction);
            // Days, hours, minutes, seconds, milliseconds: one tick per second.
            ShowTimer.Interval = new TimeSpan(0, 0, 0, 1, 0);
            ShowTimer.Start();
            // Stops ticks once the window closes, so no updates reach a closed window.
            Closed += (sender, e) => ShowTimer.Stop();
        }

        public void ShowTimerFunction(object sender, EventArgs e)
        {
            timer.Content = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Time is written first, then device data is reset, then the chart reconnects; one
                // exception skips the remaining steps.
                MainWindow.SerialPortHelperInstance.SaveDateTimeNow();
                MainWindow.SerialPortHelperInstance.ResetDeviceData();
                MainWindow.Locator.ChartViewModel.ConnectDevice();
                MessageBox.Show(LanguageResourceHelper.GetMessage("MessageDateSetSuccess"));
                Close();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                MessageBox.Show(LanguageResourceHelper.GetMessage("TimeCalibrationMsgFailed"));
            }
        }
    }
}
