using System;
using System.Drawing;
using System.Windows.Forms;

public partial class ChartControl : Control
{
    protected override void OnMouseDown(MouseEventArgs e)
    {
        FocusControl(this);
        LastMouseLocation = GetMouseLocation(e);
        MouseDownLocation = GetMouseLocation(e);

        if (GetMouseButton(e) == MouseButtons.Left)
        {
            // The left margin strip is tested first, so it takes precedence over the plot.
            Rectangle area = new Rectangle(0, topMargin, leftMargin, GetHeight(this) - topMargin - bottomMargin);
            if (area.Contains(LastMouseLocation))
            {
                IsTracking = true;
            }
            else
            {
                area = new Rectangle(leftMargin, GetHeight(this) - bottomMargin, GetWidth(this) - leftMargin, ColumnGap);
                if (area.Contains(LastMouseLocation))
                {
                    if (IsHotTrack)
                    {
                        IsContextActive = true;
                        // Keep the press offset within the handle, so dragging moves the handle
                        // without jumping.
                        dragOffsetX = LastMouseLocation.X - HandleBounds.X;
                    }
                    else
                    {
                        IsContextActive = false;
                    }

                    SetScrollPosition(LastMouseLocation.X);
                    IsPressed = true;
                }
                else
                {
                    area = new Rectangle(leftMargin, topMargin, GetWidth(this) - leftMargin, GetHeight(this) - topMargin - bottomMargin);
                    if (area.Contains(LastMouseLocation) && Axes.Count > 0)
                    {
                        // Rows share the plot height after 8 px gaps between them. For example,
                        // height 400 with margins 20 and 40 and three axes gives (340 - 16) / 3 =
                        // 108, so rows start at 20, 136 and 252. A click in a gap matches no row
                        // and leaves ActiveIndex as it was.
                        int rowHeight = (GetHeight(this) - topMargin - bottomMargin - (Axes.Count - 1) * 8) / Axes.Count;
                        for (int i = 0; i < Axes.Count; i++)
                        {
                            int rowTop = topMargin + i * rowHeight + i * 8;
                            Rectangle row = new Rectangle(leftMargin, rowTop, GetWidth(this) - leftMargin, rowHeight);
                            if (row.Contains(LastMouseLocation))
                            {
                                ActiveIndex = i;
                                break;
                            }
                        }
                    }
                }
            }
        }

        if (GetMouseButton(e) == MouseButtons.Right)
        {
            Rectangle plotArea = new Rectangle(leftMargin, topMargin, GetWidth(this) - leftMargin, GetHeight(this) - topMargin - bottomMargin);
            // A capture starts only when there are ticks, since lastTickW is the upper bound
            // later.
            if (plotArea.Contains(LastMouseLocation) && allowRightClickCapture && lastTickW != 0L)
            {
                IsDragging = true;
                ArrangeRows(false);
            }
        }

        base.OnMouseDown(e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        if (GetMouseButton(e) == MouseButtons.Left)
        {
            IsTracking = false;
            IsPressed = false;
            ActiveIndex = -1;
            IsHotTrack = false;
            IsHandleGrabbed = false;
            IsActive = false;
            ArrangeRows(false);
        }
        else if (GetMouseButton(e) == MouseButtons.Right && allowRightClickCapture)
        {
            lock (dataSource)
            {
                // Equal ends mean a right click without a drag, so nothing is reported.
                if (dragStartY != dragStartX && IsDragging)
                {
                    // Put the ends in order, so a drag in either direction gives X as the lower
                    // bound.
                    if (dragStartY < dragStartX)
                    {
                        int swap = dragStartY;
                        dragStartY = dragStartX;
                        dragStartX = swap;
                    }

                    if (groupSize > 1)
                    {
                        int step = 2 * groupSize;
                        dragStartX = step * (dragStartX / 2);
                    }

                    if (groupSize > 1)
                    {
                        int step = 2 * groupSize;
                        dragStartY = step * (dragStartY / 2) + step - 1;
                    }

                    // Only a strictly increasing range inside [0, lastTickW) is reported. If
                    // rounding pushes the end past the last tick, the range is dropped.
                    if (dragStartY > dragStartX && dragStartX >= 0 && dragStartY < lastTickW)
                    {
                        OnRangeChanged(dragStartX, dragStartY);
                    }
                }
            }

            IsDragging = false;
            IsSelecting = false;
            dragStartX = 0;
            dragStartY = 0;
        }

        base.OnMouseUp(e);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        Point previous = LastMouseLocation;
        LastMouseLocation = GetMouseLocation(e);
        IsHotTrack = HandleBounds.Contains(LastMouseLocation);

        if (IsPressed)
        {
            SetScrollPosition(LastMouseLocation.X);
        }
        else if (ActiveIndex >= 0 && GetMouseButton(e) == MouseButtons.Left)
        {
            if (allowHorizontalPan)
            {
                // Dragging right brings earlier frames into view, within the scrollable range.
                baseOffset -= LastMouseLocation.X - previous.X;
                if (baseOffset > lastTickX - availableHeight)
                    baseOffset = lastTickX - availableHeight;
                if (baseOffset < 0L)
                    baseOffset = 0L;
            }

            if (allowVerticalPan)
            {
                // The limits move by the dragged share of the row, so the curve follows the
                // pointer.
                int rowHeight = (GetHeight(this) - topMargin - bottomMargin - (Axes.Count - 1) * 8) / Axes.Count;
                AnimationSettings axis = Axes[ActiveIndex];
                double shift = (double)(LastMouseLocation.Y - previous.Y) / rowHeight * (axis.UpperLimit - axis.LowerLimit);
                axis.UpperLimit += shift;
                axis.LowerLimit += shift;
            }
        }

        if (IsDragging)
        {
            dragStartX = FrameAt(MouseDownLocation.X);
            dragStartY = FrameAt(LastMouseLocation.X);
            IsSelecting = true;
        }

        Rectangle plotArea = new Rectangle(leftMargin, topMargin, GetWidth(this) - leftMargin, GetHeight(this) - topMargin - bottomMargin);
        IsDraggingBar = isLocked && plotArea.Contains(LastMouseLocation);
        if (IsDraggingBar)
        {
            BuildItems();
        }

        ArrangeRows(false);
        base.OnMouseMove(e);
    }

    /// <summary>
    /// The plotted point under x, found as BuildItems finds it and kept inside the stored points.
    /// </summary>
    private int FrameAt(int x)
    {
        long frame = (long)RoundValue(((double)baseOffset + x - leftMargin) / currentLevel);
        if (frame > endTicks - 1L)
            frame = endTicks - 1L;
        return frame < 0L ? 0 : (int)frame;
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        IsHotTrack = false;
        IsHandleGrabbed = false;
        IsActive = false;
        IsDraggingBar = false;
        ArrangeRows(false);
        base.OnMouseLeave(e);
    }
}
