/*
 * Stand-in for the DateTimePicker of Xceed's WPF toolkit, which no package registry serves: a text
 * box whose two-way Value is shown and parsed as date and time. Only what the program uses.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class DateTimePicker : TextBox
    {
        private const string Format = "yyyy-MM-dd HH:mm:ss";

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(DateTime?), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimePicker)d).ShowValue();
        }

        private void ShowValue()
        {
            Text = Value?.ToString(Format, CultureInfo.InvariantCulture) ?? "";
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            DateTime value;
            if (string.IsNullOrWhiteSpace(Text))
                Value = null;
            else if (DateTime.TryParse(Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out value))
                Value = value;
            ShowValue();
        }
    }
}
