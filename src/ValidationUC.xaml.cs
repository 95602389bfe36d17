/*
 * Draws the validation chart with ZedGraph. For each enabled data item it plots the selected
 * chain's values over time, adds dashed limit lines, and computes a uniformity figure that it
 * writes back to the shared validation view model. Messenger tokens registered in the constructor
 * drive the work: RenderValidationGraph rebuilds all curves, RenderGraph only updates the
 * visibility and color of existing curves matched by label, and the busy and done token pairs
 * disable and restore the toolbar buttons. RenderGraph therefore needs an earlier full render.
 * Chain choices are kept in RelatedChainIndexList, whose positions follow DataList.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using ZedGraph;
using FlashLink.Util;
using FlashLink.Model;
using FlashLink.ViewModel;
using System.Windows.Controls;
using System.IO;

namespace FlashLink
{
    /// <summary>
    /// ValidationUC.xaml 的交互逻辑
    /// </summary>
    public partial class ValidationUC : UserControl
    {
        /// <summary>
        /// Registers each handler under a string token on the default messenger, with this control
        /// as recipient. A sender must use the same token and an object payload for its handler to
        /// run.
        /// </summary>
        public ValidationUC()
        {
            InitializeComponent();
            Messenger.Default.Register<object>(this, "RenderValidationGraph", RenderValidationGraph);
            //设置chart的基本属性
            GraphPane myPane = zedGraphControl.GraphPane;
            //设置标题
            myPane.Title.Text = "";

            myPane.XAxis.Title.Text = "";
            myPane.YAxis.Title.Text = "";

            Messenger.Default.Register<object>(this, "Loadfileing", Loadfileing);
            Messenger.Default.Register<object>(this, "Loadfileed", Loadfileed);
            Messenger.Default.Register<object>(this, "Querying", Querying);
            Messenger.Default.Register<object>(this, "Queryed", Queryed);
            Messenger.Default.Register<object>(this, "Outing", Outing);
            Messenger.Default.Register<object>(this, "Outed", Outed);
            Messenger.Default.Register<object>(this, "Pdfing", Pdfing);
            Messenger.Default.Register<object>(this, "Pdfed", Pdfed);
            Messenger.Default.Register<object>(this, "RenderGraph", RenderGraph);
        }

        /// <summary>
        /// 渲染验证的图表
        /// </summary>
        /// <param name="timeRange">前台传来的参数</param>
        public void RenderValidationGraph(object timeRange)
        {
            // Reads shared state from the view model on the static locator: DataList, the date
            // window, the selected data type, the limits and the colors. It also writes
            // RelatedChainIndexList, AllRecordTimes and Uniformity back to it.
            ValidationViewModel ViewModel = MainWindow.Locator.ValidationViewModel;
            //如果对象为null直接返回
            if (ViewModel.RelatedChainIndexList == null)
                return;
            // Rebuilds the chain index list with one entry per DataList item, enabled or not, so
            // entry n belongs to DataList item n. Later loops keep that alignment by advancing
            // loopIndex for every item.
            ViewModel.RelatedChainIndexList.Clear();
            foreach (var item in ViewModel.DataList)
            {
                //根据ViewModel里下拉选择的分析类型匹配相应的链路次序
                item.FilterData = item.TotalData.Where(e => e.RecordDateTime >= ViewModel.StartDate && e.RecordDateTime <= ViewModel.EndDate).ToList();
                // Picks the chain whose ChainDataType equals the selected type. The date filter
                // just above is inclusive at both ends and gives FilterData a fresh list on each
                // call.
                string ChainParameter = item.ChainsInfo.FirstOrDefault(e => e.ChainDataType == ViewModel.DataTypeSelectValue)?.ChainParameter;
                // If any item lacks the selected type, the whole render stops here after the
                // message. The index list is then only partly filled and the chart stays as drawn
                // before.
                if (string.IsNullOrEmpty(ChainParameter))
                {
                    // Dispatcher.Invoke runs the message box on the UI thread and waits for it, so
                    // this works when the message arrives from a worker thread.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        System.Windows.MessageBox.Show(LanguageResourceHelper.GetMessage("ValidationWindow_ChainDataTypeMissingMessage1") + ViewModel.DataTypeSelectValue.GetDescription() + LanguageResourceHelper.GetMessage("ValidationWindow_ChainDataTypeMissingMessage2"));
                    });
                    return;
                }
                // int.Parse throws on a parameter that is not a whole number, which ends the
                // method.
                ViewModel.RelatedChainIndexList.Add(int.Parse(ChainParameter));
            }
            GraphPane myPane = zedGraphControl.GraphPane;
            //使能Show value
            zedGraphControl.IsShowPointValues = true;
            // DateAsOrdinal places points by their order rather than by the actual time gaps,
            // while the labels still show dates. The format puts the date and the time on two
            // lines.
            myPane.XAxis.Type = AxisType.DateAsOrdinal;
            myPane.XAxis.Scale.Format = "yyyy-MM-dd\nHH:mm:ss";
            myPane.XAxis.Scale.FontSpec.Size = 9;
            myPane.XAxis.Scale.LabelGap = (float)0.2;
            myPane.XAxis.MajorGrid.IsVisible = false;
            //设置X轴的Title
            myPane.XAxis.Title.Text = LanguageResourceHelper.GetMessage("ChartXAxisTitle");
            //去掉坐标轴标题的阶乘形式
            myPane.XAxis.Title.IsOmitMag = true;
            //将Xaxis调到axisThick.Value的位置  
            myPane.XAxis.MajorTic.IsBetweenLabels = true;
            myPane.XAxis.MajorTic.Size = 2.0F;
            myPane.XAxis.MinorTic.Size = 1F;

            myPane.YAxis.Title.Text = "";
            myPane.YAxis.MajorGrid.IsVisible = true;

            myPane.YAxis.Scale.FontSpec.Size = 9;
            myPane.YAxis.Scale.MinAuto = true;
            myPane.YAxis.Scale.Min = ViewModel.LowerLimit - 2;
            myPane.YAxis.Scale.Format = "0.0";
            //重置变量
            int loopIndex = 0;
            //清空渲染
            myPane.CurveList.Clear();
            // Removes the limit lines of the previous render; they are added again below.
            myPane.GraphObjList.Clear();
            string strChain = LanguageResourceHelper.GetMessage("ChainStr");

            // Collects the timestamps of all enabled items into one sorted list without
            // duplicates. This list is the time base for building each item's FinalFilterData.
            List<DateTime> allRecordTimes = new List<DateTime>();
            foreach (var item in ViewModel.DataList)
            {
                if (item.Enable)
                {
                    allRecordTimes.AddRange(item.FilterData.Select(e => e.RecordDateTime));
                }
            }
            allRecordTimes = allRecordTimes.Distinct().ToList();
            allRecordTimes.Sort();
            //待取的日期 - 如果是传入的图表时间范围就取值
            if (timeRange != null && timeRange.ToString().Contains("|"))
            {
                var dates = timeRange.ToString().Split('|');
                DateTime rangeStart = DateTime.Parse(dates[0]);
                DateTime rangeEnd = DateTime.Parse(dates[1]);
                allRecordTimes = allRecordTimes.FindAll(x => x >= rangeStart && x <= rangeEnd);
            }
            // Stored so that the axis step choice at the end can use the count.
            ViewModel.AllRecordTimes = allRecordTimes;

            int sampleStep = 1;
            if (allRecordTimes.Count > 1000 && allRecordTimes.Count < 10000)
                sampleStep = 10;
            else if (allRecordTimes.Count > 10000)
                sampleStep = 50;
            //对每个数据进行处理
            bool start = false;
            foreach (var subItem in ViewModel.DataList)
            {
                if (subItem.Enable)
                {
                    // This list is cleared only after FilterData got its new list above, so
                    // emptying it does not touch the records about to be copied. Disabled items
                    // skip this and keep the FinalFilterData of an earlier render.
                    subItem.FinalFilterData.Clear();
                    int timeCount = 0;

                    foreach (var item in allRecordTimes)
                    {
                        if (start)
                        {
                            //优化图表
                            ++timeCount;
                            if (timeCount != 1 && timeCount != allRecordTimes.Count)
                            {
                                //采用1 50 100 。。。的规律
                                if (timeCount % sampleStep != 0)
                                {
                                    continue;
                                }
                            }
                            var model = subItem.FilterData.FirstOrDefault(o => o.RecordDateTime == item);
                            if (model != null)
                            {
                                subItem.FinalFilterData.Add(model);
                            }
                        }
                        else
                        {
                            //通过遍历 待取的日期 ，然后检查 是否在 等级数据的  时间范围内  取相应时间的值
                            var model = subItem.FilterData.FirstOrDefault(o => o.RecordDateTime == item);
                            // Both branches move the head of FilterData to FinalFilterData, so
                            // each timestamp transfers one record, in the original order, until
                            // FilterData runs dry. With 5 timestamps and 3 records, all 3 move and
                            // the loop breaks on the fourth.
                            if (model == null)
                            {
                                var firstModel = subItem.FilterData.FirstOrDefault();
                                if (firstModel == null)
                                {
                                    break;
                                }
                                else
                                {
                                    subItem.FilterData.Remove(firstModel);
                                    subItem.FinalFilterData.Add(firstModel);
                                }
                            }
                            else
                            {
                                var firstModel = subItem.FilterData.FirstOrDefault();
                                if (firstModel == null)
                                {
                                    break;
                                }
                                else
                                {
                                    subItem.FilterData.Remove(firstModel);
                                    subItem.FinalFilterData.Add(firstModel);
                                }
                            }
                        }
                    }
                    // FilterData now points at the same list as FinalFilterData until the next
                    // call assigns it afresh.
                    if (!start)
                        subItem.FilterData = subItem.FinalFilterData;
                }
            }
            //chart验证的y轴最大值
            double yscalemax = 0;
            // mark lets the first plotted value seed the maximum, so the result is right even when
            // all values are negative. It is shared by all curves, giving one maximum for the
            // whole chart.
            bool mark = true;
            foreach (DataAnalysis item in ViewModel.DataList)
            {
                PointPairList list = new PointPairList();
                if (item.Enable)
                {
                    //显示一条图表检验上下限  
                    System.Drawing.Color LimitColor = System.Drawing.Color.FromArgb(ViewModel.LimitColor.Value.A, ViewModel.LimitColor.Value.R, ViewModel.LimitColor.Value.G, ViewModel.LimitColor.Value.B);
                    // The line spans x fractions 0 to 1, the full plot width, while Y is in data
                    // units, so it sits at the limit value. One upper and one lower line are added
                    // for each enabled item, all drawn at the same place.
                    if (ViewModel.IsShowUpperLimit)
                    {
                        LineObj limitline = new LineObj(LimitColor, 0, 0, 1, 0);
                        limitline.Location.CoordinateFrame = CoordType.XChartFractionYScale;
                        myPane.GraphObjList.Add(limitline);
                        limitline.Line.Style = System.Drawing.Drawing2D.DashStyle.Dash;
                        //显示图表检验上限
                        limitline.Location.Y = ViewModel.UpperLimit;
                        //near line1 and line2 is limit 
                        limitline.Line.Width = 1.5F;
                        limitline.Tag = "上限";
                    }
                    if (ViewModel.IsShowLowerLimit)
                    {
                        LineObj limitline = new LineObj(LimitColor, 0, 0, 1, 0);
                        limitline.Location.CoordinateFrame = CoordType.XChartFractionYScale;
                        myPane.GraphObjList.Add(limitline);
                        limitline.Line.Style = System.Drawing.Drawing2D.DashStyle.Dash;
                        //显示图表检验下限
                        limitline.Location.Y = ViewModel.LowerLimit;
                        //near line1 and line2 is limit 
                        limitline.Line.Width = 1.5F;
                        limitline.Tag = "下限";
                    }

                    //loopIndex 等级序号  index 链路序号
                    int index = ViewModel.RelatedChainIndexList[loopIndex];
                    foreach (var chainsubitem in item.FinalFilterData)
                    {
                        //日期
                        double curTime = (double)new XDate(chainsubitem.RecordDateTime);
                        //定义链路1到链路8
                        double y = 0;
                        // Indexes 1 to 8 pick a chain value. Any other index leaves y at 0, and
                        // that 0 is plotted.
                        if (index == 1)
                        {
                            y = chainsubitem.Chain1Value;
                        }
                        else if (index == 2)
                        {
                            y = chainsubitem.Chain2Value;
                        }
                        else if (index == 3)
                        {
                            y = chainsubitem.Chain3Value;
                        }
                        else if (index == 4)
                        {
                            y = chainsubitem.Chain4Value;
                        }
                        else if (index == 5)
                        {
                            y = chainsubitem.Chain5Value;
                        }
                        else if (index == 6)
                        {
                            y = chainsubitem.Chain6Value;
                        }
                        else if (index == 7)
                        {
                            y = chainsubitem.Chain7Value;
                        }
                        else if (index == 8)
                        {
                            y = chainsubitem.Chain8Value;
                        }
                        // Points equal to either of these two values are left out of the curve and
                        // of the maximum.
                        if (y == -3276.7 || y == -32767)
                        {
                            continue;
                        }
                        if (mark)
                        {
                            mark = false;
                            yscalemax = y;
                        }
                        else
                        {
                            if (y > yscalemax)
                            {
                                yscalemax = y;
                            }
                        }
                        list.Add(new PointPair(curTime, y));
                    }
                    //set color  目前是1个等级 1个颜色
                    System.Drawing.Color color = System.Drawing.Color.FromArgb(item.Color.Value.A, item.Color.Value.R, item.Color.Value.G, item.Color.Value.B);
                    //GraphPane.AddCurve()传递的参数包括 曲线名称，x数据，y数据，颜色，Symbol符号类型
                    myPane.AddCurve(item.NameInChart, list, color, SymbolType.None);
                }
                loopIndex++;
            }
            try
            {
                //只统计启用的曲线，停用曲线的FinalFilterData不再刷新
                var firstFinalFilterData = ViewModel.DataList.FirstOrDefault(e => e.Enable)?.FinalFilterData ?? new List<DataModel>();
                int uniformityTotal = firstFinalFilterData.Count;
                int failCount = 0;
                List<string> FailChainNameList = new List<string>();
                double uniformity = 0;
                loopIndex = 0;
                // For each timestamp, takes the spread between the highest and lowest chosen chain
                // value across enabled items and adds that spread divided by the record count, so
                // the sum is the mean spread. Example: 2 timestamps with spreads 3 and 1 give 1.5
                // + 0.5 = 2.
                foreach (var item in firstFinalFilterData)
                {
                    double maxValue = 0;
                    double minValue = 0;
                    int i = 0;
                    loopIndex = 0;
                    foreach (DataAnalysis d in ViewModel.DataList)
                    {
                        // Disabled items still advance loopIndex, keeping it aligned with
                        // RelatedChainIndexList.
                        if (!d.Enable)
                        {
                            loopIndex++;
                            continue;
                        }
                        var m = d.FinalFilterData.FirstOrDefault(o => o.RecordDateTime == item.RecordDateTime);
                        if (m != null)
                        {
                            int index = ViewModel.RelatedChainIndexList[loopIndex];
                            double value = 0;
                            if (index == 1)
                            {
                                value = m.Chain1Value;
                            }
                            else if (index == 2)
                            {
                                value = m.Chain2Value;
                            }
                            else if (index == 3)
                            {
                                value = m.Chain3Value;
                            }
                            else if (index == 4)
                            {
                                value = m.Chain4Value;
                            }
                            else if (index == 5)
                            {
                                value = m.Chain5Value;
                            }
                            else if (index == 6)
                            {
                                value = m.Chain6Value;
                            }
                            else if (index == 7)
                            {
                                value = m.Chain7Value;
                            }
                            else if (index == 8)
                            {
                                value = m.Chain8Value;
                            }
                            // The first match seeds both max and min, so a timestamp with a single
                            // match gives a spread of 0.
                            if (i == 0)
                            {
                                maxValue = value;
                                minValue = value;
                                ++i;
                            }
                            if (value > maxValue)
                            {
                                maxValue = value;
                            }
                            else if (value < minValue)
                            {
                                minValue = value;
                            }
                        }
                        else
                        {
                            // An enabled item with no record at this timestamp counts as a
                            // failure. failCount and the name list build up over all timestamps
                            // and are not reset per timestamp.
                            failCount++;
                            FailChainNameList.Add(d.Name);
                        }
                        loopIndex++;
                    }
                    if (failCount > uniformityTotal / 2)
                    {
                        //可以使用以下Linq查询获取统计数据信息:
                        var failChainGroups = FailChainNameList.GroupBy(o => o).Select(g => new
                        {
                            Key = g.Key,
                            count = g.Count()
                        }).OrderByDescending(c => c.count);
                        var failChainName = failChainGroups.ToList()[0].Key;
                    }

                    double capacity = (maxValue - minValue) / uniformityTotal;

                    //总均匀度
                    uniformity += capacity;
                }
                // Stored as text with default number formatting.
                ViewModel.Uniformity = uniformity.ToString();
            }
            catch (Exception e)
            {
                // Any exception in the statistics is shown on the UI thread, and the chart is
                // still finished below.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    System.Windows.MessageBox.Show(e.Message);
                });
            }
            // Axis and control changes run on the UI thread, after all curves are in place.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                //设置坐标值大小可调整
                zedGraphControl.IsShowHScrollBar = true;
                zedGraphControl.IsShowVScrollBar = true;
                zedGraphControl.IsAutoScrollRange = true;
                //设置chart的上限范围比最大值大2
                if (ViewModel.UpperLimit > yscalemax)
                {
                    yscalemax = ViewModel.UpperLimit;
                }
                yscalemax += 2;
                myPane.YAxis.Scale.Max = yscalemax;
                int count = zedGraphControl.GraphPane.CurveList.Count;
                // Every curve here comes from AddCurve above, so each cast to LineItem holds; all
                // lines are drawn 2 wide.
                for (int i = 0; i < count; i++)
                {
                    ((LineItem)zedGraphControl.GraphPane.CurveList[i]).Line.Width = 2f;
                }
                // AxisChange recomputes the scales from the new data and limits before drawing.
                // ZoomOutAll then drops any zoom the user had applied.
                zedGraphControl.AxisChange(); // 一定要有这行，否则改变坐标没效果   
                zedGraphControl.Invalidate();  // 一定要有这行，否则改变坐标没效果
                zedGraphControl.ZoomOutAll(zedGraphControl.GraphPane);
                // With more than 19 timestamps the steps are fixed to a tenth (major) and a
                // twentieth (minor) of the shown range: a range of 0 to 200 gives major 20 and
                // minor 10. With 19 or fewer, ZedGraph picks the steps.
                if (ViewModel.AllRecordTimes.Count > 19)
                {
                    myPane.XAxis.Scale.MinorStepAuto = false;
                    myPane.XAxis.Scale.MinorStep = (myPane.XAxis.Scale.Max - myPane.XAxis.Scale.Min) / 20;
                    myPane.XAxis.Scale.MajorStepAuto = false;
                    myPane.XAxis.Scale.MajorStep = (myPane.XAxis.Scale.Max - myPane.XAxis.Scale.Min) / 10;
                }
                else
                {
                    myPane.XAxis.Scale.MinorStepAuto = true;
                    myPane.XAxis.Scale.MajorStepAuto = true;
                }
                myPane.XAxis.Scale.IsSkipFirstLabel = false;
                myPane.XAxis.Scale.IsSkipLastLabel = false;

                try
                {
                    // Writes the rendered chart to cure.png in the application base directory,
                    // replacing it on each render. Any failure here is ignored so the chart still
                    // shows.
                    var image = zedGraphControl.GetImage();
                    image.Save(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cure.png"));
                }
                catch
                {

                }
            });

        }

        /// <summary>
        /// 更新图表检索的参数
        /// </summary>
        /// <param name="empty">前台传来的参数</param>
        public void RenderGraph(object empty)
        {
            // Updates existing curves without rebuilding them. For each data item, the first curve
            // whose label equals NameInChart takes the item's visibility and color. Items with no
            // curve, such as those disabled during the last full render, stay unchanged until
            // RenderValidationGraph runs again.
            ValidationViewModel ViewModel = MainWindow.Locator.ValidationViewModel;
            int count = zedGraphControl.GraphPane.CurveList.Count;
            LineItem item;
            foreach (var dataItem in ViewModel.DataList)
            {
                for (int i = 0; i < count; i++)
                {
                    item = (LineItem)zedGraphControl.GraphPane.CurveList[i];
                    if (item.Label.Text == dataItem.NameInChart)
                    {
                        // Only the line is hidden; the curve stays in CurveList, and the axis
                        // ranges stay as they were because AxisChange is not called.
                        item.Line.IsVisible = dataItem.Enable;
                        item.Line.Color = System.Drawing.Color.FromArgb(dataItem.Color.Value.A, dataItem.Color.Value.R, dataItem.Color.Value.G, dataItem.Color.Value.B);
                        break;
                    }
                }
            }
            // Invalidate redraws the chart with the new settings.
            zedGraphControl.Invalidate();
        }

        /// <summary>
        /// 文件加载中
        /// </summary>
        /// <param name="empty">前台传来的参数</param>
        public void Loadfileing(object empty)
        {
            // Runs through the dispatcher so the message can be sent from a worker thread. It
            // disables all five buttons while files load and shows "..." on the two load buttons.
            this.Dispatcher.Invoke(() =>
            {
                btnfiles.IsEnabled = false;
                btnfiles.Content = "...";

                btnfolder.IsEnabled = false;
                btnfolder.Content = "...";

                btnquery.IsEnabled = false;

                btnout.IsEnabled = false;

                btnoutpdf.IsEnabled = false;
            });
        }

        /// <summary>
        /// 文件已加载
        /// </summary>
        /// <param name="empty">前台传来的参数</param>
        public void Loadfileed(object empty)
        {
            // Re-enables all five buttons and restores the localized load-button text; the query,
            // export and PDF labels are left as they are.
            this.Dispatcher.Invoke(() =>
            {
                btnfiles.IsEnabled = true;
                btnfiles.Content = LanguageResourceHelper.GetMessage("ValidationWindow_LoadFiles");

                btnfolder.IsEnabled = true;
                btnfolder.Content = LanguageResourceHelper.GetMessage("ValidationWindow_LoadFolder");

                btnquery.IsEnabled = true;

                btnout.IsEnabled = true;

                btnoutpdf.IsEnabled = true;
            });
        }

        /// <summary>
        /// 导出数据中
        /// </summary>
        /// <param name="empty">前台传来的参数</param>
        public void Outing(object empty)
        {
            // Touches the controls directly, without the dispatcher, so the Outing message must be
            // sent on the UI thread, since WPF throws on control access from other threads. The
            // PDF button stays enabled.
            btnout.IsEnabled = false;
            btnout.Content = LanguageResourceHelper.GetMessage("InExporting");

            btnfiles.IsEnabled = false;

            btnfolder.IsEnabled = false;

            btnquery.IsEnabled = false;
        }

        /// <summary>
        /// 导出数据结束
        /// </summary>
        /// <param name="empty">前台传来的参数</param>
        public void Outed(object empty)
        {
            // Re-enables the same four buttons Outing disabled and restores the export label.
            this.Dispatcher.Invoke(() =>
            {
                btnout.IsEnabled = true;
                btnout.Content = LanguageResourceHelper.GetMessage("ExportValidation");

                btnfiles.IsEnabled = true;

                btnfolder.IsEnabled = true;

                btnquery.IsEnabled = true;

            });

        }

        /// <summary>
        /// 查询中
        /// </summary>
        /// <param name="empty">前台传来的参数</param>
        public void Querying(object empty)
        {
            // Like Outing, this runs without the dispatcher and so needs the UI thread. The PDF
            // button is not disabled.
            btnquery.IsEnabled = false;
            btnquery.Content = LanguageResourceHelper.GetMessage("Searching");
            btnfiles.IsEnabled = false;

            btnfolder.IsEnabled = false;

            btnout.IsEnabled = false;
        }

        /// <summary>
        /// 查询结束
        /// </summary>
        /// <param name="empty">前台传来的参数</param>
        public void Queryed(object empty)
        {
            // Restores the four buttons Querying disabled, along with the search label.
            this.Dispatcher.Invoke(() =>
            {
                btnquery.IsEnabled = true;
                btnquery.Content = LanguageResourceHelper.GetMessage("SearchStr");

                btnfiles.IsEnabled = true;

                btnfolder.IsEnabled = true;

                btnout.IsEnabled = true;
            });
        }

        /// <summary>
        /// Disables the PDF button with an in-progress label, plus the load and query buttons, and
        /// leaves the export button enabled. Like Outing, it needs the UI thread.
        /// </summary>
        public void Pdfing(object empty)
        {
            btnoutpdf.IsEnabled = false;
            btnoutpdf.Content = LanguageResourceHelper.GetMessage("InExporting");

            btnfiles.IsEnabled = false;

            btnfolder.IsEnabled = false;

            btnquery.IsEnabled = false;

        }

        /// <summary>
        /// Undoes Pdfing on the UI thread and restores the PDF export label.
        /// </summary>
        public void Pdfed(object empty)
        {
            this.Dispatcher.Invoke(() =>
            {
                btnoutpdf.IsEnabled = true;
                btnoutpdf.Content = LanguageResourceHelper.GetMessage("ExportPDFStr");

                btnfiles.IsEnabled = true;

                btnfolder.IsEnabled = true;

                btnquery.IsEnabled = true;
            });
        }
    }
}
