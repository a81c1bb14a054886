/*
 * Builds and paints a hover readout for the chart: a dashed vertical ruler at the data point under
 * the mouse, and a box listing series values and the frame or frame range. BuildHoverRows must run
 * before DrawHoverBox. It fills hoverRows and sets hoverPoint, rulerX, hoverBoxWidth and
 * hoverBoxHeight, and DrawHoverBox reads those fields to place and paint the box. Both methods
 * apply the same guards: the ruler must lie inside the plot and IsHoverShown must hold. When
 * either guard fails, BuildHoverRows stops early and DrawHoverBox draws nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

public partial class ChartControl : Control
{
    /// <summary>
    /// Rebuilds the hover rows for the current mouse position. It returns with hoverRows empty when
    /// the ruler lies outside the plot or the box is hidden. Otherwise it adds rows in a fixed
    /// order: a blank row, the series rows, two blank rows, the frame rows, and then optional
    /// spacing and sampling sections.
    /// </summary>
    private void BuildHoverRows()
    {
        this.seriesRows = 0;
        this.hoverRows.Clear();
        // The mouse X is copied into originX so the index calculation below works from one stable
        // value.
        this.originX = this.LastMouseLocation.X;
        // Frame under the mouse: pixel offset into the plot plus scrollOffset, divided by
        // pointSpacing (pixels per frame). Only the upper bound is clamped here.
        this.hoverPoint = (int)this.RoundValue(((double)this.scrollOffset + this.originX - this.leftMargin) / this.pointSpacing);
        if (this.hoverPoint > this.pointCount - 1L)
        {
            this.hoverPoint = (int)this.pointCount - 1;
        }
        // Pixel X of hoverPoint relative to the first visible point. For example, leftMargin 40,
        // hoverPoint 12, firstVisiblePoint 10, pointSpacing 5 and firstPointOffset 2 give 40 + 2*5
        // + 2 = 52.
        this.rulerX = this.leftMargin + (this.hoverPoint - this.firstVisiblePoint) * this.pointSpacing + this.firstPointOffset;
        if (this.rulerX < this.leftMargin)
        {
            return;
        }
        if (this.rulerX >= this.plotWidth + this.leftMargin)
        {
            return;
        }
        if (!this.IsHoverShown)
        {
            return;
        }
        this.hoverRows.Add(new HoverRow("", false, this.rowHeaderColor, false));
        // longestLabel keeps the longest encoded label length seen so far; every added row must be
        // checked against it, because the box width is derived from it at the end.
        this.longestLabel = this.EncodeString(this.GetDefaultEncoding(), this.hoverRows[0].Label).Length;
        this.seriesRows = 0;
        int visibleCount = 0;
        foreach (ChartSeries series in this.Items)
        {
            if (series.IsVisible)
            {
                visibleCount++;
            }
        }
        // A first height estimate of one row per visible series plus five more rows, plus 10 px.
        // With 4 visible series and a font height of 13 it is 9*13 + 10 = 127. This estimate only
        // decides whether the full list fits; the real height is set from the final row count at
        // the end.
        this.hoverBoxHeight = (visibleCount + 5) * this.GetFontHeight(this.GetControlFont(this));
        this.hoverBoxHeight += 10;
        bool fits = this.hoverBoxHeight <= this.GetHeight(this) - this.bottomMargin;
        foreach (ChartSeries current in this.Items)
        {
            if (current.IsVisible)
            {
                ChartAxis item = this.Axes[current.AxisIndex];
                // Each axis gets an equal lane between the top and bottom margins, with 8 px gaps
                // between lanes. For example, height 400, top margin 20, bottom margin 30 and 3
                // axes give (400 - 20 - 30 - 16) / 3 = 111 under integer division.
                int laneHeight = (this.GetHeight(this) - this.topMargin - this.bottomMargin - (this.Axes.Count - 1) * 8) / this.Axes.Count;
                // The value is mapped into its axis lane. UpperLimit lands at the lane top and
                // LowerLimit at laneHeight - 1 below it, with the result rounded up. Limits 100
                // and 0 with value 25 and lane 111 give 0.75 * 110 = 82.5, which rounds up to 83
                // past the lane top.
                long pointY = this.topMargin + (long)current.AxisIndex * laneHeight + (long)current.AxisIndex * 8 + (long)this.CeilingValue((item.UpperLimit - current.Points[this.hoverPoint]) / (item.UpperLimit - item.LowerLimit) * (laneHeight - 1));
                // The same flag is stored on the row, and DrawHoverBox uses it to draw a pointer
                // triangle beside that series.
                bool isNear = this.AbsoluteLong(this.LastMouseLocation.Y - pointY) < 20L;
                // When the full list would not fit, only the visible series whose point is
                // within 20 px of the cursor are listed.
                if (!(fits || isNear))
                {
                    continue;
                }
                // Series rows are the only rows built with the swatch flag set, and they use the
                // series Tint as the swatch color.
                this.hoverRows.Add(new HoverRow(this.ConcatFour("  ", current.Title, "  (", current.Points[this.hoverPoint].ToString()), true, current.Tint, isNear));
                // hoverRows[seriesRows + 1] is the row just added. The leading blank row
                // takes index 0, so every later row sits at seriesRows plus an offset.
                if (this.longestLabel < this.EncodeString(this.GetDefaultEncoding(), this.hoverRows[this.seriesRows + 1].Label).Length)
                {
                    this.longestLabel = this.EncodeString(this.GetDefaultEncoding(), this.hoverRows[this.seriesRows + 1].Label).Length;
                }
                this.seriesRows++;
            }
        }
        // Two blank rows follow the series rows, at seriesRows + 1 and seriesRows + 2. The Frame#
        // row is therefore at seriesRows + 3.
        this.hoverRows.Add(new HoverRow("", false, this.rowHeaderColor, false));
        if (this.longestLabel < this.EncodeString(this.GetDefaultEncoding(), this.hoverRows[this.seriesRows + 1].Label).Length)
        {
            this.longestLabel = this.EncodeString(this.GetDefaultEncoding(), this.hoverRows[this.seriesRows + 1].Label).Length;
        }
        this.hoverRows.Add(new HoverRow("", false, this.rowHeaderColor, false));
        if (this.longestLabel < this.EncodeString(this.GetDefaultEncoding(), this.hoverRows[this.seriesRows + 2].Label).Length)
        {
            this.longestLabel = this.EncodeString(this.GetDefaultEncoding(), this.hoverRows[this.seriesRows + 2].Label).Length;
        }
        string rangeStart = "";
        string rangeEnd = "";
        // With groupSize 1 each plotted index is one frame. With useInputAsX, the label at that
        // index is shown with the index beside it. If no label exists for that index, the method
        // returns without adding frame rows.
        if (this.groupSize == 1)
        {
            if (this.useInputAsX)
            {
                if (this.hoverPoint >= this.Labels.Count)
                {
                    return;
                }
                rangeStart = this.ConcatFour(this.Labels[this.hoverPoint], " (", this.hoverPoint.ToString(), ")");
            }
            else
            {
                rangeStart = this.hoverPoint.ToString();
            }
            this.hoverRows.Add(new HoverRow(this.ConcatTwo("Frame#  ", rangeStart), false, this.rowHeaderColor, false));
            if (this.longestLabel < this.EncodeString(this.GetDefaultEncoding(), this.hoverRows[this.seriesRows + 3].Label).Length)
            {
                this.longestLabel = this.EncodeString(this.GetDefaultEncoding(), this.hoverRows[this.seriesRows + 3].Label).Length;
            }
        }
        else
        {
            // Two plotted indices make up one group of 2 * groupSize frames. For example,
            // groupSize 3 and hoverPoint 7 give frames 18 to 23.
            int span = 2 * this.groupSize;
            int firstFrame = span * (this.hoverPoint / 2);
            int lastFrame = firstFrame + span - 1;
            if (!this.useInputAsX)
            {
                rangeStart = firstFrame.ToString();
                rangeEnd = this.ConcatTwo(" - ", lastFrame.ToString());
            }
            else
            {
                // Both ends of the range need an entry in Labels. Otherwise the method returns
                // before adding any frame row.
                if (firstFrame >= this.Labels.Count)
                {
                    return;
                }
                if (lastFrame >= this.Labels.Count)
                {
                    return;
                }
                rangeStart = this.ConcatFour(this.Labels[firstFrame], " (", firstFrame.ToString(), ")");
                rangeEnd = this.ConcatArray(new string[] { " - ", this.Labels[lastFrame], " (", lastFrame.ToString(), ")" });
            }
            this.hoverRows.Add(new HoverRow(this.ConcatTwo("Frame#  ", rangeStart), false, this.rowHeaderColor, false));
            if (this.longestLabel < this.EncodeString(this.GetDefaultEncoding(), this.hoverRows[this.seriesRows + 3].Label).Length)
            {
                this.longestLabel = this.EncodeString(this.GetDefaultEncoding(), this.hoverRows[this.seriesRows + 3].Label).Length;
            }
            // The range end takes its own row under the Frame# row, so in grouped mode the frame
            // rows sit at seriesRows + 3 and seriesRows + 4.
            this.hoverRows.Add(new HoverRow(rangeEnd, false, this.rowHeaderColor, false));
            if (this.longestLabel < this.EncodeString(this.GetDefaultEncoding(), this.hoverRows[this.seriesRows + 4].Label).Length)
            {
                this.longestLabel = this.EncodeString(this.GetDefaultEncoding(), this.hoverRows[this.seriesRows + 4].Label).Length;
            }
        }
        // Each optional section adds a blank row, a heading row and a value row. The checks below
        // measure only the value row, through Last().
        if (this.ShowSpacingAndSampling)
        {
            if (this.pointSpacing > 1)
            {
                this.hoverRows.Add(new HoverRow("", false, this.rowHeaderColor, false));
                this.hoverRows.Add(new HoverRow("Spacing:", false, this.rowHeaderColor, false));
                this.hoverRows.Add(new HoverRow(this.ConcatTwo(this.pointSpacing.ToString(), " px"), false, this.rowHeaderColor, false));
                if (this.longestLabel < this.EncodeString(this.GetDefaultEncoding(), this.hoverRows.Last().Label).Length)
                {
                    this.longestLabel = this.EncodeString(this.GetDefaultEncoding(), this.hoverRows.Last().Label).Length;
                }
            }
            if (this.groupSize > 1)
            {
                this.hoverRows.Add(new HoverRow("", false, this.rowHeaderColor, false));
                this.hoverRows.Add(new HoverRow("Sampling:", false, this.rowHeaderColor, false));
                this.hoverRows.Add(new HoverRow(this.ConcatTwo("Group size: ", (2 * this.groupSize).ToString()), false, this.rowHeaderColor, false));
                if (this.longestLabel < this.EncodeString(this.GetDefaultEncoding(), this.hoverRows.Last().Label).Length)
                {
                    this.longestLabel = this.EncodeString(this.GetDefaultEncoding(), this.hoverRows.Last().Label).Length;
                }
            }
        }
        // Width estimate: the longest encoded label length times half the font size, with the size
        // truncated to int before halving, plus 5 and 12. With longestLabel 20 and font size 9
        // this is 20*4 + 17 = 97, and the line below the next adds 10 more.
        this.hoverBoxWidth = this.longestLabel * ((int)this.GetFontSize(this.GetControlFont(this)) / 2) + 5 + 12;
        // The final height uses the actual row count. For example, 8 rows at font height 13 give
        // 104, plus 10 for 114.
        this.hoverBoxHeight = this.hoverRows.Count * this.GetFontHeight(this.GetControlFont(this));
        this.hoverBoxHeight += 10;
        this.hoverBoxWidth += 10;
    }

    /// <summary>
    /// Places the box 11 px right of the ruler and 20 px below the cursor, then shifts it left or
    /// up to keep it inside the control and above the bottom margin. With control width 500, box
    /// width 107 and rulerX 420, x starts at 431; 431 + 107 = 538 exceeds 500, so x becomes 393.
    /// </summary>
    private void DrawHoverBox(Graphics graphics)
    {
        HoverBox state = new HoverBox();
        int x = this.rulerX + 11;
        int y = this.LastMouseLocation.Y + 20;
        if (x + this.hoverBoxWidth > GetWidth(this))
        {
            x = GetWidth(this) - this.hoverBoxWidth;
        }
        if (y + this.hoverBoxHeight > GetHeight(this) - bottomMargin)
        {
            y = GetHeight(this) - bottomMargin - this.hoverBoxHeight;
        }
        state.Origin = new Point(x, y);
        state.CursorPoint = this.LastMouseLocation;
        state.Bounds = new Rectangle(x, y, this.hoverBoxWidth, this.hoverBoxHeight);
        state.LineTop = new Point(this.rulerX, this.topMargin);
        state.LineBottom = new Point(this.rulerX, GetHeight(this) - bottomMargin);
        // These are the same guards as in BuildHoverRows. Nothing is drawn unless the line is inside
        // the plot and IsHoverShown holds.
        if (this.rulerX >= this.leftMargin)
        {
            if (this.rulerX < this.plotWidth + this.leftMargin)
            {
                if (this.IsHoverShown)
                {
                    state.IsActive = true;
                }
            }
        }
        state.Rows = this.hoverRows;
        if (!state.IsActive)
        {
            return;
        }

        // The ruler runs from the top margin down to the top of the bottom margin at rulerX.
        Pen rulerPen = this.CreatePen(this.rulerLineColor, 1f);
        // Dashes of 6 px with 3 px gaps; the lengths scale with the rulerPen width of 1.
        rulerPen.DashPattern = new float[]
        {
            6f,
            3f
        };
        using (rulerPen)
        {
            this.DrawLineSegment(graphics, rulerPen, state.LineTop, state.LineBottom);
        }

        // The background is filled before any text so the rows paint on top of it.
        using (SolidBrush boxBrush = this.CreateSolidBrush(this.rulerBoxBackColor))
        {
            this.FillRectangleArea(graphics, boxBrush, state.Bounds);
        }

        // row counts drawn rows. Each label is drawn at the box origin plus 5 px, moved down by
        // row times the font height.
        int row = 0;
        using (SolidBrush textBrush = this.CreateSolidBrush(this.rulerBoxForeColor))
        foreach (HoverRow current in state.Rows)
        {
            this.DrawStringAt(graphics, current.Label, this.GetControlFont(this), textBrush, new PointF((float)(5 + state.Origin.X), (float)(5 + state.Origin.Y) + (float)row * (float)this.GetFontHeight(this.GetControlFont(this))));

            // The swatch is a 6 px thick, 15 px long horizontal line. It starts font-size pixels
            // right of the text start and sits 6 px below the row top.
            if (current.ShowSwatch)
            {
                using (Pen swatchPen = this.CreatePen(current.SwatchColor, 6f))
                {
                    this.DrawLineSegment(graphics, swatchPen, new Point(5 + state.Origin.X + (int)this.GetFontSize(this.GetControlFont(this)), 5 + state.Origin.Y + row * this.GetFontHeight(this.GetControlFont(this)) + 6), new Point(5 + state.Origin.X + (int)this.GetFontSize(this.GetControlFont(this)) + 15, 5 + state.Origin.Y + row * this.GetFontHeight(this.GetControlFont(this)) + 6));
                }
            }

            // A left-pointing triangle for the series near the cursor. Its two back corners sit 3
            // px left of the swatch start and 3 px above and below its center line, and its tip
            // sits 9 px left of the swatch start.
            if (current.IsNearPointer)
            {
                using (SolidBrush pointerBrush = this.CreateSolidBrush(current.SwatchColor))
                {
                    PointF[] triangle = new PointF[3];
                    triangle[0] = new PointF((float)(5 + state.Origin.X + (int)this.GetFontSize(this.GetControlFont(this)) - 3), (float)(5 + state.Origin.Y + row * this.GetFontHeight(this.GetControlFont(this)) + 6 - 3));
                    triangle[1] = new PointF((float)(5 + state.Origin.X + (int)this.GetFontSize(this.GetControlFont(this)) - 3), (float)(5 + state.Origin.Y + row * this.GetFontHeight(this.GetControlFont(this)) + 6 + 3));
                    triangle[2] = new PointF((float)(5 + state.Origin.X + (int)this.GetFontSize(this.GetControlFont(this)) - 9), (float)(5 + state.Origin.Y + row * this.GetFontHeight(this.GetControlFont(this)) + 6));
                    this.FillPolygonShape(graphics, pointerBrush, triangle);
                }
            }
            row++;
        }
    }
}
