/*
 * Converts between a byte and its "0x"-prefixed, two-digit uppercase hex text for WPF bindings.
 * Convert formats the bound byte. ConvertBack strips any hex prefix, keeps at most two digits and
 * parses them in base 16, so any byte round-trips.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Interop;

public class ByteFormatConverter : IValueConverter
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		string result = "";
		if (value != null)
		{
			// The bound value must be a boxed byte, or this cast throws. Example: 10 becomes
			// "0x0A".
			byte b = (byte)value;
			result = string.Format("0x{0:X2}", b);
		}
		return result;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		object result;
		if (value != null)
		{
			string text = Regex.Replace((string)value, "0x|0X", "");
			if (text.Length > 2)
			{
				// Example: "0x1A7" loses its prefix to become "1A7" and is cut to "1A", which
				// parses as 26.
				text = text.Substring(0, 2);
			}
			if (!(((string)value) == ""))
			{
				try
				{
					byte b = ParseHexByte(text, 16);
					result = b;
				}
				catch
				{
					// When the text does not parse, UnsetValue tells the binding that no value was
					// produced.
					result = DependencyProperty.UnsetValue;
				}
			}
			else
			{
				result = (byte)0;
			}
		}
		else
		{
			result = (byte)0;
		}
		return result;
	}

	internal static string FormatText(string format, object arg)
	{
		return string.Format(format, arg);
	}

	internal static bool IsEqualText(string left, string right)
	{
		return left == right;
	}

	internal static string RegexReplaceText(string input, string pattern, string replacement)
	{
		return Regex.Replace(input, pattern, replacement);
	}

	internal static int GetLength(string text)
	{
		return text.Length;
	}

	internal static string GetSubstring(string text, int startIndex, int length)
	{
		return text.Substring(startIndex, length);
	}

	internal static byte ParseHexByte(string text, int fromBase)
	{
		return System.Convert.ToByte(text, fromBase);
	}
}
