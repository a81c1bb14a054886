using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

public partial class ChartControl : Control
{
    private void BuildItems()
    {
        this.itemIndex = 0;
        this.annotations.Clear();
        this.originX = this.LastMouseLocation.X;
        // Frame under the mouse: pixel offset into the plot plus baseOffset, divided by
        // currentLevel (pixels per frame). Only the upper bound is clamped here.
        this.firstIndex = (int)this.RoundValue(((double)this.baseOffset + (double)this.originX - (double)this.leftMargin) / (double)this.currentLevel);
        if (this.firstIndex > this.endTicks - 1L)
        {
            this.firstIndex = (int)this.endTicks - 1;
        }
        this.plotHeight = this.leftMargin + (this.firstIndex - this.anchorIndex) * this.currentLevel + this.dragStart;
        if (this.plotHeight < this.leftMargin)
        {
            return;
        }
        if (this.plotHeight >= this.availableHeight + this.leftMargin)
        {
            return;
        }
        if (!this.IsDraggingBar)
        {
            return;
        }
        this.annotations.Add(new Marker("", false, this.labelColor, false));
        // hoverIndex keeps the longest encoded label length seen so far; every added row must be
        // checked against it, because the box width is derived from it at the end.
        this.hoverIndex = this.EncodeString(this.GetDefaultEncoding(), this.annotations[0].Label).Length;
        this.itemIndex = 0;
        int num = 0;
        using (List<ChartSeries>.Enumerator enumerator = this.Items.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.IsVisible)
                {
                    num++;
                }
            }
        }
        // Estimated box height if every visible series were listed, plus five extra rows and 10 px
        // padding. This is only used to decide whether to filter rows.
        this.hoverSample = (num + 5) * this.GetFontHeight(this.GetControlFont(this));
        this.hoverSample += 10;
        bool fits = this.hoverSample <= this.GetHeight(this) - this.bottomMargin;
        using (List<ChartSeries>.Enumerator enumerator = this.Items.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                ChartSeries current = enumerator.Current;
                if (current.IsVisible)
                {
                    AnimationSettings item = this.Axes[current.Index];
                    // Each axis gets an equal-height lane, with 8 px gaps between lanes.
                    int num2 = ((int)this.GetHeight(this) - this.topMargin - this.bottomMargin - (this.Axes.Count - 1) * 8) / this.Axes.Count;
                    // Screen Y of this series' value inside its lane. For example, limits 0..100,
                    // value 25 and a 200 px lane give ceil(0.75 * 199) = 150 px below the lane
                    // top.
                    long num3 = (long)this.topMargin + (long)((long)current.Index * (long)num2) + (long)((long)current.Index * 8) + (long)this.CeilingValue((double)(((double)item.UpperLimit - current.YPositions[this.firstIndex]) / (double)(item.UpperLimit - item.LowerLimit) * (double)((long)(num2 - 1))));
                    bool flag = this.AbsoluteLong(this.LastMouseLocation.Y - num3) < 20L;
                    // When the full list would not fit, only the visible series whose point is
                    // within 20 px of the cursor are listed.
                    if (!(fits || flag))
                    {
                        continue;
                    }
                    this.annotations.Add(new Marker(this.ConcatFour("  ", current.Title, "  (", current.YPositions[this.firstIndex].ToString()), true, current.Tint, flag));
                    // annotations[itemIndex + 1] is the row just added. The leading blank row
                    // takes index 0, so every later row sits at itemIndex plus an offset.
                    if (this.hoverIndex < this.EncodeString(this.GetDefaultEncoding(), this.annotations[this.itemIndex + 1].Label).Length)
                    {
                        this.hoverIndex = this.EncodeString(this.GetDefaultEncoding(), this.annotations[this.itemIndex + 1].Label).Length;
                    }
                    this.itemIndex++;
                }
            }
        }
        // Two blank rows follow the series rows, at itemIndex + 1 and itemIndex + 2. The Frame#
        // row is therefore at itemIndex + 3.
        this.annotations.Add(new Marker("", false, this.labelColor, false));
        if (this.hoverIndex < this.EncodeString(this.GetDefaultEncoding(), this.annotations[this.itemIndex + 1].Label).Length)
        {
            this.hoverIndex = this.EncodeString(this.GetDefaultEncoding(), this.annotations[this.itemIndex + 1].Label).Length;
        }
        this.annotations.Add(new Marker("", false, this.labelColor, false));
        if (this.hoverIndex < this.EncodeString(this.GetDefaultEncoding(), this.annotations[this.itemIndex + 2].Label).Length)
        {
            this.hoverIndex = this.EncodeString(this.GetDefaultEncoding(), this.annotations[this.itemIndex + 2].Label).Length;
        }
        string text = "";
        string text2 = "";
        if (this.groupSize == 1)
        {
            if (this.useInputAsX)
            {
                if (this.firstIndex >= this.Labels.Count)
                {
                    return;
                }
                text = this.ConcatFour(this.Labels[this.firstIndex], " (", this.firstIndex.ToString(), ")");
            }
            else
            {
                text = this.firstIndex.ToString();
            }
            this.annotations.Add(new Marker(this.ConcatTwo("Frame#  ", text), false, this.labelColor, false));
            if (this.hoverIndex < this.EncodeString(this.GetDefaultEncoding(), this.annotations[this.itemIndex + 3].Label).Length)
            {
                this.hoverIndex = this.EncodeString(this.GetDefaultEncoding(), this.annotations[this.itemIndex + 3].Label).Length;
            }
        }
        else
        {
            // Two plotted indices make up one group of 2 * groupSize frames. For example,
            // groupSize 3 and firstIndex 7 give frames 18 to 23.
            int span = 2 * this.groupSize;
            int num4 = span * (this.firstIndex / 2);
            int num5 = num4 + span - 1;
            if (!this.useInputAsX)
            {
                text = num4.ToString();
                text2 = this.ConcatTwo(" - ", num5.ToString());
            }
            else
            {
                // Either end of the range missing from Labels stops the build after some rows have
                // already been added.
                if (num4 >= this.Labels.Count)
                {
                    return;
                }
                if (num5 >= this.Labels.Count)
                {
                    return;
                }
                text = this.ConcatFour(this.Labels[num4], " (", num4.ToString(), ")");
                text2 = this.ConcatArray(new string[] { " - ", this.Labels[num5], " (", num5.ToString(), ")" });
            }
            this.annotations.Add(new Marker(this.ConcatTwo("Frame#  ", text), false, this.labelColor, false));
            if (this.hoverIndex < this.EncodeString(this.GetDefaultEncoding(), this.annotations[this.itemIndex + 3].Label).Length)
            {
                this.hoverIndex = this.EncodeString(this.GetDefaultEncoding(), this.annotations[this.itemIndex + 3].Label).Length;
            }
            this.annotations.Add(new Marker(text2, false, this.labelColor, false));
            if (this.hoverIndex < this.EncodeString(this.GetDefaultEncoding(), this.annotations[this.itemIndex + 4].Label).Length)
            {
                this.hoverIndex = this.EncodeString(this.GetDefaultEncoding(), this.annotations[this.itemIndex + 4].Label).Length;
            }
        }
        if (this.ShowSpacingAndSampling)
        {
            if (this.currentLevel > 1)
            {
                this.annotations.Add(new Marker("", false, this.labelColor, false));
                this.annotations.Add(new Marker("Spacing:", false, this.labelColor, false));
                this.annotations.Add(new Marker(this.ConcatTwo(this.currentLevel.ToString(), " px"), false, this.labelColor, false));
                if (this.hoverIndex < this.EncodeString(this.GetDefaultEncoding(), this.annotations.Last().Label).Length)
                {
                    this.hoverIndex = this.EncodeString(this.GetDefaultEncoding(), this.annotations.Last().Label).Length;
                }
            }
            if (this.groupSize > 1)
            {
                this.annotations.Add(new Marker("", false, this.labelColor, false));
                this.annotations.Add(new Marker("Sampling:", false, this.labelColor, false));
                this.annotations.Add(new Marker(this.ConcatTwo("Group size: ", (2 * this.groupSize).ToString()), false, this.labelColor, false));
                if (this.hoverIndex < this.EncodeString(this.GetDefaultEncoding(), this.annotations.Last().Label).Length)
                {
                    this.hoverIndex = this.EncodeString(this.GetDefaultEncoding(), this.annotations.Last().Label).Length;
                }
            }
        }
        // Width is estimated as half the font size per encoded unit, plus padding. For example, 20
        // units at size 9 give 20 * 4 + 27 = 107 px.
        this.hoverChannel = this.hoverIndex * ((int)this.GetFontSize(this.GetControlFont(this)) / 2) + 5 + 12;
        // Final height counts every row actually added, at one font height each, plus 10 px.
        this.hoverSample = this.annotations.Count * this.GetFontHeight(this.GetControlFont(this));
        this.hoverSample += 10;
        this.hoverChannel += 10;
    }

    private void PaintChart(Graphics graphics)
    {
        SelectionState state = new SelectionState();
        // The box sits 11 px right of the cursor line and 20 px below the mouse. It is then pulled
        // back so it stays inside the right edge and above bottomMargin. The position is not
        // clamped at zero, so a box larger than the control can start off-screen.
        int x = this.plotHeight + 11;
        int y = this.LastMouseLocation.Y + 20;
        if (x + this.hoverChannel > GetWidth(this))
        {
            x = GetWidth(this) - this.hoverChannel;
        }
        if (y + this.hoverSample > GetHeight(this) - bottomMargin)
        {
            y = GetHeight(this) - bottomMargin - this.hoverSample;
        }
        state.EndPoint = new Point(x, y);
        state.CursorPoint = this.LastMouseLocation;
        state.Bounds = new Rectangle(x, y, this.hoverChannel, this.hoverSample);
        state.AnchorPoint = new Point(this.plotHeight, (int)this.topMargin);
        state.StartPoint = new Point(this.plotHeight, GetHeight(this) - bottomMargin);
        // These are the same guards as in BuildItems. Nothing is drawn unless the line is inside
        // the plot and IsDraggingBar holds.
        if (this.plotHeight >= this.leftMargin)
        {
            if (this.plotHeight < this.availableHeight + this.leftMargin)
            {
                if (this.IsDraggingBar)
                {
                    state.IsActive = true;
                }
            }
        }
        state.Markers = this.annotations;
        if (!state.IsActive)
        {
            return;
        }

        Pen pen = this.CreatePen(this.lineColor, 1f);
        // Dashes of 6 px with 3 px gaps; the lengths scale with the pen width of 1.
        pen.DashPattern = new float[]
        {
            6f,
            3f
        };
        using (pen)
        {
            this.DrawLineSegment(graphics, pen, state.AnchorPoint, state.StartPoint);
        }

        SolidBrush solidBrush = this.CreateSolidBrush(this.backBrushColor);
        using (solidBrush)
        {
            this.FillRectangleArea(graphics, solidBrush, state.Bounds);
        }

        int num = 0;
        using (SolidBrush textBrush = this.CreateSolidBrush(this.rulerBoxForeColor))
        using (List<Marker>.Enumerator enumerator = state.Markers.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                Marker current = enumerator.Current;
                this.DrawStringAt(graphics, current.Label, this.GetControlFont(this), textBrush, new PointF((float)(5 + state.EndPoint.X), (float)(5 + state.EndPoint.Y) + (float)num * (float)this.GetFontHeight(this.GetControlFont(this))));

                if (current.IsSelected)
                {
                    Pen pen2 = this.CreatePen(current.Highlight, 6f);
                    using (pen2)
                    {
                        // A 6 px thick, 15 px long colour swatch, placed one font size in from the
                        // row start and 6 px down.
                        this.DrawLineSegment(graphics, pen2, new Point(5 + state.EndPoint.X + (int)this.GetFontSize(this.GetControlFont(this)), 5 + state.EndPoint.Y + num * this.GetFontHeight(this.GetControlFont(this)) + 6), new Point(5 + state.EndPoint.X + (int)this.GetFontSize(this.GetControlFont(this)) + 15, 5 + state.EndPoint.Y + num * this.GetFontHeight(this.GetControlFont(this)) + 6));
                    }
                }

                if (current.IsLocked)
                {
                    SolidBrush solidBrush2 = this.CreateSolidBrush(current.Highlight);
                    using (solidBrush2)
                    {
                        PointF[] array = new PointF[3];
                        // A 6 px tall filled triangle whose tip points left, ending 9 px before
                        // the swatch start.
                        array[0] = new PointF((float)(5 + state.EndPoint.X + (int)this.GetFontSize(this.GetControlFont(this)) - 3), (float)(5 + state.EndPoint.Y + num * this.GetFontHeight(this.GetControlFont(this)) + 6 - 3));
                        array[1] = new PointF((float)(5 + state.EndPoint.X + (int)this.GetFontSize(this.GetControlFont(this)) - 3), (float)(5 + state.EndPoint.Y + num * this.GetFontHeight(this.GetControlFont(this)) + 6 + 3));
                        array[2] = new PointF((float)(5 + state.EndPoint.X + (int)this.GetFontSize(this.GetControlFont(this)) - 9), (float)(5 + state.EndPoint.Y + num * this.GetFontHeight(this.GetControlFont(this)) + 6));
                        this.FillPolygonShape(graphics, solidBrush2, array);
                    }
                }
                num++;
            }
        }
    }
}
