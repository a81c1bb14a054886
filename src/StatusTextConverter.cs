/*
 * Multi-binding converter that picks a theme text from a flag and an optional detail string, with
 * one fixed text as fallback.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Data;

public class StatusTextConverter : IMultiValueConverter
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
    {
        try
        {
            string text;
            object obj;
            // value[0] is the flag and value[1] the detail; with the flag true, a non-string
            // detail gives one fixed text, and a string is appended after a prefix, e.g. prefix +
            // "abc".
            if ((bool)value[0])
            {
                text = (value[1] as string);
                if (text == null)
                {
                    obj = MainApplication.GetThemeValue(Module.eq<string>(1751566452));
                }
                else
                {
                    obj = MainApplication.GetThemeValue(Module.er<string>(1180689484)) + text;
                }
            }
            else
            {
                obj = MainApplication.GetThemeValue(Module.eo<string>(560538442));
            }
            return obj;
        }
        catch
        {
        }
        // Reached when reading value throws, e.g. an empty array or a non-bool first entry; it
        // gives the same text as a false flag.
        return MainApplication.GetThemeValue(Module.eo<string>(560538442));
    }

    public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
    {
        // One DoNothing per source binding, so neither source is updated.
        return new object[2]
        {
            Binding.DoNothing,
            Binding.DoNothing
        };
    }
}
