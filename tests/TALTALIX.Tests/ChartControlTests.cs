/*
 * Feeds a ChartControl, set up like the main window's charts, with readings and with mouse, key
 * and paint events, then checks the stored samples, the plotted points, the axis limits, the
 * reported frame range and the drawn pixels. TestChart exposes the protected margins and event
 * handlers, so a test can aim the pointer at a chosen row, at the time strip below the plot or at
 * the ruler. NewChart fixes the colours and options once, so the pixel checks can look for red,
 * blue and the ruler colour. Rows and Labels build equal-length data: one list per series and one
 * label per reading.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// The chart as MainWindow sets it up (InitCharts), fed and handled as the window and the user do.
/// </summary>
public class ChartControlTests
{
    private class TestChart : ChartControl
    {
        public int Left0 => leftMargin;
        public int PlotTop => topMargin;
        public int PlotBottom => Height - bottomMargin;
        /// <summary>
        /// Splits the plot height left after both margins and an 8-pixel gap between rows evenly
        /// over the axes, matching the layout the tests aim at; with two axes the second row starts
        /// RowHeight + 8 below PlotTop.
        /// </summary>
        public int RowHeight => (Height - topMargin - bottomMargin - (Axes.Count - 1) * 8) / Axes.Count;

        /// <summary>
        /// Calls the protected handler that what names; any other string sends nothing, and the
        /// click count is always 1.
        /// </summary>
        public void Mouse(string what, MouseButtons button, int x, int y, int delta = 0)
        {
            MouseEventArgs e = new MouseEventArgs(button, 1, x, y, delta);
            if (what == "down") OnMouseDown(e);
            if (what == "move") OnMouseMove(e);
            if (what == "up") OnMouseUp(e);
            if (what == "wheel") OnMouseWheel(e);
        }

        /// <summary>
        /// Returns Handled, so a test can tell a shortcut the chart took from a key it let pass.
        /// </summary>
        public bool Key(Keys keys)
        {
            KeyEventArgs e = new KeyEventArgs(keys);
            OnKeyDown(e);
            return e.Handled;
        }

        /// <summary>
        /// Renders into an off-screen bitmap of the control's size, so pixels can be read without
        /// showing a window.
        /// </summary>
        public Bitmap Paint()
        {
            Bitmap bitmap = new Bitmap(Width, Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                OnPaint(new PaintEventArgs(g, new Rectangle(0, 0, Width, Height)));
            }
            return bitmap;
        }
    }

    /// <summary>
    /// Series i goes to axis i % axes, so two series on two axes get a row each; the first series
    /// is red and the rest are blue. With AutoFitX off, the plotted points match the readings until
    /// a test changes it.
    /// </summary>
    private static TestChart NewChart(int series = 1, int axes = 1)
    {
        TestChart chart = new TestChart();
        chart.BackColor = Color.FromArgb(255, 240, 240, 240);
        chart.PlotBackColor = Color.FromArgb(255, 240, 240, 240);
        chart.GridColor = Color.FromArgb(105, 200, 200, 200);
        chart.RulerLineColor = Color.FromArgb(255, 150, 150, 150);
        chart.SelectionBoxColor = Color.FromArgb(70, 150, 150, 150);
        chart.AutoFitX = false;
        chart.AutoFitY = true;
        chart.IsOpen = true;
        chart.ShowTopHead = false;
        chart.ShowBottomHead = false;
        chart.ShowXLabels = false;
        chart.RealTimeX = true;
        chart.AxisCount = axes;
        for (int i = 0; i < series; i++)
            chart.AddSeries("P" + (i + 1), i == 0 ? Color.Red : Color.Blue, RouteMode.Line, true, i % axes);
        return chart;
    }

    /// <summary>
    /// Every series gets the same values, value(0) to value(count - 1).
    /// </summary>
    private static List<List<double>> Rows(int count, Func<int, double> value, int series = 1)
    {
        return Enumerable.Range(0, series).Select(s => Enumerable.Range(0, count).Select(value).ToList()).ToList();
    }

    private static List<string> Labels(int count)
    {
        return Enumerable.Range(0, count).Select(i => "t" + i).ToList();
    }

    [Fact]
    public void DataFillsSeriesAndLabelsOnlyWhileOpenAndInShape()
    {
        // With two series, a batch needs two value lists of equal length and, when labels are
        // given, one label per reading; an empty string means the batch was stored.
        TestChart chart = NewChart(2);
        Assert.Equal("", chart.AddReadings(Rows(3, i => i, 2), Labels(3)));
        Assert.Equal("", chart.AddReading(new List<double> { 7, 8 }, "t3"));
        Assert.Equal(new double[] { 0, 1, 2, 7 }, chart.Items[0].Samples);
        Assert.Equal(new double[] { 0, 1, 2, 8 }, chart.Items[1].Points);
        Assert.Equal(new[] { "t0", "t1", "t2", "t3" }, chart.Labels);

        // Each bad shape returns its own error text and stores nothing: no lists, one list for two
        // series, lists of unequal length, and labels one short.
        Assert.Equal("[unreadable string 1]", chart.AddReadings(new List<List<double>>()));
        Assert.Equal("[unreadable string 2]", chart.AddReadings(Rows(3, i => i, 1)));
        Assert.Equal("[unreadable string 3]", chart.AddReadings(new List<List<double>> { new List<double> { 1 }, new List<double> { 1, 2 } }));
        Assert.Equal("[unreadable string 5]", chart.AddReadings(Rows(3, i => i, 2), Labels(2)));
        Assert.NotEqual("", chart.AddReading(new List<double> { 1 }));
        Assert.Equal(4, chart.Labels.Count);

        // Paused (the pause button), a batch is checked but not stored.
        chart.IsOpen = false;
        Assert.Equal("", chart.AddReadings(Rows(3, i => i, 2), Labels(3)));
        Assert.Equal("", chart.AddReading(new List<double> { 1, 2 }));
        Assert.Equal(4, chart.Items[0].Samples.Count);
    }

    [Fact]
    public void MorePointsThanThePlotIsWideAreGroupedIntoHighLowPairs()
    {
        TestChart chart = NewChart();
        chart.AutoFitX = true;
        // AutoFitX is on and 2000 readings are more than the plot is wide in pixels, so the
        // plotted list is grouped.
        chart.AddReadings(Rows(2000, i => i % 10 == 3 ? 50 : i % 10), Labels(2000));

        List<double> plotted = chart.Items[0].Points;
        // Only the plotted list shrinks; Samples still holds every raw reading.
        Assert.True(plotted.Count <= chart.Width - chart.Left0);
        Assert.Equal(2000, chart.Items[0].Samples.Count);
        // Every group of ten readings holds the spike 50 and the low 0, in the order they came.
        Assert.Equal(0, plotted[0]);
        Assert.Equal(50, plotted[1]);
        Assert.Equal(50, plotted.Max());
    }

    [Fact]
    public void AutoFitYWidensTheAxisAroundTheData()
    {
        TestChart chart = NewChart();
        // Readings run from 100 to 200 in steps of 25; the asserted 75 and 225 are that range of
        // 100 widened by a quarter of it on each side.
        chart.AddReadings(Rows(5, i => 100 + 25 * i), Labels(5));
        Assert.Equal(225, chart.Axes[0].UpperLimit);
        Assert.Equal(75, chart.Axes[0].LowerLimit);

        // Data that still sits inside the middle of the window leaves it alone.
        chart.AddReadings(Rows(2, i => 150), Labels(2));
        // 150 lies well inside 75 to 225, so the limits stay where they are.
        Assert.Equal(225, chart.Axes[0].UpperLimit);
    }

    [Fact]
    public void WheelZoomsTheRowUnderThePointerAndTheTimeStripGroupsPoints()
    {
        TestChart chart = NewChart(1, 2);
        // With AutoFitY off, the limits keep a default of -10 to 10, as the later asserts on the
        // untouched axis show.
        chart.AutoFitY = false;
        chart.AddReadings(Rows(100, i => i % 7), Labels(100));

        // Wheel up in the second row narrows only its axis by 1.2 around the middle.
        chart.Mouse("wheel", MouseButtons.None, chart.Left0 + 50, chart.PlotTop + chart.RowHeight + 8 + 10, 120);
        Assert.Equal(10 / 1.2, chart.Axes[1].UpperLimit, 6);
        Assert.Equal(-10 / 1.2, chart.Axes[1].LowerLimit, 6);
        Assert.Equal(10, chart.Axes[0].UpperLimit);

        // Wheel down over the time strip below the plot groups pairs of readings.
        chart.Mouse("wheel", MouseButtons.None, chart.Left0 + 50, chart.PlotBottom + 5, -120);
        // 100 readings taken in pairs give 50 points; one notch back up returns to one point per
        // reading.
        Assert.Equal(50, chart.Items[0].Points.Count);
        chart.Mouse("wheel", MouseButtons.None, chart.Left0 + 50, chart.PlotBottom + 5, 120);
        Assert.Equal(100, chart.Items[0].Points.Count);

        // With no axis rows the wheel over the plot zooms nothing and does not throw.
        chart.Axes.Clear();
        chart.Mouse("wheel", MouseButtons.None, chart.Left0 + 50, chart.PlotTop + 10, 120);
    }

    [Fact]
    public void CtrlAFitsAllDataIntoThePlot()
    {
        TestChart chart = NewChart();
        chart.AutoFitY = false;
        chart.AddReadings(Rows(3000, i => i), Labels(3000));
        Assert.Equal(3000, chart.Items[0].Points.Count);

        // Ctrl+A groups the points to fit the width, widens the axis to cover 0 to 2999 and marks
        // the key handled; A alone is not handled.
        Assert.True(chart.Key(Keys.A | Keys.Control));
        Assert.True(chart.Items[0].Points.Count <= chart.Width - chart.Left0);
        Assert.True(chart.Axes[0].UpperLimit >= 2999 && chart.Axes[0].LowerLimit <= 0);

        Assert.False(chart.Key(Keys.A));
    }

    [Fact]
    public void RightDragSelectsTheFrameRange()
    {
        TestChart chart = NewChart();
        chart.AddReadings(Rows(100, i => i % 5), Labels(100));
        List<Tuple<int, int>> ranges = new List<Tuple<int, int>>();
        chart.RangeChanged += (sender, start, end) => ranges.Add(Tuple.Create(start, end));
        int y = chart.PlotTop + 20;

        // Dragged right to left: the range still runs from the lower frame.
        chart.Mouse("down", MouseButtons.Right, chart.Left0 + 40, y);
        chart.Mouse("move", MouseButtons.Right, chart.Left0 + 10, y);
        chart.Mouse("up", MouseButtons.Right, chart.Left0 + 10, y);
        Assert.Equal(new[] { Tuple.Create(10, 40) }, ranges);

        // A right click without a drag reports nothing.
        chart.Mouse("down", MouseButtons.Right, chart.Left0 + 40, y);
        chart.Mouse("up", MouseButtons.Right, chart.Left0 + 40, y);
        Assert.Single(ranges);
    }

    [Fact]
    public void LeftDragInARowPansItsAxis()
    {
        TestChart chart = NewChart();
        chart.AutoFitY = false;
        chart.AddReadings(Rows(10, i => i), Labels(10));
        int x = chart.Left0 + 100;

        // The drag starts 10 pixels into the only row and moves half a row height down, with the
        // limits at the default -10 to 10.
        chart.Mouse("down", MouseButtons.Left, x, chart.PlotTop + 10);
        chart.Mouse("move", MouseButtons.Left, x, chart.PlotTop + 10 + chart.RowHeight / 2);
        chart.Mouse("up", MouseButtons.Left, x, chart.PlotTop + 10 + chart.RowHeight / 2);

        // Half a row down moves the 20-wide window up by about 10.
        Assert.InRange(chart.Axes[0].UpperLimit, 19.5, 20.5);
        Assert.InRange(chart.Axes[0].LowerLimit, -0.5, 0.5);
    }

    [Fact]
    public void PaintDrawsEachSeriesInItsRowAndTheRulerUnderThePointer()
    {
        TestChart chart = NewChart(2, 2);
        chart.AutoFitY = false;
        chart.AddReadings(Rows(200, i => 0, 2), Labels(200));
        int x = chart.Left0 + 100;
        // The value 0 sits in the middle of each row between -10 and 10.
        int row0 = chart.PlotTop + (int)Math.Ceiling((chart.RowHeight - 1) / 2.0);
        int row1 = row0 + chart.RowHeight + 8;

        using (Bitmap bitmap = chart.Paint())
        {
            // Red must appear in the first row and blue in the second, and the red series must not
            // reach the second row.
            Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(x, row0).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(x, row1).ToArgb());
            Assert.NotEqual(Color.Red.ToArgb(), bitmap.GetPixel(x, row1).ToArgb());
        }

        // Hovering over the plot draws the dashed ruler at the pointer.
        chart.Mouse("move", MouseButtons.None, x + 20, row0 + 30);
        using (Bitmap bitmap = chart.Paint())
        {
            // The dashed ruler is searched over the first 12 pixels below PlotTop, so a gap
            // between dashes at any single pixel does not fail the check.
            Assert.Contains(Enumerable.Range(chart.PlotTop, 12), y => bitmap.GetPixel(x + 20, y).ToArgb() == chart.RulerLineColor.ToArgb());
        }
    }

    [Fact]
    public void HoverInAShortChartListsTheSeriesNearThePointerOnly()
    {
        TestChart chart = NewChart(2);
        chart.AutoFitY = false;
        chart.Height = 100;
        // Height 100 makes the chart short; P1 holds 10, the top of the -10 to 10 row, and P2
        // holds -10, its bottom.
        chart.AddReadings(new List<List<double>> { Enumerable.Repeat(10d, 50).ToList(), Enumerable.Repeat(-10d, 50).ToList() }, Labels(50));

        // P1 sits at the top of the row, far from the pointer; P2 at the bottom, under it.
        chart.Mouse("move", MouseButtons.None, chart.Left0 + 20, chart.PlotTop + chart.RowHeight - 3);
        // hoverRows is private and is read by reflection, so renaming that field breaks this test.
        List<HoverRow> rows = (List<HoverRow>)typeof(ChartControl).GetField("hoverRows", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(chart);
        Assert.Contains(rows, r => r.Label.Contains("P2") && r.IsNearPointer);
        Assert.DoesNotContain(rows, r => r.Label.Contains("P1"));
    }
}
