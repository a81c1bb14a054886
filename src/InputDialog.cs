/// <summary>
/// The prompt of Utilities.ShowPrompt: a title, a message, OK and Cancel.
/// </summary>
public class InputDialog : MessageWindow
{
    public InputDialog(string title, string message) : base(title, message, true)
    {
    }
}
