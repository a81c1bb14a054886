/*
 * Appends batches of per-series readings, keeping each series' raw Samples, its plotted Points and
 * the shared Labels list in step, and can rebuild Points from Samples. AddReadings checks the
 * whole batch before changing any list, then widens each series' MinValue and MaxValue. When
 * groupSize is 1 the values go straight into Points; otherwise they are buffered in PendingSamples
 * and each complete group of 2 * groupSize samples becomes a high and a low point. RebuildSeries
 * repeats that reduction over all stored Samples. Both recompute pointCount and contentWidth from
 * the first series.
 */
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

	/// <summary>
	/// Raised only through OnRangeChanged, with the control as sender.
	/// </summary>
	public event ChartControl.RangeChangedHandler RangeChanged;

	[MethodImpl(MethodImplOptions.NoInlining)]
	public string AddReadings(List<List<double>> readings, List<string> labels = null)
	{
		// dataLock before this, as ResetSeries takes them.
		lock (this.dataLock)
		lock (this)
		{
			if (readings.Count == 0)
			{
				return EmptyDataMessage;
			}
			if (readings[0].Count == 0)
			{
				return EmptyDataMessage;
			}
			if (readings.Count != this.Items.Count)
			{
				return SeriesCountMessage;
			}
			int count = readings[0].Count;
			foreach (List<double> current in readings)
			{
				if (current.Count != count)
				{
					return LengthMismatchMessage;
				}
			}
			// The sum is taken as long so a count near int.MaxValue cannot wrap before the
			// comparison.
			if ((long)this.Items[0].Samples.Count + count >= int.MaxValue)
			{
				return CapacityMessage;
			}
			if (labels == null)
			{
				// Without labels, count null entries are added so Labels keeps one entry per
				// sample.
				labels = new string[count].ToList();
			}
			else if (labels.Count != count)
			{
				return LabelCountMessage;
			}
			if (!this.isOpen)
			{
				// With isOpen off, the batch is only validated. Nothing is stored, and success is
				// returned.
				return "";
			}
			// When the cache is limited and has reached MaxCacheSize, ResetSeries runs before this
			// batch is stored.
			if (this.limitDataCache && this.sampleCount >= MaxCacheSize)
			{
				this.ResetSeries();
			}
			int seriesCount = this.Items.Count;
			int groupLength = 2 * this.groupSize;
			// The first batch sets each range outright; later batches only widen it, so a stored
			// range of 2 to 9 and a batch spanning 1 to 5 gives 1 to 9.
			if (this.sampleCount == 0L)
			{
				for (int i = 0; i < this.Items.Count; i++)
				{
					this.Items[i].MaxValue = MaxOfValues(readings[i]);
					this.Items[i].MinValue = MinOfValues(readings[i]);
				}
			}
			else
			{
				for (int i = 0; i < this.Items.Count; i++)
				{
					if (this.Items[i].MaxValue < MaxOfValues(readings[i]))
					{
						this.Items[i].MaxValue = MaxOfValues(readings[i]);
					}
					if (this.Items[i].MinValue > MinOfValues(readings[i]))
					{
						this.Items[i].MinValue = MinOfValues(readings[i]);
					}
				}
			}
			// Runs after the ranges are updated so the fit includes the new values.
			if (this.autoFitY)
			{
				this.FitAxesToData();
			}
			try
			{
				for (int j = 0; j < seriesCount; j++)
				{
					this.Items[j].Samples.AddRange(readings[j]);
				}
				this.Labels.AddRange(labels);
			}
			catch (Exception)
			{
				// A throw can leave earlier series already holding the batch, so ResetSeries is
				// called rather than keeping series of different lengths.
				this.ResetSeries();
				return AppendFailedMessage;
			}
			this.sampleCount = (long)this.Items[0].Samples.Count;
			if (this.groupSize == 1)
			{
				if (this.autoFitX)
				{
					this.FitPointsToWidth(false);
				}
				else
				{
					try
					{
						for (int k = 0; k < seriesCount; k++)
						{
							this.Items[k].Points.AddRange(readings[k]);
						}
					}
					catch (Exception)
					{
						this.ResetSeries();
						return PlotFailedMessage;
					}
					this.pointCount = (long)this.Items[0].Points.Count;
					// With pointCount 5 and pointSpacing 3, contentWidth is 13.
					this.contentWidth = (this.pointCount - 1L) * (long)this.pointSpacing + 1L;
					// With groupSize 1 each sample is one point, so the scroll range grows by
					// count.
					this.UpdateScrollRange(count);
				}
			}
			else
			{
				groupLength = 2 * this.groupSize;
				try
				{
					for (int k = 0; k < seriesCount; k++)
					{
						// PendingSamples may still hold the tail of an earlier batch, so groups
						// can span batch boundaries.
						this.Items[k].PendingSamples.AddRange(readings[k]);
					}
				}
				catch (Exception)
				{
					this.ResetSeries();
					return GroupFailedMessage;
				}
				int pending = this.Items[0].PendingSamples.Count;
				if (pending >= groupLength)
				{
					// Only whole groups are reduced. With pending 19 and groupLength 8, 16 are
					// processed and 3 stay in PendingSamples for the next batch.
					int processed = groupLength * (pending / groupLength);
					// If adding two points per group would pass plotWidth, the layout is
					// rebuilt instead of extended.
					if (this.autoFitX && (int)(this.contentWidth + (long)(2 * (pending / groupLength))) > this.plotWidth)
					{
						this.FitPointsToWidth(false);
					}
					else
					{
						// Each group yields two points in the order its high and low occurred.
						// With groupSize 2, values 3, 7, 1, 5 give high 7 at index 1 and low 1 at
						// index 2, so 7 is added before 1. Values after the last complete group
						// never reach the end-of-group check and add nothing.
						double high = 0.0;
						double low = 0.0;
						for (int n = 0; n < seriesCount; n++)
						{
							List<double> values = this.Items[n].PendingSamples;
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
									if (highIndex <= lowIndex)
									{
										this.Items[n].Points.Add(high);
										this.Items[n].Points.Add(low);
									}
									else
									{
										this.Items[n].Points.Add(low);
										this.Items[n].Points.Add(high);
									}
								}
							}
							// Only reduced samples are removed; the partial group waits for the
							// next call.
							this.Items[n].PendingSamples.RemoveRange(0, processed);
						}
					}
					this.pointCount = (long)this.Items[0].Points.Count;
					this.contentWidth = (this.pointCount - 1L) * (long)this.pointSpacing + 1L;
					// Each complete group added two points, so the scroll range grows by twice the
					// group count.
					this.UpdateScrollRange(2 * (pending / groupLength));
				}
			}
			// frameStamp counts raw samples received, not points plotted.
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
					this.Items[i].Points.Clear();
					if (this.groupSize == 1)
					{
						// With groupSize 1 points mirror samples exactly and nothing stays
						// pending.
						this.Items[i].Points.AddRange(this.Items[i].Samples);
						this.Items[i].PendingSamples.Clear();
						continue;
					}
					int groupLength = 2 * this.groupSize;
					int index = 0;
					foreach (double value in this.Items[i].Samples)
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
							// Equal indices put the high first, matching the order AddReadings
							// uses.
							if (highIndex > lowIndex)
							{
								this.Items[i].Points.Add(low);
								this.Items[i].Points.Add(high);
							}
							else
							{
								this.Items[i].Points.Add(high);
								this.Items[i].Points.Add(low);
							}
						}
						index++;
					}
					int complete = groupLength * (int)(this.sampleCount / (long)groupLength);
					int remainder = (int)this.sampleCount % groupLength;
					// Samples past the last complete group go back into PendingSamples, so later batches
					// continue the partial group. With sampleCount 19 and groupLength 8, complete is
					// 16 and remainder is 3.
					this.Items[i].PendingSamples = this.Items[i].Samples.GetRange(complete, remainder);
				}
				// As in AddReadings, both values follow the first series.
				this.pointCount = (long)this.Items[0].Points.Count;
				this.contentWidth = (this.pointCount - 1L) * (long)this.pointSpacing + 1L;
			}
			catch (Exception)
			{
				this.ResetSeries();
			}
		}
	}

	public void OnRangeChanged(int start, int end)
	{
		// Does nothing when no handler is attached.
		if (this.RangeChanged != null)
		{
			this.RangeChanged(this, start, end);
		}
	}

	private bool IsPowerOfTwo(int value)
	{
		// True when LogarithmOf with 2.0 as its second argument has no fractional part, decided by
		// exact floating-point equality.
		return LogarithmOf((double)value, 2.0) % 1.0 == 0.0;
	}

	private int NextPowerOfTwo(int value)
	{
		// The logarithm is rounded up here and down in PreviousPowerOfTwo before PowerValue raises
		// 2.0 to it.
		double exponent = CeilingValue(LogarithmOf((double)value, 2.0));
		return (int)PowerValue(2.0, exponent);
	}

	private int PreviousPowerOfTwo(int value)
	{
		double exponent = FloorValue(LogarithmOf((double)value, 2.0));
		return (int)PowerValue(2.0, exponent);
	}
}
