using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;

/// <summary>
/// Builds the text for one analog reading from five bound values: raw count, decimals, show type,
/// formula and pin type.
/// </summary>
public class AdcDisplayConverter : IMultiValueConverter
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value == null)
		{
			return Module.eo<string>(650023481);
		}
		// A wrong slot count or any unset binding returns the fallback text instead of throwing.
		if (value.Length != 5)
		{
			return Module.er<string>(-1409777585);
		}
		if (value[0] == DependencyProperty.UnsetValue)
		{
			return Module.er<string>(-1409777585);
		}
		if (value[1] == DependencyProperty.UnsetValue)
		{
			return Module.er<string>(-1409777585);
		}
		if (value[2] == DependencyProperty.UnsetValue)
		{
			return Module.er<string>(-1409777585);
		}
		if (value[3] == DependencyProperty.UnsetValue)
		{
			return Module.er<string>(-1409777585);
		}
		if (value[4] == DependencyProperty.UnsetValue)
		{
			return Module.er<string>(-1409777585);
		}
		double count;
		byte decimals;
		publicType.ADCShowTypeDef showType;
		string formula;
		publicType.PinTypeDef pinTypeDef;
		// Unboxing needs exact types, so a boxed int in slot 0 or slot 1 fails the cast and yields
		// the error text.
		try
		{
			count = (double)value[0];
			decimals = (byte)value[1];
			showType = (publicType.ADCShowTypeDef)value[2];
			formula = (string)value[3];
			pinTypeDef = (publicType.PinTypeDef)value[4];
		}
		catch
		{
			return Module.eq<string>(197665951);
		}
		double shown = count;
		bool roundResult = true;
		// Other pin types, and a null or empty formula, leave shown as the raw count.
		if (showType == publicType.ADCShowTypeDef.ShowVoltage)
		{
			if (pinTypeDef == publicType.PinTypeDef.ADCSINGLE)
			{
				// The 12-bit full scale of 4095 counts maps to
				// UsbDeviceHelper.adcReferenceVoltage, so 2047.5 counts gives half of it.
				shown = count * UsbDeviceHelper.adcReferenceVoltage / 4095.0;
			}
			else if (pinTypeDef == publicType.PinTypeDef.ADCDIFF)
			{
				// The midpoint 2047 reads as 0, 0 gives the negative of
				// UsbDeviceHelper.adcReferenceVoltage and 4094 the positive.
				shown = (count - 2047.0) * UsbDeviceHelper.adcReferenceVoltage / 2047.0;
			}
		}
		else if (showType == publicType.ADCShowTypeDef.ShowADExp && formula != null && StringsDiffer(formula, ""))
		{
			// An exception here leaves the raw count in shown, and it is still rounded.
			try
			{
				NCalc.Expression expression = CreateExpression(formula, NCalc.EvaluateOptions.IgnoreCase);
				GetExpressionParameters(expression)[Module.er<string>(56846332)] = count;
				// A syntax error or a non-numeric result shows the raw count without rounding.
				if (ExpressionHasErrors(expression))
				{
					roundResult = false;
				}
				else
				{
					object evaluated = EvaluateExpression(expression);
					if (!Utilities.IsNumericType(evaluated))
					{
						roundResult = false;
					}
					else
					{
						shown = ToDoubleValue(evaluated);
						// A division by zero and similar results are shown as 0.
						if (double.IsNaN(shown) || double.IsInfinity(shown))
						{
							shown = 0.0;
						}
					}
				}
			}
			catch
			{
			}
		}
		if (roundResult)
		{
			// Math.Round only accepts 0 to 15 digits, so a larger decimals value throws here.
			shown = RoundValue(shown, decimals);
		}
		// The zero show type prints full precision. Other show types build a format string from
		// the Module.en prefix and decimals.
		return (showType == default(publicType.ADCShowTypeDef)) ? shown.ToString() : shown.ToString(ConcatenateText(Module.en<string>(1523860131), decimals.ToString()));
	}

	/// <summary>
	/// This converter is display only, so nothing is pushed back to the bound sources.
	/// </summary>
	public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
	{
		return new object[]
		{
			Binding.DoNothing,
			Binding.DoNothing
		};
	}

	internal static bool StringsDiffer(string first, string second)
	{
		return first != second;
	}

	internal static NCalc.Expression CreateExpression(string text, NCalc.EvaluateOptions options)
	{
		return new NCalc.Expression(text, options);
	}

	internal static Dictionary<string, object> GetExpressionParameters(NCalc.Expression expression)
	{
		return expression.Parameters;
	}

	internal static bool ExpressionHasErrors(NCalc.Expression expression)
	{
		return expression.HasErrors();
	}

	internal static object EvaluateExpression(NCalc.Expression expression)
	{
		return expression.Evaluate();
	}

	internal static double ToDoubleValue(object value)
	{
		return System.Convert.ToDouble(value);
	}

	internal static double RoundValue(double value, int digits)
	{
		return Math.Round(value, digits);
	}

	internal static string ConcatenateText(string first, string second)
	{
		return first + second;
	}
}
