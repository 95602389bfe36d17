/*
 * Supplies a base window that draws its own frame. The constructor binds the standard close,
 * maximize, minimize, restore and system-menu commands, plus the settings, time calibration, about
 * and menu-popup commands, to handlers on the instance. The menu popup is found by name when the
 * template is applied, so the popup command works only after OnApplyTemplate has run. A shared
 * CommonSetting is loaded from the settings file on every construction. The language handlers
 * change its Language, switch the resource language and write it back to the same file, and the
 * other windows open modally, blocking until they close.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using FlashLink.config;
using FlashLink.Model;
using FlashLink.Util;
using FlashLink.Views;

namespace FlashLink.styles.CustomControl
{
    public class CustomWindow : Window
    {
        /// <summary>
        /// These static commands are shared by all windows; each instance's bindings decide which
        /// window handles a command when it is routed there.
        /// </summary>
        public static RoutedCommand MenuPopupCommand { get; set; } = new RoutedCommand();
        //打开[系统设置]窗口
        public static RoutedCommand SystemWindowOpenCommand { get; set; } = new RoutedCommand();
        //打开[时间校准]窗口

        public static RoutedCommand TimeCalibrationWindowOpenCommand { get; set; } = new RoutedCommand();

        /// <summary>
        /// Set from the template part named MenuPopup; it stays null until the template is applied,
        /// or if the template has no part of that name.
        /// </summary>
        private Popup MenusPopup { get; set; }
        //菜单[中文]
        public static RoutedCommand ChineseMenuClickCommand { get; set; } = new RoutedCommand();
        //菜单[英文]
        public static RoutedCommand EnglishMenuClickCommand { get; set; } = new RoutedCommand();
        //菜单[关于xx]
        public static RoutedCommand AboutCommand { get; set; } = new RoutedCommand();

        private MenuItem ChineseLanguageMenu { get; set; }

        private MenuItem EnglishLanguageMenu { get; set; }

        /// <summary>
        /// Static, so every window sees the same instance, and each new window replaces it with a
        /// fresh copy read from the settings file.
        /// </summary>
        public static CommonSetting CommonSetting { get; set; }

        #region Command

        public CustomWindow()
        {
            // Points the window at the style keyed by its own type, so the custom frame template
            // is used instead of the standard Window look.
            this.DefaultStyleKey = typeof(CustomWindow);
            this.CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, new ExecutedRoutedEventHandler(CloseWindow)));
            this.CommandBindings.Add(new CommandBinding(SystemCommands.MaximizeWindowCommand, new ExecutedRoutedEventHandler(MaximizeWindow), new CanExecuteRoutedEventHandler(CanResizeWindow)));
            this.CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, new ExecutedRoutedEventHandler(MinimizeWindow), new CanExecuteRoutedEventHandler(CanMinimizeWindow)));
            this.CommandBindings.Add(new CommandBinding(SystemCommands.RestoreWindowCommand, new ExecutedRoutedEventHandler(RestoreWindow), new CanExecuteRoutedEventHandler(CanResizeWindow)));
            this.CommandBindings.Add(new CommandBinding(SystemCommands.ShowSystemMenuCommand, new ExecutedRoutedEventHandler(ShowSystemMenu)));
            this.CommandBindings.Add(new CommandBinding(CustomWindow.SystemWindowOpenCommand, new ExecutedRoutedEventHandler(ShowCustomSystemWindow)));
            this.CommandBindings.Add(new CommandBinding(TimeCalibrationWindowOpenCommand, new ExecutedRoutedEventHandler(ShowTimeCalibrationWindow)));
            this.CommandBindings.Add(new CommandBinding(CustomWindow.AboutCommand, new ExecutedRoutedEventHandler(ShowAbout)));
            this.CommandBindings.Add(new CommandBinding(CustomWindow.MenuPopupCommand, new ExecutedRoutedEventHandler(MenuPopsButtonClick)));
            this.CommandBindings.Add(new CommandBinding(CustomWindow.ChineseMenuClickCommand, new ExecutedRoutedEventHandler(ChineseLanguageClick)));
            this.CommandBindings.Add(new CommandBinding(CustomWindow.EnglishMenuClickCommand, new ExecutedRoutedEventHandler(EnglishLanguageClick)));
            CommonSetting = SettingHelper.GetSetting<CommonSetting>(SettingHelper.CommonSettingPath);

        }

        public override void OnApplyTemplate()
        {
            MenusPopup = GetRequiredTemplateChild<Popup>("MenuPopup");
            ChineseLanguageMenu = GetRequiredTemplateChild<MenuItem>("ChineseLanguageMenu");
            EnglishLanguageMenu = GetRequiredTemplateChild<MenuItem>("EnglishLanguageMenu");
            EnglishLanguageMenu.IsChecked = LanguageResourceHelper.CurrentLanguage == GlobalConstants.LanguageEnglish;
            ChineseLanguageMenu.IsChecked = !EnglishLanguageMenu.IsChecked;
        }
        /// <summary>
        /// A missing part gives null rather than an error; the cast throws only when a part of that
        /// name has another type.
        /// </summary>
        public T GetRequiredTemplateChild<T>(string childName) where T : DependencyObject
        {
            return (T)GetTemplateChild(childName);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // DragMove requires the left button to be down, so the button state is checked before
            // the window is dragged from a press that reaches it.
            if (e.ButtonState == MouseButtonState.Pressed)
                DragMove();
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            // With size-to-content, a new measure pass after the first render lets the window
            // resize to the content as it was actually rendered.
            if (SizeToContent == SizeToContent.WidthAndHeight)
                InvalidateMeasure();
        }

        private void CanResizeWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            // Maximize and restore are allowed only in the two resizable modes; CanMinimize still
            // permits minimizing but disables both of these.
            e.CanExecute = ResizeMode == ResizeMode.CanResize || ResizeMode == ResizeMode.CanResizeWithGrip;
        }

        private void CanMinimizeWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ResizeMode != ResizeMode.NoResize;
        }
        //关闭窗口
        private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }
        //最大化窗口
        private void MaximizeWindow(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MaximizeWindow(this);
        }
        //最小化窗口
        private void MinimizeWindow(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }
        //还原窗口
        private void RestoreWindow(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.RestoreWindow(this);
        }

        private void MenuPopsButtonClick(object sender, ExecutedRoutedEventArgs e)
        {
            // Relies on MenusPopup having been found in OnApplyTemplate.
            MenusPopup.IsOpen = true;
        }
        //显示系统菜单
        private void ShowSystemMenu(object sender, ExecutedRoutedEventArgs e)
        {
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            if (element == null)
                return;

            // Anchors the menu at the element's lower left. When maximized the point is just the
            // element's height; otherwise the window's Left and Top plus the border are added,
            // e.g. Left 100, Top 50, border 1 and a 30-high element give (101, 81). The point is
            // then mapped from the element into window coordinates.
            Point point = WindowState == WindowState.Maximized ?
                new Point(0.0, element.ActualHeight) :
                new Point(Left + BorderThickness.Left, element.ActualHeight + Top + BorderThickness.Top);
            point = element.TransformToAncestor(this).Transform(point);
            SystemCommands.ShowSystemMenu(this, point);
        }

        //显示About窗口
        private void ShowAbout(object sender, ExecutedRoutedEventArgs e)
        {
            AboutWindow aboutWindow = new AboutWindow();
            aboutWindow.ShowDialog();
        }

        //设置语言为中文
        private void ChineseLanguageClick(object sender, RoutedEventArgs e)
        {
            SetLanguageResource("ChineseLanguageMenu");
        }

        //设置语言为英文
        private void EnglishLanguageClick(object sender, RoutedEventArgs e)
        {
            SetLanguageResource("EnglishLanguageMenu");
        }

        private void SetLanguageResource(string language)
        {
            // Reread first, so settings saved elsewhere since this window opened are kept.
            CommonSetting = SettingHelper.GetSetting<CommonSetting>(SettingHelper.CommonSettingPath);
            // Only these two exact names change the language; any other string leaves it
            // unchanged, but the setting is still saved.
            if (language == "ChineseLanguageMenu")
            {
                CommonSetting.Language = GlobalConstants.LanguageChinese;
                EnglishLanguageMenu.IsChecked = false;
                LanguageResourceHelper.SetLanguageToChinese();
            }
            else if (language == "EnglishLanguageMenu")
            {
                CommonSetting.Language = GlobalConstants.LanguageEnglish;
                ChineseLanguageMenu.IsChecked = false;
                LanguageResourceHelper.SetLanguageToEnglish();
            }
            SettingHelper.SaveSetting(CommonSetting,SettingHelper.CommonSettingPath);
        }

        private void ShowCustomSystemWindow(object sender, RoutedEventArgs e)
        {
            SystemWindow systemWindow = new SystemWindow();
            systemWindow.ShowDialog();
        }

        private void  ShowTimeCalibrationWindow(object sender, RoutedEventArgs e)
        {
            TimeCalibrationWindow timeCalibrationWindow = new TimeCalibrationWindow();
            timeCalibrationWindow.ShowDialog();
        }
        #endregion

    }
}
