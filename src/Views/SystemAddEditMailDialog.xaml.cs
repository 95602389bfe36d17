/*
 * Add/edit mail dialog that gives its view model a close callback, so SystemViewModel can close
 * the window. Its DataContext must already be a SystemViewModel once InitializeComponent has run.
 */
using FlashLink.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace FlashLink.Views
{
    /// <summary>
    /// SystemAddEditMailDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SystemAddEditMailDialog : Window
    {
        public SystemAddEditMailDialog()
        {
            InitializeComponent();

            SystemViewModel vm = this.DataContext as SystemViewModel;
            vm.CloseAction = new Action(() => this.Close());     
        }
    }
}
