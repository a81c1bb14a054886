/*
 * Turns a string into one line of C# source that declares a uint constant set to 0x0, named from
 * digits in the input. The code finds the first "-" followed by digits and uses four characters,
 * starting eight from the end of that match, as the name. Null input, empty input and any failure
 * give an empty string.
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

public class RegexCodeConverter : IValueConverter
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		string input="";
		object result = null;
		try
		{
			if (value != null)
			{
				if (NotEquals((string)value, ""))
				{
					input = CaptureValue(MatchInput(CreateRegex(@"-[0-9]+", RegexOptions.Singleline), (string)value));
					// Example: the match "-123456789" has length 10, so the slice starts at index
					// 2 and gives "2345". A shorter match, or no match (empty Value), gives a
					// negative start index that throws.
					input = ToUpperText(GetSubstring(input, GetLength(input) - 8, 4));
					result = ConcatenateThree("\t\tpublic const uint ", input, " = 0x0;\r\n");
				}
				else
				{
					result = "";
				}
			}
			else
			{
				result = "";
			}
		}
		catch
		{
			result = "";
		}
		return result;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return DependencyProperty.UnsetValue;
	}

	internal static bool NotEquals(string left, string right)
	{
		return left != right;
	}

	internal static Regex CreateRegex(string pattern, RegexOptions options)
	{
		return new Regex(pattern, options);
	}

	internal static Match MatchInput(Regex regex, string input)
	{
		return regex.Match(input);
	}

	internal static string CaptureValue(Capture capture)
	{
		return capture.Value;
	}

	internal static int GetLength(string text)
	{
		return text.Length;
	}

	internal static string GetSubstring(string text, int startIndex, int length)
	{
		return text.Substring(startIndex, length);
	}

	internal static string ToUpperText(string text)
	{
		return text.ToUpper();
	}

	internal static string ConcatenateThree(string first, string second, string third)
	{
		return first + second + third;
	}
}
