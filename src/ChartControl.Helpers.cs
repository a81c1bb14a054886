/*
 * Fits the chart's scale to its data and supplies the small helpers the rest of the control calls.
 * FitPointsToWidth holds the Items lock while it works out how many samples share a slot or how
 * far apart samples sit, then resets the scroll position and rebuilds the series. FitAxesToData
 * walks each axis and gathers the value range of the visible items assigned to it. It then moves
 * or widens that axis's limits so the data sits inside, clamping every value to plus or minus
 * int.MaxValue. The file also declares the event argument type and the delegates for item, axis
 * and range notifications, plus one-line wrappers over WinForms, GDI+, Math and string calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Threading;

public partial class ChartControl : System.Windows.Forms.Control
{
    /// <summary>
    /// Payload for ItemEventHandler and ItemChangedHandler, carrying the changed item's name, color
    /// and position; the constructor copies its three arguments straight into the public fields.
    /// </summary>
    public class ItemChangedEventArgs : System.EventArgs
    {
        public string ItemName;

        public Color ItemColor;

        public int ItemIndex;
        public ItemChangedEventArgs(string name, Color color, int index)
        {
            this.ItemName = name;
            this.ItemColor = color;
            this.ItemIndex = index;
        }

    }
    /// <summary>
    /// RaiseAxisTooMuch invokes this type of handler, passing AxisStatus.AxisTooMuch as the second
    /// argument.
    /// </summary>
    public delegate void AxisEventHandler(object sender, AxisStatus e);

    public delegate void ItemEventHandler(object sender, ItemChangedEventArgs e);

    /// <summary>
    /// Receives the control itself plus a start and end value as plain ints, rather than an
    /// EventArgs object.
    /// </summary>
    public delegate void RangeChangedHandler(ChartControl sender, int start, int end);

    /// <summary>
    /// Has a single member, so any AxisStatus a handler receives here is AxisTooMuch.
    /// </summary>
    public enum AxisStatus
    {
        AxisTooMuch = 0
    }

    public delegate void ItemChangedHandler(object sender, ItemChangedEventArgs e);

    /// <summary>
    /// Chooses how many items share one slot (groupSize) and how many slots one item spans
    /// (pointSpacing), from sampleCount against plotWidth. grow grows the current group by a tenth
    /// (rounded up) in place of recomputing it.
    /// </summary>
    private void FitPointsToWidth(bool grow = false)
    {
        // Holding the Items lock across the computation and RebuildSeries keeps other code that
        // locks Items from seeing groupSize, pointSpacing and scrollOffset half-updated.
        lock (Items)
        {
            // There are more samples than plotWidth, so samples are merged into groups, each group
            // takes one slot, and spacing is fixed at 1.
            if (sampleCount > plotWidth)
            {
                pointSpacing = 1;
                if (grow)
                {
                    groupSize = (int)Math.Ceiling(groupSize * 1.1);
                }
                else
                {
                    // Example: sampleCount 250 and plotWidth 100 give groupSize 3. A later
                    // call with grow set gives ceil(3.3) = 4, and a group of 1 grows to 2.
                    groupSize = (int)Math.Ceiling((double)sampleCount / (double)plotWidth);
                }
            }
            else if (sampleCount != plotWidth)
            {
                // There are fewer samples than plotWidth, so every sample keeps its own slot and
                // the spare width is spread between them.
                groupSize = 1;
                // Guard: sampleCount of 1 would make the divisor below zero.
                if (plotWidth == 1 || sampleCount == 1L)
                {
                    pointSpacing = 1;
                }
                else
                {
                    // Example: plotWidth 100 and sampleCount 10 give floor(99 / 9) = 11.
                    pointSpacing = (int)Math.Floor((plotWidth - 1d) / (sampleCount - 1L));
                }
            }
            else
            {
                // There is exactly one sample per slot, with no grouping or spreading.
                pointSpacing = 1;
                groupSize = 1;
            }
            // The view goes back to the start because the old offset was measured under the old
            // grouping and spacing.
            scrollOffset = 0L;
            RebuildSeries();
        }
    }

    private void FitAxesToData()
    {
        for (int axis = 0; axis < Axes.Count; axis++)
        {
            // The first matching item overwrites both bounds; the zeros only survive when no item
            // matches, and then the axis is skipped.
            double upper = 0d;
            double lower = 0d;
            bool first = true;
            // Only visible items whose Index equals this axis count. upper ends as the largest
            // MaxValue and lower as the smallest MinValue among them.
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].AxisIndex != axis || !Items[i].IsVisible)
                {
                    continue;
                }
                if (first)
                {
                    upper = Items[i].MaxValue;
                    lower = Items[i].MinValue;
                    first = false;
                }
                else
                {
                    if (upper < Items[i].MaxValue)
                    {
                        upper = Items[i].MaxValue;
                    }
                    if (lower > Items[i].MinValue)
                    {
                        lower = Items[i].MinValue;
                    }
                }
            }
            // No visible item uses this axis, so its limits are left as they are.
            if (first)
            {
                continue;
            }

            // Clamps the data bounds into the int range; if the clamp leaves lower above upper,
            // lower is pulled down to match so dataRange never goes negative. Example: upper 5e9
            // and lower 4e9 both end at int.MaxValue.
            if (upper >= int.MaxValue)
            {
                upper = int.MaxValue;
                if (lower > upper)
                {
                    lower = upper;
                }
            }
            // Applies the same clamp on the negative side, lifting upper when lower is raised
            // above it.
            if (lower <= -int.MaxValue)
            {
                lower = -int.MaxValue;
                if (upper < lower)
                {
                    upper = lower;
                }
            }

            ChartAxis settings = Axes[axis];
            double span = settings.UpperLimit - settings.LowerLimit;
            double dataRange = upper - lower;
            // The data fits in two thirds of the current span, so the span is kept and the window
            // only moves when the data reaches into the top or bottom sixth. Example: limits 0 to
            // 120 with data 90 to 110 give a topMark of 100; upper 110 passes it, so UpperLimit
            // becomes 110 + (120 - 20) / 2 = 160 and LowerLimit 40, centring the data. Data kept
            // between 20 and 100 leaves the limits unchanged.
            if (dataRange <= span * 2d / 3d)
            {
                double topMark = settings.LowerLimit + span * 5d / 6d;
                double bottomMark = settings.LowerLimit + span * 1d / 6d;
                if (upper > topMark)
                {
                    settings.UpperLimit = upper + (span - dataRange) / 2d;
                    if (settings.UpperLimit >= int.MaxValue)
                    {
                        settings.UpperLimit = int.MaxValue;
                    }
                    // Deriving LowerLimit from the clamped UpperLimit keeps the span exact even
                    // when the clamp applied.
                    settings.LowerLimit = settings.UpperLimit - span;
                }
                else if (lower < bottomMark)
                {
                    settings.LowerLimit = lower - (span - dataRange) / 2d;
                    if (settings.LowerLimit <= -int.MaxValue)
                    {
                        settings.LowerLimit = -int.MaxValue;
                    }
                    settings.UpperLimit = settings.LowerLimit + span;
                }
            }
            else
            {
                // The data is too wide for the current span, so the new span is 1.5 times the data
                // range, centred on it. Example: data 0 to 100 gives expanded 150, UpperLimit 125
                // and LowerLimit -25. When upper equals lower, both limits collapse onto that
                // value.
                double expanded = dataRange * 3d / 2d;
                settings.UpperLimit = upper + (expanded - dataRange) / 2d;
                settings.LowerLimit = settings.UpperLimit - expanded;
            }

            // The recentring and widening branches can push a limit outside the int range, so both
            // limits are clamped again, which may shrink the span.
            if (settings.UpperLimit >= int.MaxValue)
            {
                settings.UpperLimit = int.MaxValue;
            }
            if (settings.LowerLimit <= -int.MaxValue)
            {
                settings.LowerLimit = -int.MaxValue;
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        // components is disposed only when disposing is true, meaning an explicit Dispose call
        // rather than finalization; base.Dispose runs in every case.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeLayout()
    {
        // Sets the default 600 by 300 size inside a suspended layout; passing false on resume
        // skips an immediate layout pass.
        SuspendControlLayout(this);
        SetControlSize(this, new Size(600, 300));
        ResumeControlLayout(this, false);
    }

    private void RaiseAxisTooMuch()
    {
        AxisTooMuch.Invoke(this, AxisStatus.AxisTooMuch);
    }

    /// <summary>
    /// This and the following one-line helpers forward directly to the framework member they wrap
    /// and add no checks, so exceptions from the underlying call pass straight through.
    /// </summary>
    internal static Font CreateFont(string familyName, float emSize, GraphicsUnit unit)
    {
        return new Font(familyName, emSize, unit);
    }

    internal static int GetWidth(Control control)
    {
        return control.Width;
    }

    internal static Point GetMouseLocation(MouseEventArgs e)
    {
        return e.Location;
    }

    internal int GetHeight(Control control)
    {
        return control.Height;
    }

    internal static bool FocusControl(Control control)
    {
        return control.Focus();
    }

    internal static MouseButtons GetMouseButton(MouseEventArgs e)
    {
        return e.Button;
    }

    internal static Keys GetModifierKeys()
    {
        return Control.ModifierKeys;
    }

    internal static int GetWheelDelta(MouseEventArgs e)
    {
        return e.Delta;
    }

    internal double RoundValue(double value)
    {
        return Math.Round(value);
    }

    internal static Keys GetKeyData(KeyEventArgs e)
    {
        return e.KeyData;
    }

    internal static void SetKeyHandled(KeyEventArgs e, bool handled)
    {
        e.Handled = handled;
    }

    internal static Graphics GetGraphics(PaintEventArgs e)
    {
        return e.Graphics;
    }

    /// <summary>
    /// The thread is only created here and does not run until StartThread is called on it.
    /// </summary>
    internal static Thread CreateThread(ThreadStart start)
    {
        return new Thread(start);
    }

    internal static void StartThread(Thread thread)
    {
        thread.Start();
    }

    internal System.Text.Encoding GetDefaultEncoding()
    {
        return System.Text.Encoding.Default;
    }

    internal byte[] EncodeString(System.Text.Encoding encoding, string text)
    {
        return encoding.GetBytes(text);
    }

    internal Font GetControlFont(Control control)
    {
        return control.Font;
    }

    internal int GetFontHeight(Font font)
    {
        return font.Height;
    }

    internal double CeilingValue(double value)
    {
        return Math.Ceiling(value);
    }

    /// <summary>
    /// Math.Abs throws OverflowException for long.MinValue, whose positive counterpart does not fit
    /// in a long.
    /// </summary>
    internal long AbsoluteLong(long value)
    {
        return Math.Abs(value);
    }

    /// <summary>
    /// The + operator treats null arguments as empty strings, so a null part does not throw.
    /// </summary>
    internal string ConcatFour(string first, string second, string third, string fourth)
    {
        return first + second + third + fourth;
    }

    internal string ConcatTwo(string first, string second)
    {
        return first + second;
    }

    internal string ConcatArray(string[] values)
    {
        return string.Concat(values);
    }

    internal float GetFontSize(Font font)
    {
        return font.Size;
    }

    internal Pen CreatePen(Color color, float width)
    {
        return new Pen(color, width);
    }

    internal void DrawLineSegment(Graphics graphics, Pen pen, Point start, Point end)
    {
        graphics.DrawLine(pen, start, end);
    }

    internal SolidBrush CreateSolidBrush(Color color)
    {
        return new SolidBrush(color);
    }

    internal void FillRectangleArea(Graphics graphics, Brush brush, Rectangle rectangle)
    {
        graphics.FillRectangle(brush, rectangle);
    }

    internal void DrawStringAt(Graphics graphics, string text, Font font, Brush brush, PointF location)
    {
        graphics.DrawString(text, font, brush, location);
    }

    internal void FillPolygonShape(Graphics graphics, Brush brush, PointF[] points)
    {
        graphics.FillPolygon(brush, points);
    }

    internal static double FloorValue(double value)
    {
        return Math.Floor(value);
    }

    internal static double AbsoluteDouble(double value)
    {
        return Math.Abs(value);
    }

    internal static int GetStringLength(string text)
    {
        return text.Length;
    }

    internal static int MaxInt(int first, int second)
    {
        return Math.Max(first, second);
    }

    internal static double PowerValue(double x, double y)
    {
        return Math.Pow(x, y);
    }

    internal static void InvalidateControl(Control control)
    {
        control.Invalidate();
    }

    internal static bool IsFontBold(Font font)
    {
        return font.Bold;
    }

    internal static Color GetBackColor(Control control)
    {
        return control.BackColor;
    }

    internal static Pen CreatePenFromColor(Color color)
    {
        return new Pen(color);
    }

    /// <summary>
    /// As with the long version, int.MinValue makes Math.Abs throw OverflowException.
    /// </summary>
    internal static int AbsoluteInt(int value)
    {
        return Math.Abs(value);
    }

    internal static void DrawLineCoords(Graphics graphics, Pen pen, int x1, int y1, int x2, int y2)
    {
        graphics.DrawLine(pen, x1, y1, x2, y2);
    }

    /// <summary>
    /// Graphics.DrawLines needs at least two points in the array.
    /// </summary>
    internal static void DrawPolyline(Graphics graphics, Pen pen, Point[] points)
    {
        graphics.DrawLines(pen, points);
    }

    /// <summary>
    /// Text already at least totalWidth long comes back unchanged.
    /// </summary>
    internal static string PadLeftString(string text, int totalWidth, char paddingChar)
    {
        return text.PadLeft(totalWidth, paddingChar);
    }

    internal static StringFormat GetTypographicFormat()
    {
        return StringFormat.GenericTypographic;
    }

    internal static void DrawStringWithFormat(Graphics graphics, string text, Font font, Brush brush, PointF location, StringFormat format)
    {
        graphics.DrawString(text, font, brush, location, format);
    }

    internal static FontFamily GetFontFamily(Font font)
    {
        return font.FontFamily;
    }

    internal static Font CreateFontFromFamily(FontFamily family, float emSize, FontStyle style, GraphicsUnit unit)
    {
        return new Font(family, emSize, style, unit);
    }

    /// <summary>
    /// Changes the brush in place, so every later fill with this same brush uses the new color.
    /// </summary>
    internal static void SetBrushColor(SolidBrush brush, Color color)
    {
        brush.Color = color;
    }

    internal static string ReplaceText(string text, string oldValue, string newValue)
    {
        return text.Replace(oldValue, newValue);
    }

    /// <summary>
    /// String == compares by ordinal value; two nulls compare equal, while null and a string do
    /// not.
    /// </summary>
    internal static bool AreStringsEqual(string first, string second)
    {
        return first == second;
    }

    /// <summary>
    /// Enumerable.Max throws InvalidOperationException on an empty sequence, and Min below does the
    /// same.
    /// </summary>
    internal static double MaxOfValues(IEnumerable<double> values)
    {
        return Enumerable.Max<double>(values);
    }

    internal static double MinOfValues(IEnumerable<double> values)
    {
        return Enumerable.Min<double>(values);
    }

    /// <summary>
    /// Math.Log returns NaN for negative values and negative infinity for zero with a base greater
    /// than one.
    /// </summary>
    internal static double LogarithmOf(double value, double newBase)
    {
        return Math.Log(value, newBase);
    }

    internal static void SuspendControlLayout(Control control)
    {
        control.SuspendLayout();
    }

    internal static void SetControlSize(Control control, Size size)
    {
        control.Size = size;
    }

    internal static void ResumeControlLayout(Control control, bool performLayout)
    {
        control.ResumeLayout(performLayout);
    }

    /// <summary>
    /// The handler receives only the sender, with no event data.
    /// </summary>
    public delegate void NotifyHandler(object sender);
}
