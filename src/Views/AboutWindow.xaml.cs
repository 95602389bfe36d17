/*
 * Code-behind for the about window: it builds the window, then asks its chart view model to load
 * device hardware information and ignores any failure.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FlashLink.ViewModel;


namespace FlashLink.Views
{
    /// <summary>
    /// AboutWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();

            try
            {
                // If DataContext is not a ChartViewModel, model is null and the next call throws,
                // which the empty catch absorbs.
                ChartViewModel model = this.DataContext as ChartViewModel;
                model.LoadDeviceHardwareInfo();
            }
            catch (Exception)
            {

            }
        }
    }
}
