/*
 * Exports the downloaded data of the chart view model to Excel or PDF, or mails them as the
 * attachments the mail setting asks for.
 */
using FlashLink.config;
using FlashLink.Util;
using GalaSoft.MvvmLight.Messaging;
using iTextSharp.text;
using iTextSharp.text.pdf;
using NLog;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace FlashLink.Views
{
    /// <summary>
    /// DataExportDialog.xaml 的交互逻辑
    /// </summary>
    public partial class DataExportDialog : Window
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public DataExportDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The workbook is built on the UI thread, so the window waits until it is written. Any
        /// failure is logged and reported with the generic failure message.
        /// </summary>
        private void Excel_Click(object sender, RoutedEventArgs e)
        {
            // ChooseFile returns null when the dialog is cancelled, and nothing is exported.
            var path = ChooseFile("xls", "Excel");
            if (path == null)
                return;
            try
            {
                ExportExcel(path);
                MessageBox.Show(LanguageResourceHelper.GetMessage("MessageExportSuccess"));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                MessageBox.Show(LanguageResourceHelper.GetMessage("MessageExportFailed"));
            }
        }

        private async void Pdf_Click(object sender, RoutedEventArgs e)
        {
            var path = ChooseFile("pdf", "PDF");
            if (path == null)
                return;
            try
            {
                // Returns once the export task ends and the progress window has been shown;
                // awaiting the task rethrows an export exception here.
                await ExportPdfWithProgress(path);
                MessageBox.Show(LanguageResourceHelper.GetMessage("MessageExportSuccess"));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                MessageBox.Show(LanguageResourceHelper.GetMessage("MessageExportFailed"));
            }
        }

        /// <summary>
        /// The attachments are rebuilt in the cache folder before each send, and a failed export
        /// stops the mail from being sent.
        /// </summary>
        private async void Mail_Click(object sender, RoutedEventArgs e)
        {
            var systemViewModel = MainWindow.Locator.SystemViewModel;
            try
            {
                Directory.CreateDirectory(SettingHelper.CacheFolder);
                if (systemViewModel.Setting.IsIncludeExcel)
                    ExportExcel(SettingHelper.AttachmentExcel);
                if (systemViewModel.Setting.IsIncludePDF)
                    await ExportPdfWithProgress(SettingHelper.AttachmentPdf);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                MessageBox.Show(LanguageResourceHelper.GetMessage("MessageExportFailed"));
                return;
            }
            // Called outside the try, so exceptions from SendMail are not caught here.
            systemViewModel.SendMail();
        }

        private static string ChooseFile(string defaultExt, string text)
        {
            // A Windows Forms dialog used from WPF. AddExtension appends DefaultExt to a name
            // typed without one, and the filter reads, for example, "Excel files(*.xls)|*.xls".
            var dialog = new System.Windows.Forms.SaveFileDialog
            {
                DefaultExt = defaultExt,
                AddExtension = true,
                Filter = text + " files(*." + defaultExt + ")|*." + defaultExt
            };
            return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.FileName : null;
        }

        private static void ExportExcel(string path)
        {
            var chartViewModel = MainWindow.Locator.ChartViewModel;
            var chainsInfo = chartViewModel.DeviceParametersData.ChainsInfo;
            var chainStr = LanguageResourceHelper.GetMessage("ChainStr");

            // HSSF writes the legacy .xls format, whose sheets hold at most 65,536 rows, the
            // header row included.
            HSSFWorkbook workbook = new HSSFWorkbook();
            ISheet sheet = workbook.CreateSheet(LanguageResourceHelper.GetMessage("ChartTreeTabItemName_DataTable"));
            // Widths are in 1/256 of a character, so 30 * 200 = 6000 gives about 23 characters for
            // the date text.
            sheet.SetColumnWidth(0, 30 * 200);
            IRow row = sheet.CreateRow(0);
            row.CreateCell(0).SetCellValue(LanguageResourceHelper.GetMessage("ChartTree_DataTable_Column_Date"));
            // Column 0 holds the date, columns 1 to N the channels and column N + 1 the remark;
            // with 4 channels, the remark lands in column 5.
            for (int i = 0; i < chainsInfo.Count; i++)
            {
                row.CreateCell(i + 1).SetCellValue(chainStr + chainsInfo[i].ChainParameter);
            }
            row.CreateCell(chainsInfo.Count + 1).SetCellValue(LanguageResourceHelper.GetMessage("ChartTreeDataGridColumnRemark"));

            int rowIndex = 1;
            foreach (var data in chartViewModel.DataList)
            {
                row = sheet.CreateRow(rowIndex++);
                row.CreateCell(0).SetCellValue(data.RecordDateTime.ToString("yyyy-MM-dd HH:mm:ss"));
                var values = data.GetChainValues();
                for (int i = 0; i < chainsInfo.Count; i++)
                {
                    // Numeric cells hold the readings as they are, including the values the chart
                    // leaves out; only the first ChainsInfo.Count of the eight values are used.
                    row.CreateCell(i + 1).SetCellValue(values[i]);
                }
                row.CreateCell(chainsInfo.Count + 1).SetCellValue(data.Remark);
            }

            // FileMode.Create overwrites an existing file.
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(fs);
            }
        }

        /// <summary>
        /// 在进度窗口后面导出PDF，完成后关闭进度窗口
        /// </summary>
        private Task ExportPdfWithProgress(string path)
        {
            var processViewModel = MainWindow.Locator.ProcessViewModel;
            // Set before the dialog opens so the bound progress window shows it at once.
            processViewModel.Msg = LanguageResourceHelper.GetMessage("InExporting");
            var progressWindow = new ProgressWindow
            {
                Operation = GlobalConstants.ProcessOperationExportPDF,
                DataContext = processViewModel,
                Owner = this
            };
            // The export runs on a worker thread while ShowDialog blocks here. The continuation
            // runs whether the export succeeded or failed and sends the message meant to close the
            // progress window.
            var task = Task.Run(() => ExportPdf(path));
            task.ContinueWith(t => Messenger.Default.Send<object>(null, "MsgProgressWindowClose"));
            progressWindow.ShowDialog();
            // The export task itself is returned, not the continuation, so an awaiting caller sees
            // the export's exception.
            return task;
        }

        /// <summary>
        /// The content goes in this order: serial number, the first related-info entry, the
        /// statistics table, the chart screenshot, then the data table.
        /// </summary>
        private static void ExportPdf(string path)
        {
            var chartViewModel = MainWindow.Locator.ChartViewModel;
            var parameters = chartViewModel.DeviceParametersData;
            var chainsInfo = parameters.ChainsInfo;
            var chainStr = LanguageResourceHelper.GetMessage("ChainStr");

            using (Document document = new Document())
            {
                // Disposing the document at the end of the using block closes it, which also
                // finishes the writer and its file.
                PdfWriter.GetInstance(document, new FileStream(path, FileMode.Create));
                document.Open();
                // The ",1" suffix selects the font at index 1 inside the simsun.ttc collection,
                // and IDENTITY_H lets it encode Chinese text; the font is not embedded.
                string fontpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language", "simsun.ttc,1");
                BaseFont basefont = BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, false);
                Font font = new Font(basefont, 12);
                Font font2 = new Font(basefont, 8);

                document.Add(new Paragraph(LanguageResourceHelper.GetMessage("SerialNumberStr") + parameters.SerialNumber, font));
                // Only the first related-info entry is printed; with none, these lines are left
                // out.
                var related = chartViewModel.DataRelatedInfoList.FirstOrDefault();
                if (related != null)
                {
                    document.Add(new Paragraph(LanguageResourceHelper.GetMessage("DataSourceStr") + related.DataSource, font2));
                    document.Add(new Paragraph(LanguageResourceHelper.GetMessage("ChannelNumberStr") + related.ChannelNumber, font2));
                    document.Add(new Paragraph(LanguageResourceHelper.GetMessage("DataIntervalStr") + related.DataInterval, font2));
                    document.Add(new Paragraph(LanguageResourceHelper.GetMessage("TotalCountStr") + related.TotalCount, font2));
                    document.Add(new Paragraph(LanguageResourceHelper.GetMessage("CurveStartTimeStr") + related.CurveStartTime, font2));
                    document.Add(new Paragraph(LanguageResourceHelper.GetMessage("CurveEndTimeStr") + related.CurveEndTime, font2));
                }

                string[] statisticeHeaders = { "StatisticsNameStr", "StatisticsDataTypeStr", "StatisticsMaxStr", "StatisticsMinStr", "StatisticsAverageStr", "StatisticsMaxDiffStr", "StatisticsVarianceStr", "StatisticsFluctuateStr" };
                // The table has one column per header key (eight), and each statistics row below
                // adds exactly eight cells, so the rows line up.
                PdfPTable table = new PdfPTable(statisticeHeaders.Length) { SpacingBefore = 10f };
                foreach (var header in statisticeHeaders)
                {
                    table.AddCell(new Phrase(LanguageResourceHelper.GetMessage(header), font2));
                }
                foreach (var statistice in parameters.DataStatisticeList)
                {
                    foreach (var value in new object[] { statistice.ChainName, statistice.ChainDataType, statistice.MaxValue, statistice.MinValue, statistice.AverageValue, statistice.MaximumDiff, statistice.Variance, statistice.Fluctuate })
                    {
                        table.AddCell(new Phrase(value?.ToString(), font2));
                    }
                }
                document.Add(table);

                // Reads the PNG that RenderGraph last saved; if no such file exists, GetInstance
                // throws and the export reports failure.
                Image img = Image.GetInstance(SettingHelper.ScreenshotPng);
                // Scales the image to the width between the margins and at most 400 points high,
                // keeping its proportions.
                img.ScaleToFit(document.PageSize.Width - document.LeftMargin - document.RightMargin, 400f);
                document.Add(img);

                // The table has the date, the channels and the remark as columns; with 3 channels
                // that makes 5. Each data row adds exactly that many cells.
                table = new PdfPTable(chainsInfo.Count + 2) { SpacingBefore = 10f };
                table.AddCell(new Phrase(LanguageResourceHelper.GetMessage("ChartTree_DataTable_Column_Date"), font2));
                foreach (var chain in chainsInfo)
                {
                    table.AddCell(new Phrase(chainStr + chain.ChainParameter, font2));
                }
                table.AddCell(new Phrase(LanguageResourceHelper.GetMessage("ChartTreeDataGridColumnRemark"), font2));
                foreach (var data in chartViewModel.DataList)
                {
                    table.AddCell(new Phrase(data.RecordDateTime.ToString("yyyy-MM-dd HH:mm:ss"), font2));
                    var values = data.GetChainValues();
                    for (int i = 0; i < chainsInfo.Count; i++)
                    {
                        table.AddCell(new Phrase(values[i].ToString(), font2));
                    }
                    table.AddCell(new Phrase(data.Remark, font2));
                }
                document.Add(table);
            }
        }
    }
}
