/*
 * Applies the start and end times picked in this dialog as a filter on the shared chart view
 * model, recalculates its statistics, then closes; Cancel closes without touching the chart.
 */
using FlashLink.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace FlashLink.Views
{
    /// <summary>
    /// DataFilterDialog.xaml 的交互逻辑
    /// </summary>
    public partial class DataFilterDialog : Window
    {
        public DataFilterDialog()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            ChartViewModel chartModel = MainWindow.Locator.ChartViewModel;
            // The filter runs first, so the statistics calculated next cover only the narrowed
            // time range. An empty start or end leaves that side of the range open.
            chartModel.Filter(startTime.Value ?? DateTime.MinValue, endTime.Value ?? DateTime.MaxValue);
            chartModel.CalculateDataStatistice(false);
            
            this.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
