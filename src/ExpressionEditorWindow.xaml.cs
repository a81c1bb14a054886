/*
 * Lets the user edit the expression of an IOPIN object in a dialog. On OK, Checkalpa validates the
 * text by trial-evaluating it with NCalc. A failure shows a MessageWindow and keeps the dialog
 * open, while success writes the text to IOContent and closes with DialogResult true.
 */
using NCalc;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

/// <summary>
/// ExpressionEditorWindow.xaml 的交互逻辑
/// </summary>
public partial class ExpressionEditorWindow : Window
{
    public enum ValidationResult
    {
        Success,
        ErrNull,
        ErrWithOutX,
        ErrHasError
    }

    publicType.IOPIN IOContent;
    ExpressionHelpWindow dialog;
    public ExpressionEditorWindow(publicType.IOPIN ioin)
    {
        InitializeComponent();
        IOContent = ioin;
        ExpressionBox.Text = ioin.Expression;
    }
    private ValidationResult Checkalpa(string input)
    {
        // Strips every match of the pattern "jk"; if nothing is left, including for empty input,
        // the text counts as empty.
        if (Regex.Replace(input, "jk", "") == "") return ValidationResult.ErrNull;
        // This check is case-sensitive, so a lowercase x gives ErrWithOutX even though NCalc
        // ignores case.
        if (!input.Contains("X")) return ValidationResult.ErrWithOutX;

        try
        {
            NCalc.Expression e = new NCalc.Expression(input, EvaluateOptions.IgnoreCase);
            // X is bound to 1 only as a trial value; a non-numeric result such as a bool or
            // string, or any parse or evaluation exception, yields ErrHasError.
            e.Parameters["X"] = 1;
            if (e.HasErrors() || !IsNumeric(e.Evaluate()))
                return ValidationResult.ErrHasError;
        }
        catch (Exception) { return ValidationResult.ErrHasError; }
        return ValidationResult.Success;
    }

    /// <summary>
    /// True only for boxed built-in numeric types; null, bool and string give false.
    /// </summary>
    public static bool IsNumeric(object value)
    {
        return value is sbyte
            || value is byte
            || value is short
            || value is ushort
            || value is int
            || value is uint
            || value is long
            || value is ulong
            || value is float
            || value is double
            || value is decimal;
    }

    private void btnOk_Click(object sender, RoutedEventArgs e)
    {
        ValidationResult chk = Checkalpa(ExpressionBox.Text);
        // The box is cleared and control falls through, so the empty text is saved and the dialog
        // closes as accepted.
        if (chk == ValidationResult.ErrNull)
        {
            ExpressionBox.Text = "";
        }
        else if (chk == ValidationResult.ErrWithOutX)
        {
            showalpaError(MainApplication.GetThemeValue("eg"), MainApplication.GetThemeValue("ErrWithOutXPrefix") + ExpressionBox.Text + MainApplication.GetThemeValue("lt"));
            return;
        }
        else if (chk == ValidationResult.ErrHasError)
        {
            showalpaError(MainApplication.GetThemeValue("eg"), MainApplication.GetThemeValue("ErrHasErrorPrefix") + ExpressionBox.Text + MainApplication.GetThemeValue("ut"));
            return;
        }
        IOContent.Expression = ExpressionBox.Text;
        this.DialogResult = true;
        this.Close();
    }

    private void BtnNo_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }

    private bool showalpaError(string title, string message)
    {
        MessageWindow messageWindow = new MessageWindow(title, message, true);
        messageWindow.Owner = this;
        // True only when the message window closes with DialogResult true.
        bool? dr = messageWindow.ShowDialog();
        if (dr == true)
        {
            return true;
        }
        return false;
    }

    private void btnAlpaPaste_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        if (e.Command == ApplicationCommands.Paste)
        {
            string s = Clipboard.GetText();
            // The substitutions run in this order; the result goes back on the clipboard unless it
            // matches "qf", in which case the event is marked handled and the clipboard is left as
            // it was.
            s = s.Replace("jk", "");
            s = s.Replace("lu", "nl");
            s = s.Replace("ol", "pu");
            Regex regex = new Regex("qf");
            if (regex.IsMatch(s))
            {
                e.Handled = true;
            }
            else
            {
                Clipboard.SetDataObject(s);
            }
        }
    }

    private void tbAlpa_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return)
        {
            // Return removes keyboard focus from the box.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope((TextBox)sender), null);
            Keyboard.ClearFocus();
        }
    }

    private void Window_Closed(object sender, EventArgs e)
    {
        Window parent = this.Owner;
        if (parent != null) parent.Activate();
    }

    private void btnHelp_Click(object sender, RoutedEventArgs e)
    {
        bool found = false;
        // An open help window is restored and activated, whoever owns it; a new modeless one owned
        // by this editor is created only when none exists.
        foreach (Window win in Application.Current.Windows)
        {
            if (win.GetType() == typeof(ExpressionHelpWindow))
            {
                win.WindowState = WindowState.Normal;
                found = true;
                win.Activate();
                break;
            }
        }
        if (!found)
        {
            dialog = new ExpressionHelpWindow();
            dialog.Owner = this;
            dialog.Show();
        }
    }
}
