/*
 * Decides whether a control is shown, with the binding parameter giving a group number. Each group
 * lists the values that make the control Visible: groups 1 to 5, 7, 8 and 11 test a PinTypeDef,
 * and groups 9 and 10 test an ADCShowTypeDef. Every other case returns Collapsed, including a null
 * value or parameter, unparsable text, and an unlisted number such as 6. ConvertBack returns
 * UnsetValue.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Interop;
using publicType;

public class PinTypeVisibilityConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		int group = 0;
		PinTypeDef pinTypeDef;
		ADCShowTypeDef showType;
		if (value != null)
		{
			if (parameter != null)
			{
				group = 0;
				// The parameter may be a string or a number, since its text is what gets parsed. A
				// failed parse leaves 0, which matches no group.
				int.TryParse(ParameterToText(parameter), out group);
				if (group == 1)
				{
					pinTypeDef = (PinTypeDef)value;
					if (pinTypeDef == PinTypeDef.OUTPP || pinTypeDef == PinTypeDef.OUTOD)
					{
						return Visibility.Visible;
					}
				}
				else if (group == 2)
				{
					pinTypeDef = (PinTypeDef)value;
					if (pinTypeDef == PinTypeDef.INUP || pinTypeDef == PinTypeDef.INDOWN || pinTypeDef == PinTypeDef.INFL)
					{
						return Visibility.Visible;
					}
				}
				else if (group == 3)
				{
					if ((PinTypeDef)value == PinTypeDef.PWMOUT)
					{
						return Visibility.Visible;
					}
				}
				else if (group == 4)
				{
					if ((PinTypeDef)value == PinTypeDef.DUTYCAPTURE)
					{
						return Visibility.Visible;
					}
				}
				else if (group == 5)
				{
					if ((PinTypeDef)value == PinTypeDef.PULSEOUTCNT)
					{
						return Visibility.Visible;
					}
				}
				else if (group == 7)
				{
					// Group 8 is a subset of group 7. For example, ADCSINGLE gives Visible with
					// parameter 7 and Collapsed with parameter 8.
					pinTypeDef = (PinTypeDef)value;
					if (pinTypeDef == PinTypeDef.ADCSINGLE || pinTypeDef == PinTypeDef.ADCDIFF)
					{
						return Visibility.Visible;
					}
				}
				else if (group == 8)
				{
					if ((PinTypeDef)value == PinTypeDef.ADCDIFF)
					{
						return Visibility.Visible;
					}
				}
				else if (group == 9)
				{
					showType = (ADCShowTypeDef)value;
					if (showType == ADCShowTypeDef.ShowVoltage || showType == ADCShowTypeDef.ShowADExp)
					{
						return Visibility.Visible;
					}
				}
				else if (group == 10)
				{
					if ((ADCShowTypeDef)value == ADCShowTypeDef.ShowADExp)
					{
						return Visibility.Visible;
					}
				}
				else if (group == 11)
				{
					// Group 11 combines all members of groups 2, 4 and 7.
					pinTypeDef = (PinTypeDef)value;
					if (pinTypeDef == PinTypeDef.INUP || pinTypeDef == PinTypeDef.INFL || pinTypeDef == PinTypeDef.INDOWN || pinTypeDef == PinTypeDef.DUTYCAPTURE || pinTypeDef == PinTypeDef.ADCSINGLE || pinTypeDef == PinTypeDef.ADCDIFF)
					{
						return Visibility.Visible;
					}
				}
			}
		}
		return Visibility.Collapsed;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return DependencyProperty.UnsetValue;
	}

	internal static string ParameterToText(object parameter)
	{
		return parameter.ToString();
	}
}
