/*
 * Colours a grid cell red when its value falls outside the alarm range of the channel chosen by
 * the parameter, and black otherwise. The value is expected first and the list of ChainModel
 * entries second.
 */
using FlashLink.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace FlashLink.Converters
{
    /// <summary>
    /// 数据单元格颜色转换器
    /// </summary>
    public class DataGridColorConvert : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var ChainInfo = values[1] as List<ChainModel>;
                var index = System.Convert.ToInt32(parameter);
                // Example: with two channels and parameter "2", 2 < 3, so the cell stays black. A
                // missing list, a negative index or a value that is not a double throws and is
                // caught as black.
                if (ChainInfo.Count < index + 1)
                {
                    return new SolidColorBrush(Colors.Black);
                }
                double dataValue = (double)values[0];
                // The limits are inclusive: with MinAlarm 2 and MaxAlarm 8, the value 8 is black
                // and 8.1 is red.
                if (dataValue < ChainInfo[index].MinAlarm || dataValue > ChainInfo[index].MaxAlarm)
                {
                    return new SolidColorBrush(Colors.Red);
                }
            }
            catch (Exception)
            {
                return new SolidColorBrush(Colors.Black);
            }
            return new SolidColorBrush(Colors.Black);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
