/*
 * Converts between a byte array and one continuous string of hex digit pairs. Convert writes the
 * bytes as uppercase hex with no separators. ConvertBack removes dashes, splits the text into
 * two-character chunks and parses each chunk in base 16 into a new array.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Interop;

public class HexStringByteConverter : IValueConverter
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		string result = "";
		if (value != null)
		{
			// BitConverter joins the pairs with dashes, so {0x1A, 0x02} gives "1A-02", and
			// removing the dashes gives "1A02".
			result = BitConverter.ToString((byte[])value).Replace("-", string.Empty);
		}
		return result;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		object result;
		if (value != null)
		{
			string text = RegexReplaceText((string)value, "-", "");
			// An odd-length string gets a trailing space so that the last Substring(i, 2) stays in
			// range. The padded pair, such as "0 " from "1A0", is still passed to the parser.
			if (text.Length % 2 == 1)
			{
				text = text + " ";
			}
			try
			{
				List<byte> list = new List<byte>();
				// An empty string produces no chunks and returns an empty array.
				for (int i = 0; i < text.Length; i += 2)
				{
					string s = text.Substring(i, 2);
					list.Add(ToByteValue(s, 16));
				}
				result = list.ToArray();
			}
			catch
			{
				// If any chunk fails to parse, the whole array is discarded and UnsetValue is
				// returned.
				result = DependencyProperty.UnsetValue;
			}
		}
		else
		{
			result = null;
		}
		return result;
	}

	internal static string ToHexString(byte[] bytes)
	{
		return BitConverter.ToString(bytes);
	}

	internal static string ReplaceText(string text, string oldValue, string newValue)
	{
		return text.Replace(oldValue, newValue);
	}

	internal static string RegexReplaceText(string input, string pattern, string replacement)
	{
		return Regex.Replace(input, pattern, replacement);
	}

	internal static int GetLength(string text)
	{
		return text.Length;
	}

	internal static string ConcatenateText(string first, string second)
	{
		return first + second;
	}

	internal static string GetSubstring(string text, int startIndex, int length)
	{
		return text.Substring(startIndex, length);
	}

	internal static byte ToByteValue(string text, int fromBase)
	{
		return System.Convert.ToByte(text, fromBase);
	}
}
