/*
 * Dialog that shows a number as editable text and, on OK, parses it into ParsedValue, closing with
 * a true result only when parsing succeeds.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

public partial class NumberInputDialog : Window
{
    /// <summary>
    /// The caller reads this after ShowDialog returns true; it holds 0 to 65535, so text such as
    /// 70000 or -1 is rejected and the dialog stays open.
    /// </summary>
    public ushort ParsedValue;

    public NumberInputDialog(int value)
    {
        InitializeComponent();
        inputBox.Text = value.ToString();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnOkClick(object sender, RoutedEventArgs e)
    {
        if (!ushort.TryParse(inputBox.Text, out ParsedValue))
        {
            Utilities.ConfirmAction(MainApplication.GetThemeValue(Module.eq<string>(-1218479758)), MainApplication.GetThemeValue(Module.eq<string>(2128409035)), this);
            return;
        }
        DialogResult = true;
        Close();
    }

    private void OnCancelClick(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void OnClosed(object sender, EventArgs e)
    {
        // Reactivates the owner so focus goes back to it once this dialog has closed.
        Window owner = base.Owner;
        if (owner != null)
        {
            owner.Activate();
        }
    }
}
