using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

public partial class ChartControl : Control
{
	/// <summary>
	/// Lock-free add: the loop combines with the handler last read and retries if another thread
	/// replaced it before CompareExchange stored the result.
	/// </summary>
	public event NotifyHandler Refreshed
	{
		add
		{
			NotifyHandler val = refreshHandler;
			NotifyHandler val2;
			do
			{
				val2 = val;
				NotifyHandler value2 = (NotifyHandler)Delegate.Combine((Delegate)val2, (Delegate)value);
				val = Interlocked.CompareExchange(ref refreshHandler, value2, val2);
			}
			while (val != val2);
		}
		remove
		{
			// Same retry loop as add, so concurrent removals and additions are not lost.
			NotifyHandler val = refreshHandler;
			NotifyHandler val2;
			do
			{
				val2 = val;
				NotifyHandler value2 = (NotifyHandler)Delegate.Remove((Delegate)val2, (Delegate)value);
				val = Interlocked.CompareExchange(ref refreshHandler, value2, val2);
			}
			while (val != val2);
		}
	}

	public void RemoveItem(int b)
	{
		ChartSeries removed = Items[b];
		Items.RemoveAt(b);
		// Removing the last series resets scrolling and label state the same way Reset does.
		if (Items.Count == 0)
		{
			headerBottom = -1;
			groupSize = 1;
			currentLevel = 1;
			firstTick = 0L;
			lastTickX = 0L;
			baseOffset = 0L;
			lastTickW = 0L;
			endTicks = 0L;
			anchorIndex = 0;
			firstVisible = 0;
			dragStart = 0;
			contentHeight = 0;
			Labels.Clear();
		}
		if (hitTester != null)
		{
			ItemEventHandler eventHandler = hitTester;
			// The event carries the removed series' title, tint and the index it had before
			// removal.
			ItemChangedEventArgs e = new ItemChangedEventArgs(removed.Title, removed.Tint, b);
			eventHandler(this, e);
		}
	}

	public void Reset()
	{
		Items.Clear();
		if (refreshHandler != null)
		{
			refreshHandler(this);
		}
		headerBottom = -1;
		groupSize = 1;
		currentLevel = 1;
		firstTick = 0L;
		lastTickX = 0L;
		baseOffset = 0L;
		lastTickW = 0L;
		endTicks = 0L;
		anchorIndex = 0;
		firstVisible = 0;
		dragStart = 0;
		contentHeight = 0;
		Labels.Clear();
	}

	/// <summary>
	/// Clears point data but keeps the series, their styles and the axis limits; groupSize and
	/// currentLevel are left as they are.
	/// </summary>
	public void ResetSeries()
	{
		object obj = dataSource;
		bool lockTaken = false;
		try
		{
			// Locks are taken as dataSource, then this control; the other layout methods use the
			// same order.
			Monitor.Enter(obj, ref lockTaken);
			ChartControl obj2 = this;
			bool lockTaken2 = false;
			try
			{
				Monitor.Enter(obj2, ref lockTaken2);
				foreach (ChartSeries item in Items)
				{
					item.XOffsets.Clear();
					item.YPositions.Clear();
					item.YOffsets.Clear();
				}
				firstTick = 0L;
				lastTickX = 0L;
				baseOffset = 0L;
				lastTickW = 0L;
				endTicks = 0L;
				headerBottom = -1;
				anchorIndex = 0;
				firstVisible = 0;
				dragStart = 0;
				contentHeight = 0;
				Labels.Clear();
			}
			finally
			{
				if (lockTaken2)
				{
					Monitor.Exit(obj2);
				}
			}
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(obj);
			}
		}
	}

	public void ApplyLayout()
	{
		object obj = dataSource;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(obj, ref lockTaken);
			ChartControl obj2 = this;
			bool lockTaken2 = false;
			try
			{
				Monitor.Enter(obj2, ref lockTaken2);
				// Resets zoom level and grouping before the series are rebuilt.
				currentLevel = 1;
				groupSize = 1;
				RebuildSeries();
				foreach (AnimationSettings item in Axes)
				{
					// Every axis goes back to the fixed range -10 to 10.
					item.UpperLimit = 10.0;
					item.LowerLimit = -10.0;
				}
				ArrangeRows(false);
			}
			finally
			{
				if (lockTaken2)
				{
					Monitor.Exit(obj2);
				}
			}
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(obj);
			}
		}
	}

	public void ResetLayers()
	{
		object obj = dataSource;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(obj, ref lockTaken);
			ChartControl obj2 = this;
			bool lockTaken2 = false;
			try
			{
				Monitor.Enter(obj2, ref lockTaken2);
				foreach (AnimationSettings item in Axes)
				{
					item.UpperLimit = 10.0;
					item.LowerLimit = -10.0;
				}
				ArrangeRows(false);
			}
			finally
			{
				if (lockTaken2)
				{
					Monitor.Exit(obj2);
				}
			}
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(obj);
			}
		}
	}

	public void RefreshLayout()
	{
		object obj = dataSource;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(obj, ref lockTaken);
			ChartControl obj2 = this;
			bool lockTaken2 = false;
			try
			{
				Monitor.Enter(obj2, ref lockTaken2);
				currentLevel = 1;
				groupSize = 1;
				RebuildSeries();
				ArrangeRows(false);
			}
			finally
			{
				if (lockTaken2)
				{
					Monitor.Exit(obj2);
				}
			}
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(obj);
			}
		}
	}

	public void CommitPending()
	{
		// Does nothing while lastTickW is zero; the check is made before the lock is taken.
		if (lastTickW != 0L)
		{
			object obj = this;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(obj, ref lockTaken);
				ArrangeSegments();
				ArrangeRows(false);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj);
				}
			}
		}
	}

	public void CommitPendingWithFlag()
	{
		if (lastTickW != 0L)
		{
			object obj = this;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(obj, ref lockTaken);
				LayoutItems(false);
				ArrangeRows(false);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj);
				}
			}
		}
	}

	public void SetItemColor(int b, Color e)
	{
		if (b < Items.Count)
		{
			Items[b].Tint = e;
			ArrangeRows(false);
		}
	}

	public void SetItemMarker(int b, RouteMode e)
	{
		if (b < Items.Count)
		{
			Items[b].Style = e;
			ArrangeRows(false);
		}
	}

	public void SetItemVisible(int b, bool e)
	{
		if (b < Items.Count)
		{
			Items[b].IsVisible = e;
			ArrangeRows(false);
		}
	}

	public void SetItemLayer(int b, int e)
	{
		if (b < Items.Count)
		{
			// An out-of-range axis index is ignored and the series keeps its axis.
			if (e < 0 || e >= Axes.Count)
			{
				return;
			}
			Items[b].Index = e;
			ArrangeRows(false);
		}
	}

	public void SetLayerOffsets(int b, double e, double a)
	{
		if (b < 0 || b >= Axes.Count)
		{
			return;
		}
		object obj = this;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(obj, ref lockTaken);
			Axes[b].UpperLimit = e;
			Axes[b].LowerLimit = a;
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(obj);
			}
		}
		// Runs after the lock is released.
		ArrangeRows(false);
	}

	public void UpdateScrollRange(int b)
	{
		// When all data fits, scrolling is pinned to the start.
		if (availableHeight >= lastTickX)
		{
			baseOffset = 0L;
			return;
		}
		if (autoFitX)
		{
			baseOffset = 0L;
			return;
		}
		if (autoScrollToEnd)
		{
			// Keeps the newest data in view, e.g. lastTickX 500 and availableHeight 200 give an
			// offset of 300.
			baseOffset = lastTickX - availableHeight;
			return;
		}
		// Example: b 2, level 3, heights 200 and 180 move the offset by 6 - 20 = -14.
		baseOffset += b * currentLevel - (availableHeight - contentHeight);
	}
}
