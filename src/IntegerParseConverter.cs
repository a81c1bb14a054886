/*
 * Maps a value's integer text to a short label. 1 becomes "Rx" and 4 becomes "1000". Every other
 * number, unparsable text and null all become an empty string.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Interop;

public class IntegerParseConverter : IValueConverter
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		int code = 0;
		object result;
		if (value != null)
		{
			// A failed parse leaves code at 0. That falls through to an empty label like any code
			// other than 1 or 4.
			int.TryParse(value.ToString(), out code);
			if (code == 1)
			{
				result = "Rx";
			}
			else
			{
				if (code == 4)
				{
					result = "1000";
				}
				else
				{
					result = "";
				}
			}
		}
		else
		{
			result = "";
		}
		return result;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		// Labels are not mapped back to codes, so UnsetValue tells the binding that no value was
		// produced.
		return DependencyProperty.UnsetValue;
	}

	internal static string ObjectToText(object value)
	{
		return value.ToString();
	}
}
