using System.Windows;

/// <summary>
/// The expression editor's help: the variable X and the operators and functions NCalc accepts.
/// </summary>
public partial class ExpressionHelpWindow : Window
{
    public ExpressionHelpWindow()
    {
        InitializeComponent();
    }
}
