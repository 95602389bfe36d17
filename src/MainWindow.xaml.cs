/*
 * Hosts the main window. Before building the shared view models it loads the language dictionary,
 * then creates the serial port helper and the ViewModelLocator, which becomes both the static
 * Locator used across the program and the window's DataContext. Connecting runs the chart view
 * model's device connection on a worker thread. When the common setting asks for it, connecting
 * goes straight on to a download, which shows a modal progress window while LoadData runs with a
 * fresh cancellation source. Two Messenger tokens let view models ask the window to redraw the
 * curve chart, also saving the PNG that the PDF export embeds, and to rebuild the data grid's
 * columns. Both handlers move onto the UI thread through Dispatcher.Invoke.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FlashLink.config;
using FlashLink.Converters;
using FlashLink.Model;
using FlashLink.styles.CustomControl;
using FlashLink.Util;
using FlashLink.ViewModel;
using FlashLink.Views;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using ZedGraph;

namespace FlashLink
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : CustomWindow
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Static so that dialogs and helpers without a reference to this window can reach the view
        /// models; LanguageResourceHelper checks it for null before refreshing language text.
        /// </summary>
        public static ViewModelLocator Locator { get; set; }

        public static SerialPortHelper SerialPortHelperInstance { get; set; }

        public ProgressWindow ProcessWindow { get; set; }

        /// <summary>
        /// Each download gets a new source, so a cancel reaches only the latest LoadData.
        /// </summary>
        public CancellationTokenSource cancellationTokenSource;

        public MainWindow()
        {
            // 视图模型构造时要取语言文本，先载入语言
            if (CommonSetting.Language == GlobalConstants.LanguageEnglish)
                LanguageResourceHelper.SetLanguageToEnglish();
            else
                LanguageResourceHelper.SetLanguageToChinese();
            SerialPortHelperInstance = new SerialPortHelper();
            // 所有视图模型建好后才赋值Locator：ValidationViewModel构造时据Locator为空跳过重绘
            Locator = new ViewModelLocator();
            // Locator was still null while these view models were built, so SetLanguage could not
            // refresh them; their language text is refreshed here once Locator is set.
            Locator.ParametersViewModel.UpdateLanguage();
            Locator.SystemViewModel.UpdateLanguage();
            // Set before InitializeComponent so the bindings the XAML creates find the locator
            // from the start.
            DataContext = Locator;

            InitializeComponent();
            Title = CommonSetting.SoftwareName;

            // The handlers ignore the payload; the tokens only say which rebuild to do.
            Messenger.Default.Register<object>(this, "RenderGraph", RenderGraph);
            Messenger.Default.Register<object>(this, "MsgInitDataGridColumn", InitDataGridColumn);
        }

        private async void Connect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs on a pool thread so the window stays responsive; the await resumes on the
                // UI thread, so the message box and Download_Click run there.
                await Task.Run(() => Locator.ChartViewModel.ConnectDevice());
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                MessageBox.Show(ex.Message);
                // A failed connection also skips the automatic download.
                return;
            }
            // The setting is fetched through SettingHelper at each connect, so a change to
            // AutoDownload applies to the next connection.
            if (SettingHelper.GetSetting<CommonSetting>(SettingHelper.CommonSettingPath).AutoDownload)
            {
                Download_Click(sender, e);
            }
        }

        private void Download_Click(object sender, RoutedEventArgs e)
        {
            ProcessWindow = new ProgressWindow
            {
                Operation = GlobalConstants.ProcessOperationLoadData,
                DataContext = Locator.ProcessViewModel,
                Owner = this
            };
            cancellationTokenSource = new CancellationTokenSource();
            // The local copy keeps this download's source in the lambda even if a later download
            // replaces the field.
            var source = cancellationTokenSource;
            Task.Run(() => Locator.ChartViewModel.LoadData(source));
            // ShowDialog blocks this handler until the progress window closes, while LoadData
            // keeps running on the worker thread.
            ProcessWindow.ShowDialog();
        }

        /// <summary>
        /// 按通道绘制曲线，并保存图片供PDF导出
        /// </summary>
        private void RenderGraph(object empty)
        {
            // Invoke because the message can arrive from a worker thread, and the chart control
            // may only be touched on the UI thread.
            Dispatcher.Invoke(() =>
            {
                var chartViewModel = Locator.ChartViewModel;
                var statisticeList = chartViewModel.DeviceParametersData.DataStatisticeList;

                GraphPane myPane = zedGraphControl.GraphPane;
                myPane.Title.Text = "";
                myPane.YAxis.Title.Text = "";
                myPane.XAxis.Title.Text = LanguageResourceHelper.GetMessage("ChartXAxisTitle");
                myPane.XAxis.Type = AxisType.Date;
                myPane.XAxis.Scale.Format = "yyyy-MM-dd\nHH:mm:ss";
                myPane.CurveList.Clear();
                // Index i pairs statistics entry i with the i-th value of GetChainValues, so the
                // list must follow channel order; a disabled channel gets no curve but still uses
                // up its index.
                for (int i = 0; i < statisticeList.Count; i++)
                {
                    var statistice = statisticeList[i];
                    if (!statistice.Enable)
                        continue;
                    var list = new PointPairList();
                    foreach (var data in chartViewModel.DataList)
                    {
                        var value = data.GetChainValues()[i];
                        // Readings equal to either of these two values are left out of the curve.
                        if (value == -32767 || value == -3276.7)
                            continue;
                        // XDate turns the record time into the double that ZedGraph's date axis
                        // plots.
                        list.Add(new XDate(data.RecordDateTime), value);
                    }
                    var color = statistice.Color.Value;
                    myPane.AddCurve(statistice.ChainName, list, System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B), SymbolType.None);
                }
                // AxisChange recomputes the scale ranges from the new curves before Invalidate
                // repaints.
                zedGraphControl.AxisChange();
                zedGraphControl.Invalidate();

                // A failed save is only logged, so a later PDF export embeds whichever screenshot
                // was last written.
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(SettingHelper.ScreenshotPng));
                    zedGraphControl.GetImage().Save(SettingHelper.ScreenshotPng, ImageFormat.Png);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            });
        }

        /// <summary>
        /// 按通道重建数据表的列
        /// </summary>
        private void InitDataGridColumn(object empty)
        {
            // Invoke for the same reason as in RenderGraph.
            Dispatcher.Invoke(() =>
            {
                var chainsInfo = Locator.ChartViewModel.DeviceParametersData.ChainsInfo;
                var chainStr = LanguageResourceHelper.GetMessage("ChainStr");

                dataGrid.Columns.Clear();
                dataGrid.Columns.Add(new DataGridTextColumn
                {
                    Header = LanguageResourceHelper.GetMessage("ChartTree_DataTable_Column_Date"),
                    Binding = new Binding("RecordDateTime") { StringFormat = "yyyy-MM-dd HH:mm:ss" }
                });
                for (int i = 0; i < chainsInfo.Count; i++)
                {
                    // The property name is built from the channel index; for example, i = 2 binds
                    // Chain3Value.
                    var path = "Chain" + (i + 1) + "Value";
                    // The converter gets the cell value and the whole channel list, with the
                    // channel index as parameter, to choose the text colour.
                    var foreground = new MultiBinding { Converter = new DataGridColorConvert(), ConverterParameter = i };
                    foreground.Bindings.Add(new Binding(path));
                    foreground.Bindings.Add(new Binding { Source = chainsInfo });
                    var style = new Style(typeof(TextBlock));
                    style.Setters.Add(new Setter(TextBlock.ForegroundProperty, foreground));
                    dataGrid.Columns.Add(new DataGridTextColumn
                    {
                        Header = chainStr + chainsInfo[i].ChainParameter + "(" + chainsInfo[i].ChainUnit.GetDescription() + ")",
                        Binding = new Binding(path) { Converter = new DataValueConverter() },
                        ElementStyle = style
                    });
                }
                // The remark column always comes after all the channel columns.
                dataGrid.Columns.Add(new DataGridTextColumn
                {
                    Header = LanguageResourceHelper.GetMessage("ChartTreeDataGridColumnRemark"),
                    Binding = new Binding("Remark")
                });
            });
        }
    }
}
