/*
 * Turns mouse input into chart state. A left press picks a region: the strip left of the plot
 * starts tracking, the strip below it drives the scroll bar, and a plot row becomes the active
 * axis. Later moves then scroll, pan that axis or extend a right-button capture. OnMouseDown
 * stores MouseDownLocation and LastMouseLocation, which OnMouseMove and FrameAt read afterwards. A
 * capture's frame range is built during moves and reported only when the right button is released,
 * after which the selection fields are reset.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public partial class ChartControl : Control
{
    protected override void OnMouseDown(MouseEventArgs e)
    {
        FocusControl(this);
        // Both start at the press point; moves overwrite LastMouseLocation, while
        // MouseDownLocation stays as the fixed end of a capture.
        LastMouseLocation = GetMouseLocation(e);
        MouseDownLocation = GetMouseLocation(e);

        if (GetMouseButton(e) == MouseButtons.Left)
        {
            // The strip runs from x 0 to leftMargin and spans only the plot height, not the
            // margins or the scroll bar.
            Rectangle area = new Rectangle(0, topMargin, leftMargin, GetHeight(this) - topMargin - bottomMargin);
            if (area.Contains(LastMouseLocation))
            {
                IsTracking = true;
            }
            else
            {
                // The scroll bar strip lies directly under the plot, starting at the bottom margin
                // and ScrollBarHeight tall.
                area = new Rectangle(leftMargin, GetHeight(this) - bottomMargin, GetWidth(this) - leftMargin, ScrollBarHeight);
                if (area.Contains(LastMouseLocation))
                {
                    // IsOverThumb comes from the last OnMouseMove, so a press without a prior move
                    // sees whatever value that move or OnMouseLeave left.
                    if (IsOverThumb)
                    {
                        IsThumbGrabbed = true;
                        dragOffsetX = LastMouseLocation.X - ThumbBounds.X;
                    }
                    else
                    {
                        IsThumbGrabbed = false;
                    }

                    // The position follows the click x whether or not the thumb was hit, and
                    // IsScrollBarPressed makes each later move call SetScrollPosition again.
                    SetScrollPosition(LastMouseLocation.X);
                    IsScrollBarPressed = true;
                }
                else
                {
                    area = new Rectangle(leftMargin, topMargin, GetWidth(this) - leftMargin, GetHeight(this) - topMargin - bottomMargin);
                    if (area.Contains(LastMouseLocation) && Axes.Count > 0)
                    {
                        // Rows share the plot height after 8 px gaps between them. For example,
                        // height 400 with margins 20 and 40 and three axes gives (340 - 16) / 3 =
                        // 108, so rows start at 20, 136 and 252. A click in a gap matches no row
                        // and leaves ActiveAxis as it was.
                        int rowHeight = (GetHeight(this) - topMargin - bottomMargin - (Axes.Count - 1) * 8) / Axes.Count;
                        for (int i = 0; i < Axes.Count; i++)
                        {
                            int rowTop = topMargin + i * rowHeight + i * 8;
                            Rectangle row = new Rectangle(leftMargin, rowTop, GetWidth(this) - leftMargin, rowHeight);
                            if (row.Contains(LastMouseLocation))
                            {
                                ActiveAxis = i;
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
            // A capture starts only when there are ticks, since sampleCount is the upper bound
            // later.
            if (plotArea.Contains(LastMouseLocation) && allowRightClickCapture && sampleCount != 0L)
            {
                IsCapturing = true;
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
            IsScrollBarPressed = false;
            // Setting ActiveAxis to -1 ends panning, because OnMouseMove pans only while
            // ActiveAxis is zero or more.
            ActiveAxis = -1;
            IsOverThumb = false;
            IsHandleGrabbed = false;
            IsActive = false;
            ArrangeRows(false);
        }
        else if (GetMouseButton(e) == MouseButtons.Right && allowRightClickCapture)
        {
            // The selection fields are checked, ordered and rounded while dataLock is held.
            lock (dataLock)
            {
                if (selectionEnd != selectionStart && IsCapturing)
                {
                    // A capture dragged leftwards is swapped here so that start is not above end.
                    if (selectionEnd < selectionStart)
                    {
                        int swap = selectionEnd;
                        selectionEnd = selectionStart;
                        selectionStart = swap;
                    }

                    // With groupSize 3 the step is 6, so a start of 7 becomes 6 * (7 / 2) = 18 and
                    // an end of 9 becomes 6 * 4 + 5 = 29.
                    if (groupSize > 1)
                    {
                        int step = 2 * groupSize;
                        selectionStart = step * (selectionStart / 2);
                    }

                    if (groupSize > 1)
                    {
                        int step = 2 * groupSize;
                        selectionEnd = step * (selectionEnd / 2) + step - 1;
                    }

                    // Only a strictly increasing range inside [0, sampleCount) is reported. If
                    // rounding pushes the end past the last tick, the range is dropped.
                    if (selectionEnd > selectionStart && selectionStart >= 0 && selectionEnd < sampleCount)
                    {
                        OnRangeChanged(selectionStart, selectionEnd);
                    }
                }
            }

            // These fields are cleared after every right release, whether or not a range was
            // reported.
            IsCapturing = false;
            IsSelecting = false;
            selectionStart = 0;
            selectionEnd = 0;
        }

        base.OnMouseUp(e);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        // The earlier point is kept so that pans use the movement since the previous event.
        Point previous = LastMouseLocation;
        LastMouseLocation = GetMouseLocation(e);
        IsOverThumb = ThumbBounds.Contains(LastMouseLocation);

        if (IsScrollBarPressed)
        {
            SetScrollPosition(LastMouseLocation.X);
        }
        else if (ActiveAxis >= 0 && GetMouseButton(e) == MouseButtons.Left)
        {
            if (allowHorizontalPan)
            {
                // Dragging right brings earlier frames into view, within the scrollable range.
                scrollOffset -= LastMouseLocation.X - previous.X;
                // The upper limit is applied first, so when contentWidth is below plotWidth the
                // offset ends at 0.
                if (scrollOffset > contentWidth - plotWidth)
                    scrollOffset = contentWidth - plotWidth;
                if (scrollOffset < 0L)
                    scrollOffset = 0L;
            }

            if (allowVerticalPan)
            {
                // The limits move by the dragged share of the row, so the curve follows the
                // pointer.
                int rowHeight = (GetHeight(this) - topMargin - bottomMargin - (Axes.Count - 1) * 8) / Axes.Count;
                ChartAxis axis = Axes[ActiveAxis];
                // With a row 108 px tall and limits 0 to 100, a 27 px move gives 27 / 108 * 100 =
                // 25, so the limits become 25 to 125.
                double shift = (double)(LastMouseLocation.Y - previous.Y) / rowHeight * (axis.UpperLimit - axis.LowerLimit);
                axis.UpperLimit += shift;
                axis.LowerLimit += shift;
            }
        }

        if (IsCapturing)
        {
            // Both ends are worked out again on each move, from the press point to the current
            // point.
            selectionStart = FrameAt(MouseDownLocation.X);
            selectionEnd = FrameAt(LastMouseLocation.X);
            IsSelecting = true;
        }

        Rectangle plotArea = new Rectangle(leftMargin, topMargin, GetWidth(this) - leftMargin, GetHeight(this) - topMargin - bottomMargin);
        IsHoverShown = showChannelValues && plotArea.Contains(LastMouseLocation);
        if (IsHoverShown)
        {
            BuildHoverRows();
        }

        ArrangeRows(false);
        base.OnMouseMove(e);
    }

    /// <summary>
    /// The plotted point under x, found as BuildHoverRows finds it and kept inside the stored points.
    /// </summary>
    private int FrameAt(int x)
    {
        // With scrollOffset 100, x 150, leftMargin 50 and pointSpacing 4, the value is (100 + 150
        // - 50) / 4 = 50. The result is then clamped to 0 through pointCount - 1, and an empty
        // chart gives 0.
        long frame = (long)RoundValue(((double)scrollOffset + x - leftMargin) / pointSpacing);
        if (frame > pointCount - 1L)
            frame = pointCount - 1L;
        return frame < 0L ? 0 : (int)frame;
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        // Leaving clears the hover and thumb flags but keeps IsScrollBarPressed, IsCapturing and
        // ActiveAxis, which are cleared only when a button is released.
        IsOverThumb = false;
        IsHandleGrabbed = false;
        IsActive = false;
        IsHoverShown = false;
        ArrangeRows(false);
        base.OnMouseLeave(e);
    }
}
