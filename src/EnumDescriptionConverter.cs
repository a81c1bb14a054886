/*
 * Shows an enum value as text. A member that carries a Description attribute shows that
 * description after it passes through MainApplication.GetThemeValue, and a member with no
 * attributes shows its name. Non-enum values and failed lookups yield null.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Interop;

public class EnumDescriptionConverter : IValueConverter
{
	private string GetEnumDescription(Enum value)
	{
		// The field is looked up by the value's name, so a combined flags value such as "A, B"
		// finds no field, and the resulting exception makes Convert return null.
		object[] customAttributes = value.GetType().GetField(value.ToString()).GetCustomAttributes(false);
		string result;
		if (customAttributes.Length == 0)
		{
			result = value.ToString();
		}
		else
		{
			// Only the first attribute is read. If it is not a DescriptionAttribute, the cast
			// gives null, the lookup throws, and Convert again returns null.
			result = MainApplication.GetThemeValue((customAttributes[0] as DescriptionAttribute).Description);
		}
		return result;
	}

	object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		object result;
		if (!value.GetType().IsEnum)
		{
			result = null;
		}
		else
		{
			try
			{
				Enum @enum = (Enum)value;
				result = this.GetEnumDescription(@enum);
			}
			catch
			{
				result = null;
			}
		}
		return result;
	}

	object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return string.Empty;
	}

	internal static Type TypeOf(object value)
	{
		return value.GetType();
	}

	internal static string ObjectToText(object value)
	{
		return value.ToString();
	}

	internal static FieldInfo GetFieldInfo(Type type, string name)
	{
		return type.GetField(name);
	}

	internal static object[] GetCustomAttributes(MemberInfo member, bool inherit)
	{
		return member.GetCustomAttributes(inherit);
	}

	internal static string DescriptionText(DescriptionAttribute attribute)
	{
		return attribute.Description;
	}

	internal static bool IsEnumType(Type type)
	{
		return type.IsEnum;
	}
}
