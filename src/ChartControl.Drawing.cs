/*
 * Paints a multi-row chart control: a left header with value labels per axis row, 8px gaps between
 * rows, a footer band with ticks and a status line, each row's plot with grid and series
 * polylines, a selection box, a hover ruler and a scroll thumb. Every method derives row height
 * the same way, from the space between topMargin and bottomMargin minus the gaps, divided by
 * Axes.Count, so Axes needs at least one entry. SetScrollPosition converts a mouse x into
 * scrollOffset using the ThumbBounds that DrawScrollThumb last set, then calls ArrangeRows.
 * AddSeries builds and registers a series and raises SeriesAdded.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

public partial class ChartControl : Control
{
    /// <summary>
    /// Draws the left header column, the row separators and gap fills, the footer band and its
    /// ticks, and the status text, in that order over the same Graphics.
    /// </summary>
    protected virtual void DrawHeadsAndLabels(Graphics g)
    {
        int width = GetWidth(this);
        int height = GetHeight(this);
        // One pixel left of the plot area, so the axis line and its ticks sit just outside where
        // DrawPlot fills.
        int axisX = leftMargin - 1;
        // Bottom edge of the footer band, which starts at height - bottomMargin and is ScrollBarHeight
        // tall.
        int baseY = height - bottomMargin + ScrollBarHeight;

        //draw background
        using (SolidBrush backBrush = CreateSolidBrush(GetBackColor(this)))
        {
            // Repaints only the header column between the margins; DrawPlot covers the plot to its
            // right.
            FillRectangleArea(g, backBrush, new Rectangle(0, topMargin, leftMargin, height - topMargin - bottomMargin));
        }

        if (showLeftHead)
        {
            using (SolidBrush pageBrush = CreateSolidBrush(rowHeaderColor))
            {
                // The top caption sits 30px above topMargin; the footer caption is drawn only when
                // the scroll bar is shown.
                using (Font pageFont = CreateFont(Module.er<string>(-1108958602), 13f, GraphicsUnit.Pixel))
                    DrawStringAt(g, Module.ep<string>(912449627), pageFont, pageBrush, new Point(5, topMargin - 30));
                if (showScrollBar)
                    using (Font pageFont = CreateFont(Module.ep<string>(-1537799900), 13f, GraphicsUnit.Pixel))
                        DrawStringAt(g, Module.er<string>(-362349458), pageFont, pageBrush, new Point(5, baseY - 11));
            }
        }

        //draw grid lines
        using (Pen barPen = CreatePenFromColor(rowHeaderLineColor))
        {
            DrawLineCoords(g, barPen, leftMargin, baseY, width, baseY);

            // Example: height 500, topMargin 40, bottomMargin 60, three axes gives
            // (500-40-60-16)/3 = 128, and row 1 starts at 40+128+8 = 176. Integer division drops
            // any remainder, so the last row can end a few pixels above the footer.
            int unitHeight = (height - topMargin - bottomMargin - (Axes.Count - 1) * 8) / Axes.Count;
            for (int i = 0; i < Axes.Count; i++)
            {
                int top = topMargin + i * unitHeight + i * 8;
                int bottom = top + unitHeight - 1;
                // Each row gets its own axis segment ending at its last pixel, leaving the gaps
                // without a line.
                DrawLineCoords(g, barPen, axisX, top, axisX, bottom);
            }
        }

        //draw data and label text
        using (Pen axisPen = CreatePenFromColor(rowHeaderSegmentColor))
        using (SolidBrush labelBrush = CreateSolidBrush(rowHeaderColor))
        {
            int rowHeight = (height - topMargin - bottomMargin - (Axes.Count - 1) * 8) / Axes.Count;

            for (int i = 0; i < Axes.Count; i++)
            {
                int rowTop = topMargin + i * rowHeight + i * 8;

                if (showLeftHead && showYLabels)
                {
                    ChartAxis axis = Axes[i];

                    //find the distance from the start value to the first value on the period
                    uint step = (uint)AbsoluteInt(axis.TopValue) % axis.Period;
                    // The modulo above throws when Period is zero, so labels need a non-zero
                    // Period. Traces: TopValue 130, Period 50 gives 30, landing on 100; TopValue
                    // 30 gives 30, landing on 0; TopValue -20 gives 50-20 = 30, landing on -50;
                    // TopValue -70 gives 50-20 = 30, landing on -100.
                    if (step != 0)
                    {
                        if (axis.TopValue > 0 && axis.TopValue < axis.Period)
                            step = (uint)axis.TopValue;
                        else if (axis.TopValue > -(long)axis.Period && axis.TopValue < 0)
                            step = (uint)(axis.Period + axis.TopValue);
                        else if (axis.TopValue < -(long)axis.Period)
                            step = axis.Period - (uint)AbsoluteInt(axis.TopValue) % axis.Period;
                    }
                    else
                    {
                        // TopValue is already a multiple, so it is labeled first and then each
                        // Period below it.
                        step = axis.Period;
                    }

                    // Walks downward from TopValue to BottomValue. The first stride lands on a
                    // multiple of Period, and after that the stride is a whole Period. Step must
                    // not be zero or the loop never ends.
                    for (long value = axis.TopValue; value >= axis.BottomValue; value -= (int)step)
                    {
                        // Only the first value can be off the multiple; it is skipped and the
                        // stride then lands on one.
                        if (value % axis.Period != 0) continue;

                        step = axis.Period;
                        // Same mapping as ValueToY. Example: UpperLimit 100, LowerLimit 0,
                        // rowHeight 128, value 50 gives ceil(0.5*127) = 64 below rowTop.
                        int y = (int)(rowTop + (long)CeilingValue(((double)axis.UpperLimit - value) / (axis.UpperLimit - axis.LowerLimit) * (rowHeight - 1)));
                        // Labels whose mapped y is negative or above 100000 are dropped.
                        if (y < 0 || y > 100000) continue;

                        // With the grid shown, DrawPlot's lines mark the value, so the 5px tick
                        // left of the axis is drawn only without it.
                        if (!showGrid)
                            DrawLineCoords(g, axisPen, axisX, y, axisX - 5, y);

                        // Padding to labelChars right-aligns the numbers; the label is centered on
                        // y and nudged 2px down.
                        DrawStringWithFormat(g, PadLeftString(value.ToString(), labelChars, ' '), GetControlFont(this), labelBrush,
                            new Point(7, y - GetFontHeight(GetControlFont(this)) / 2 + 2), GetTypographicFormat());
                    }
                }

                // Every row but the last gets an 8px gap below it, filled with rowHeaderLineColor
                // at alpha 55 from axisX across.
                if (i < Axes.Count - 1)
                {
                    using (SolidBrush gapBrush = CreateSolidBrush(Color.FromArgb(55, rowHeaderLineColor.R, rowHeaderLineColor.G, rowHeaderLineColor.B)))
                    {
                        FillRectangleArea(g, gapBrush, new Rectangle(axisX, rowTop + rowHeight, width, 8));
                    }
                }
            }

            using (SolidBrush footBrush = CreateSolidBrush(Color.FromArgb(55, rowHeaderLineColor.R, rowHeaderLineColor.G, rowHeaderLineColor.B)))
            {
                // The footer band uses the same translucent tint as the row gaps.
                FillRectangleArea(g, footBrush, new Rectangle(axisX, height - bottomMargin, width, ScrollBarHeight));
            }

            // Ticks appear only with a single axis. Example: width 800, leftMargin 60, tickSpacing
            // 50 gives ceil(740/50) = 15 ticks at x 60, 110, … 760, each 3px tall rising from
            // baseY.
            if (showXLabels && AxisCount == 1)
            {
                // One tick every tickSpacing pixels across the plot width, so tickSpacing must be
                // non-zero.
                for (int tick = 0; tick < (int)CeilingValue((double)(width - leftMargin) / (double)tickSpacing); tick++)
                {
                    DrawLineCoords(g, axisPen, leftMargin + tickSpacing * tick, baseY, leftMargin + tickSpacing * tick, baseY - 3);
                }
            }

            //status text
            int lp = 0;
            // Status segments run left to right; lp adds each segment's measured width so the next
            // starts after it.
            DrawStringAt(g, Module.ep<string>(1742961345), GetControlFont(this), labelBrush, new Point(leftMargin + lp, baseY + 10));
            lp += MeasureTextWidth(Module.eq<string>(-1205447669), GetControlFont(this));

            Color textColor = rowHeaderColor;
            Font textFont = GetControlFont(this);
            int textY = baseY + 10;
            // A spacing above 1 is drawn larger, bold and red, and raised 5px to make room for the
            // bigger font.
            if (pointSpacing > 1)
            {
                textColor = Color.Red;
                // Only this created font is disposed below; the control's own font is left alone.
                textFont = CreateFontFromFamily(GetFontFamily(textFont), GetFontSize(textFont) + 5f, FontStyle.Bold, GraphicsUnit.Pixel);
                textY = baseY + 5;
            }
            using (SolidBrush levelBrush = CreateSolidBrush(textColor))
                DrawStringAt(g, pointSpacing.ToString(), textFont, levelBrush, new Point(leftMargin + lp, textY));
            lp += MeasureTextWidth(pointSpacing.ToString(), textFont);
            // Disposes the bold font only when it was created above.
            if (pointSpacing > 1)
                textFont.Dispose();

            DrawStringAt(g, Module.eq<string>(1139897028), GetControlFont(this), labelBrush, new Point(leftMargin + lp, baseY + 10));
            lp += MeasureTextWidth(Module.eq<string>(-1337355035), GetControlFont(this));
            DrawStringAt(g, Module.er<string>(-829120510), GetControlFont(this), labelBrush, new Point(leftMargin + lp, baseY + 10));

            textColor = rowHeaderColor;
            textFont = GetControlFont(this);
            textY = baseY + 10;
            // The group size gets the same red, bold, raised treatment as pointSpacing when above
            // 1.
            if (groupSize > 1)
            {
                textColor = Color.Red;
                textFont = CreateFontFromFamily(GetFontFamily(textFont), GetFontSize(textFont) + 5f, FontStyle.Bold, GraphicsUnit.Pixel);
                textY = baseY + 5;
            }
            // Moves lp past the segment drawn before, so the group text starts after it.
            lp += MeasureTextWidth(Module.eo<string>(-393216280), GetControlFont(this));

            string buff;
            // A group size of 1 shows fixed text; otherwise a prefix and twice the size, so
            // groupSize 3 shows the prefix followed by 6.
            if (groupSize == 1)
                buff = Module.ep<string>(1081184597);
            else
                buff = ConcatTwo(Module.eq<string>(84638100), (2 * groupSize).ToString());

            using (SolidBrush groupBrush = CreateSolidBrush(textColor))
                DrawStringAt(g, buff, textFont, groupBrush, new Point(leftMargin + lp, textY));
            if (groupSize > 1)
                textFont.Dispose();
        }
    }

    /// <summary>
    /// Draws each axis row's plot area and grid, the visible points of every visible series in its
    /// row, the right-drag selection box, and last the hover ruler that BuildHoverRows prepared.
    /// </summary>
    protected virtual void DrawPlot(Graphics g)
    {
        int width = GetWidth(this);
        // Uses the same formula as DrawHeadsAndLabels so plot rows line up with their labels.
        int rowHeight = (GetHeight(this) - topMargin - bottomMargin - (Axes.Count - 1) * 8) / Axes.Count;
        // Refreshes firstVisiblePoint, lastVisiblePoint and firstPointOffset, which the series
        // loop and selection box read.
        FindVisiblePoints();

        for (int i = 0; i < Axes.Count; i++)
        {
            ChartAxis axis = Axes[i];
            int rowTop = topMargin + i * rowHeight + i * 8;
            using (SolidBrush plotBrush = CreateSolidBrush(plotBackColor))
            {
                FillRectangleArea(g, plotBrush, new Rectangle(leftMargin, rowTop, width - leftMargin, rowHeight));
            }

            // The Period check keeps the modulo below from dividing by zero.
            if (showGrid && axis.Period != 0)
            {
                // The start subtracts (TopValue % Period + Period) % Period, a remainder that
                // stays non-negative for negative values. TopValue -20, Period 50 gives 30 and
                // starts at -50; TopValue 130 starts at 100.
                using (Pen gridPen = CreatePenFromColor(gridColor))
                {
                    // The values DrawHeadsAndLabels labels: every multiple of Period from TopValue down
                    // to BottomValue.
                    for (long value = axis.TopValue - (axis.TopValue % axis.Period + axis.Period) % axis.Period; value >= axis.BottomValue; value -= axis.Period)
                    {
                        int y = ValueToY(axis, rowTop, rowHeight, value);
                        DrawLineCoords(g, gridPen, leftMargin, y, width, y);
                    }
                }
            }
        }

        foreach (ChartSeries series in Items)
        {
            // Hidden series keep their row but draw nothing.
            if (!series.IsVisible)
                continue;

            // AxisIndex indexes Axes directly; AddSeries maps indexes at or above Axes.Count to 0.
            ChartAxis axis = Axes[series.AxisIndex];
            int rowTop = topMargin + series.AxisIndex * rowHeight + series.AxisIndex * 8;
            List<Point> points = new List<Point>();
            // Stops at lastVisiblePoint or at the series' end, whichever comes first, so shorter
            // series end early.
            for (int i = firstVisiblePoint; i <= lastVisiblePoint && i < series.Points.Count; i++)
            {
                // Example: leftMargin 60, firstVisiblePoint 10, pointSpacing 2, firstPointOffset 3
                // puts point 15 at x 60+5*2+3 = 73.
                Point point = new Point(leftMargin + (i - firstVisiblePoint) * pointSpacing + firstPointOffset, ValueToY(axis, rowTop, rowHeight, series.Points[i]));
                // Stairs hold the previous value up to the next point, then step.
                if (series.Style == RouteMode.Stairs && points.Count > 0)
                    points.Add(new Point(point.X, points[points.Count - 1].Y));
                points.Add(point);
            }

            // With fewer than two points there is no segment to draw.
            if (points.Count < 2)
                continue;

            // Clipping to the series' row keeps values outside its limits from painting over other
            // rows or margins; ResetClip restores full drawing afterward.
            g.SetClip(new Rectangle(leftMargin, rowTop, width - leftMargin, rowHeight));
            using (Pen seriesPen = CreatePenFromColor(series.Tint))
            {
                DrawPolyline(g, seriesPen, points.ToArray());
            }
            g.ResetClip();
        }

        if (IsSelecting)
        {
            // Min and Max let the drag run in either direction; the +1 width includes the end
            // point's column, and the box spans all rows.
            int left = leftMargin + (Math.Min(selectionStart, selectionEnd) - firstVisiblePoint) * pointSpacing + firstPointOffset;
            int right = leftMargin + (Math.Max(selectionStart, selectionEnd) - firstVisiblePoint) * pointSpacing + firstPointOffset;
            using (SolidBrush boxBrush = CreateSolidBrush(selectionBoxColor))
            {
                FillRectangleArea(g, boxBrush, new Rectangle(left, topMargin, right - left + 1, GetHeight(this) - topMargin - bottomMargin));
            }
        }

        // Drawn last so the hover ruler sits above series and selection.
        DrawHoverBox(g);
    }

    /// <summary>
    /// Maps a value into its axis row as BuildHoverRows does: UpperLimit at the row top, LowerLimit
    /// at its last pixel.
    /// </summary>
    private int ValueToY(ChartAxis axis, int rowTop, int rowHeight, double value)
    {
        // Example: UpperLimit 100, LowerLimit 0, rowHeight 128: value 100 maps to rowTop and value
        // 0 to rowTop+127.
        return rowTop + (int)CeilingValue((axis.UpperLimit - value) / (axis.UpperLimit - axis.LowerLimit) * (rowHeight - 1));
    }

    /// <summary>
    /// Sizes the thumb as the visible share of the content, places it by scrollOffset, stores the
    /// result in ThumbBounds for SetScrollPosition and paints it.
    /// </summary>
    protected virtual void DrawScrollThumb(Graphics g)
    {
        int overflow = 0;
        using (SolidBrush drawBrush = CreateSolidBrush(scrollBackColor))
        {
            ThumbBounds = new Rectangle(leftMargin, GetHeight(this) - bottomMargin, 0, ScrollBarHeight);

            // When the offset runs past the content end, the excess is added to the denominator
            // below so the thumb shrinks.
            if (scrollOffset + plotWidth > contentWidth)
                overflow = (int)(scrollOffset + plotWidth - contentWidth);

            if (contentWidth == 0L)
            {
                ThumbBounds.Width = 0;
            }
            else
            {
                //define thumb size
                ThumbBounds.Width = (int)((double)plotWidth / (double)(contentWidth + overflow) * plotWidth);
                // Example: plotWidth 700, contentWidth 2800 gives 700/2800*700 = 175. A thumb as
                // wide as the plot collapses to 0; otherwise it is at least 40px.
                if (ThumbBounds.Width >= plotWidth)
                    ThumbBounds.Width = 0;
                else if (ThumbBounds.Width <= 40)
                    ThumbBounds.Width = 40;
            }

            // With no scrollable range the thumb is put at x 0.
            if (contentWidth - visibleWidth == 0L)
            {
                ThumbBounds.X = 0;
            }
            else
            {
                // Places the thumb in proportion to scrollOffset over the scrollable range.
                ThumbBounds.X = (int)CeilingValue((double)scrollOffset / (double)(contentWidth - visibleWidth) * (plotWidth - ThumbBounds.Width)) + leftMargin;
                if (ThumbBounds.X < 0)
                    ThumbBounds.X = 0;
            }

            // The brush starts as scrollBackColor but is recolored before the only fill, so just
            // the thumb is painted.
            SetBrushColor(drawBrush, scrollThumbColor);
            FillRectangleArea(g, drawBrush, ThumbBounds);
        }
    }

    /// <summary>
    /// position is a control x coordinate. Reads ThumbBounds.Width, so DrawScrollThumb must have
    /// run.
    /// </summary>
    public virtual void SetScrollPosition(int position)
    {
        int x;
        // A free click centers the thumb on the cursor; while grabbed, dragOffsetX keeps the grab
        // point under the cursor.
        if (!IsThumbGrabbed)
            x = position - leftMargin - ThumbBounds.Width / 2;
        else
            x = position - leftMargin - dragOffsetX;

        // Example: 100 points at spacing 2 give 199.
        contentWidth = (pointCount - 1L) * pointSpacing + 1L;

        // A thumb at least as wide as the plot would make the denominator below zero or negative,
        // so the offset resets to 0 instead. Example otherwise: plotWidth 700, thumb 175, content
        // 2800, visible 700, x 262 gives 262/525*2100 = 1048.
        if (plotWidth == contentWidth || plotWidth <= ThumbBounds.Width)
        {
            scrollOffset = 0L;
        }
        else
        {
            // Inverse of the thumb placement mapping, clamped to 0 through contentWidth -
            // visibleWidth.
            scrollOffset = (long)((double)x / (double)(plotWidth - ThumbBounds.Width) * (contentWidth - visibleWidth));
            if (scrollOffset < 0L)
                scrollOffset = 0L;
            else if (scrollOffset > contentWidth - visibleWidth)
                scrollOffset = contentWidth - visibleWidth;
        }

        // Re-lays out the chart for the new scrollOffset.
        ArrangeRows(false);
    }

    public event ItemChangedHandler SeriesAdded;

    public void AddSeries(string title, Color color, RouteMode style = RouteMode.Line, bool visible = true, int axisIndex = 0)
    {
        ChartSeries series = new ChartSeries();
        // All four lists start empty.
        series.XPositions = new List<double>();
        series.Points = new List<double>();
        series.Samples = new List<double>();
        series.PendingSamples = new List<double>();
        series.Title = title;

        // If the title is empty once four substrings are removed, it becomes a default prefix plus
        // Items.Count, so the fourth series gets the suffix 3.
        string stripped = ReplaceText(ReplaceText(ReplaceText(ReplaceText(title, Module.eo<string>(1934208699), ""), Module.er<string>(-1155411168), ""), Module.en<string>(261225053), ""), Module.en<string>(481791391), "");
        if (AreStringsEqual(stripped, ""))
            series.Title = ConcatTwo(Module.er<string>(-1972821857), Items.Count.ToString());

        series.Tint = color;
        series.Style = style;
        series.IsVisible = visible;
        // Indexes at or above Axes.Count fall back to row 0.
        if (axisIndex >= Axes.Count)
            axisIndex = 0;
        series.AxisIndex = axisIndex;
        Items.Add(series);

        int index = Items.Count - 1;
        // The event carries the title as passed, not any default that replaced it.
        ItemChangedEventArgs args = new ItemChangedEventArgs(title, color, index);
        if (SeriesAdded != null)
            SeriesAdded.Invoke(this, args);
    }

    public event ItemEventHandler SeriesRemoved;
}
