using System.Drawing;

public class HoverRow
{
    public string Label = "";
    public bool ShowSwatch = false;
    public bool IsNearPointer = false;
    public Color SwatchColor = Color.White;
    /// <summary>
    /// isNearPointer is optional, so a row is not marked near the pointer unless true is passed.
    /// </summary>
    public HoverRow(string label, bool showSwatch, Color color, bool isNearPointer = false)
    {
        Label = label;
        ShowSwatch = showSwatch;
        SwatchColor = color;
        IsNearPointer = isNearPointer;
    }
}
