/*
 * Modal dialog that collects one line of text, starting from the theme value "db"; Yes copies the
 * box into EnteredText and returns DialogResult true, otherwise EnteredText keeps its initial
 * value.
 */
using System;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// TextEntryWindow.xaml 的交互逻辑
/// </summary>
public partial class TextEntryWindow : Window
{
    public string EnteredText = MainApplication.GetThemeValue("db");
    public TextEntryWindow()
    {
        InitializeComponent();
        InputTextBox.Text = EnteredText;
    }

    private void BtnYes_Click(object sender, RoutedEventArgs e)
    {
        EnteredText = InputTextBox.Text;
        this.DialogResult = true;
        this.Close();
    }

    private void BtnNo_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }

    private void Window_Closed(object sender, EventArgs e)
    {
        Window parent = this.Owner;
        if (parent != null) parent.Activate();
    }
}
