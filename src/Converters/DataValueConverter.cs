/*
 * A display converter that shows "ERR" in place of two sentinel readings and passes every other
 * value through unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FlashLink.Converters
{
    /// <summary>
    /// 数据值转换器
    /// </summary>
    public class DataValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var val = value.ToString();
                // The test compares text, so a value matches only if its ToString form is exactly
                // one of these strings. A null value throws inside the try and comes back as null.
                if (val == "-3276.7" || val == "-32767")
                {
                    return "ERR";
                }
                return value;
            }
            catch (Exception)
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
