/*
 * Turns a bound boolean into an opaque brush for one-way bindings: true gives blue (24, 68, 247),
 * false gives black.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

public class BoolToBrushConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        try
        {
            // A null or non-bool value makes this cast throw; the catch then falls through to the
            // black brush, the same result as false.
            if (!(bool)value)
            {
                return new SolidColorBrush(Color.FromArgb(byte.MaxValue, 0, 0, 0));
            }
            return new SolidColorBrush(Color.FromArgb(byte.MaxValue, 24, 68, 247));
        }
        catch
        {
        }
        return new SolidColorBrush(Color.FromArgb(byte.MaxValue, 0, 0, 0));
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return Binding.DoNothing;
    }
}
