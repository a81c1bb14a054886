/*
 * Persists a DeviceSettings object under the current user's SOFTWARE registry key: LoadSettings
 * overlays stored entries onto the object, passing each current value as the default so missing
 * entries leave it unchanged, and SaveSettings writes the same ten entries back. Both methods
 * swallow exceptions, so a failure partway through leaves earlier entries read or written and the
 * rest untouched.
 */
using System;
using Microsoft.Win32;
using System.Windows;
using TALTALIX;

public class RegistrySettingsStore
{
	#region 记忆缓存保存

	/// <summary>
	/// 读记忆缓存
	/// </summary>
	public static void LoadSettings(DeviceSettings settingData)
	{
		// Opened read-only; when the key is missing, nothing is loaded.
		RegistryKey rekey = Registry.CurrentUser.OpenSubKey("SOFTWARE");
		if (rekey != null)
		{
			try
			{
				// A stored value that isn't a string makes this cast throw, which skips every
				// later entry.
				settingData.MPPath = (string)rekey.GetValue("MPPath", settingData.MPPath);
				settingData.MPHard = (string)rekey.GetValue("MPHard", settingData.MPHard);
				settingData.SoftVersionNotNotice = (string)rekey.GetValue("SoftVersionNotNotice", settingData.SoftVersionNotNotice);
				settingData.FirmVersionNotNotice = (string)rekey.GetValue("FirmVersionNotNotice", settingData.FirmVersionNotNotice);
				settingData.WinWidth = Convert.ToInt32(rekey.GetValue("WinWidth", settingData.WinWidth));
				settingData.WinHeight = Convert.ToInt32(rekey.GetValue("WinHeight", settingData.WinHeight));
				// Booleans were saved as the text "True" or "False", which Convert.ToBoolean
				// parses back.
				settingData.IsMaxState = Convert.ToBoolean(rekey.GetValue("IsMaxState", settingData.IsMaxState));
				settingData.UT = Convert.ToInt32(rekey.GetValue("UT", settingData.UT));
				// Negative counts reset to 0 before the increment, so every load adds one: stored
				// -5 gives 1, stored 3 gives 4.
				if (settingData.UT < 0)
				{
					settingData.UT = 0;
				}
				settingData.UT++;
				settingData.Refresh1S = Convert.ToBoolean(rekey.GetValue("Refresh1S", settingData.Refresh1S));
				settingData.English = Convert.ToBoolean(rekey.GetValue("English", settingData.English));
			}
			catch (Exception)
			{

			}

			rekey.Close();
		}
	}

	/// <summary>
	/// 写记忆缓存
	/// </summary>
	public static void SaveSettings(DeviceSettings settingData)
	{
		RegistryKey rekey = Registry.CurrentUser.CreateSubKey("SOFTWARE");
		try
		{
			rekey.SetValue("MPPath", settingData.MPPath);
			rekey.SetValue("MPHard", settingData.MPHard);
			rekey.SetValue("SoftVersionNotNotice", settingData.SoftVersionNotNotice);
			rekey.SetValue("FirmVersionNotNotice", settingData.FirmVersionNotNotice);
			// The casts store the sizes as int DWORD values, which Convert.ToInt32 reads back.
			rekey.SetValue("WinWidth", (int)settingData.WinWidth);
			rekey.SetValue("WinHeight", (int)settingData.WinHeight);
			rekey.SetValue("IsMaxState", settingData.IsMaxState);
			rekey.SetValue("UT", settingData.UT);
			rekey.SetValue("Refresh1S", settingData.Refresh1S);
			rekey.SetValue("English", settingData.English);
		}
		catch (Exception)
		{

		}


		rekey.Close();
	}

	#endregion
}
