using System.Windows;

/// <summary>
/// A title, a message and OK; Cancel is shown only when showCancel is true.
/// </summary>
public partial class MessageWindow : Window
{
    private readonly bool showCancel;

    public MessageWindow(string title, string message, bool showCancel)
    {
        InitializeComponent();
        this.showCancel = showCancel;
        Title = title;
        MessageText.Text = message;
        CancelButton.Visibility = showCancel ? Visibility.Visible : Visibility.Collapsed;
    }

    private void BtnYes_Click(object sender, RoutedEventArgs e)
    {
        // Callers that ask for Cancel show the window with ShowDialog and read the result; a plain
        // notice (Utilities.ShowNotice) is modeless, where WPF refuses a DialogResult.
        if (showCancel)
        {
            this.DialogResult = true;
        }
        this.Close();
    }

    private void BtnNo_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }
}
