using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

public partial class ChartControl : Control
{
	private const string EmptyDataMessage = "[unreadable string 1]";

	private const string SeriesCountMessage = "[unreadable string 2]";

	private const string LengthMismatchMessage = "[unreadable string 3]";

	private const string CapacityMessage = "[unreadable string 4]";

	private const string LabelCountMessage = "[unreadable string 5]";

	private const string AppendFailedMessage = "[unreadable string 6]";

	private const string PlotFailedMessage = "[unreadable string 7]";

	private const string GroupFailedMessage = "[unreadable string 8]";

	public event ChartControl.ItemsSwappedHandler RangeChanged2
	{
		add
		{
			ChartControl.ItemsSwappedHandler ab2 = this.cursorState;
			ChartControl.ItemsSwappedHandler ab;
			do
			{
				ab = ab2;
				ChartControl.ItemsSwappedHandler ab3 = (ChartControl.ItemsSwappedHandler)Delegate.Combine(ab, value);
				// Lock-free subscribe. The loop retries whenever another thread changed the
				// handler between the read and the exchange, so no subscription is lost.
				ab2 = Interlocked.CompareExchange<ChartControl.ItemsSwappedHandler>(ref this.cursorState, ab3, ab);
			}
			while (ab2 != ab);
		}
		remove
		{
			ChartControl.ItemsSwappedHandler ab2 = this.cursorState;
			ChartControl.ItemsSwappedHandler ab;
			do
			{
				ab = ab2;
				ChartControl.ItemsSwappedHandler ab3 = (ChartControl.ItemsSwappedHandler)Delegate.Remove(ab, value);
				ab2 = Interlocked.CompareExchange<ChartControl.ItemsSwappedHandler>(ref this.cursorState, ab3, ab);
			}
			while (ab2 != ab);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public string BuildLabelText(List<List<double>> b, List<string> e = null)
	{
		// dataSource before this, as ResetSeries takes them.
		lock (this.dataSource)
		lock (this)
		{
			if (b.Count == 0)
			{
				return EmptyDataMessage;
			}
			if (b[0].Count == 0)
			{
				return EmptyDataMessage;
			}
			if (b.Count != this.Items.Count)
			{
				return SeriesCountMessage;
			}
			int count = b[0].Count;
			foreach (List<double> current in b)
			{
				if (current.Count != count)
				{
					return LengthMismatchMessage;
				}
			}
			// The sum is taken in long so it cannot overflow. A batch is refused if the stored
			// count would reach int.MaxValue.
			if ((long)this.Items[0].XOffsets.Count + (long)count >= 2147483647L)
			{
				return CapacityMessage;
			}
			if (e == null)
			{
				// Null placeholders keep Labels aligned one-to-one with the samples.
				e = new string[count].ToList();
			}
			else if (e.Count != count)
			{
				return LabelCountMessage;
			}
			if (!this.autoFit)
			{
				// With autoFit off, the batch is only validated. Nothing is stored, and success is
				// returned.
				return "";
			}
			if (this.isFiltered && this.lastTickW >= MaxCacheSize)
			{
				this.ResetSeries();
			}
			int seriesCount = this.Items.Count;
			int groupLength = 2 * this.groupSize;
			// No samples are stored yet, so the extremes come from this batch alone.
			if (this.lastTickW == 0L)
			{
				for (int i = 0; i < this.Items.Count; i++)
				{
					this.Items[i].MaxValue = MaxOfValues(b[i]);
					this.Items[i].MinValue = MinOfValues(b[i]);
				}
			}
			else
			{
				for (int i = 0; i < this.Items.Count; i++)
				{
					if (this.Items[i].MaxValue < MaxOfValues(b[i]))
					{
						this.Items[i].MaxValue = MaxOfValues(b[i]);
					}
					if (this.Items[i].MinValue > MinOfValues(b[i]))
					{
						this.Items[i].MinValue = MinOfValues(b[i]);
					}
				}
			}
			if (this.autoFitY)
			{
				this.ArrangeSegments();
			}
			try
			{
				for (int j = 0; j < seriesCount; j++)
				{
					this.Items[j].XOffsets.AddRange(b[j]);
				}
				this.Labels.AddRange(e);
			}
			catch (Exception)
			{
				// Some series may already have grown while others have not, so everything is reset
				// to keep the lengths equal.
				this.ResetSeries();
				return AppendFailedMessage;
			}
			// All series hold equal counts, so the first series stands for all of them.
			this.lastTickW = (long)this.Items[0].XOffsets.Count;
			if (this.groupSize == 1)
			{
				if (this.autoFitX)
				{
					this.LayoutItems(false);
				}
				else
				{
					try
					{
						for (int k = 0; k < seriesCount; k++)
						{
							this.Items[k].YPositions.AddRange(b[k]);
						}
					}
					catch (Exception)
					{
						this.ResetSeries();
						return PlotFailedMessage;
					}
					this.endTicks = (long)this.Items[0].YPositions.Count;
					// With endTicks 5 and currentLevel 3, lastTickX is 13.
					this.lastTickX = (this.endTicks - 1L) * (long)this.currentLevel + 1L;
					this.UpdateScrollRange(count);
				}
			}
			else
			{
				// Each group of 2*groupSize raw samples becomes two plotted values, high and low.
				// A groupSize of 4 reduces 8 samples to 2.
				groupLength = 2 * this.groupSize;
				try
				{
					for (int k = 0; k < seriesCount; k++)
					{
						this.Items[k].YOffsets.AddRange(b[k]);
					}
				}
				catch (Exception)
				{
					this.ResetSeries();
					return GroupFailedMessage;
				}
				int pending = this.Items[0].YOffsets.Count;
				if (pending >= groupLength)
				{
					// Only whole groups are reduced. With pending 19 and groupLength 8, 16 are
					// processed and 3 stay in YOffsets for the next batch.
					int processed = groupLength * (pending / groupLength);
					// If adding two points per group would pass availableHeight, the layout is
					// rebuilt instead of extended.
					if (this.autoFitX && (int)(this.lastTickX + (long)(2 * (pending / groupLength))) > this.availableHeight)
					{
						this.LayoutItems(false);
					}
					else
					{
						double high = 0.0;
						double low = 0.0;
						for (int n = 0; n < seriesCount; n++)
						{
							List<double> values = this.Items[n].YOffsets;
							int highIndex = 0;
							int lowIndex = 0;
							for (int m = 0; m < values.Count; m++)
							{
								if (m % groupLength == 0)
								{
									high = values[m];
									low = values[m];
									highIndex = 0;
									lowIndex = 0;
								}
								else
								{
									if (high < values[m])
									{
										high = values[m];
										highIndex = m;
									}
									if (low > values[m])
									{
										low = values[m];
										lowIndex = m;
									}
								}
								if ((m + 1) % groupLength == 0)
								{
									// The pair is emitted in the order the extremes occurred, so
									// the plotted line follows the samples. When both indices
									// equal the group start (0), high goes first.
									if (highIndex <= lowIndex)
									{
										this.Items[n].YPositions.Add(high);
										this.Items[n].YPositions.Add(low);
									}
									else
									{
										this.Items[n].YPositions.Add(low);
										this.Items[n].YPositions.Add(high);
									}
								}
							}
							this.Items[n].YOffsets.RemoveRange(0, processed);
						}
					}
					this.endTicks = (long)this.Items[0].YPositions.Count;
					this.lastTickX = (this.endTicks - 1L) * (long)this.currentLevel + 1L;
					// The scroll range grows by two points for each completed group.
					this.UpdateScrollRange(2 * (pending / groupLength));
				}
			}
			this.frameStamp += (ulong)count;
			this.ArrangeRows(true);
			return "";
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void RebuildSeries()
	{
		lock (this)
		{
			try
			{
				double high = 0.0;
				double low = 0.0;
				int highIndex = 0;
				int lowIndex = 0;
				for (int i = 0; i < this.Items.Count; i++)
				{
					this.Items[i].YPositions.Clear();
					if (this.groupSize == 1)
					{
						this.Items[i].YPositions.AddRange(this.Items[i].XOffsets);
						this.Items[i].YOffsets.Clear();
						continue;
					}
					int groupLength = 2 * this.groupSize;
					int index = 0;
					foreach (double value in this.Items[i].XOffsets)
					{
						if (index % groupLength == 0)
						{
							high = value;
							low = value;
							highIndex = 0;
							lowIndex = 0;
						}
						else
						{
							if (high < value)
							{
								high = value;
								highIndex = index;
							}
							if (low > value)
							{
								low = value;
								lowIndex = index;
							}
						}
						if ((index + 1) % groupLength == 0)
						{
							if (highIndex > lowIndex)
							{
								this.Items[i].YPositions.Add(low);
								this.Items[i].YPositions.Add(high);
							}
							else
							{
								this.Items[i].YPositions.Add(high);
								this.Items[i].YPositions.Add(low);
							}
						}
						index++;
					}
					int complete = groupLength * (int)(this.lastTickW / (long)groupLength);
					int remainder = (int)this.lastTickW % groupLength;
					// Samples past the last complete group go back into YOffsets, so later batches
					// continue the partial group. With lastTickW 19 and groupLength 8, complete is
					// 16 and remainder is 3.
					this.Items[i].YOffsets = this.Items[i].XOffsets.GetRange(complete, remainder);
				}
				this.endTicks = (long)this.Items[0].YPositions.Count;
				this.lastTickX = (this.endTicks - 1L) * (long)this.currentLevel + 1L;
			}
			catch (Exception)
			{
				this.ResetSeries();
			}
		}
	}

	public void OnRangeChanged(int b, int e)
	{
		if (this.cursorState != null)
		{
			this.cursorState(this, b, e);
		}
	}

	private bool IsWholeRatio(int b)
	{
		return LogarithmOf((double)b, 2.0) % 1.0 == 0.0;
	}

	private int FloorLog2(int b)
	{
		double num = CeilingValue(LogarithmOf((double)b, 2.0));
		return (int)PowerValue(2.0, num);
	}

	private int CeilLog2(int b)
	{
		double num = FloorValue(LogarithmOf((double)b, 2.0));
		return (int)PowerValue(2.0, num);
	}
}
