/*
 * Turns an int binding value into an enabled flag by comparing it with the number given as the
 * converter parameter.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace FlashLink.Converters
{
    /// <summary>
    /// 路数控件是否启用
    /// </summary>
    public class ChainControlEnableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Unboxing needs exactly a boxed int, so a long, a string or null throws and ends
                // in false. Example: value 3 with parameter "2" gives true, value 1 gives false,
                // and a null parameter converts to 0.
                var val = (int)value;
                var param = System.Convert.ToInt32(parameter);

                if (val >= param)
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
