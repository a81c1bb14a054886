/*
 * Lays out the chart: ArrangeRows snaps each axis's limits to nearby integers, picks a tick period
 * for each axis, sets the margins, plot area, scroll bar height and visible content width, then
 * invalidates the control. FindVisiblePoints then reads plotWidth, pointSpacing, pointCount and
 * scrollOffset to find the first and last point indices in view. It relies on plotWidth, which
 * ArrangeRows sets, so ArrangeRows has to run first after a resize or a change to the head or
 * scroll-bar flags.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

public partial class ChartControl : Control
{
	public void ArrangeRows(bool refresh = false)
	{
		int maxLabelLength = 0;
		int labelLength = 0;
		uint period = 0u;
		uint remaining = 0u;
		uint magnitude = 0u;
		int labelWidth = 0;
		// The height, less the margins and an 8-pixel gap between axes, is split evenly among the
		// axes. The margins used here are the ones left by the previous call, because they are set
		// again further down.
		int rowHeight = (GetHeight(this) - topMargin - bottomMargin - (Axes.Count - 1) * 8) / Axes.Count;
		foreach (ChartAxis item in Axes)
		{
			ChartAxis axis = item;
			// A limit within 1e-6 of an integer is snapped to it, so 99.9999995 becomes 100 and
			// the int casts below give 100 rather than 99.
			if (AbsoluteDouble(axis.UpperLimit - FloorValue(axis.UpperLimit)) < 1E-06)
			{
				axis.UpperLimit = FloorValue(axis.UpperLimit);
			}
			else if (AbsoluteDouble(axis.UpperLimit - CeilingValue(axis.UpperLimit)) < 1E-06)
			{
				axis.UpperLimit = CeilingValue(axis.UpperLimit);
			}
			if (AbsoluteDouble(axis.LowerLimit - FloorValue(axis.LowerLimit)) < 1E-06)
			{
				axis.LowerLimit = FloorValue(axis.LowerLimit);
			}
			else if (AbsoluteDouble(axis.LowerLimit - CeilingValue(axis.LowerLimit)) < 1E-06)
			{
				axis.LowerLimit = CeilingValue(axis.LowerLimit);
			}
			axis.Amplitude = axis.UpperLimit - axis.LowerLimit;
			if (AbsoluteDouble(axis.Amplitude - FloorValue(axis.Amplitude)) < 1E-06)
			{
				axis.Amplitude = FloorValue(axis.Amplitude);
			}
			else if (AbsoluteDouble(axis.Amplitude - CeilingValue(axis.Amplitude)) < 1E-06)
			{
				axis.Amplitude = CeilingValue(axis.Amplitude);
			}
			int value = (int)axis.UpperLimit;
			int upperLength = GetStringLength(value.ToString());
			value = (int)axis.LowerLimit;
			labelLength = MaxInt(upperLength, GetStringLength(value.ToString()));
			// Labels are at least 5 characters wide. maxLabelLength keeps the widest label over
			// all axes, so labelWidth ends up covering every axis.
			if (labelLength < 5)
			{
				labelLength = 5;
			}
			if (maxLabelLength < labelLength)
			{
				maxLabelLength = labelLength;
			}
			// Each character is taken as half the font size wide, so 6 characters at size 10 give
			// 30 pixels.
			labelWidth = maxLabelLength * ((int)GetFontSize(GetControlFont(this)) / 2);
			axis.TopValue = (int)FloorValue(axis.UpperLimit);
			axis.BottomValue = (int)CeilingValue(axis.LowerLimit);
			axis.Count = (uint)axis.Amplitude;
			period = 1u;
			remaining = axis.Count;
			magnitude = 0u;
			// Counts the decimal digits of Count and sets magnitude to 10^(digits-2). For Count
			// 300 that is 3 digits and magnitude 10, and 300 falls between 250 and 500, so period
			// is 50.
			while (remaining != 0)
			{
				magnitude++;
				remaining /= 10u;
			}
			magnitude = (uint)PowerValue(10.0, magnitude - 2u);
			if (magnitude == 0)
			{
				period = 1u;
			}
			else if (axis.Count >= 10uL * magnitude && axis.Count < 25uL * magnitude)
			{
				period = (uint)(2.5 * magnitude);
			}
			else if (axis.Count >= 25uL * magnitude && axis.Count < 50uL * magnitude)
			{
				period = 5u * magnitude;
			}
			else if (axis.Count >= 50uL * magnitude && axis.Count < 100uL * magnitude)
			{
				period = 10u * magnitude;
			}
			// The period steps 1, 2, 5, 10, 25, then 2.5, 5 and 10 times a magnitude that grows
			// tenfold, until one period spans at least 50 pixels. With rowHeight 201 and a range
			// of 100, period 10 spans 20 pixels, so it moves to 25, which spans 50.
			while ((int)CeilingValue((double)((double)period * (double)(rowHeight - 1) / (axis.UpperLimit - axis.LowerLimit))) < 50 && period < 536870911)
			{
				if (period == 1u)
				{
					period = 2u;
				}
				else if (period == 2u)
				{
					period = 5u;
				}
				else if (period == 5u)
				{
					period = 10u;
				}
				else if (period == 10u)
				{
					period = 25u;
					magnitude = 10u;
				}
				else if (period == (uint)(2.5 * magnitude))
				{
					period = 5u * magnitude;
				}
				else if (period == 5u * magnitude)
				{
					period = 10u * magnitude;
				}
				else if (period == 10u * magnitude)
				{
					period = 25u * magnitude;
					magnitude *= 10u;
				}
			}
			axis.Period = period;
			// tickSpacing is overwritten on each pass, so it keeps the last axis's value.
			tickSpacing = (int)CeilingValue((double)((double)period * (double)(rowHeight - 1) / (axis.UpperLimit - axis.LowerLimit)));
		}
		if (showLeftHead)
		{
			leftMargin = labelWidth + 8 + 5;
		}
		else
		{
			leftMargin = 0;
		}
		if (showTopHead)
		{
			topMargin = 40;
		}
		else
		{
			topMargin = 5;
		}
		// A shown scroll bar adds 25 pixels to the bottom margin.
		if (showBottomHead && showScrollBar)
		{
			bottomMargin = 60;
			ScrollBarHeight = 25;
		}
		else if (showBottomHead && !showScrollBar)
		{
			bottomMargin = 35;
			ScrollBarHeight = 0;
		}
		else if (!showBottomHead && showScrollBar)
		{
			bottomMargin = 30;
			ScrollBarHeight = 25;
		}
		else if (!showBottomHead && !showScrollBar)
		{
			bottomMargin = 5;
			ScrollBarHeight = 25;
		}
		labelChars = maxLabelLength;
		PlotAreaWidth = GetWidth(this) - leftMargin;
		PlotAreaHeight = GetHeight(this) - topMargin - bottomMargin;
		if (PlotAreaWidth < 0)
		{
			PlotAreaWidth = 0;
		}
		if (PlotAreaHeight < 0)
		{
			PlotAreaHeight = 0;
		}
		plotWidth = GetWidth(this) - leftMargin;
		// Point i sits at pixel i*pointSpacing+1, so 5 points spaced 10 apart need 41 pixels.
		contentWidth = (pointCount - 1) * pointSpacing + 1;
		visibleWidth = (int)(contentWidth - scrollOffset);
		if (visibleWidth > plotWidth)
		{
			visibleWidth = plotWidth;
		}
		InvalidateControl(this);
	}

	public void FindVisiblePoints()
	{
		long tickPosition = 0;
		// Gives the first point at or past scrollOffset. With offset 25 and spacing 10 this is
		// point 3 at pixel 31. A positive gap then steps back to point 2, leaving firstPointOffset
		// at -5, so a partly hidden point on the left is drawn.
		int firstTick = (int)FloorValue((scrollOffset - 1.0) / (double)pointSpacing) + 1;
		firstVisiblePoint = firstTick;
		firstPointOffset = (int)((long)(firstTick + 1 - 1) * (long)pointSpacing + 1 - scrollOffset) - 1;
		if (firstPointOffset > 0)
		{
			firstVisiblePoint--;
			firstPointOffset -= pointSpacing;
		}
		// With offset 25, width 100 and spacing 10, point 12 at pixel 121 is the last one inside.
		// The 4 pixels left over add point 13, which is then clamped to pointCount-1.
		int lastTick = (int)FloorValue(((double)scrollOffset + (double)plotWidth - 1.0) / (double)pointSpacing) + 1;
		lastVisiblePoint = lastTick - 1;
		tickPosition = lastVisiblePoint * pointSpacing + 1;
		trailingWidth = (int)((long)plotWidth - (tickPosition - scrollOffset));
		if (trailingWidth > 0)
		{
			lastVisiblePoint++;
		}
		if (lastVisiblePoint > pointCount - 1)
		{
			lastVisiblePoint = (int)pointCount - 1;
			trailingWidth = 0;
		}
	}

	protected virtual int MeasureTextWidth(string text, Font font)
	{
		// Width is counted per encoded byte, not per character. Each byte takes half the font
		// size, plus 2 if bold, plus 5. So 4 bytes at size 10 give 25 pixels, or 33 in bold.
		int length = EncodeString(GetDefaultEncoding(), text).Length;
		if (IsFontBold(font))
		{
			return (int)(5f + (float)length * (GetFontSize(font) / 2f + 2f));
		}
		return (int)(5f + (float)length * (GetFontSize(font) / 2f));
	}

	protected virtual int GetTextLength(string text)
	{
		return EncodeString(GetDefaultEncoding(), text).Length;
	}
}
