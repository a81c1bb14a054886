/*
 * Turns a string into display text. Null shows as empty, a lone "-" shows as "ERRR", and any other
 * string passes through unchanged. ConvertBack always returns UnsetValue.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Interop;

public class EmptyStringConverter : IValueConverter
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		object result;
		if (value == null)
		{
			result = "";
		}
		else
		{
			// A value that is not a string makes this cast throw.
			if (!(((string)value) == "-"))
			{
				result = (string)value;
			}
			else
			{
				result = "ERRR";
			}
		}
		return result;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return DependencyProperty.UnsetValue;
	}

	internal static bool AreEqual(string left, string right)
	{
		return left == right;
	}
}
