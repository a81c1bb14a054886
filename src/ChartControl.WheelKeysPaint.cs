/*
 * Handles mouse-wheel zoom, the Ctrl+A fit shortcut and painting for the chart control. Without
 * Ctrl, the wheel over a plot row rescales that row's axis around its center by a factor of 1.2.
 * With Ctrl over the plot, or over the strip below it, the wheel zooms horizontally by stepping
 * sample grouping and point spacing through powers of two, then shifts the scroll offset to keep
 * the cursor's point in place. Each zoom path ends with ArrangeRows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

public partial class ChartControl : Control
{
	protected override void OnMouseWheel(MouseEventArgs e)
	{
		bool control = (GetModifierKeys() & Keys.Control) == Keys.Control;
		if (!allowHorizontalZoom && !allowVerticalZoom)
		{
			return;
		}
		LastMouseLocation = GetMouseLocation(e);
		if (allowVerticalZoom && !control)
		{
			Rectangle plotArea = new Rectangle(leftMargin, topMargin, GetWidth(this), GetHeight(this) - topMargin - bottomMargin);
			if (plotArea.Contains(LastMouseLocation) && Axes.Count > 0)
			{
				// Plot height minus 8-pixel gaps, split evenly: height 400, margins 20 and 30,
				// three axes gives (400-50-16)/3 = 111.
				int rowHeight = (GetHeight(this) - topMargin - bottomMargin - (Axes.Count - 1) * 8) / Axes.Count;
				for (int i = 0; i < Axes.Count; i++)
				{
					int rowTop = topMargin + i * rowHeight + i * 8;
					Rectangle row = new Rectangle(leftMargin, rowTop, GetWidth(this) - leftMargin, rowHeight);
					if (!row.Contains(LastMouseLocation))
					{
						continue;
					}
					ChartAxis axis = Axes[i];
					if (GetWheelDelta(e) > 0)
					{
						// Zoom in: limits 0..12 give center 6 and half 5, so 1..11; skipped once
						// the half-range would fall below 0.0001.
						double center = axis.UpperLimit - (axis.UpperLimit - axis.LowerLimit) / 2.0;
						double half = (axis.UpperLimit - axis.LowerLimit) / 2.0 / 1.2;
						if (half >= 0.0001)
						{
							axis.UpperLimit = center + half;
							axis.LowerLimit = center - half;
							if (axis.UpperLimit >= Limits.MaxValue)
							{
								axis.UpperLimit = Limits.MaxValue;
							}
							if (axis.LowerLimit <= Limits.MinValue)
							{
								axis.LowerLimit = Limits.MinValue;
							}
						}
					}
					else if (GetWheelDelta(e) < 0)
					{
						double center = axis.UpperLimit - (axis.UpperLimit - axis.LowerLimit) / 2.0;
						// Zoom out: 0..12 becomes -1.2..13.2, then is clamped to Limits.
						double half = 1.2 * (axis.UpperLimit - axis.LowerLimit) / 2.0;
						axis.UpperLimit = center + half;
						axis.LowerLimit = center - half;
						if (axis.UpperLimit >= Limits.MaxValue)
						{
							axis.UpperLimit = Limits.MaxValue;
						}
						if (axis.LowerLimit <= Limits.MinValue)
						{
							axis.LowerLimit = Limits.MinValue;
						}
					}
					break;
				}
				ArrangeRows(false);
			}
		}
		if (!allowHorizontalZoom || Items.Count == 0 || Items[0].Samples.Count == 0)
		{
			base.OnMouseWheel(e);
			return;
		}
		bool overZoomArea = false;
		if (control)
		{
			Rectangle plotArea = new Rectangle(leftMargin, topMargin, GetWidth(this), GetHeight(this) - topMargin - bottomMargin);
			overZoomArea = plotArea.Contains(LastMouseLocation);
		}
		if (!overZoomArea)
		{
			Rectangle axisArea = new Rectangle(leftMargin, GetHeight(this) - bottomMargin, GetWidth(this) - leftMargin, ScrollBarHeight);
			overZoomArea = axisArea.Contains(LastMouseLocation);
		}
		if (overZoomArea && !(IsCapturing && allowRightClickCapture))
		{
			// Takes dataLock before this; any other path that holds both should take them in the
			// same order.
			lock (dataLock)
			{
				lock (this)
				{
					long previousWidth = contentWidth;
					if (GetWheelDelta(e) > 0)
					{
						// Zooming in first ungroups samples and rebuilds the series; point spacing
						// only doubles once groupSize is 1, and stops growing past half the plot
						// width.
						if (groupSize > 1)
						{
							if (IsPowerOfTwo(groupSize))
							{
								groupSize /= 2;
							}
							else
							{
								groupSize = PreviousPowerOfTwo(groupSize);
							}
							RebuildSeries();
						}
						else
						{
							if (IsPowerOfTwo(pointSpacing))
							{
								if (pointSpacing <= (GetWidth(this) - leftMargin) / 2)
								{
									pointSpacing *= 2;
								}
							}
							else
							{
								pointSpacing = NextPowerOfTwo(pointSpacing);
							}
							// Pixels spanned by all points: 100 points at spacing 4 gives 397.
							contentWidth = (pointCount - 1L) * pointSpacing + 1L;
						}
					}
					if (GetWheelDelta(e) < 0)
					{
						// Zooming out reverses the order: spacing shrinks to 1 before grouping
						// grows, up to a quarter of the first series' samples.
						if (pointSpacing > 1)
						{
							if (IsPowerOfTwo(pointSpacing))
							{
								pointSpacing /= 2;
							}
							else
							{
								pointSpacing = PreviousPowerOfTwo(pointSpacing);
							}
							contentWidth = (pointCount - 1L) * pointSpacing + 1L;
						}
						else if (groupSize < Items[0].Samples.Count / 4)
						{
							if (IsPowerOfTwo(groupSize))
							{
								groupSize *= 2;
							}
							else
							{
								groupSize = NextPowerOfTwo(groupSize);
							}
							RebuildSeries();
						}
					}
					// Scaling offset plus anchor keeps the data under the cursor fixed: offset
					// 100, anchor 50, width doubled gives 2*150-50 = 250.
					double ratio = (double)contentWidth / (double)previousWidth;
					int anchor = LastMouseLocation.X - leftMargin;
					if (contentWidth > scrollOffset + plotWidth || scrollOffset != 0L)
					{
						scrollOffset = (long)RoundValue(ratio * (scrollOffset + anchor)) - anchor;
					}
					else
					{
						// Here the offset is already zero and the content fits, so it stays at
						// zero instead of scrolling toward the cursor.
						scrollOffset = (long)RoundValue(ratio * scrollOffset);
					}
					if (scrollOffset < 0L)
					{
						scrollOffset = 0L;
					}
					ArrangeRows(false);
				}
			}
		}
		base.OnMouseWheel(e);
	}

	protected override void OnKeyDown(KeyEventArgs e)
	{
		// Fits points to the width and axes to the data, then marks the key handled.
		if (allowCtrlAFit && GetKeyData(e) == (Keys.A | Keys.Control) && sampleCount != 0L)
		{
			lock (this)
			{
				FitPointsToWidth(false);
				FitAxesToData();
				ArrangeRows(false);
				SetKeyHandled(e, true);
			}
		}
		base.OnKeyDown(e);
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		Graphics graphics = GetGraphics(e);
		lock (Items)
		{
			// Each axis row needs at least 10 pixels plus gaps and margins: four axes with margins
			// 20 and 30 need 40+24+50 = 114.
			if (GetHeight(this) < Axes.Count * 10 + (Axes.Count - 1) * 8 + topMargin + bottomMargin)
			{
				foreach (ChartSeries item in Items)
				{
					item.AxisIndex = 0;
				}
				AxisCount = 1;
				FitAxesToData();
				ArrangeRows(false);
				if (AxisTooMuch != null)
				{
					// The event is raised on a separate thread rather than inside the paint call.
					StartThread(CreateThread(new ThreadStart(RaiseAxisTooMuch)));
				}
			}
			DrawPlot(graphics);
			DrawHeadsAndLabels(graphics);
			DrawScrollThumb(graphics);
			base.OnPaint(e);
		}
	}
}
