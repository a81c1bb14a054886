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
				// Rows share the height left after 8 px gaps: 350 px for 3 axes gives (350 − 16) /
				// 3 = 111 px each.
				int rowHeight = (GetHeight(this) - topMargin - bottomMargin - (Axes.Count - 1) * 8) / Axes.Count;
				for (int i = 0; i < Axes.Count; i++)
				{
					int rowTop = topMargin + i * rowHeight + i * 8;
					Rectangle row = new Rectangle(leftMargin, rowTop, GetWidth(this) - leftMargin, rowHeight);
					if (!row.Contains(LastMouseLocation))
					{
						continue;
					}
					AnimationSettings axis = Axes[i];
					if (GetWheelDelta(e) > 0)
					{
						// Zooming in shrinks the range by 1.2 around its midpoint: 0..12 becomes
						// 1..11. Below a half-range of 0.0001 the limits stay unchanged.
						double center = axis.UpperLimit - (axis.UpperLimit - axis.LowerLimit) / 2.0;
						double half = (axis.UpperLimit - axis.LowerLimit) / 2.0 / 1.2;
						if (half >= 0.0001)
						{
							axis.UpperLimit = center + half;
							axis.LowerLimit = center - half;
							if (axis.UpperLimit >= 2147483647.0)
							{
								axis.UpperLimit = 2147483647.0;
							}
							if (axis.LowerLimit <= -2147483647.0)
							{
								axis.LowerLimit = -2147483647.0;
							}
						}
					}
					else if (GetWheelDelta(e) < 0)
					{
						double center = axis.UpperLimit - (axis.UpperLimit - axis.LowerLimit) / 2.0;
						double half = 1.2 * (axis.UpperLimit - axis.LowerLimit) / 2.0;
						axis.UpperLimit = center + half;
						axis.LowerLimit = center - half;
						if (axis.UpperLimit >= 2147483647.0)
						{
							axis.UpperLimit = 2147483647.0;
						}
						if (axis.LowerLimit <= -2147483647.0)
						{
							axis.LowerLimit = -2147483647.0;
						}
					}
					break;
				}
				ArrangeRows(false);
			}
		}
		if (!allowHorizontalZoom || Items.Count == 0 || Items[0].XOffsets.Count == 0)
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
			// Without Ctrl, only the time-axis strip under the plot zooms time.
			Rectangle axisArea = new Rectangle(leftMargin, GetHeight(this) - bottomMargin, GetWidth(this) - leftMargin, ColumnGap);
			overZoomArea = axisArea.Contains(LastMouseLocation);
		}
		if (overZoomArea && !(IsDragging && allowRightClickCapture))
		{
			// Takes dataSource before this; any other path that holds both should take them in the
			// same order.
			object obj = dataSource;
			bool lockTaken = false;
			try
			{
				EnterMonitor(obj, ref lockTaken);
				ChartControl chart = this;
				bool lockTaken2 = false;
				try
				{
					EnterMonitor(chart, ref lockTaken2);
					long previousWidth = lastTickX;
					if (GetWheelDelta(e) > 0)
					{
						// Wheel up first undoes grouping and widens point spacing only once
						// groupSize is 1.
						if (groupSize > 1)
						{
							if (IsWholeRatio(groupSize))
							{
								groupSize /= 2;
							}
							else
							{
								groupSize = CeilLog2(groupSize);
							}
							RebuildSeries();
						}
						else
						{
							if (IsWholeRatio(currentLevel))
							{
								// Spacing doubles only while it is at most half the plot width.
								if (currentLevel <= (GetWidth(this) - leftMargin) / 2)
								{
									currentLevel *= 2;
								}
							}
							else
							{
								currentLevel = FloorLog2(currentLevel);
							}
							// With 101 ticks at spacing 4 the content is 100 × 4 + 1 = 401 px
							// wide.
							lastTickX = (endTicks - 1L) * currentLevel + 1L;
						}
					}
					if (GetWheelDelta(e) < 0)
					{
						if (currentLevel > 1)
						{
							if (IsWholeRatio(currentLevel))
							{
								currentLevel /= 2;
							}
							else
							{
								currentLevel = CeilLog2(currentLevel);
							}
							lastTickX = (endTicks - 1L) * currentLevel + 1L;
						}
						else if (groupSize < Items[0].XOffsets.Count / 4)
						{
							if (IsWholeRatio(groupSize))
							{
								groupSize *= 2;
							}
							else
							{
								groupSize = FloorLog2(groupSize);
							}
							RebuildSeries();
						}
					}
					double ratio = (double)lastTickX / (double)previousWidth;
					int anchor = LastMouseLocation.X - leftMargin;
					// While everything fits and nothing is scrolled, the zoom anchors at the left
					// edge instead of at the cursor.
					if (lastTickX > baseOffset + availableHeight || baseOffset != 0L)
					{
						// Scaling the offset plus the cursor distance, then removing that
						// distance, keeps the sample under the cursor in place: offset 100, anchor
						// 50, ratio 2 gives 2 × 150 − 50 = 250.
						baseOffset = (long)RoundValue(ratio * (baseOffset + anchor)) - anchor;
					}
					else
					{
						baseOffset = (long)RoundValue(ratio * baseOffset);
					}
					if (baseOffset < 0L)
					{
						baseOffset = 0L;
					}
					ArrangeRows(false);
				}
				finally
				{
					if (lockTaken2)
					{
						ExitMonitor(chart);
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					ExitMonitor(obj);
				}
			}
		}
		base.OnMouseWheel(e);
	}

	protected override void OnKeyDown(KeyEventArgs e)
	{
		if (allowCtrlAFit && GetKeyData(e) == (Keys.A | Keys.Control) && lastTickW != 0L)
		{
			ChartControl chart = this;
			bool lockTaken = false;
			try
			{
				EnterMonitor(chart, ref lockTaken);
				LayoutItems(false);
				ArrangeSegments();
				ArrangeRows(false);
				SetKeyHandled(e, true);
			}
			finally
			{
				if (lockTaken)
				{
					ExitMonitor(chart);
				}
			}
		}
		base.OnKeyDown(e);
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		Graphics graphics = GetGraphics(e);
		List<ChartSeries> items = Items;
		bool lockTaken = false;
		try
		{
			EnterMonitor(items, ref lockTaken);
			// Each row needs at least 10 px plus 8 px gaps; 3 axes with margins 20 and 30 need 96
			// px.
			if (GetHeight(this) < Axes.Count * 10 + (Axes.Count - 1) * 8 + topMargin + bottomMargin)
			{
				foreach (ChartSeries item in Items)
				{
					item.Index = 0;
				}
				AxisCount = 1;
				ArrangeSegments();
				ArrangeRows(false);
				if (axisTooMuchHandler != null)
				{
					StartThread(CreateThread(new ThreadStart(RaiseAxisTooMuch)));
				}
			}
			DrawBackground(graphics);
			DrawContent(graphics);
			DrawScrollThumb(graphics);
			base.OnPaint(e);
		}
		finally
		{
			if (lockTaken)
			{
				ExitMonitor(items);
			}
		}
	}
}
