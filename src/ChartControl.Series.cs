using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

public partial class ChartControl : Control
{
	public event NotifyHandler Cleared;

	public void RemoveItem(int index)
	{
		ChartSeries removed = Items[index];
		Items.RemoveAt(index);
		// Removing the last series resets scrolling and label state the same way Reset does.
		if (Items.Count == 0)
		{
			lastVisiblePoint = -1;
			groupSize = 1;
			pointSpacing = 1;
			firstTick = 0L;
			contentWidth = 0L;
			scrollOffset = 0L;
			sampleCount = 0L;
			pointCount = 0L;
			firstVisiblePoint = 0;
			trailingWidth = 0;
			firstPointOffset = 0;
			visibleWidth = 0;
			Labels.Clear();
		}
		if (SeriesRemoved != null)
		{
			ItemEventHandler eventHandler = SeriesRemoved;
			// The event carries the removed series' title, tint and the index it had before
			// removal.
			ItemChangedEventArgs e = new ItemChangedEventArgs(removed.Title, removed.Tint, index);
			eventHandler(this, e);
		}
	}

	public void Reset()
	{
		Items.Clear();
		if (Cleared != null)
		{
			Cleared(this);
		}
		lastVisiblePoint = -1;
		groupSize = 1;
		pointSpacing = 1;
		firstTick = 0L;
		contentWidth = 0L;
		scrollOffset = 0L;
		sampleCount = 0L;
		pointCount = 0L;
		firstVisiblePoint = 0;
		trailingWidth = 0;
		firstPointOffset = 0;
		visibleWidth = 0;
		Labels.Clear();
	}

	/// <summary>
	/// Clears point data but keeps the series, their styles and the axis limits; groupSize and
	/// pointSpacing are left as they are.
	/// </summary>
	public void ResetSeries()
	{
		lock (dataLock)
		{
			// Locks are taken as dataLock, then this control; the other layout methods use the
			// same order.
			lock (this)
			{
				foreach (ChartSeries item in Items)
				{
					item.Samples.Clear();
					item.Points.Clear();
					item.PendingSamples.Clear();
				}
				firstTick = 0L;
				contentWidth = 0L;
				scrollOffset = 0L;
				sampleCount = 0L;
				pointCount = 0L;
				lastVisiblePoint = -1;
				firstVisiblePoint = 0;
				trailingWidth = 0;
				firstPointOffset = 0;
				visibleWidth = 0;
				Labels.Clear();
			}
		}
	}

	public void ResetView()
	{
		lock (dataLock)
		{
			lock (this)
			{
				// Resets point spacing and grouping before the series are rebuilt.
				pointSpacing = 1;
				groupSize = 1;
				RebuildSeries();
				foreach (ChartAxis item in Axes)
				{
					// Every axis goes back to the fixed range -10 to 10.
					item.UpperLimit = Limits.UpperBound;
					item.LowerLimit = Limits.LowerBound;
				}
				ArrangeRows(false);
			}
		}
	}

	public void ResetAxisLimits()
	{
		lock (dataLock)
		{
			lock (this)
			{
				foreach (ChartAxis item in Axes)
				{
					item.UpperLimit = Limits.UpperBound;
					item.LowerLimit = Limits.LowerBound;
				}
				ArrangeRows(false);
			}
		}
	}

	public void ResetZoom()
	{
		lock (dataLock)
		{
			lock (this)
			{
				pointSpacing = 1;
				groupSize = 1;
				RebuildSeries();
				ArrangeRows(false);
			}
		}
	}

	public void RefitAxes()
	{
		// Does nothing while sampleCount is zero; the check is made before the lock is taken.
		if (sampleCount != 0L)
		{
			lock (this)
			{
				FitAxesToData();
				ArrangeRows(false);
			}
		}
	}

	public void RefitPoints()
	{
		if (sampleCount != 0L)
		{
			lock (this)
			{
				FitPointsToWidth(false);
				ArrangeRows(false);
			}
		}
	}

	public void SetItemColor(int index, Color color)
	{
		if (index < Items.Count)
		{
			Items[index].Tint = color;
			ArrangeRows(false);
		}
	}

	public void SetItemStyle(int index, RouteMode style)
	{
		if (index < Items.Count)
		{
			Items[index].Style = style;
			ArrangeRows(false);
		}
	}

	public void SetItemVisible(int index, bool visible)
	{
		if (index < Items.Count)
		{
			Items[index].IsVisible = visible;
			ArrangeRows(false);
		}
	}

	public void SetItemAxis(int index, int axis)
	{
		if (index < Items.Count)
		{
			// An out-of-range axis index is ignored and the series keeps its axis.
			if (axis < 0 || axis >= Axes.Count)
			{
				return;
			}
			Items[index].AxisIndex = axis;
			ArrangeRows(false);
		}
	}

	public void SetAxisLimits(int axis, double upper, double lower)
	{
		if (axis < 0 || axis >= Axes.Count)
		{
			return;
		}
		lock (this)
		{
			Axes[axis].UpperLimit = upper;
			Axes[axis].LowerLimit = lower;
		}
		// Runs after the lock is released.
		ArrangeRows(false);
	}

	public void UpdateScrollRange(int addedPoints)
	{
		// When all data fits, scrolling is pinned to the start.
		if (plotWidth >= contentWidth)
		{
			scrollOffset = 0L;
			return;
		}
		if (autoFitX)
		{
			scrollOffset = 0L;
			return;
		}
		if (autoScrollToEnd)
		{
			// Keeps the newest data in view, e.g. contentWidth 500 and plotWidth 200 give an
			// offset of 300.
			scrollOffset = contentWidth - plotWidth;
			return;
		}
		// Example: addedPoints 2, spacing 3, widths 200 and 180 move the offset by 6 - 20 = -14.
		scrollOffset += addedPoints * pointSpacing - (plotWidth - visibleWidth);
	}
}
