/*
 * Observable wrapper for a WinUSBNet device info whose display name is built whenever Info is set.
 * The Info setter stores the value through SetProperty and runs a regex over the device path. It
 * then takes four characters from the match, uppercases them, and joins them with BcdDevice to
 * form Name.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
public class UsbDeviceEntry : ObservableObject
{
	public string Name
	{
		get
		{
			return name;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			NotifyPropertyExtensions.SetProperty(this, ref name, value, GetRaisePropertyChanged(), Module.en<string>(-1984389174));
		}
	}

	public UsbDeviceEntry()
	{
	}

	public MadWizard.WinUSBNet.USBDeviceInfo Info
	{
		get
		{
			return this.info;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			NotifyPropertyExtensions.SetProperty(this, ref this.info, value, GetRaisePropertyChanged(), Module.er<string>(1690545014));
			// A null value throws on reading DevicePath; with no regex match the capture is empty,
			// and the Substring below then throws.
			string text = GetCaptureValue(MatchText(CreateRegex(Module.eo<string>(2051203398), RegexOptions.Singleline), GetDevicePath(value)));
			// Takes 4 characters starting 8 from the end, so the match needs at least 8
			// characters. A 12-character match "0123abcd5678" starts at index 4 and gives "abcd",
			// which becomes "ABCD".
			text = ToUpperText(GetSubstring(text, GetLength(text) - 8, 4));
			// Info already returns the value stored above, and BcdDevice is written in decimal by
			// int.ToString.
			this.Name = JoinParts(Module.ep<string>(-2117005394), text, Module.ep<string>(-905941878), GetBcdDevice(this.Info).ToString());
		}
	}

	private MadWizard.WinUSBNet.USBDeviceInfo info;

	private string name = "";

	internal static Regex CreateRegex(string pattern, RegexOptions options)
	{
		return new Regex(pattern, options);
	}

	internal static string GetDevicePath(MadWizard.WinUSBNet.USBDeviceInfo device)
	{
		return device.DevicePath;
	}

	internal static Match MatchText(Regex regex, string text)
	{
		return regex.Match(text);
	}

	internal static string GetCaptureValue(Capture capture)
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

	internal static int GetBcdDevice(MadWizard.WinUSBNet.USBDeviceInfo device)
	{
		return device.BcdDevice;
	}

	internal static string JoinParts(string first, string second, string third, string fourth)
	{
		return first + second + third + fourth;
	}
}
