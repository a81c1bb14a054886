using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

public partial class ChartControl : Control
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public string ExportRows(List<double> values, string label = null)
	{
		// Each monitor is released in finally only if it was actually entered. dataSource is
		// taken before this, the order that ResetSeries and the layout methods use.
		bool sourceTaken = false;
		bool lockTaken = false;
		string result;
		try
		{
			EnterMonitor(this.dataSource, ref sourceTaken);
			EnterMonitor(this, ref lockTaken);
			if (values.Count == 0)
			{
				return Module.ep<string>(1053062102);
			}
			if (values.Count != this.Items.Count)
			{
				return Module.ep<string>(1784246972);
			}
			// Rejects a reading when the stored count would reach int.MaxValue.
			if (this.Items[0].XOffsets.Count + 1 >= int.MaxValue)
			{
				return Module.en<string>(-1699566809);
			}
			if (this.autoFit)
			{
				if (this.isFiltered && this.lastTickW >= MaxCacheSize)
				{
					this.ResetSeries();
				}
				// A lastTickW of zero means no reading is stored yet, so the first reading seeds
				// both limits.
				if (this.lastTickW != 0L)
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
					this.ArrangeSegments();
				}
				int count = this.Items.Count;
				int step;
				for (int i = 0; i < count; i++)
				{
					this.Items[i].XOffsets.Add(values[i]);
				}
				this.Labels.Add(label);
				this.lastTickW = this.Items[0].XOffsets.Count;
				if (this.groupSize != 1)
				{
					// Each full group of step readings becomes exactly two points, its high and
					// its low.
					step = 2 * this.groupSize;
					for (int i = 0; i < count; i++)
					{
						this.Items[i].YOffsets.Add(values[i]);
					}
					int pending = this.Items[0].YOffsets.Count;
					double high = 0.0;
					double low = 0.0;
					int highIndex = 0;
					int lowIndex = 0;
					if (pending >= step)
					{
						// Adding 2 points per full group would pass availableHeight, so everything
						// is laid out again instead of appended.
						if (this.autoFitX && (int)(this.lastTickX + 2 * (pending / step)) > this.availableHeight)
						{
							this.LayoutItems(true);
						}
						else
						{
							for (int i = 0; i < count; i++)
							{
								for (int j = 0; j < this.Items[i].YOffsets.Count; j++)
								{
									if (j % step == 0)
									{
										high = this.Items[i].YOffsets[j];
										low = this.Items[i].YOffsets[j];
										highIndex = 0;
										lowIndex = 0;
									}
									else
									{
										if (high < this.Items[i].YOffsets[j])
										{
											high = this.Items[i].YOffsets[j];
											highIndex = j;
										}
										if (low > this.Items[i].YOffsets[j])
										{
											low = this.Items[i].YOffsets[j];
											lowIndex = j;
										}
									}
									if ((j + 1) % step == 0)
									{
										// Extremes are emitted in the order they occurred, so the
										// reduced line keeps the time order of the group's low and
										// high.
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
								}
								this.Items[i].YOffsets.Clear();
							}
						}
						this.endTicks = this.Items[0].YPositions.Count;
						// Example: endTicks 10 and currentLevel 4 give lastTickX 37.
						this.lastTickX = (this.endTicks - 1L) * this.currentLevel + 1L;
						this.UpdateScrollRange(2);
					}
				}
				else
				{
					step = this.groupSize;
					if (!this.autoFitX)
					{
						for (int i = 0; i < count; i++)
						{
							this.Items[i].YPositions.Add(values[i]);
						}
						this.endTicks = this.Items[0].YPositions.Count;
						this.lastTickX = (this.endTicks - 1L) * this.currentLevel + 1L;
						this.UpdateScrollRange(1);
					}
					else
					{
						this.LayoutItems(true);
					}
				}
				this.frameStamp += 1UL;
				this.ArrangeRows(true);
			}
			result = "";
		}
		finally
		{
			if (lockTaken)
			{
				ExitMonitor(this);
			}
			if (sourceTaken)
			{
				ExitMonitor(this.dataSource);
			}
		}
		return result;
	}
}
