/*
 * Holds one channel's statistics as raw numbers, unlike DataAnalysis, which stores formatted
 * strings; Fluctuate is kept as text. Color and Enable work the same way: each set raises change
 * notification and, when neither the chart nor the validation view model is loading data, sends a
 * payload-free RenderGraph message so the chart redraws.
 */
using FlashLink.Util;
using FlashLink.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows.Media;

namespace FlashLink.Model
{
    public class DataStatistice : CustomViewModel
    {

        public String ChainName { get => GetPropertyValue<string>(); set => SetPropertyValue(value); }

        public String ChainDataType { get => GetPropertyValue<string>(); set => SetPropertyValue(value); }

        public Double MaxValue { get => GetPropertyValue<Double>(); set => SetPropertyValue(value); }

        public Double MinValue { get => GetPropertyValue<Double>(); set => SetPropertyValue(value); }

        public Double AverageValue { get => GetPropertyValue<Double>(); set => SetPropertyValue(value); }

        public Double MaximumDiff { get => GetPropertyValue<Double>(); set => SetPropertyValue(value); }

        public Double Variance  { get => GetPropertyValue<Double>(); set => SetPropertyValue(value); }

        public String Fluctuate { get => GetPropertyValue<String>(); set => SetPropertyValue(value); }

        /// <summary>
        /// Color and Enable use plain backing fields rather than the property store, so they make
        /// their own notification calls.
        /// </summary>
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
                // While either view model is loading data no message is sent, so rows set during
                // loading cause no redraw of their own.
                if (!MainWindow.Locator.ChartViewModel.IsLoadingData && !MainWindow.Locator.ValidationViewModel.IsLoadingData)
                {
                    Messenger.Default.Send<Object>(null, "RenderGraph");
                }
            }
        }

    }
}
