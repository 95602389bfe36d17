/*
 * Holds progress display state: Value and Maximum for the bar, Percentage, and two visibilities
 * that switch between showing the percentage and showing a text message. InitViewModel switches to
 * percentage mode and resets the bar, and assigning Msg switches to message mode. Msg keeps its
 * own backing field instead of the shared dictionary.
 */
using FlashLink.Util;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace FlashLink.ViewModel
{
    public class ProcessViewModel : CustomViewModel
    {
        #region Variable
        private string msg;
        public int Value { get => GetPropertyValue<int>(); set => SetPropertyValue(value); }
        public int Maximum { get => GetPropertyValue<int>(); set => SetPropertyValue(value); }
        public int Percentage { get => GetPropertyValue<int>(); set => SetPropertyValue(value); }
        public Visibility PercentageVisibility { get => GetPropertyValue<Visibility>(); set => SetPropertyValue(value); }
        public Visibility MsgVisibility { get => GetPropertyValue<Visibility>(); set => SetPropertyValue(value); }
        /// <summary>
        /// 显示消息
        /// </summary>
        public string Msg 
        { 
            get => msg; 
            set 
            {
                // Every assignment switches the view to message mode and notifies, even when the
                // text is unchanged.
                PercentageVisibility = Visibility.Collapsed;
                MsgVisibility = Visibility.Visible;
                msg = value;
                RaisePropertyChanged(() => Msg);
            } 
        }
        #endregion
        public ProcessViewModel()
        {
            // Equal to the int default, so no entry is stored and no notification is raised;
            // Maximum 100 is stored.
            Value = 0;
            Maximum = 100;
        }

        public void InitViewModel(int maximun)
        {
            // Returns to percentage mode and restarts Value at 0 before a new run up to the given
            // maximum.
            PercentageVisibility = Visibility.Visible;
            MsgVisibility= Visibility.Collapsed;
            Value = 0;
            Maximum = 100;
            Maximum = maximun;
        }
    }
}
