using System.Drawing;

public class Marker
{
    public string Label = "";
    public bool IsSelected = false;
    public bool IsLocked = false;
    public Color Highlight = Color.White;
    /// <summary>
    /// Key is optional, so a marker stays unlocked unless true is passed.
    /// </summary>
    public Marker(string Text, bool Available, Color Color, bool Key = false)
    {
        Label = Text;
        IsSelected = Available;
        Highlight = Color;
        IsLocked = Key;
    }
}
