/*
 * A WPF application class that switches between theme resource dictionaries already merged into
 * the application and saves the chosen theme. ApplyTheme finds the merged dictionary whose source
 * is the theme name plus "Style.xaml" and moves it to the end of the list. It then writes the name
 * to the "myTheme" app setting and raises ThemeChanged. GetThemeValue reads from the dictionary
 * ApplyTheme stored in CurrentTheme.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

public partial class MainApplication : Application
{
    /// <summary>
    /// Reassigned on every ApplyTheme call, so a theme name with no match sets this to null.
    /// </summary>
    public static ResourceDictionary CurrentTheme;

    public static event ThemeChangedHandler ThemeChanged;

    public MainApplication()
    {
        AssemblyResolver.Register();
        StartupUri = new Uri(Module.er<string>(-827997814), UriKind.Relative);
    }

    private void ClearTextBoxFocus_MouseDown(object sender, MouseButtonEventArgs e)
    {
        TextBox textBox = Keyboard.FocusedElement as TextBox;
        if (textBox != null)
        {
            // Clears the logical focus in the TextBox's focus scope first, then keyboard focus.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(textBox), null);
            Keyboard.ClearFocus();
        }
    }

    public static bool ApplyTheme(string theme)
    {
        bool applied = false;
        string sourceUri = theme + "Style.xaml";
        // The comparison uses the exact original source string, so "Dark" matches only
        // "DarkStyle.xaml".
        CurrentTheme = Application.Current.Resources.MergedDictionaries
            .FirstOrDefault(x => x.Source.OriginalString.Equals(sourceUri));
        if (CurrentTheme != null)
        {
            // Removing and re-adding puts the dictionary last, where its keys override earlier
            // merged dictionaries.
            Application.Current.Resources.MergedDictionaries.Remove(CurrentTheme);
            Application.Current.Resources.MergedDictionaries.Add(CurrentTheme);

            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            KeyValueConfigurationElement setting = config.AppSettings.Settings["myTheme"];
            if (setting == null)
            {
                config.AppSettings.Settings.Add("myTheme", theme);
            }
            else
            {
                setting.Value = theme;
            }
            config.Save(ConfigurationSaveMode.Modified);
            // Makes later appSettings reads return the value just saved instead of a cached one.
            ConfigurationManager.RefreshSection("appSettings");

            applied = true;
            if (ThemeChanged != null)
            {
                ThemeChanged();
            }
        }
        return applied;
    }

    public static string GetThemeValue(string key)
    {
        string value = string.Empty;
        if (CurrentTheme != null)
        {
            // A key that is not found yields a default entry whose Value is null, so an empty
            // string is returned.
            DictionaryEntry entry = CurrentTheme.Cast<DictionaryEntry>()
                .FirstOrDefault(x => x.Key.ToString() == key);
            if (entry.Value != null)
            {
                value = entry.Value.ToString();
            }
        }
        return value;
    }

    public delegate void ThemeChangedHandler();
}
