/*
 * Reads .dlk logger files chosen by the user, passes each through RSAHelper.RsaDecrypt and
 * deserializes it into a per-device DataAnalysis series, then computes statistics for one chain
 * per device over the StartDate–EndDate window and exports the results to an .xls workbook or a
 * PDF report. Loading, Query and both exports run off the UI thread. Each brackets its work with a
 * pair of Messenger tokens ("Loadfileing"/"Loadfileed", "Querying"/"Queryed", "Outing"/"Outed",
 * "Pdfing"/"Pdfed"), and loading and Query ask for a chart redraw with "RenderValidationGraph".
 * ConstructDataList fills DataList and the parallel RelatedChainIndexList, and CalcAggregateData
 * reads both by position, so it must run after a load. The exports then read the max, min, avg and
 * string statistic fields that CalcAggregateData leaves on each item. They also match
 * AllRecordTimes against each item's FilterData to build one row per timestamp.
 */
using FlashLink.Model;
using FlashLink.Util;
using FlashLink.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Microsoft.WindowsAPICodePack.Dialogs;
using NLog;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using Application = System.Windows.Application;
using Color = System.Drawing.Color;

namespace FlashLink.ViewModel
{
    /// <summary>
    /// View model for the validation window. Property values live in the base class's store through
    /// GetPropertyValue and SetPropertyValue, so the bound properties below hold no fields of their
    /// own.
    /// </summary>
    public class ValidationViewModel : CustomViewModel
    {
        /// <summary>
        /// Bound in the constructor to the file picker, the folder picker, Query (recompute and
        /// redraw), the Excel export and the PDF export.
        /// </summary>
        public ICommand ShowLoadFilesCommand { get; set; }
        public ICommand ShowLoadFolderCommand { get; set; }
        public ICommand OKCommand { get; set; }
        public ICommand OutCommand { get; set; }
        public ICommand OutPdfCommand { get; set; }


        /// <summary>
        /// Timestamps that become one row each in the Excel sheet and in the PDF appendix.
        /// ExportExcel refuses to run while this is null or empty and asks the user to choose a
        /// file instead.
        /// </summary>
        public List<DateTime> AllRecordTimes
        {
            get { return GetPropertyValue<List<DateTime>>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Plain auto-property that raises no change notification. It is true for the duration of
        /// ConstructDataList, and the LimitColor setter reads it to hold back redraw requests while
        /// a load is in progress.
        /// </summary>
        public bool IsLoadingData { get; set; } = false;


        /// <summary>
        /// Inclusive lower bound of the statistics window in CalcAggregateData. After a load it
        /// moves to the latest first-record time among the loaded series, so every series has data
        /// from the start of the window. EndDate is left unchanged.
        /// </summary>
        public DateTime StartDate
        {
            get { return GetPropertyValue<DateTime>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Inclusive upper bound of the statistics window. The constructor sets it to the moment of
        /// construction, and loading never moves it, so a new load keeps whatever end the user last
        /// chose.
        /// </summary>
        public DateTime EndDate
        {
            get { return GetPropertyValue<DateTime>(); }
            set { SetPropertyValue(value); }
        }

        public bool IsShowUpperLimit
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        public bool IsShowLowerLimit
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// The constructor sets it to 8, and LowerLimit to 2. In this class both limits are only
        /// read when the PDF conclusion prints the required range.
        /// </summary>
        public double UpperLimit
        {
            get { return GetPropertyValue<double>(); }
            set { SetPropertyValue(value); }
        }

        public double LowerLimit
        {
            get { return GetPropertyValue<double>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Reference value subtracted from each item's rounded average to give Deviation. With a
        /// setting of 25 and an average of 24.5, Deviation is "0.5".
        /// </summary>
        public double TemperatureSetting
        {
            get { return GetPropertyValue<double>(); }
            set { SetPropertyValue(value); }
        }

        public string Uniformity
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Series colors handed out by file order during loading: the first file gets Blue, the
        /// second Red, and so on. Named colors come first, followed by near-black greys built with
        /// FromArgb. Loading indexes this array directly with the file counter.
        /// </summary>
        private Color[] colorArray = new Color[] {Color.Blue, Color.Red, Color.Green, Color.Orange,
        Color.Black,Color.Yellow,Color.RosyBrown,Color.Pink,Color.DarkSeaGreen,Color.Indigo,
        Color.MintCream, Color.MistyRose, Color.Turquoise, Color.MediumPurple, Color.MediumSeaGreen,
        Color.MediumSlateBlue, Color.MediumSpringGreen, Color.MediumTurquoise, Color.MediumVioletRed, Color.MidnightBlue,
        Color.MediumOrchid, Color.Moccasin, Color.NavajoWhite, Color.Navy, Color.OldLace,
        Color.Olive, Color.OliveDrab, Color.OrangeRed, Color.MediumBlue, Color.Maroon,
        Color.LightBlue, Color.LightCoral, Color.LightGoldenrodYellow, Color.LightGreen, Color.LightGray,
        Color.LightPink, Color.LightSalmon, Color.MediumAquamarine, Color.LightSeaGreen, Color.LightSlateGray,
        Color.LightSteelBlue, Color.LightYellow, Color.Lime, Color.LimeGreen, Color.Linen,
        Color.Magenta, Color.LightSkyBlue, Color.LemonChiffon, Color.Orchid, Color.PaleGreen,
        Color.SlateBlue, Color.SlateGray, Color.Snow, Color.SpringGreen, Color.SteelBlue,
        Color.Tan, Color.Teal, Color.SkyBlue, Color.Thistle, Color.Violet,
        Color.Wheat, Color.YellowGreen, Color.Tomato, Color.PaleGoldenrod, Color.Silver,
        Color.SeaShell, Color.PaleTurquoise, Color.PaleVioletRed, Color.PapayaWhip, Color.PeachPuff,
        Color.Peru, Color.Plum, Color.Sienna, Color.PowderBlue, Color.RoyalBlue,
        Color.SaddleBrown, Color.Salmon, Color.SandyBrown, Color.SeaGreen, Color.Purple,
        Color.LawnGreen, Color.LightCyan, Color.Lavender, Color.DarkKhaki, Color.DarkGreen,
        Color.DarkGray, Color.DarkGoldenrod, Color.DarkCyan, Color.DarkBlue, Color.Cyan,
        Color.Crimson, Color.Cornsilk, Color.LavenderBlush, Color.Coral, Color.Chocolate,
        Color.Chartreuse, Color.DarkMagenta, Color.CadetBlue, Color.Brown, Color.BlueViolet,
        Color.Blue, Color.BlanchedAlmond, Color.Bisque, Color.Beige, Color.Azure,
        Color.Aquamarine, Color.Aqua, Color.AntiqueWhite, Color.AliceBlue, Color.BurlyWood,
        Color.DarkOliveGreen, Color.CornflowerBlue, Color.DarkOrchid, Color.Khaki,  Color.Ivory,
        Color.DarkOrange, Color.IndianRed, Color.HotPink, Color.Honeydew, Color.GreenYellow,
        Color.Gray, Color.Goldenrod, Color.GhostWhite, Color.Gainsboro, Color.Fuchsia,
        Color.Gold, Color.FloralWhite, Color.DarkRed, Color.DarkSalmon, Color.ForestGreen,
        Color.DarkSlateGray, Color.DarkTurquoise, Color.DarkSlateBlue, Color.DeepPink, Color.DeepSkyBlue,
        Color.DimGray, Color.DodgerBlue, Color.Firebrick, Color.DarkViolet,
        Color.FromArgb(1,1,1),Color.FromArgb(2,2,2),Color.FromArgb(3,3,3),Color.FromArgb(4,4,4),
        Color.FromArgb(5,5,5), Color.FromArgb(6,6,6),Color.FromArgb(7,7,7),Color.FromArgb(8,8,8),Color.FromArgb(9,9,9),
        Color.FromArgb(10,10,10),Color.FromArgb(11,11,11),Color.FromArgb(12,12,12),Color.FromArgb(13,13,13),Color.FromArgb(14,14,14),
        Color.FromArgb(15,15,15),Color.FromArgb(16,16,16),Color.FromArgb(17,17,17),Color.FromArgb(18,18,18),Color.FromArgb(19,19,19),
        Color.FromArgb(20,20,20),Color.FromArgb(21,21,21),Color.FromArgb(22,22,22),Color.FromArgb(23,23,23),Color.FromArgb(24,24,24),
        Color.FromArgb(25,25,25),Color.FromArgb(26,26,26),Color.FromArgb(27,27,27),Color.FromArgb(28,28,28),Color.FromArgb(29,29,29),
        Color.FromArgb(30,30,30),Color.FromArgb(31,31,31),Color.FromArgb(32,32,32),Color.FromArgb(33,33,33),Color.FromArgb(34,34,34),
        Color.FromArgb(35,35,35),Color.FromArgb(36,36,36),Color.FromArgb(37,37,37),Color.FromArgb(38,38,38),Color.FromArgb(39,39,39),
        Color.FromArgb(40,40,40),Color.FromArgb(41,41,41),Color.FromArgb(42,42,42),Color.FromArgb(43,43,43),Color.FromArgb(44,44,44),
        Color.FromArgb(45,45,45),Color.FromArgb(46,46,46),Color.FromArgb(47,47,47),Color.FromArgb(48,48,48),Color.FromArgb(49,49,49),
        Color.FromArgb(50,50,50),Color.FromArgb(51,51,51),Color.FromArgb(52,52,52),Color.FromArgb(53,53,53),Color.FromArgb(54,54,54),
        Color.FromArgb(55,55,55),Color.FromArgb(56,56,56),Color.FromArgb(57,57,57),Color.FromArgb(58,58,58),Color.FromArgb(59,59,59),
        Color.FromArgb(60,60,60),Color.FromArgb(61,61,61),
        };

        /// <summary>
        /// Backing field for LimitColor. It is kept outside the base property store so the setter
        /// can add its redraw logic.
        /// </summary>
        private System.Windows.Media.Color? limitColor;
        /// <summary>
        /// Color of the limit lines. The constructor seeds it with black.
        /// </summary>
        public System.Windows.Media.Color? LimitColor
        {
            get => limitColor; set
            {
                limitColor = value;
                RaisePropertyChanged(()=>LimitColor);
                // Skips the redraw when MainWindow.Locator is null, or while either this view
                // model or the chart view model is loading. A load sends its own
                // "RenderValidationGraph" when it finishes.
                if (MainWindow.Locator != null && !MainWindow.Locator.ChartViewModel.IsLoadingData && !MainWindow.Locator.ValidationViewModel.IsLoadingData)
                {
                    // Asks the chart to re-render with a null payload, in the same way
                    // ConstructDataList does at the end of a load.
                    Messenger.Default.Send<object>(null, "RenderValidationGraph");
                }
            }
        }

        /// <summary>
        /// Parallel to DataList: entry i is the chain number (1 to 8) parsed from ChainParameter
        /// for item i. CalcAggregateData uses it to pick which ChainNValue to summarize.
        /// </summary>
        public List<int> RelatedChainIndexList { get; set; }

        /// <summary>
        /// The chain type used during loading to find each file's chain number. The PDF also uses
        /// it to choose the appendix value (Chain1Value for Temperature, Chain2Value otherwise) and
        /// the wording of the conclusion. ConstructDataList resets it to Temperature before reading
        /// any file.
        /// </summary>
        public EnumChainDataType DataTypeSelectValue
        {
            get { return GetPropertyValue<EnumChainDataType>(); }
            set { SetPropertyValue(value); }
        }
        /// <summary>
        /// Maps each selectable chain type to its GetDescription text. It holds only Temperature
        /// and Humidity.
        /// </summary>
        public Dictionary<EnumChainDataType, string> DataTypeDic
        {
            get { return GetPropertyValue<Dictionary<EnumChainDataType, string>>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// One entry per loaded file, in file order. Items are cleared and added only through the
        /// dispatcher. Their FilterData and statistic fields are rewritten on worker threads by
        /// ConstructDataList, CalcAggregateData and the exports.
        /// </summary>
        public ObservableCollection<DataAnalysis> DataList
        {
            get { return GetPropertyValue<ObservableCollection<DataAnalysis>>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// One NLog logger for the class, used by the catch blocks of loading, Query and both
        /// exports.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Wires the commands and seeds defaults. Both dates are set to now, both limit lines are
        /// shown with limits 8 and 2, and the limit color is black. The data type defaults to
        /// Temperature.
        /// </summary>
        public ValidationViewModel()
        {
            ShowLoadFilesCommand = new RelayCommand(ShowLoadFilesDialog);
            ShowLoadFolderCommand = new RelayCommand(ShowLoadFolderDialog);
            OKCommand = new RelayCommand(Query);
            OutCommand = new RelayCommand(ExportExcel);
            OutPdfCommand = new RelayCommand(ExportPdf);
            DataList = new ObservableCollection<DataAnalysis>();
            StartDate = DateTime.Now;
            EndDate = DateTime.Now;
            IsShowUpperLimit = true;
            IsShowLowerLimit = true;
            UpperLimit = 8;
            LowerLimit = 2;
             
            //default limit line color is 黑色
            var color = Color.Black;
            // Copies the System.Drawing color into a WPF color channel by channel. Assigning
            // through the property runs the setter's redraw guard, which does nothing while
            // MainWindow.Locator is null.
            LimitColor = System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);

            // The values are the enums' GetDescription strings, so the display text comes from
            // wherever that extension reads it.
            DataTypeDic = new Dictionary<EnumChainDataType, string>()
            {
                { EnumChainDataType.Temperature  , EnumChainDataType.Temperature.GetDescription()} ,
                { EnumChainDataType.Humidity  , EnumChainDataType.Humidity.GetDescription()} ,
            };

            DataTypeSelectValue = EnumChainDataType.Temperature;
        }

        /// <summary>
        /// Lets the user pick one or more .dlk files, then loads them on a thread-pool task so the
        /// dialog returns at once. ConstructDataList handles its own errors and status messages.
        /// </summary>
        public void ShowLoadFilesDialog()
        {
            try
            {
                OpenFileDialog ofd = new OpenFileDialog
                {
                    Filter = "dlk files(*.dlk)|*.dlk",
                    Multiselect = true,
                };
                // Nothing happens on Cancel, so DataList keeps the previous load.
                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var files = ofd.FileNames;
                    // The files array is passed as task state, but the lambda uses the captured
                    // variable. Both refer to the same array.
                    Task.Factory.StartNew((o) =>
                    {
                        ConstructDataList(files);
                    }, files);
                }
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace. An exception inside the started task is
                // not seen here, because the method does not wait for it.
                throw;
            }
        }

        /// <summary>
        /// Loads every .dlk file directly inside a chosen folder, without recursing into
        /// subfolders, on a background task.
        /// </summary>
        public void ShowLoadFolderDialog()
        {
            try
            {
                var dialog = new CommonOpenFileDialog
                {
                    IsFolderPicker = true
                };

                CommonFileDialogResult result = dialog.ShowDialog();

                if (result == CommonFileDialogResult.Ok)
                {
                    var path = dialog.FileName;
                    var dir = new DirectoryInfo(path);
                    // If the folder is completely empty, nothing is loaded and DataList keeps its
                    // previous contents.
                    var files = dir.GetFiles();
                    if (files.Any())
                    {
                        // The extension test is an exact, case-sensitive string comparison, so a
                        // file ending in ".DLK" is skipped. If the folder has files but none
                        // match, an empty array reaches ConstructDataList, which clears DataList
                        // and returns.
                        var filesPath = files.Where(e => e.Extension == ".dlk").Select(e => e.FullName).ToArray();
                        Task.Factory.StartNew((o) =>
                        {
                            ConstructDataList(filesPath);
                        }, filesPath);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs on a worker thread. Steps: (1) clear DataList on the UI thread; (2) decrypt and
        /// deserialize each file into a DataAnalysis; (3) trim every series to a common start time;
        /// (4) compute statistics and request a redraw. Any exception is logged and reported as an
        /// import failure. The finally block always restores the status label and sends
        /// "Loadfileed", including after an early return.
        /// </summary>
        public void ConstructDataList(string[] files)
        {
            try
            {
                // Signals the start of a load. It is paired with "Loadfileed" in the finally
                // block.
                Messenger.Default.Send<object>(null, "Loadfileing");
                IsLoadingData = true;
                // Dispatcher.Invoke blocks until the UI thread has run the lambda. DataList is
                // therefore empty, and DataTypeSelectValue is back to Temperature, before the
                // first file is read.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var mainWindow = (MainWindow)Application.Current.MainWindow;
                    mainWindow.StatusLabel.Content = LanguageResourceHelper.GetMessage("InImporting");
                    DataTypeSelectValue = EnumChainDataType.Temperature;
                    DataList.Clear();
                });
                // No files: DataList stays cleared, RelatedChainIndexList keeps its old contents,
                // and no statistics or redraw happen. The finally block still runs.
                if (files.Count() == 0)
                {
                    return;
                }

                // indexCount counts accepted files and also indexes colorArray. indexCompare holds
                // the chain count of the first file, which every later file must match.
                int indexCount = 0;
                int indexCompare = 0;
                RelatedChainIndexList = new List<int>();
                foreach (var file in files)
                {
                    var dlkContent = File.ReadAllText(file);
                    // The file text goes through RSAHelper.RsaDecrypt, and the result is parsed as
                    // JSON into a DLKFile. A failure in either step lands in the catch below as an
                    // import failure.
                    var json = RSAHelper.RsaDecrypt(dlkContent);
                    var dlk = JsonConvert.DeserializeObject<DLKFile>(json);
                    // The first file fixes the expected number of chains. A later file with a
                    // different count stops the load after a message. Files already added stay in
                    // DataList, and the remaining files are not read.
                    if (indexCount == 0)
                    {
                        indexCompare = dlk.DeviceInfo.ChainsInfo.Count;
                    }
                    else if (indexCompare != dlk.DeviceInfo.ChainsInfo.Count)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            System.Windows.Forms.MessageBox.Show(LanguageResourceHelper.GetMessage("MessageChainIndexInconformity"));
                        });
                        return;
                    }

                    var dataAnalysis = new DataAnalysis();
                    // Name combines the device serial number with the file name, for example
                    // "SN001(room_a)". The chart label NameInChart is only the file name.
                    dataAnalysis.Name = dlk.DeviceInfo.SerialNumber + "(" + Path.GetFileNameWithoutExtension(file) + ")";
                    dataAnalysis.NameInChart = Path.GetFileNameWithoutExtension(file);
                    // Colors follow load order, so the same set of files loaded in a different
                    // order gets different colors.
                    var color = colorArray[indexCount];
                    dataAnalysis.Color = System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
                    dataAnalysis.Enable = true;
                    dataAnalysis.ChainsInfo = dlk.DeviceInfo.ChainsInfo;
                    dataAnalysis.TotalData = dlk.DataList;
                    // TotalData and FilterData start as the same list. FilterData is replaced by a
                    // trimmed copy later in this method, so TotalData keeps every record.
                    dataAnalysis.FilterData = dlk.DataList;
                    dataAnalysis.FinalFilterData = new List<DataModel>();

                    // Takes the first chain whose type matches the selected type; its
                    // ChainParameter must be the chain number. If no chain matches, or the
                    // parameter is empty, the load stops with a message. Files already added stay
                    // in DataList.
                    string chainParameter = (dlk.DeviceInfo.ChainsInfo.FirstOrDefault(e => e.ChainDataType == DataTypeSelectValue))?.ChainParameter;
                    if (String.IsNullOrEmpty(chainParameter))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            System.Windows.Forms.MessageBox.Show(LanguageResourceHelper.GetMessage("ValidationWindow_ChainDataTypeMissingMessage1") + DataTypeSelectValue.GetDescription() + LanguageResourceHelper.GetMessage("ValidationWindow_ChainDataTypeMissingMessage2"));
                        });
                        return;
                    }
                    // The add goes through the dispatcher so the collection changes on the UI
                    // thread. The item is added before its chain number is parsed, so an
                    // unparsable ChainParameter leaves it in DataList and drops into the
                    // import-failure catch.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        DataList.Add(dataAnalysis);
                    });
                    // int.Parse throws on non-numeric text, which the catch below reports as an
                    // import failure. Only values 1 to 8 select a chain in CalcAggregateData.
                    RelatedChainIndexList.Add(int.Parse(chainParameter));
                    indexCount++;
                }

                // Finds the latest first timestamp across enabled series, taking the first element
                // of each FilterData list. Example: series A starts 08:00 and series B starts
                // 08:10, so latestFirstDate is 08:10.
                DateTime latestFirstDate = DateTime.MinValue;
                foreach (var item in DataList)
                {
                    if (item.Enable)
                    {

                        var firstModel = item.FilterData.FirstOrDefault();
                        if (firstModel != null)
                        {
                            if (latestFirstDate < firstModel.RecordDateTime)
                            {
                                latestFirstDate = firstModel.RecordDateTime;
                            }
                        }
                    }
                }

                //Update every time device data is different
                foreach (var item in DataList)
                {
                    // Continuing the example, A's records before 08:10 are dropped from
                    // FilterData. All series then share a start time, while TotalData still holds
                    // A's earlier records.
                    if (item.Enable)
                    {
                        item.FilterData = item.FilterData.Where(e => e.RecordDateTime >= latestFirstDate).ToList();
                    }
                }

                // Stays at MinValue only when no enabled series has any record. In that case
                // StartDate keeps its previous value.
                if (latestFirstDate != DateTime.MinValue)
                {
                    StartDate = latestFirstDate;
                }

                // Runs on this worker thread with the new StartDate and the current EndDate,
                // before the chart is asked to redraw.
                CalcAggregateData();
                Messenger.Default.Send<object>(null, "RenderValidationGraph");

            }
            catch (Exception e)
            {
                // Any failure while reading, decrypting, parsing or computing ends up here. Items
                // already added stay in DataList.
                Logger.Error(e);
                System.Windows.Forms.MessageBox.Show(LanguageResourceHelper.GetMessage("MessageImportFailed"));
            }
            finally
            {
                // Always runs, including on the early returns above. It clears the loading flag so
                // LimitColor changes can trigger redraws again, and restores the status label.
                IsLoadingData = false;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var mainWindow = (MainWindow)Application.Current.MainWindow;
                    mainWindow.StatusLabel.Content = LanguageResourceHelper.GetMessage("Completed");
                });
                Messenger.Default.Send<object>(null, "Loadfileed");
            }
        }

        /// <summary>
        /// For each item, picks the chain given by RelatedChainIndexList at the same position. If
        /// the list is shorter than DataList, position 0 is used. It keeps readings that are
        /// neither -3276.7 nor -32767 and whose time is within StartDate..EndDate inclusive, and
        /// stores max, min, a one-decimal average and variance both as numbers and as strings. A
        /// chain number outside 1–8 leaves that item's max, min, avg and Variance as they were.
        /// Deviation, Fluctuate and MaximumDiff are then computed from those values.
        /// </summary>
        private void CalcAggregateData()
        {
            var count = 0;
            foreach (var item in DataList)
            {
                // count advances once per item, so item i pairs with entry i of the list filled
                // during loading.
                int chainIndex = RelatedChainIndexList[count < RelatedChainIndexList.Count ? count : 0];
                if (chainIndex == 1)
                {
                    // The query is deferred LINQ. Any(), Max(), Min(), Average(), Sum() and
                    // Count() each re-enumerate FilterData with the same filter.
                    var valuelist = item.FilterData.Where(e => e.Chain1Value != -3276.7 && e.Chain1Value != -32767 && e.RecordDateTime >= StartDate && e.RecordDateTime <= EndDate);
                    // When nothing passes the filter, max, min, avg and Variance all become 0
                    // instead of throwing.
                    item.max = valuelist.Any() ? valuelist.Max(e => e.Chain1Value) : 0;
                    item.MaxValue = item.max.ToString();
                    item.min = valuelist.Any() ? valuelist.Min(e => e.Chain1Value) : 0;
                    item.MinValue = item.min.ToString();
                    // The average is rounded to one decimal before Variance and Deviation use it,
                    // so both are measured against the rounded value.
                    item.avg = Math.Round(valuelist.Any() ? valuelist.Average(e => e.Chain1Value) : 0, 1);
                    item.AverageValue = item.avg.ToString();
                    // Population variance (divided by the count), rounded to one decimal. For
                    // readings 2, 4 and 6: avg 4, squared deviations 4, 0 and 4, so Variance is
                    // 8/3, which gives "2.7".
                    item.Variance = (valuelist.Any() ? Math.Round(valuelist.Sum(e => Math.Pow(e.Chain1Value - item.avg, 2)) / valuelist.Count(), 1) : 0).ToString();
                }
                else if (chainIndex == 2)
                {
                    var valuelist = item.FilterData.Where(e => e.Chain2Value != -3276.7 && e.Chain2Value != -32767 && e.RecordDateTime >= StartDate && e.RecordDateTime <= EndDate);
                    item.max = valuelist.Any() ? valuelist.Max(e => e.Chain2Value) : 0;
                    item.MaxValue = item.max.ToString();
                    item.min = valuelist.Any() ? valuelist.Min(e => e.Chain2Value) : 0;
                    item.MinValue = item.min.ToString();
                    item.avg = Math.Round(valuelist.Any() ? valuelist.Average(e => e.Chain2Value) : 0, 1);
                    item.AverageValue = item.avg.ToString();
                    item.Variance = (valuelist.Any() ? Math.Round(valuelist.Sum(e => Math.Pow(e.Chain2Value - item.avg, 2)) / valuelist.Count(), 1) : 0).ToString();
                }
                else if (chainIndex == 3)
                {
                    var valuelist = item.FilterData.Where(e => e.Chain3Value != -3276.7 && e.Chain3Value != -32767 && e.RecordDateTime >= StartDate && e.RecordDateTime <= EndDate);
                    item.max = valuelist.Any() ? valuelist.Max(e => e.Chain3Value) : 0;
                    item.MaxValue = item.max.ToString();
                    item.min = valuelist.Any() ? valuelist.Min(e => e.Chain3Value) : 0;
                    item.MinValue = item.min.ToString();
                    item.avg = Math.Round(valuelist.Any() ? valuelist.Average(e => e.Chain3Value) : 0, 1);
                    item.AverageValue = item.avg.ToString();
                    item.Variance = (valuelist.Any() ? Math.Round(valuelist.Sum(e => Math.Pow(e.Chain3Value - item.avg, 2)) / valuelist.Count(), 1) : 0).ToString();
                }
                else if (chainIndex == 4)
                {
                    var valuelist = item.FilterData.Where(e => e.Chain4Value != -3276.7 && e.Chain4Value != -32767 && e.RecordDateTime >= StartDate && e.RecordDateTime <= EndDate);
                    item.max = valuelist.Any() ? valuelist.Max(e => e.Chain4Value) : 0;
                    item.MaxValue = item.max.ToString();
                    item.min = valuelist.Any() ? valuelist.Min(e => e.Chain4Value) : 0;
                    item.MinValue = item.min.ToString();
                    item.avg = Math.Round(valuelist.Any() ? valuelist.Average(e => e.Chain4Value) : 0, 1);
                    item.AverageValue = item.avg.ToString();
                    item.Variance = (valuelist.Any() ? Math.Round(valuelist.Sum(e => Math.Pow(e.Chain4Value - item.avg, 2)) / valuelist.Count(), 1) : 0).ToString();
                }
                else if (chainIndex == 5)
                {
                    var valuelist = item.FilterData.Where(e => e.Chain5Value != -3276.7 && e.Chain5Value != -32767 && e.RecordDateTime >= StartDate && e.RecordDateTime <= EndDate);
                    item.max = valuelist.Any() ? valuelist.Max(e => e.Chain5Value) : 0;
                    item.MaxValue = item.max.ToString();
                    item.min = valuelist.Any() ? valuelist.Min(e => e.Chain5Value) : 0;
                    item.MinValue = item.min.ToString();
                    item.avg = Math.Round(valuelist.Any() ? valuelist.Average(e => e.Chain5Value) : 0, 1);
                    item.AverageValue = item.avg.ToString();
                    item.Variance = (valuelist.Any() ? Math.Round(valuelist.Sum(e => Math.Pow(e.Chain5Value - item.avg, 2)) / valuelist.Count(), 1) : 0).ToString();
                }
                else if (chainIndex == 6)
                {
                    var valuelist = item.FilterData.Where(e => e.Chain6Value != -3276.7 && e.Chain6Value != -32767 && e.RecordDateTime >= StartDate && e.RecordDateTime <= EndDate);
                    item.max = valuelist.Any() ? valuelist.Max(e => e.Chain6Value) : 0;
                    item.MaxValue = item.max.ToString();
                    item.min = valuelist.Any() ? valuelist.Min(e => e.Chain6Value) : 0;
                    item.MinValue = item.min.ToString();
                    item.avg = Math.Round(valuelist.Any() ? valuelist.Average(e => e.Chain6Value) : 0, 1);
                    item.AverageValue = item.avg.ToString();
                    item.Variance = (valuelist.Any() ? Math.Round(valuelist.Sum(e => Math.Pow(e.Chain6Value - item.avg, 2)) / valuelist.Count(), 1) : 0).ToString();
                }
                else if (chainIndex == 7)
                {
                    var valuelist = item.FilterData.Where(e => e.Chain7Value != -3276.7 && e.Chain7Value != -32767 && e.RecordDateTime >= StartDate && e.RecordDateTime <= EndDate);
                    item.max = valuelist.Any() ? valuelist.Max(e => e.Chain7Value) : 0;
                    item.MaxValue = item.max.ToString();
                    item.min = valuelist.Any() ? valuelist.Min(e => e.Chain7Value) : 0;
                    item.MinValue = item.min.ToString();
                    item.avg = Math.Round(valuelist.Any() ? valuelist.Average(e => e.Chain7Value) : 0, 1);
                    item.AverageValue = item.avg.ToString();
                    item.Variance = (valuelist.Any() ? Math.Round(valuelist.Sum(e => Math.Pow(e.Chain7Value - item.avg, 2)) / valuelist.Count(), 1) : 0).ToString();
                }
                else if (chainIndex == 8)
                {
                    var valuelist = item.FilterData.Where(e => e.Chain8Value != -3276.7 && e.Chain8Value != -32767 && e.RecordDateTime >= StartDate && e.RecordDateTime <= EndDate);
                    item.max = valuelist.Any() ? valuelist.Max(e => e.Chain8Value) : 0;
                    item.MaxValue = item.max.ToString();
                    item.min = valuelist.Any() ? valuelist.Min(e => e.Chain8Value) : 0;
                    item.MinValue = item.min.ToString();
                    item.avg = Math.Round(valuelist.Any() ? valuelist.Average(e => e.Chain8Value) : 0, 1);
                    item.AverageValue = item.avg.ToString();
                    item.Variance = (valuelist.Any() ? Math.Round(valuelist.Sum(e => Math.Pow(e.Chain8Value - item.avg, 2)) / valuelist.Count(), 1) : 0).ToString();
                }
                // Uses the item's current avg, max and min even when the chain number matched no
                // branch above.
                item.Deviation = (TemperatureSetting - item.avg).ToString();
                // Half the spread, rounded to two decimals, with a "±" prefix. For max 8.5 and min
                // 2.1 this gives "±3.2".
                item.Fluctuate = "±" + Math.Round(((item.max - item.min) / 2), 2).ToString();
                // Full spread rounded to one decimal. For the same example this gives "6.4".
                item.MaximumDiff = Math.Round((item.max - item.min),1).ToString();
                count++;
            }
        }

        /// <summary>
        /// Recomputes statistics for the current date window on a new thread, then asks the chart
        /// to redraw. "Querying" and "Queryed" bracket the work even when it fails.
        /// </summary>
        public void Query()
        {
            Messenger.Default.Send<object>(null, "Querying");
            new Thread(() =>
            {
                try
                {
                    CalcAggregateData();
                    // Unlike the load path, this redraw request carries the window as a
                    // "start|end" string built from each DateTime's default ToString.
                    Messenger.Default.Send<object>(StartDate + "|" + EndDate, "RenderValidationGraph");
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    System.Windows.Forms.MessageBox.Show(LanguageResourceHelper.GetMessage("Message_SearchFailed"));

                }
                finally
                {
                    // Sent from the worker thread in finally, so it follows both success and
                    // failure.
                    Messenger.Default.Send<object>(null, "Queryed");
                }
            }).Start();
        }

        /// <summary>
        /// Writes an .xls sheet with one row per AllRecordTimes entry. Column 0 holds the time,
        /// then one or two columns per device (the layout depends on the type chosen in
        /// ChooseVerificationType), then per-row max, min and average across devices. Type 1 reads
        /// Chain1Value, type 2 reads Chain2Value, and type 3 reads both. The values are written as
        /// stored, without the sentinel filtering or date window that CalcAggregateData applies.
        /// </summary>
        public void ExportExcel()
        {
            if (AllRecordTimes == null || AllRecordTimes.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show(LanguageResourceHelper.GetMessage("Message_ChooseFile"));
                return;
            }
            int outtype = 0;
            ChooseVerificationType chooseDialog = new ChooseVerificationType();
            // A null dialog result is treated as accepted, so VerificationType is read in that
            // case too. A false result leaves outtype at 0.
            if (chooseDialog.ShowDialog() ?? true)
            {
                outtype = chooseDialog.VerificationType;
            }
            // Type 0 means the user made no choice, so the export ends before the save dialog.
            if (outtype==0)
            {
                return;
            }

            string defaultExt = "xls";
            string text = "Excel";
            var filter = text + " files(*." + defaultExt + ")|*." + defaultExt;

            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog()
            {
                DefaultExt = defaultExt,
                AddExtension = true,
                Filter = filter
            };

            // The save dialog runs on the calling thread. Only the workbook building and writing
            // move to the new thread, which captures path and outtype.
            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var path = sfd.FileName;

                Messenger.Default.Send<object>(null, "Outing");

                new Thread(() =>
                  {
                      try
                      {
                          // Shows the chosen path in a message box on the worker thread before the
                          // workbook is built.
                          System.Windows.Forms.MessageBox.Show(path);
                          HSSFWorkbook wk = new HSSFWorkbook();//创建一个默认的工作簿
                          ISheet sheet = wk.CreateSheet(LanguageResourceHelper.GetMessage("ChartTreeTabItemName_DataTable"));
                          // NPOI column widths are in 1/256ths of a character, so 6000 units give
                          // the time column about 23 characters.
                          sheet.SetColumnWidth(0, 30 * 200);
                          ICellStyle cellstyle = wk.CreateCellStyle();
                          IRow dataRow = sheet.CreateRow(0);
                          ICell newCell = dataRow.CreateCell(0);
                          // rowcol is the next free column in the header row. Column 0 stays empty
                          // in row 0 because row 1 puts the time label there.
                          int rowcol = 1;
                          foreach (DataAnalysis item in DataList)
                          {
                              // Type 3 gives each device two data columns, so its name cell is
                              // merged across both. With three devices the names sit over columns
                              // 1–2, 3–4 and 5–6.
                              if(outtype==3)
                              {
                                  sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, rowcol, rowcol+1));
                              }
                              newCell = dataRow.CreateCell(rowcol);
                              newCell.SetCellValue(item.Name);
                              newCell.CellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                              if (outtype == 3)
                              {
                                  rowcol += 2;
                              }
                              else
                              {
                                  rowcol++;
                              }
                          }
                          // Adds the summary headers (max, min and average) after the device
                          // columns. Continuing the type-3 example, they are merged over 7–8, 9–10
                          // and 11–12. For types 1 and 2 they take one column each.
                          if (outtype == 3)
                          {
                              sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, rowcol, rowcol+1));
                          }
                          newCell = dataRow.CreateCell(rowcol);
                          newCell.SetCellValue("最大");
                          newCell.CellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                          if (outtype == 3)
                          {
                              rowcol += 2;
                          }
                          else
                          {
                              rowcol++;
                          }
                          if (outtype == 3)
                          {
                              sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, rowcol, rowcol + 1));
                          }
                          newCell = dataRow.CreateCell(rowcol);
                          newCell.SetCellValue("最小");
                          newCell.CellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                          if (outtype == 3)
                          {
                              rowcol += 2;
                          }
                          else
                          {
                              rowcol++;
                          }
                          if (outtype == 3)
                          {
                              sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, rowcol, rowcol + 1));
                          }
                          newCell = dataRow.CreateCell(rowcol);
                          newCell.SetCellValue("平均");
                          newCell.CellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                          

                          // Row 1 holds sub-headers: the time label in column 0, then the quantity
                          // name under each device column.
                          dataRow = sheet.CreateRow(1);
                          newCell = dataRow.CreateCell(0);
                          newCell.SetCellValue("时间");
                          
                          rowcol = 1;
                          // Type 3 writes a temperature/humidity pair per device so the columns
                          // match the merged name cells above.
                          for (int i = 0; i < DataList.Count; i++)
                          {
                              switch (outtype)
                              {
                                  case 1:
                                      newCell = dataRow.CreateCell(rowcol++);
                                      newCell.SetCellValue("温度");
                                      break;
                                  case 2:
                                      newCell = dataRow.CreateCell(rowcol++);
                                      newCell.SetCellValue("湿度");
                                      break;
                                  case 3:
                                      newCell = dataRow.CreateCell(rowcol++);
                                      newCell.SetCellValue("温度");
                                      newCell = dataRow.CreateCell(rowcol++);
                                      newCell.SetCellValue("湿度");
                                      break;
                                  default:
                                      break;
                              }
                          }
                          // Sub-headers for the summary columns. Type 3 alternates the two
                          // quantities, matching the data row order max, max2, min, min2, avg,
                          // avg2.
                          switch (outtype)
                          {
                              case 1:
                                  newCell = dataRow.CreateCell(rowcol++);
                                  newCell.SetCellValue("温度");
                                  newCell = dataRow.CreateCell(rowcol++);
                                  newCell.SetCellValue("温度");
                                  newCell = dataRow.CreateCell(rowcol++);
                                  newCell.SetCellValue("温度");
                                  break;
                              case 2:
                                  newCell = dataRow.CreateCell(rowcol++);
                                  newCell.SetCellValue("湿度");
                                  newCell = dataRow.CreateCell(rowcol++);
                                  newCell.SetCellValue("湿度");
                                  newCell = dataRow.CreateCell(rowcol++);
                                  newCell.SetCellValue("湿度");
                                  break;
                              case 3:
                                  newCell = dataRow.CreateCell(rowcol++);
                                  newCell.SetCellValue("温度");
                                  newCell = dataRow.CreateCell(rowcol++);
                                  newCell.SetCellValue("湿度");
                                  newCell = dataRow.CreateCell(rowcol++);
                                  newCell.SetCellValue("温度");
                                  newCell = dataRow.CreateCell(rowcol++);
                                  newCell.SetCellValue("湿度");
                                  newCell = dataRow.CreateCell(rowcol++);
                                  newCell.SetCellValue("温度");
                                  newCell = dataRow.CreateCell(rowcol++);
                                  newCell.SetCellValue("湿度");
                                  break;
                              default:
                                  break;
                          }
                          // Data starts at row 2. max, min and avg track the Chain1Value side and
                          // the *2 variables the Chain2Value side. All are reset for each time
                          // row.
                          int rowIndex = 2;
                          double max = 0;
                          double min = 0;
                          double avg = 0;
                          double max2 = 0;
                          double min2 = 0;
                          double avg2 = 0;
                          bool first = true;
                          // AllRecordTimes drives the rows. A device appears in a row only if its
                          // FilterData has a record with exactly that timestamp.
                          foreach (DateTime time in AllRecordTimes)
                          {
                              max = 0;
                              min = 0;
                              avg = 0;
                              max2 = 0;
                              min2 = 0;
                              avg2 = 0;
                              first = true;

                              dataRow = sheet.CreateRow(rowIndex);
                              newCell = dataRow.CreateCell(0);
                              // The time is written as text in a fixed 24-hour format, not as an
                              // Excel date value.
                              newCell.SetCellValue(time.ToString("yyyy-MM-dd HH:mm:ss"));
                              rowcol = 1;

                              // recordCount counts the devices that had a record at this time. It
                              // divides the accumulated sums to give the row average.
                              int recordCount = 0;
                              foreach (DataAnalysis item in DataList)
                              {
                                  // List.Find does a linear scan, so each cell costs a pass over
                                  // that device's FilterData.
                                  var data = item.FilterData.Find(x => x.RecordDateTime == time);
                                  if (data != null)
                                  {

                                      // The first device with data at this time seeds max, min and
                                      // the running sum. Later devices widen max and min and add
                                      // to the sum.
                                      if (first)
                                      {
                                          first = false;
                                          switch (outtype)
                                          {
                                              case 1:
                                                  max = data.Chain1Value;
                                                  min = data.Chain1Value;
                                                  avg = data.Chain1Value;
                                                  break;
                                              case 2:
                                                  max2 = data.Chain2Value;
                                                  min2 = data.Chain2Value;
                                                  avg2 = data.Chain2Value;
                                                  break;
                                              case 3:
                                                  max = data.Chain1Value;
                                                  min = data.Chain1Value;
                                                  avg = data.Chain1Value;
                                                  max2 = data.Chain2Value;
                                                  min2 = data.Chain2Value;
                                                  avg2 = data.Chain2Value;
                                                  break;
                                              default:
                                                  break;
                                          }
                                          

                                      }
                                      else
                                      {
                                          // Strict comparisons, so an equal value leaves the
                                          // extremes unchanged.
                                          switch (outtype)
                                          {
                                              case 1:
                                                  if (data.Chain1Value > max)
                                                  {
                                                      max = data.Chain1Value;
                                                  }
                                                  if (data.Chain1Value < min)
                                                  {
                                                      min = data.Chain1Value;
                                                  }
                                                  avg = avg + data.Chain1Value;
                                                  break;
                                              case 2:
                                                  if (data.Chain2Value > max2)
                                                  {
                                                      max2 = data.Chain2Value;
                                                  }
                                                  if (data.Chain2Value < min2)
                                                  {
                                                      min2 = data.Chain2Value;
                                                  }
                                                  avg2 = avg2 + data.Chain2Value;
                                                  break;
                                              case 3:
                                                  if (data.Chain1Value > max)
                                                  {
                                                      max = data.Chain1Value;
                                                  }
                                                  if (data.Chain1Value < min)
                                                  {
                                                      min = data.Chain1Value;
                                                  }
                                                  avg = avg + data.Chain1Value;
                                                  if (data.Chain2Value > max2)
                                                  {
                                                      max2 = data.Chain2Value;
                                                  }
                                                  if (data.Chain2Value < min2)
                                                  {
                                                      min2 = data.Chain2Value;
                                                  }
                                                  avg2 = avg2 + data.Chain2Value;
                                                  break;
                                              default:
                                                  break;
                                          }
                                      }

                                      // Writes this device's value or values in its own columns,
                                      // in the same order as the sub-header row.
                                      switch (outtype)
                                      {
                                          case 1:
                                              newCell = dataRow.CreateCell(rowcol++);
                                              newCell.SetCellValue(data.Chain1Value);
                                              break;
                                          case 2:
                                              newCell = dataRow.CreateCell(rowcol++);
                                              newCell.SetCellValue(data.Chain2Value);
                                              break;
                                          case 3:
                                              newCell = dataRow.CreateCell(rowcol++);
                                              newCell.SetCellValue(data.Chain1Value);
                                              newCell = dataRow.CreateCell(rowcol++);
                                              newCell.SetCellValue(data.Chain2Value);
                                              break;
                                          default:
                                              break;
                                      }
                                      recordCount++;

                                  }
                                  else
                                  {
                                      // A device with no record at this time still gets empty
                                      // cells, so later devices keep their columns. It is left out
                                      // of the row's max, min and average.
                                      switch (outtype)
                                      {
                                          case 1:
                                              newCell = dataRow.CreateCell(rowcol++);
                                              newCell.SetCellValue("");
                                              break;
                                          case 2:
                                              newCell = dataRow.CreateCell(rowcol++);
                                              newCell.SetCellValue("");
                                              break;
                                          case 3:
                                              newCell = dataRow.CreateCell(rowcol++);
                                              newCell.SetCellValue("");
                                              newCell = dataRow.CreateCell(rowcol++);
                                              newCell.SetCellValue("");
                                              break;
                                          default:
                                              break;
                                      }
                                  }
                              }

                              // Writes the row summary. Example for type 1 with three devices
                              // reading 5.0, 7.0 and no record: max 7, min 5, and average (5+7)/2
                              // = 6.
                              switch (outtype)
                              {
                                  case 1:
                                      newCell = dataRow.CreateCell(rowcol++);
                                      newCell.SetCellValue(max);
                                      newCell = dataRow.CreateCell(rowcol++);
                                      newCell.SetCellValue(min);
                                      newCell = dataRow.CreateCell(rowcol++);
                                      // The average comes from the sum divided by the devices
                                      // present, rounded to one decimal.
                                      newCell.SetCellValue(Math.Round(avg / recordCount, 1));
                                      break;
                                  case 2:
                                      newCell = dataRow.CreateCell(rowcol++);
                                      newCell.SetCellValue(max2);
                                      newCell = dataRow.CreateCell(rowcol++);
                                      newCell.SetCellValue(min2);
                                      newCell = dataRow.CreateCell(rowcol++);
                                      newCell.SetCellValue(Math.Round(avg2 / recordCount, 1));
                                      break;
                                  case 3:
                                      newCell = dataRow.CreateCell(rowcol++);
                                      newCell.SetCellValue(max);
                                      newCell = dataRow.CreateCell(rowcol++);
                                      newCell.SetCellValue(max2);
                                      newCell = dataRow.CreateCell(rowcol++);
                                      newCell.SetCellValue(min);
                                      newCell = dataRow.CreateCell(rowcol++);
                                      newCell.SetCellValue(min2);
                                      newCell = dataRow.CreateCell(rowcol++);
                                      newCell.SetCellValue(Math.Round(avg / recordCount, 1));
                                      newCell = dataRow.CreateCell(rowcol++);
                                      newCell.SetCellValue(Math.Round(avg2 / recordCount, 1));
                                      break;
                                  default:
                                      break;
                              }

                             

                              rowIndex++;
                          }

                          // The workbook is first written to memory, then copied to the file in a
                          // single write. FileMode.Create overwrites an existing file at the path.
                          using (MemoryStream ms = new MemoryStream())
                          {
                              wk.Write(ms);

                              //创建一个FileStream，用来写入Excel文件
                              using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None, 4096, true))
                              {
                                  // ToArray copies the whole buffer, so memory use is about twice
                                  // the workbook size during the write.
                                  var buffer = ms.ToArray();

                                  fs.Write(buffer, 0, buffer.Length);//把buffer流写入fs
                                  fs.Flush();
                              }
                          }
                          System.Windows.Forms.MessageBox.Show(LanguageResourceHelper.GetMessage("MessageExportSuccess"));
                      }
                      catch (Exception e)
                      {
                          Logger.Error(e);
                          System.Windows.Forms.MessageBox.Show(LanguageResourceHelper.GetMessage("MessageExportFailed"));
                      }
                      finally
                      {
                          // Sent in finally, so "Outed" follows "Outing" whether the export
                          // succeeded or failed.
                          Messenger.Default.Send<object>(null, "Outed");
                      }
                  }).Start();
            }
        }

        /// <summary>
        /// Builds a PDF in four sections: a heading with a chart image, a statistics table with one
        /// row per device from CalcAggregateData's stored results, a conclusion with extremes
        /// across devices, and an appendix of raw values in blocks of eight devices. The layout is
        /// done on a worker thread after the save dialog. Every table has ten columns, and each
        /// row's colspans add up to ten.
        /// </summary>
        public void ExportPdf()
        {
            string defaultExt = "pdf";
            string text = "pdf";
            var filter = text + " files(*." + defaultExt + ")|*." + defaultExt;

            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog()
            {
                DefaultExt = defaultExt,
                AddExtension = true,
                Filter = filter
            };

            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var path = sfd.FileName;

                Messenger.Default.Send<object>(null, "Pdfing");

                new Thread(() =>
            {
                try
                {

                    using (Document document = new Document())
                    {
                        // PdfWriter binds the document to the output file, and FileMode.Create
                        // overwrites any existing file. The page event has to be attached before
                        // Open so the first page also gets a number.
                        PdfWriter writer = PdfWriter.GetInstance(document, new FileStream(path, FileMode.Create));

                        writer.PageEvent = new PageNumberEvent();
                        document.Open();
                        // The ",1" suffix selects the second face inside the simsun.ttc
                        // collection. IDENTITY_H encoding with no embedding flag lets the CJK
                        // labels in this method render.
                        string fontpath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language", "simsun.ttc,1");
                        BaseFont basefont = BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, false);
                        // Every table uses ten columns. Each row below fills exactly ten through
                        // colspans, otherwise iTextSharp would leave the row incomplete.
                        int cellcount = 10;
                        PdfPTable table = new PdfPTable(cellcount);
                        table.TotalWidth = 483f;
                        iTextSharp.text.Font font = new iTextSharp.text.Font(basefont, 12);
                        iTextSharp.text.Font font2 = new iTextSharp.text.Font(basefont, 8);
                        PdfPCell cell = new PdfPCell(new Phrase("一、曲线图", font));
                        cell.Colspan = cellcount;
                        table.AddCell(cell);
                        document.Add(table);
                        table = new PdfPTable(cellcount);
                        table.TotalWidth = 483f;
                        // Loads cure.png from the application base directory. Passing true to
                        // PdfPCell scales the image to fit the cell width. A missing file throws,
                        // which the catch reports as an export failure.
                        iTextSharp.text.Image img = iTextSharp.text.Image.GetInstance(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cure.png"));
                        cell = new PdfPCell(img, true);
                        cell.Colspan = cellcount;

                        table.AddCell(cell);
                        document.Add(table);

                        table = new PdfPTable(cellcount);
                        table.TotalWidth = 483f;

                        // The statistics table: a header row whose colspans are 2, 1, 1, 1, 2, 1,
                        // 1 and 1, adding up to ten, followed by one row per device in the same
                        // layout.
                        cell = new PdfPCell(new Phrase("二、统计", font));
                        cell.Colspan = cellcount;
                        table.AddCell(cell);

                        cell = new PdfPCell(new Phrase("点位", font2));
                        cell.Colspan = 2;
                        table.AddCell(cell);
                        cell = new PdfPCell(new Phrase("最大值", font2));
                        cell.Colspan = 1;
                        table.AddCell(cell);
                        cell = new PdfPCell(new Phrase("最小值", font2));
                        cell.Colspan = 1;
                        table.AddCell(cell);
                        cell = new PdfPCell(new Phrase("平均值", font2));
                        cell.Colspan = 1;
                        table.AddCell(cell);
                        cell = new PdfPCell(new Phrase("最大差值", font2));
                        cell.Colspan = 2;
                        table.AddCell(cell);
                        cell = new PdfPCell(new Phrase("方差", font2));
                        cell.Colspan = 1;
                        table.AddCell(cell);
                        cell = new PdfPCell(new Phrase("偏差", font2));
                        cell.Colspan = 1;
                        table.AddCell(cell);
                        cell = new PdfPCell(new Phrase("波动度", font2));
                        cell.Colspan = 1;
                        table.AddCell(cell);
                        // Extremes across devices for the conclusion: the highest and lowest
                        // average, the highest max and the lowest min, each with the name of the
                        // device that produced it.
                        double minAverage = 0.0;
                        double maxAverage = 0.0;
                        double maxmax = 0.0;
                        double minmin = 0.0;
                        string minAverageName = "";
                        string maxAverageName = "";
                        string maxmaxname = "";
                        string minminname = "";
                        bool first = true;
                        // Uses the stored statistic fields, so the PDF reflects the last
                        // CalcAggregateData run (the last load or Query), not the current date
                        // pickers.
                        foreach (var item in DataList)
                        {
                            // The first device seeds all four extremes. Later devices replace them
                            // only with a strictly larger or smaller value, so on a tie the
                            // earlier device's name is kept.
                            if (first)
                            {
                                first = false;
                                minAverage = item.avg;
                                minAverageName = item.Name;
                                maxAverage = item.avg;
                                maxAverageName = item.Name;
                                maxmax = item.max;
                                maxmaxname = item.Name;
                                minmin = item.min;
                                minminname = item.Name;
                            }
                            else
                            {
                                if (minAverage > item.avg)
                                {
                                    minAverage = item.avg;
                                    minAverageName = item.Name;
                                }
                                if (maxAverage < item.avg)
                                {
                                    maxAverage = item.avg;
                                    maxAverageName = item.Name;
                                }

                                if (maxmax < item.max)
                                {
                                    maxmax = item.max;
                                    maxmaxname = item.Name;
                                }
                                if (minmin > item.min)
                                {
                                    minmin = item.min;
                                    minminname = item.Name;
                                }
                            }


                            // Each device row prints the string forms stored by CalcAggregateData,
                            // using the same colspans as the header.
                            cell = new PdfPCell(new Phrase(item.Name, font2));
                            cell.Colspan = 2;
                            table.AddCell(cell);
                            cell = new PdfPCell(new Phrase(item.MaxValue.ToString(), font2));
                            cell.Colspan = 1;
                            table.AddCell(cell);
                            cell = new PdfPCell(new Phrase(item.MinValue.ToString(), font2));
                            cell.Colspan = 1;
                            table.AddCell(cell);
                            cell = new PdfPCell(new Phrase(item.AverageValue.ToString(), font2));
                            cell.Colspan = 1;
                            table.AddCell(cell);
                            cell = new PdfPCell(new Phrase(item.MaximumDiff.ToString(), font2));
                            cell.Colspan = 2;
                            table.AddCell(cell);
                            cell = new PdfPCell(new Phrase(item.Variance.ToString(), font2));
                            cell.Colspan = 1;
                            table.AddCell(cell);
                            cell = new PdfPCell(new Phrase(item.Deviation.ToString(), font2));
                            cell.Colspan = 1;
                            table.AddCell(cell);
                            cell = new PdfPCell(new Phrase(item.Fluctuate.ToString(), font2));
                            cell.Colspan = 1;
                            table.AddCell(cell);
                        }
                        document.Add(table);
                        // Conclusion table. Two label cells each span two columns and four rows,
                        // and the cells beside them span eight columns.
                        table = new PdfPTable(cellcount);
                        table.TotalWidth = 483f;
                        cell = new PdfPCell(new Phrase("三、结论", font));
                        cell.Colspan = cellcount;
                        table.AddCell(cell);

                        cell = new PdfPCell(new Phrase("工艺要求", font2));
                        cell.Colspan = 2;
                        cell.Rowspan = 4;
                        table.AddCell(cell);

                        string str = "";
                        // Any type other than Temperature is labelled as humidity.
                        if (DataTypeSelectValue == EnumChainDataType.Temperature)
                        {
                            str = "温度";
                        }
                        else
                        {
                            str = "湿度";
                        }
                        // States the required range for the period, with StartDate and EndDate in
                        // their default DateTime format and LowerLimit and UpperLimit as the
                        // bounds.
                        var content = string.Format("时长({0}~{1})，{2}要求{3}到{4}之间", StartDate, EndDate, str, LowerLimit, UpperLimit);
                        cell = new PdfPCell(new Phrase(content, font2));
                        cell.Colspan = 8;
                        cell.Rowspan = 4;
                        table.AddCell(cell);

                        cell = new PdfPCell(new Phrase("在工艺时间段内结论", font2));
                        cell.Colspan = 2;
                        cell.Rowspan = 4;
                        table.AddCell(cell);

                        // The four extreme lines sit next to the second label. Their inner top and
                        // bottom borders are removed so they read as one block, and only the last
                        // line keeps a bottom border.
                        cell = new PdfPCell(new Phrase(string.Format("平均值最大值：{0}， 点位：{1}", maxAverage, maxAverageName), font2));
                        cell.Colspan = 8;
                        cell.Rowspan = 1;
                        cell.BorderWidthBottom = 0;
                        cell.BorderWidthTop = 0;
                        table.AddCell(cell);
                        cell = new PdfPCell(new Phrase(string.Format("平均值最小值：{0}， 点位：{1}", minAverage, minAverageName), font2));
                        cell.Colspan = 8;
                        cell.Rowspan = 1;
                        cell.BorderWidthBottom = 0;
                        cell.BorderWidthTop = 0;
                        table.AddCell(cell);
                        cell = new PdfPCell(new Phrase(string.Format("工艺时间最大值：{0},点位：{1}", maxmax, maxmaxname), font2));
                        cell.Colspan = 8;
                        cell.Rowspan = 1;
                        cell.BorderWidthBottom = 0;
                        cell.BorderWidthTop = 0;
                        table.AddCell(cell);
                        cell = new PdfPCell(new Phrase(string.Format("工艺时间最小值：{0},点位：{1}", minmin, minminname), font2));
                        cell.Colspan = 8;
                        cell.Rowspan = 1;
                        cell.BorderWidthTop = 0;
                        table.AddCell(cell);
                        document.Add(table);
                        // The appendix starts on a fresh page.
                        document.NewPage();
                        table = new PdfPTable(cellcount);
                        table.TotalWidth = 483f;
                        cell = new PdfPCell(new Phrase("四、附上所有设备的数据", font));
                        cell.Colspan = cellcount;
                        table.AddCell(cell);
                        // Splits the devices into blocks of eight columns: subsum = ceil(count /
                        // 8). Ten devices give two blocks, and twenty give three. An empty
                        // DataList still gets one block.
                        int subsum = (int)(Math.Ceiling(DataList.Count / 8d));
                        int nextPointIndex = 0;
                        if (subsum == 0)
                        {
                            subsum = 1;
                        }
                        // Every block except the last prints exactly eight devices. The last block
                        // prints the remainder, padded to eight columns with empty cells.
                        for (int subi = 0; subi < subsum; subi++)
                        {
                            //每8个点位为更新为下一页 
                            if (subi != subsum - 1)
                            {
                                // Header row for a full block: a two-column time label and eight
                                // device names. nextPointIndex carries on across blocks.
                                cell = new PdfPCell(new Phrase("时间", font2));
                                cell.Colspan = 2;
                                table.AddCell(cell);
                                DataAnalysis subitem = new DataAnalysis();
                                List<DataAnalysis> subdata = new List<DataAnalysis>();
                                for (int subj = 0; subj < 8; subj++)
                                {
                                    subitem = DataList[nextPointIndex++];
                                    cell = new PdfPCell(new Phrase(subitem.Name, font2));
                                    cell.Colspan = 1;
                                    table.AddCell(cell);
                                    subdata.Add(subitem);
                                }

                                // One row per timestamp: the time spans two columns, then one cell
                                // per device. A device without a record at that time gets an empty
                                // cell.
                                foreach (DateTime time in AllRecordTimes)
                                {
                                    cell = new PdfPCell(new Phrase(time.ToString("yyyy-MM-dd HH:mm:ss"), font2));
                                    cell.Colspan = 2;
                                    table.AddCell(cell);
                                    string temp = "";
                                    DataModel subindexdata = null;
                                    for (int pointIndex = 0; pointIndex < 8; pointIndex++)
                                    {
                                        temp = "";
                                        // Matches by exact timestamp in FilterData, as the Excel
                                        // export does.
                                        subindexdata = subdata[pointIndex].FilterData.Find(x => x.RecordDateTime == time);
                                        if (subindexdata != null)
                                        {
                                            // The appendix prints Chain1Value for Temperature and
                                            // Chain2Value otherwise, not the chain chosen through
                                            // RelatedChainIndexList.
                                            if (DataTypeSelectValue == EnumChainDataType.Temperature)
                                            {
                                                temp = string.Format("{0}", subindexdata.Chain1Value);
                                            }
                                            else
                                            {
                                                temp = string.Format("{0}", subindexdata.Chain2Value);
                                            }
                                        }
                                        cell = new PdfPCell(new Phrase(temp, font2));
                                        cell.Colspan = 1;
                                        table.AddCell(cell);
                                    }
                                }

                            }
                            else
                            {
                                // Works out how many devices the last block holds. Up to eight
                                // devices: all of them. Otherwise it starts from count − subsum·8:
                                // a result of 0 becomes 8 (16 devices give 8), and a negative
                                // result becomes count − (subsum−1)·8 (20 devices give 20 − 16 =
                                // 4).
                                int lastsum = 0;
                                //如果不够8个点位，最后一页往前推8个点位并且减去最后一页剩余的点位，避免出现同一个点位放置未知不同位置以及1个点位的不表格太小的问题
                                if (DataList.Count <= 8)
                                {
                                    lastsum = DataList.Count;
                                }
                                else
                                {
                                    // For any count above eight that is not a multiple of eight,
                                    // subsum·8 exceeds the count, so this result is negative and
                                    // the branch below replaces it.
                                    lastsum = DataList.Count - subsum * 8;
                                }
                                if (lastsum == 0)
                                {
                                    lastsum = 8;
                                }
                                else if (lastsum < 0)
                                {
                                    lastsum = DataList.Count - (subsum - 1) * 8;
                                }
                                if (lastsum > 0)
                                {
                                    cell = new PdfPCell(new Phrase("时间", font2));
                                    cell.Colspan = 2;
                                    table.AddCell(cell);
                                    DataAnalysis subitem = new DataAnalysis();
                                    List<DataAnalysis> subdata = new List<DataAnalysis>();
                                    for (int subj = 0; subj < lastsum; subj++)
                                    {
                                        subitem = DataList[nextPointIndex++];
                                        cell = new PdfPCell(new Phrase(subitem.Name, font2));
                                        cell.Colspan = 1;
                                        table.AddCell(cell);
                                        subdata.Add(subitem);
                                    }

                                    //用空白的点位和格式补齐
                                    for (int blankIndex = 0; blankIndex < 8 - lastsum; blankIndex++)
                                    {
                                        // Pads the header row with empty cells so the row still
                                        // fills all ten columns.
                                        cell = new PdfPCell(new Phrase("", font2));
                                        cell.Colspan = 1;
                                        table.AddCell(cell);
                                    }

                                    // Data rows for the last block, filled with values and then
                                    // padded to ten columns in the same way as the header.
                                    foreach (DateTime time in AllRecordTimes)
                                    {
                                        cell = new PdfPCell(new Phrase(time.ToString("yyyy-MM-dd HH:mm:ss"), font2));
                                        cell.Colspan = 2;
                                        table.AddCell(cell);
                                        string temp = "";
                                        DataModel subindexdata = null;
                                        for (int pointIndex = 0; pointIndex < lastsum; pointIndex++)
                                        {
                                            temp = "";
                                            subindexdata = subdata[pointIndex].FilterData.Find(x => x.RecordDateTime == time);
                                            if (subindexdata != null)
                                            {
                                                if (DataTypeSelectValue == EnumChainDataType.Temperature)
                                                {
                                                    temp = string.Format("{0}", subindexdata.Chain1Value);
                                                }
                                                else
                                                {
                                                    temp = string.Format("{0}", subindexdata.Chain2Value);
                                                }
                                            }
                                            cell = new PdfPCell(new Phrase(temp, font2));
                                            cell.Colspan = 1;
                                            table.AddCell(cell);
                                        }
                                        for (int blankIndex = 0; blankIndex < 8 - lastsum; blankIndex++)
                                        {
                                            cell = new PdfPCell(new Phrase("", font2));
                                            cell.Colspan = 1;
                                            table.AddCell(cell);
                                        }

                                    }
                                }
                            }
                            // A full-width empty row separates each block from the next.
                            cell = new PdfPCell(new Phrase("", font2));
                            cell.Colspan = cellcount;
                            table.AddCell(cell);
                        }
                        // The appendix is added as a single table, so iTextSharp splits it across
                        // pages as needed.
                        document.Add(table);
                        document.Close();
                        System.Windows.Forms.MessageBox.Show(LanguageResourceHelper.GetMessage("MessageExportSuccess"));
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    System.Windows.Forms.MessageBox.Show(LanguageResourceHelper.GetMessage("MessageExportFailed"));
                }
                finally
                {
                    Messenger.Default.Send<object>(null, "Pdfed");
                }
            }).Start();
            }
        }
        /// <summary>
        /// Page event that draws a page number on each page as it ends. It recreates the font on
        /// every call from the same simsun.ttc face as the report body.
        /// </summary>
        public class PageNumberEvent:PdfPageEventHelper
        {
            public static int allrecordcount = 0;
            public static int allPageCount = 0;
            public override void OnEndPage(PdfWriter writer, Document document)
            {
                string fontpath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"Language", "simsun.ttc,1");
                 
                // Loads the font file on every page end. A font that cannot be loaded throws
                // inside the PDF writing, and ExportPdf's catch reports that as an export failure.
                BaseFont basefont = BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, false);
                iTextSharp.text.Font contentfont = new iTextSharp.text.Font(basefont, 8);
                contentfont.Color = BaseColor.Black;
                PdfContentByte conbyte = writer.DirectContent;
                // Widens the character spacing on the page's direct content before the number is
                // drawn.
                conbyte.SetCharacterSpacing(1.3f);
                Phrase ph = new Phrase(string.Format("第{0}页", writer.PageNumber), contentfont);
                // Centers the number horizontally at half of document.Right, and vertically 5
                // points below the bottom margin line, that is, inside the bottom margin.
                ColumnText.ShowTextAligned(conbyte, Element.ALIGN_CENTER, ph, (float)(document.Right/2), (float)(document.Bottom -5), 0);

            }
        }
    }
}
