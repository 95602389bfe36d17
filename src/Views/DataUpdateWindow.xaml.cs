/*
 * Exports the chart's current readings to a CSV file on a background task while advancing a
 * progress bar. It also turns a CSV file with the same layout, together with the chart's device
 * parameters, into JSON that is RSA-encrypted and saved beside the source with a .dlk extension.
 * Both paths read the shared chart view model through MainWindow.Locator and use the gb2312
 * encoding, so the column order and encoding of export and import must stay matched. UI updates
 * from the background export go through the application dispatcher.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.SS.UserModel;
using FlashLink.Model;
using Newtonsoft.Json;
using FlashLink.Util;

namespace FlashLink.Views
{
    /// <summary>
    /// DataUpdateWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DataUpdateWindow : Window
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public DataUpdateWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on the UI thread. Only the save dialog is shown here; the file writing is handed to
        /// a background task so the window stays responsive and the progress bar can repaint.
        /// </summary>
        private void ExportCSV_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.SaveFileDialog saveDialog = new System.Windows.Forms.SaveFileDialog();
                saveDialog.Filter = "CSV (*.csv)|*.csv";
                if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string path = saveDialog.FileName;

                    // The task's result is not awaited. ExportCSV catches and reports its own
                    // errors, so the catch below only covers the dialog itself.
                    Task.Factory.StartNew(o => ExportCSV(path), path);
                }
            }
            catch (Exception)
            {
                MessageBox.Show(LanguageResourceHelper.GetMessage("MessageExportFailed"));
            }
        }

        private void ExportCSV(string path)
        {
            try
            {
                // Invoke is synchronous, so the maximum is set before the first row increments the
                // bar. With an empty list the maximum is 0 and only the header line is written.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    prograssBar.Value = 0;
                    prograssBar.Maximum = MainWindow.Locator.ChartViewModel.DataList.Count();
                });

                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    // gb2312 lets the localized header text round-trip through ImportCSV, which
                    // reads with the same encoding.
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.GetEncoding("gb2312")))
                    {
                        //表头 
                        string strLine = LanguageResourceHelper.GetMessage("ChartTree_DataTable_Column_Date") + ","
                            + LanguageResourceHelper.GetMessage("AlarmsPropertyChannel1Str") + ","
                            + LanguageResourceHelper.GetMessage("AlarmsPropertyChannel2Str") + ","
                            + LanguageResourceHelper.GetMessage("AlarmsPropertyChannel3Str") + ","
                            + LanguageResourceHelper.GetMessage("AlarmsPropertyChannel4Str") + ","
                            + LanguageResourceHelper.GetMessage("AlarmsPropertyChannel5Str") + ","
                            + LanguageResourceHelper.GetMessage("AlarmsPropertyChannel6Str") + ","
                            + LanguageResourceHelper.GetMessage("AlarmsPropertyChannel7Str") + ","
                            + LanguageResourceHelper.GetMessage("AlarmsPropertyChannel8Str") + ","
                            + LanguageResourceHelper.GetMessage("ChartTreeDataGridColumnRemark");
                        // There are ten columns: date, channels 1 to 8, and remark. ImportCSV
                        // skips this first line and reads fields by these positions.
                        sw.WriteLine(strLine);

                        // Each reading becomes one row. The date is written in the current
                        // culture's default format, which Convert.ToDateTime in ImportCSV parses
                        // back under that culture; the values are written with the invariant
                        // culture, so a decimal comma cannot add a field.
                        foreach (DataModel data in MainWindow.Locator.ChartViewModel.DataList)
                        {
                            //内容 
                            string strLine2 = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},", data.RecordDateTime.ToString(),
                                data.Chain1Value, data.Chain2Value, data.Chain3Value, data.Chain4Value)
                                + string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4}", data.Chain5Value, data.Chain6Value, data.Chain7Value, data.Chain8Value, data.Remark);
                            sw.WriteLine(strLine2);

                            // One dispatcher round trip per row keeps the bar in step with the
                            // rows written; for example, 500 readings give 500 increments ending
                            // at a Maximum of 500.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                prograssBar.Value = prograssBar.Value + 1;
                            });
                        }
                    }
                }

                // This is reached only after both using blocks have closed, so the file is flushed
                // and released by the time success is shown.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(LanguageResourceHelper.GetMessage("MessageExportSuccess"));
                });
            }
            catch (Exception ex)
            {
                // Logging and the message run on the UI thread because this method executes on a
                // pool thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Logger.Error(ex);
                    MessageBox.Show(LanguageResourceHelper.GetMessage("MessageExportFailed"));
                });
            }
        }

        /// <summary>
        /// This does not load readings into the chart. It parses the chosen CSV and writes an
        /// encrypted .dlk file next to it, and all of it, parsing included, runs on the UI thread.
        /// </summary>
        private void ImportCSV_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.OpenFileDialog openfileDialog = new System.Windows.Forms.OpenFileDialog();
                openfileDialog.Filter = "CSV (*.csv)|*.csv";
                if (openfileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string path = openfileDialog.FileName;

                    using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        using (StreamReader sr = new StreamReader(fs, Encoding.GetEncoding("gb2312")))
                        {
                            List<DataModel> dataList = new List<DataModel>();

                            // The first line is taken as the header written by ExportCSV and is
                            // skipped without checking its contents.
                            bool isTop = true;
                            while (sr.Peek() != -1)
                            {
                                string line = sr.ReadLine();
                                if (isTop)
                                {
                                    isTop = false;
                                }
                                else
                                {
                                    // Fields are read by position 0 to 9; the remark, last, keeps
                                    // any commas of its own. A line with fewer than ten fields, or
                                    // a value Convert cannot parse, throws, and the outer catch
                                    // abandons the whole file without writing a .dlk.
                                    string[] fields = line.Split(new[] { ',' }, 10);
                                    DataModel data = new DataModel();
                                    data.RecordDateTime = Convert.ToDateTime(fields[0]);
                                    data.Chain1Value = Convert.ToDouble(fields[1], CultureInfo.InvariantCulture);
                                    data.Chain2Value = Convert.ToDouble(fields[2], CultureInfo.InvariantCulture);
                                    data.Chain3Value = Convert.ToDouble(fields[3], CultureInfo.InvariantCulture);
                                    data.Chain4Value = Convert.ToDouble(fields[4], CultureInfo.InvariantCulture);
                                    data.Chain5Value = Convert.ToDouble(fields[5], CultureInfo.InvariantCulture);
                                    data.Chain6Value = Convert.ToDouble(fields[6], CultureInfo.InvariantCulture);
                                    data.Chain7Value = Convert.ToDouble(fields[7], CultureInfo.InvariantCulture);
                                    data.Chain8Value = Convert.ToDouble(fields[8], CultureInfo.InvariantCulture);
                                    data.Remark = fields[9];

                                    dataList.Add(data);
                                }
                            }

                             // A .dlk is produced only when at least one row was read and the
                             // chart's device parameters contain channel info; otherwise a message
                             // is shown and nothing is written.
                             if (dataList.Any() && MainWindow.Locator.ChartViewModel.DeviceParametersData.ChainsInfo.Any())
                            {
                                DLKFile file = new DLKFile()
                                {
                                    DataList = dataList,
                                    DeviceInfo = MainWindow.Locator.ChartViewModel.DeviceParametersData,
                                };

                                // The readings and device settings are serialized together as one
                                // JSON text, and the whole text is encrypted by RSAHelper before
                                // writing.
                                string json = JsonConvert.SerializeObject(file);
                                string encrypted = RSAHelper.RsaEncrypt(json);

                                FileInfo myFile = new FileInfo(path);

                                // The path up to the extension is kept and .dlk appended; for
                                // example, C:\logs\run1.csv becomes C:\logs\run1.dlk.
                                int i = myFile.FullName.IndexOf(myFile.Extension);
                                string destPath = myFile.FullName.Substring(0, i) + ".dlk";

                                // WriteAllText replaces any existing file at that path.
                                File.WriteAllText(destPath, encrypted);

                                 Application.Current.Dispatcher.Invoke(() =>
                                {
                                    MessageBox.Show(LanguageResourceHelper.GetMessage("Completed"));
                                });
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    MessageBox.Show(LanguageResourceHelper.GetMessage("Message_NoDataAndNoDeviceInfo"));
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Logger.Error(ex);
                    MessageBox.Show(LanguageResourceHelper.GetMessage("MessageImportFailed"));
                });
            }
        }
    }
}
