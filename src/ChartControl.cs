/*
 * A Windows Forms control that draws series from Items against one or more vertical axes in Axes,
 * with labels in Labels, and exposes many designer-visible options for layout, panning, zooming,
 * capture and colors. Setters that change which regions are shown, plus AxisCount and opening via
 * IsOpen, rerun ArrangeRows(false); the other option setters only store their value. Two locks are
 * in play: AxisCount resizes Axes while holding Items, and OnResize and the timer callback
 * SyncFrameStamp both lock on the control itself. The timer, started at construction, copies
 * frameStamp into renderedStamp once per second from a thread-pool thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

[Designer("System.Windows.Forms.Design.ParentControlDesigner,   System.Design ")]
public partial class ChartControl : Control
{
	public event AxisEventHandler AxisTooMuch;

	/// <summary>
	/// Thread-pool timer that the constructor starts with a due time of 0 and a 1000 ms period, so
	/// each tick runs SyncFrameStamp off the UI thread.
	/// </summary>
	private System.Threading.Timer refreshTimer;

	/// <summary>
	/// Copy of frameStamp, written by SyncFrameStamp under lock(this).
	/// </summary>
	private ulong renderedStamp;

	/// <summary>
	/// Timer callback; the state argument is the null passed at construction and is ignored. It
	/// locks on this, the same object OnResize locks, so the copy never interleaves with that
	/// method's plotWidth update.
	/// </summary>
	private void SyncFrameStamp(object state)
	{
		lock (this)
		{
			renderedStamp = frameStamp;
		}
	}

	/// <summary>
	/// Public field holding one ChartAxis per vertical axis, starting with one. Shrinking through
	/// AxisCount swaps in a new list object, so any code still holding the earlier list keeps the
	/// longer one.
	/// </summary>
	public List<ChartAxis> Axes;

	[Category("Customs")]
	[DefaultValue(1)]
	[Description("获取或者设置纵坐标轴的数量")]
	public int AxisCount
	{
		get
		{
			return Axes.Count;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			// Zero is rejected here; a negative value passes this check and reaches GetRange,
			// which throws ArgumentOutOfRangeException for a negative count.
			if (value == 0)
			{
				throw new ArgumentOutOfRangeException(Module.eq<string>(-1675101351));
			}
			// The lock is on Items, not Axes, so it only excludes code that also locks Items.
			lock (Items)
			{
				if (value > Axes.Count)
				{
					// Example: with 3 axes and a value of 5, two new default ChartAxis are
					// appended.
					int added = value - Axes.Count;
					for (int i = 0; i < added; i++)
					{
						Axes.Add(new ChartAxis());
					}
				}
				else if (value < Axes.Count)
				{
					// Example: with 5 axes and a value of 2, axes 0 and 1 are copied into a new
					// list and the other three are dropped from it.
					Axes = Axes.GetRange(0, value);
				}
			}
			// Layout reruns after the lock is released, and also when the value equals the current
			// count and nothing changed.
			ArrangeRows(false);
		}
	}

	private bool isOpen;

	[Category("Customs")]
	[DefaultValue(false)]
	[Description("是否打开")]
	public bool IsOpen
	{
		get
		{
			return isOpen;
		}
		set
		{
			isOpen = value;
			// Only opening rearranges rows; setting false just stores the flag.
			if (isOpen)
			{
				ArrangeRows(false);
			}
		}
	}

	[Category("Customs")]
	[DefaultValue(false)]
	[Description("横坐标是否是实时模式")]
	public bool RealTimeX
	{
		get
		{
			return realTimeX;
		}
		set
		{
			// Like the other plain flag and color setters below, this stores the value without
			// running layout or repainting.
			realTimeX = value;
		}
	}

	[Category("Customs")]
	[DefaultValue(true)]
	[Description("是否在输入数据后将滚动条滚动至最后")]
	public bool AutoScrollToEnd
	{
		get
		{
			return autoScrollToEnd;
		}
		set
		{
			autoScrollToEnd = value;
		}
	}

	[Category("Customs")]
	[DefaultValue(true)]
	[Description("是否跟随鼠标显示各个通道的值")]
	public bool ShowChannelValues
	{
		get
		{
			return showChannelValues;
		}
		set
		{
			showChannelValues = value;
		}
	}

	private bool realTimeX;

	private bool autoScrollToEnd;

	private bool showChannelValues;

	[Category("Customs")]
	[DefaultValue(true)]
	[Description("是否允许右键截取曲线")]
	public bool AllowRightClickCapture
	{
		get
		{
			return allowRightClickCapture;
		}
		set
		{
			allowRightClickCapture = value;
			// Turning capture off resets the selection range to 0..0 and clears both capture
			// flags, so no half-made right-click selection is left behind.
			if (!allowRightClickCapture)
			{
				selectionStart = 0;
				selectionEnd = 0;
				IsCapturing = false;
				IsSelecting = false;
			}
		}
	}

	/// <summary>
	/// Selection bounds; AllowRightClickCapture sets both to 0 when capture is turned off.
	/// </summary>
	protected int selectionStart;

	protected int selectionEnd;

	protected bool IsCapturing;

	protected bool IsSelecting;

	private bool allowRightClickCapture;

	[Category("Customs")]
	[DefaultValue(false)]
	[Description("横坐标是否自适应")]
	public bool AutoFitX
	{
		get
		{
			return autoFitX;
		}
		set
		{
			autoFitX = value;
		}
	}

	private bool autoFitX;

	[Category("Customs")]
	[DefaultValue(false)]
	[Description("纵坐标是否自适应")]
	public bool AutoFitY
	{
		get
		{
			return autoFitY;
		}
		set
		{
			autoFitY = value;
		}
	}

	private bool autoFitY;

	[Category("Customs")]
	[DefaultValue(false)]
	[Description("是否限制数据缓存")]
	public bool LimitDataCache
	{
		get
		{
			return limitDataCache;
		}
		set
		{
			limitDataCache = value;
		}
	}

	private bool limitDataCache;

	[Category("Customs")]
	[DefaultValue(int.MaxValue)]
	[Description("曲线数据的最大缓存大小")]
	public int MaxCacheSize
	{
		get
		{
			return maxCacheSize;
		}
		set
		{
			// No range check is made; the constructor starts the field at int.MaxValue, matching
			// the [DefaultValue].
			maxCacheSize = value;
		}
	}

	private int maxCacheSize;

	[DefaultValue(false)]
	[Category("Customs")]
	[Description("是否使用输入数据作为横坐标")]
	public bool UseInputAsX
	{
		get
		{
			return useInputAsX;
		}
		set
		{
			useInputAsX = value;
		}
	}

	private bool useInputAsX;

	[DefaultValue(true)]
	[Description("是否显示顶部Head区域")]
	[Category("Customs")]
	public bool ShowTopHead
	{
		get
		{
			return showTopHead;
		}
		set
		{
			showTopHead = value;
			// Like the other Show* setters and ShowGrid, this reruns ArrangeRows(false) on every
			// assignment, even when the value is unchanged.
			ArrangeRows(false);
		}
	}

	private bool showTopHead;

	[Category("Customs")]
	[Description("是否显示左边Head区域")]
	[DefaultValue(true)]
	public bool ShowLeftHead
	{
		get
		{
			return showLeftHead;
		}
		set
		{
			showLeftHead = value;
			ArrangeRows(false);
		}
	}

	private bool showLeftHead;

	[Category("Customs")]
	[DefaultValue(true)]
	[Description("是否显示底部Head区域")]
	public bool ShowBottomHead
	{
		get
		{
			return showBottomHead;
		}
		set
		{
			showBottomHead = value;
			ArrangeRows(false);
		}
	}

	private bool showBottomHead;

	[DefaultValue(true)]
	[Category("Customs")]
	[Description("是否显示横滚动条区域")]
	public bool ShowScrollBar
	{
		get
		{
			return showScrollBar;
		}
		set
		{
			showScrollBar = value;
			ArrangeRows(false);
		}
	}

	private bool showScrollBar;

	[DefaultValue(true)]
	[Category("Customs")]
	[Description("是否显示纵坐标数字段")]
	public bool ShowYLabels
	{
		get
		{
			return showYLabels;
		}
		set
		{
			showYLabels = value;
			ArrangeRows(false);
		}
	}

	private bool showYLabels;

	[Category("Customs")]
	[Description("是否显示横坐标数字段")]
	[DefaultValue(true)]
	public bool ShowXLabels
	{
		get
		{
			return showXLabels;
		}
		set
		{
			showXLabels = value;
			ArrangeRows(false);
		}
	}

	private bool showXLabels;

	[Category("Customs")]
	[DefaultValue(true)]
	[Description("是否允许绘图区横向拖动")]
	public bool AllowHorizontalPan
	{
		get
		{
			return allowHorizontalPan;
		}
		set
		{
			allowHorizontalPan = value;
		}
	}

	private bool allowHorizontalPan;

	[Description("是否允许绘图区纵向拖动")]
	[Category("Customs")]
	[DefaultValue(true)]
	public bool AllowVerticalPan
	{
		get
		{
			return allowVerticalPan;
		}
		set
		{
			allowVerticalPan = value;
		}
	}

	private bool allowVerticalPan;

	[Description("是否允许绘图区横向缩放")]
	[DefaultValue(true)]
	[Category("Customs")]
	public bool AllowHorizontalZoom
	{
		get
		{
			return allowHorizontalZoom;
		}
		set
		{
			allowHorizontalZoom = value;
		}
	}

	private bool allowHorizontalZoom;

	[Category("Customs")]
	[DefaultValue(true)]
	[Description("是否允许绘图区纵向缩放")]
	public bool AllowVerticalZoom
	{
		get
		{
			return allowVerticalZoom;
		}
		set
		{
			allowVerticalZoom = value;
		}
	}

	private bool allowVerticalZoom;

	[Description("是否允许Ctrl+A适配屏幕")]
	[DefaultValue(true)]
	[Category("Customs")]
	public bool AllowCtrlAFit
	{
		get
		{
			return allowCtrlAFit;
		}
		set
		{
			allowCtrlAFit = value;
		}
	}

	private bool allowCtrlAFit;

	[Category("Customs")]
	[Description("滚动条滑块高亮颜色")]
	[DefaultValue(typeof(Color), "LightGray")]
	public Color ScrollThumbHighlightColor
	{
		get
		{
			return scrollThumbHighlightColor;
		}
		set
		{
			scrollThumbHighlightColor = value;
		}
	}

	private Color scrollThumbHighlightColor;

	[Description("滚动条滑块默认颜色")]
	[Category("Customs")]
	[DefaultValue(typeof(Color), "Gray")]
	public Color ScrollThumbColor
	{
		get
		{
			return scrollThumbColor;
		}
		set
		{
			scrollThumbColor = value;
		}
	}

	private Color scrollThumbColor;

	[Category("Customs")]
	[Description("滚动条背景颜色")]
	[DefaultValue(typeof(Color), "Transparent")]
	public Color ScrollBackColor
	{
		get
		{
			return scrollBackColor;
		}
		set
		{
			scrollBackColor = value;
		}
	}

	private Color scrollBackColor;

	[Category("Customs")]
	[DefaultValue(typeof(Color), "Black")]
	[Description("绘图头部背景颜色")]
	public Color HeadBackColor
	{
		get
		{
			return headBackColor;
		}
		set
		{
			headBackColor = value;
		}
	}

	private Color headBackColor;

	[Category("Customs")]
	[DefaultValue(typeof(Color), "White")]
	[Description("行头颜色")]
	public Color RowHeaderColor
	{
		get
		{
			return rowHeaderColor;
		}
		set
		{
			rowHeaderColor = value;
		}
	}

	private Color rowHeaderColor;

	[Description("行头线条颜色")]
	[Category("Customs")]
	[DefaultValue(typeof(Color), "163, 72, 165")]
	public Color RowHeaderLineColor
	{
		get
		{
			return rowHeaderLineColor;
		}
		set
		{
			rowHeaderLineColor = value;
		}
	}

	private Color rowHeaderLineColor;

	[Category("Customs")]
	[DefaultValue(typeof(Color), "115,191,250")]
	[Description("行头分段线颜色")]
	public Color RowHeaderSegmentColor
	{
		get
		{
			return rowHeaderSegmentColor;
		}
		set
		{
			rowHeaderSegmentColor = value;
		}
	}

	private Color rowHeaderSegmentColor;

	/// <summary>
	/// This color and the next three have no [DefaultValue], and the constructor leaves their
	/// fields unset, so they start as Color.Empty.
	/// </summary>
	[Description("标尺框背景色")]
	[Category("Customs")]
	public Color RulerBoxBackColor
	{
		get
		{
			return rulerBoxBackColor;
		}
		set
		{
			rulerBoxBackColor = value;
		}
	}

	private Color rulerBoxBackColor;

	[Category("Customs")]
	[Description("标尺框前景色")]
	public Color RulerBoxForeColor
	{
		get
		{
			return rulerBoxForeColor;
		}
		set
		{
			rulerBoxForeColor = value;
		}
	}

	private Color rulerBoxForeColor;

	[Description("标尺线颜色")]
	[Category("Customs")]
	public Color RulerLineColor
	{
		get
		{
			return rulerLineColor;
		}
		set
		{
			rulerLineColor = value;
		}
	}

	private Color rulerLineColor;

	[Category("Customs")]
	[Description("截取框颜色")]
	public Color SelectionBoxColor
	{
		get
		{
			return selectionBoxColor;
		}
		set
		{
			selectionBoxColor = value;
		}
	}

	private Color selectionBoxColor;

	/// <summary>
	/// Without a [DefaultValue], the designer treats any value as set; the field starts as false.
	/// </summary>
	[Category("Customs")]
	[Description("是否在显示间距和取样")]
	public bool ShowSpacingAndSampling
	{
		get
		{
			return showSpacingAndSampling;
		}
		set
		{
			showSpacingAndSampling = value;
		}
	}

	private bool showSpacingAndSampling;

	[Category("Customs")]
	[DefaultValue(typeof(Color), "Black")]
	[Description("绘图区背景颜色")]
	public Color PlotBackColor
	{
		get
		{
			return plotBackColor;
		}
		set
		{
			plotBackColor = value;
		}
	}

	private Color plotBackColor;

	[DefaultValue(typeof(Color), "White")]
	[Description("绘图区画线前景颜色")]
	[Category("Customs")]
	public Color PlotForeColor
	{
		get
		{
			return plotForeColor;
		}
		set
		{
			plotForeColor = value;
		}
	}

	private Color plotForeColor;

	[DefaultValue(true)]
	[Category("Customs")]
	[Description("显示栅格")]
	public bool ShowGrid
	{
		get
		{
			return showGrid;
		}
		set
		{
			showGrid = value;
			ArrangeRows(false);
		}
	}

	private bool showGrid;

	[DefaultValue(typeof(Color), "126, 126, 126")]
	[Category("Customs")]
	[Description("绘图区栅格颜色")]
	public Color GridColor
	{
		get
		{
			return gridColor;
		}
		set
		{
			gridColor = value;
		}
	}

	private Color gridColor;

	/// <summary>
	/// Layout geometry; OnResize derives plotWidth from the control width minus leftMargin.
	/// </summary>
	protected int PlotAreaWidth;

	protected int PlotAreaHeight;

	protected int topMargin;

	protected int leftMargin;

	protected int bottomMargin;

	protected int ScrollBarHeight;

	private int tickSpacing;

	private int pointSpacing;

	private int groupSize;

	protected int firstVisiblePoint;

	protected int lastVisiblePoint;

	protected int firstPointOffset;

	protected int trailingWidth;

	protected int labelChars;

	protected int dragOffsetX;

	protected bool IsActive;

	protected bool IsOverThumb;

	protected bool IsHandleGrabbed;

	protected bool IsThumbGrabbed;

	protected bool IsTracking;

	protected bool IsScrollBarPressed;

	protected int ActiveAxis;

	protected bool IsHoverShown;

	protected Point MouseDownLocation;

	protected Point LastMouseLocation;

	private long firstTick;

	private int plotWidth;

	private int visibleWidth;

	private long contentWidth;

	private long scrollOffset;

	private long pointCount;

	private long sampleCount;

	public List<ChartSeries> Items;

	public List<string> Labels;

	private Rectangle ThumbBounds;

	private int seriesRows;

	private int originX;

	private int hoverPoint;

	private int rulerX;

	private List<HoverRow> hoverRows;

	private int longestLabel;

	private int hoverBoxWidth;

	private int hoverBoxHeight;

	private const int RulerHeight = 20;

	private const int TickLength = 15;

	private const int HitTolerance = 6;

	private const int MinZoomStep = 5;

	private byte[] renderBuffer;

	private object dataLock;

	private bool isLoaded;

	private ulong frameStamp;

	private IContainer components;

	public ChartControl()
	{
		// Starts with a single axis, matching AxisCount's [DefaultValue(1)].
		Axes = new List<ChartAxis> { new ChartAxis() };
		Items = new List<ChartSeries>();
		Labels = new List<string>();
		hoverRows = new List<HoverRow>();
		dataLock = new object();
		// The [DefaultValue] of each property, set on its field so no layout runs before the
		// control is sized.
		autoScrollToEnd = true;
		showChannelValues = true;
		allowRightClickCapture = true;
		maxCacheSize = int.MaxValue;
		showTopHead = true;
		showLeftHead = true;
		showBottomHead = true;
		showScrollBar = true;
		showYLabels = true;
		showXLabels = true;
		allowHorizontalPan = true;
		allowVerticalPan = true;
		allowHorizontalZoom = true;
		allowVerticalZoom = true;
		allowCtrlAFit = true;
		scrollThumbHighlightColor = Color.LightGray;
		scrollThumbColor = Color.Gray;
		scrollBackColor = Color.Transparent;
		headBackColor = Color.Black;
		rowHeaderColor = Color.White;
		rowHeaderLineColor = Color.FromArgb(163, 72, 165);
		rowHeaderSegmentColor = Color.FromArgb(115, 191, 250);
		plotBackColor = Color.Black;
		plotForeColor = Color.White;
		showGrid = true;
		gridColor = Color.FromArgb(126, 126, 126);
		// groupSize and pointSpacing start at 1, while lastVisiblePoint and ActiveAxis start at
		// -1, a value below any list index.
		groupSize = 1;
		pointSpacing = 1;
		lastVisiblePoint = -1;
		ActiveAxis = -1;
		// UserPaint with AllPaintingInWmPaint and OptimizedDoubleBuffer makes the control draw all
		// of itself in its paint handling, skip the separate background erase and paint through an
		// off-screen buffer.
		SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		InitializeLayout();
		// Created after InitializeLayout; with a due time of 0 the first SyncFrameStamp can run on
		// a pool thread straight away, in parallel with the rest of construction.
		refreshTimer = new System.Threading.Timer(SyncFrameStamp, null, 0, 1000);
	}

	/// <summary>
	/// Assignments through this property are ignored; the getter returns the base Font.
	/// </summary>
	public override Font Font
	{
		get
		{
			return base.Font;
		}
		set
		{
		}
	}

	protected override void OnResize(EventArgs e)
	{
		// Example: a Width of 800 and a leftMargin of 60 give a plotWidth of 740; a control
		// narrower than the margin gives a negative width. The lock is the one SyncFrameStamp
		// takes.
		lock (this)
		{
			plotWidth = base.Width - leftMargin;
		}
		// ArrangeRows runs before base.OnResize, so handlers of the Resize event, which the base
		// method raises, see the rearranged layout.
		ArrangeRows(false);
		base.OnResize(e);
	}
}
