/*
 * Provides helpers for a WPF application: hex text to and from bytes, byte array comparison,
 * version string comparison, numeric type checks and owned message or input dialogs. The public
 * methods reach the framework through small internal wrappers such as RegexReplace, ParseByte and
 * ShowDialog, which pass their arguments through unchanged. FromHexString and NormalizeHexString
 * do the same cleanup, so text from NormalizeHexString parses to the same bytes. All dialog
 * helpers choose an owner the same way: an explicit owner if given, otherwise the application's
 * main window once it has loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

internal static class Utilities
{
    public static bool IsActive;

    /// <summary>
    /// Writes each byte with {0:X} and puts one space between bytes but none at the end: {0x1F,
    /// 0x20} gives "1F 20". Null input gives an empty string, not null.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string ToHexString(byte[] bytes)
    {
        int _j = 0;
        string _num = "";
        string _ret = "";
        if (bytes != null)
        {
            _j = 0;
            for (; _j < bytes.Length; _j++)
            {
                _num = (string.Format("{0:X}", bytes[_j]));
                _ret += _num;
                
                if (_j >= bytes.Length - 1)
                {
                    break;
                }
                _ret += " ";
            }
        }
        return _ret;
    }

    /// <summary>
    /// Returns null for null input or when parsing fails, and an empty array when no hex digits
    /// remain.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static byte[] FromHexString(string hex)
    {
        string _retVal;
        int _startIndex = 0;
        string _byteStr;
        byte[] temp = null;

        if (hex != null)
        {
            // Whitespace is removed first and then every other non-hex character, so "12 zz 3"
            // becomes "123".
            _retVal = RegexReplace(hex, "\\s", "");
            _retVal = RegexReplaceInstance(CreateRegex("([^0-9a-fA-F]+)"), _retVal, "");
            // An odd digit count is padded on the right: "123" becomes "1230" and parses to {0x12,
            // 0x30}.
            if (GetLength(_retVal) % 2 == 1)
            {
                _retVal = Concat(_retVal, "0");
            }

            try
            {
                var result = new List<byte>();
                for (_startIndex = 0; _startIndex < GetLength(_retVal); _startIndex += 2)
                {
                    _byteStr = Substring(_retVal, _startIndex, 2);
                    // Each two-character slice is parsed as one base-16 byte. Any exception turns
                    // the whole result into null.
                    result.Add(ParseByte(_byteStr, 16));
                }
                temp = result.ToArray();
            }
            catch
            {
                temp = null;
            }

            return temp;
        }

        return null;
    }

    /// <summary>
    /// Keeps the letter case and does no parsing: " ab c" gives "abc0", and null gives null.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string NormalizeHexString(string hex)
    {
        string _retVal;
        if (hex != null)
        {
            _retVal = RegexReplace(hex, "\\s", "");
            _retVal = RegexReplaceInstance(CreateRegex("([^0-9a-fA-F]+)"), _retVal, "");
            if (GetLength(_retVal) % 2 == 1)
            {
                _retVal = Concat(_retVal, "0");
            }
        }
        else
        {
            return null;
        }

        return _retVal;
    }

    /// <summary>
    /// Compares lengths first, then byte by byte, and returns at the first difference. Two empty
    /// arrays are equal, and a null argument throws on Length.
    /// </summary>
    public static bool ArraysEqual(byte[] first, byte[] second)
    {
        int _i = 0;

        if (first.Length == second.Length)
        {
            _i = 0;
            for (;_i < first.Length;_i++)
            {
                if (first[_i] != second[_i])
                {
                    return false;
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns true only when newVersion is not empty and either currentVersion is empty or the new
    /// version parses as greater. Null strings do not count as empty: they pass both checks and
    /// reach Regex.Match, which throws outside the try.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool IsNewerVersion(string currentVersion, string newVersion)
    {
        if (!StringEquals(newVersion, ""))
        {
            if (StringEquals(currentVersion, ""))
            {
                return true;
            }

            // The first dotted version in each string is compared: "V1.2.3 beta" gives 1.2.3.
            Regex versionRegex = CreateRegex("([0-9]+(\\.[0-9]+)+)");
            string _curVer = GetCaptureValue(RegexMatch(versionRegex, currentVersion));
            string _newVer = GetCaptureValue(RegexMatch(versionRegex, newVersion));
            // Text with no dotted number gives an empty match, and new Version("") throws. The
            // catch turns that into false, as it does for a component too large for Int32.
            try
            {
                Version parsedCurrent = ParseVersion(_curVer);

                // Version compares each part as a number, so 1.10 is greater than 1.2. A missing
                // part counts as lower, so 1.2.0 is greater than 1.2.
                if (IsGreaterThan(ParseVersion(_newVer), parsedCurrent))
                {
                    return true;
                }
            }
            catch { }
        }

        return false;
    }

    /// <summary>
    /// Shows a modal MessageWindow and returns true only when ShowDialog returns true; false or
    /// null give false. Without an owner, it reads IsLoaded on Application.Current.MainWindow
    /// directly, so that window must exist.
    /// </summary>
    public static bool ConfirmAction(string title, string message, Window owner = null)
    {
        bool? _dialogResult;
        MessageWindow _dialog = new MessageWindow(title, message, true);

        if (owner != null)
        {
            SetOwner(_dialog, owner);
        }
        else if (IsLoaded(GetMainWindow(GetCurrentApplication())))
        {
            SetOwner(_dialog, GetMainWindow(GetCurrentApplication()));
        }
        
        _dialogResult = ShowDialog(_dialog);

        if (_dialogResult.GetValueOrDefault() == true & _dialogResult != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Shows the window modelessly with Show and returns at once, without waiting for the user.
    /// </summary>
    public static void ShowNotice(string title, string message, Window owner = null)
    {
        MessageWindow _dialog = new MessageWindow(title, message, false);

        if (owner != null)
        {
            SetOwner(_dialog, owner);
        }
        else if (IsLoaded(GetMainWindow(GetCurrentApplication())))
        {
            SetOwner(_dialog, GetMainWindow(GetCurrentApplication()));
        }
        ShowWindow(_dialog);
    }

    /// <summary>
    /// Chooses the owner and maps the result the same way as ConfirmAction, but with an
    /// InputDialog. Only the bool is returned, not the entered text.
    /// </summary>
    public static bool ShowPrompt(string title, string message, Window owner = null)
    {
        bool? _dialogResult;
        InputDialog _dialog = new InputDialog(title, message);

        if (owner != null)
        {
            SetOwner(_dialog, owner);
        }
        else if (IsLoaded(GetMainWindow(GetCurrentApplication())))
        {
            SetOwner(_dialog, GetMainWindow(GetCurrentApplication()));
        }

        _dialogResult = ShowDialog(_dialog);

        if (_dialogResult.GetValueOrDefault() == true & _dialogResult != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True only for the eleven built-in numeric types when boxed. Null, char and bool give false.
    /// </summary>
    public static bool IsNumericType(object value)
    {
        if (value is sbyte || value is byte || value is short || value is ushort ||
            value is int || value is uint || value is long || value is ulong || value is float ||
            value is double || value is decimal)
        {
            return true;
        }
        
        return false;  
    }

    internal static string Concat(string first, string second)
    {
        return first + second;
    }

    internal static string RegexReplace(string input, string pattern, string replacement)
    {
        return Regex.Replace(input, pattern, replacement);
    }

    internal static Regex CreateRegex(string pattern)
    {
        return new Regex(pattern);
    }

    internal static string RegexReplaceInstance(Regex regex, string input, string replacement)
    {
        return regex.Replace(input, replacement);
    }

    internal static int GetLength(string value)
    {
        return value.Length;
    }

    internal static string Substring(string value, int startIndex, int length)
    {
        return value.Substring(startIndex, length);
    }

    /// <summary>
    /// Convert.ToByte with base 16 throws on an invalid digit, and FromHexString catches that.
    /// </summary>
    internal static byte ParseByte(string value, int fromBase)
    {
        return Convert.ToByte(value, fromBase);
    }

    internal static bool StringEquals(string first, string second)
    {
        return first == second;
    }

    internal static Match RegexMatch(Regex regex, string input)
    {
        return regex.Match(input);
    }

    internal static string GetCaptureValue(Capture capture)
    {
        return capture.Value;
    }

    /// <summary>
    /// new Version needs two to four numeric parts and throws otherwise; IsNewerVersion catches the
    /// exception.
    /// </summary>
    internal static Version ParseVersion(string version)
    {
        return new Version(version);
    }

    internal static bool IsGreaterThan(Version first, Version second)
    {
        return (first > second);
    }

    internal static void SetOwner(Window window, Window owner)
    {
        window.Owner = owner;
    }

    internal static Application GetCurrentApplication()
    {
        return Application.Current;
    }

    internal static Window GetMainWindow(Application application)
    {
        return application.MainWindow;
    }

    internal static bool IsLoaded(FrameworkElement element)
    {
        return element.IsLoaded;
    }

    internal static bool? ShowDialog(Window window)
    {
        return window.ShowDialog();
    }

    internal static void ShowWindow(Window window)
    {
        window.Show();
    }
}
