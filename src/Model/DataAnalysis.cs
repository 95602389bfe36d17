/*
 * Holds one channel's row in the analysis table: its name, data type and statistics, with the
 * chart colour and visibility toggles. Statistics are stored as strings and cut to one or two
 * decimals when read, while max, min and avg keep numeric copies. Changing Color or Enable
 * notifies bindings. Unless the chart or validation view model is loading data, it also broadcasts
 * a RenderGraph message so the chart redraws, which lets many rows be set during loading without a
 * redraw for each. The lists carry the channel settings and the full and filtered record sets.
 */
using FlashLink.Util;
using FlashLink.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace FlashLink.Model
{
    public class DataAnalysis : CustomViewModel
    {
       
        public string Name { get => GetPropertyValue<String>(); set => SetPropertyValue(value); }
        public string NameInChart { get => GetPropertyValue<String>(); set => SetPropertyValue(value); }

        public EnumChainDataType DataType { get => GetPropertyValue<EnumChainDataType>(); set => SetPropertyValue(value); }

        /// <summary>
        /// The stored string is kept as given and only the getter shortens it, so bindings show the
        /// shortened form.
        /// </summary>
        public string MaxValue { get => KeepOneDecimal(GetPropertyValue<String>()); set => SetPropertyValue(value); }
        public double max { get => GetPropertyValue<double>(); set => SetPropertyValue(value); }        

        public string MinValue { get => KeepOneDecimal(GetPropertyValue<String>()); set => SetPropertyValue(value); }
        public double min { get => GetPropertyValue<double>(); set => SetPropertyValue(value); }        

        public string AverageValue { get => KeepTwoDecimals(GetPropertyValue<String>()); set => SetPropertyValue(value); }
        public double avg { get => GetPropertyValue<double>(); set => SetPropertyValue(value); }        

        public string MaximumDiff { get => KeepOneDecimal(GetPropertyValue<String>()); set => SetPropertyValue(value); }

        public string Variance { get => KeepTwoDecimals(GetPropertyValue<String>()); set => SetPropertyValue(value); }

        public string Deviation { get => KeepTwoDecimals(GetPropertyValue<String>()); set => SetPropertyValue(value); }

        public string Fluctuate { get => KeepTwoDecimals(GetPropertyValue<String>()); set => SetPropertyValue(value); }

        //只返回1位小数
        private string KeepOneDecimal(string s)
        {
            // Truncates rather than rounds: "12.345" becomes "12.3", "12" becomes "12.0" and
            // "12.3" is kept; null gives an empty string.
            if (s == null)
                return "";
            if (!s.Contains("."))
            {
                s += ".0";
            }
            else
            {
                string[] ss = s.Split('.');
                int l = ss[1].Length;
                if (l > 1)
                {
                    s = ss[0] + "." + ss[1].Substring(0, 1);
                }               
            }
            return s;
        }
        //只返回2位小数
        private string KeepTwoDecimals(string s)
        {
            if (s == null)
                return "";
            if (!s.Contains("."))
            {
                s += ".00";
            }
            else
            {
                string[] ss = s.Split('.');
                // Pads or truncates to exactly two digits: "3.4" gives "3.40", "1.999" gives
                // "1.99", and "3" with no point gives "3.00".
                switch (ss[1].Length)
                {
                    case 1: s += "0"; break;
                    case 2: break;
                    default:
                        {
                            s = ss[0] + "." + ss[1].Substring(0, 2);
                            break;
                        }
                }
            }
            return s;
        }

        private Color? color;
        private bool enable;

        public Color? Color 
        { 
            get
            {
                return color;
            }
            set
            {
                color = value;
                RaisePropertyChanged(() => this.Color);
                // There is no equality check, so setting the same value still notifies and
                // redraws; the message has no payload, and only the RenderGraph token tells
                // receivers what to do.
                if (!MainWindow.Locator.ChartViewModel.IsLoadingData && !MainWindow.Locator.ValidationViewModel.IsLoadingData)
                {
                    Messenger.Default.Send<Object>(null, "RenderGraph");
                }
            }           
        }

        public bool Enable
        {
            get
            {
                return enable;
            }
            set
            {
                enable = value;
                RaisePropertyChanged(() => this.Enable);
                if (!MainWindow.Locator.ChartViewModel.IsLoadingData && !MainWindow.Locator.ValidationViewModel.IsLoadingData)
                {
                    Messenger.Default.Send<Object>(null, "RenderGraph");
                }
            }
        }

        public List<ChainModel> ChainsInfo { get; set; }

        public List<DataModel> TotalData { get; set; }

        public List<DataModel> FilterData { get; set; }
        
        public List<DataModel> FinalFilterData { get; set; }

    }
}
