/*
 * Passes a non-empty string through unchanged and turns null, empty or non-string values into a
 * fixed placeholder text from Module.ep; converting back leaves the source untouched.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;

public class EmptyTextConverter : IValueConverter
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		string text = value as string;
		return (!IsNullOrEmptyText(text)) ? ((object)text) : Module.ep<string>(-930471911);
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return Binding.DoNothing;
	}

	internal static bool IsNullOrEmptyText(string text)
	{
		return string.IsNullOrEmpty(text);
	}
}
