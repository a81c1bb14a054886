/*
 * Appends one reading, one value per series, under both locks and returns an empty string on
 * success or a Module-supplied string when the input is rejected. While the control is open, the
 * reading updates each series' running min and max, its raw Samples, the Labels list and its
 * plotted Points. With groupSize 1 each value becomes a point directly; otherwise values wait in
 * PendingSamples until a full block can be reduced to a low/high pair. Any change to contents ends
 * with the frame stamp bump and ArrangeRows.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

public partial class ChartControl : Control
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public string AddReading(List<double> values, string label = null)
	{
		// dataLock is taken before this, the order that ResetSeries and the layout methods use.
		string result;
		lock (this.dataLock)
		lock (this)
		{
			if (values.Count == 0)
			{
				return Module.ep<string>(1053062102);
			}
			// Each value pairs with the item at the same index, so the counts must match; together
			// with the empty check this guarantees Items[0] exists below.
			if (values.Count != this.Items.Count)
			{
				return Module.ep<string>(1784246972);
			}
			// Keeps the Samples count of the first series, which becomes sampleCount, below
			// int.MaxValue.
			if (this.Items[0].Samples.Count + 1 >= int.MaxValue)
			{
				return Module.en<string>(-1699566809);
			}
			if (this.isOpen)
			{
				if (this.limitDataCache && this.sampleCount >= MaxCacheSize)
				{
					// With the cache limit on, reaching MaxCacheSize drops the stored series
					// before this reading is added.
					this.ResetSeries();
				}
				// A sampleCount of zero means no reading is stored yet, so the first reading seeds
				// both limits.
				if (this.sampleCount != 0L)
				{
					for (int i = 0; i < this.Items.Count; i++)
					{
						if (this.Items[i].MaxValue < values[i])
						{
							this.Items[i].MaxValue = values[i];
						}
						if (this.Items[i].MinValue > values[i])
						{
							this.Items[i].MinValue = values[i];
						}
					}
				}
				else
				{
					for (int i = 0; i < this.Items.Count; i++)
					{
						this.Items[i].MinValue = values[i];
						this.Items[i].MaxValue = values[i];
					}
				}
				if (this.autoFitY)
				{
					this.FitAxesToData();
				}
				int count = this.Items.Count;
				int step;
				for (int i = 0; i < count; i++)
				{
					this.Items[i].Samples.Add(values[i]);
				}
				this.Labels.Add(label);
				this.sampleCount = this.Items[0].Samples.Count;
				if (this.groupSize != 1)
				{
					// Each block of 2 × groupSize pending samples collapses to two points, so
					// groupSize 3 gives step 6 and six samples become one min and one max.
					step = 2 * this.groupSize;
					for (int i = 0; i < count; i++)
					{
						this.Items[i].PendingSamples.Add(values[i]);
					}
					int pending = this.Items[0].PendingSamples.Count;
					double high = 0.0;
					double low = 0.0;
					int highIndex = 0;
					int lowIndex = 0;
					if (pending >= step)
					{
						// Adding 2 points per full group would pass plotWidth, so everything
						// is laid out again instead of appended.
						if (this.autoFitX && (int)(this.contentWidth + 2 * (pending / step)) > this.plotWidth)
						{
							this.FitPointsToWidth(true);
						}
						else
						{
							for (int i = 0; i < count; i++)
							{
								for (int j = 0; j < this.Items[i].PendingSamples.Count; j++)
								{
									// A block starts at every multiple of step, seeding high and
									// low with that sample.
									if (j % step == 0)
									{
										high = this.Items[i].PendingSamples[j];
										low = this.Items[i].PendingSamples[j];
										highIndex = 0;
										lowIndex = 0;
									}
									else
									{
										if (high < this.Items[i].PendingSamples[j])
										{
											high = this.Items[i].PendingSamples[j];
											highIndex = j;
										}
										if (low > this.Items[i].PendingSamples[j])
										{
											low = this.Items[i].PendingSamples[j];
											lowIndex = j;
										}
									}
									if ((j + 1) % step == 0)
									{
										// The extreme that occurred first is appended first, so
										// the pair keeps the samples' time order.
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
								}
								this.Items[i].PendingSamples.Clear();
							}
						}
						this.pointCount = this.Items[0].Points.Count;
						// Example: pointCount 10 and pointSpacing 4 give contentWidth 37.
						this.contentWidth = (this.pointCount - 1L) * this.pointSpacing + 1L;
						// Passes 2, the number of points each full group appends.
						this.UpdateScrollRange(2);
					}
				}
				else
				{
					// groupSize 1 means no reduction: every value is one point.
					step = this.groupSize;
					if (!this.autoFitX)
					{
						for (int i = 0; i < count; i++)
						{
							this.Items[i].Points.Add(values[i]);
						}
						this.pointCount = this.Items[0].Points.Count;
						this.contentWidth = (this.pointCount - 1L) * this.pointSpacing + 1L;
						this.UpdateScrollRange(1);
					}
					else
					{
						this.FitPointsToWidth(true);
					}
				}
				this.frameStamp += 1UL;
				this.ArrangeRows(true);
			}
			// Also reached when the control is not open, in which case nothing is stored.
			result = "";
		}
		return result;
	}
}
