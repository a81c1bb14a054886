/*
 * Plain data holders for a chart: an axis with limits and scale figures, a series with its
 * coordinate and sample lists, title, tint, drawing style and axis link, and a hover box with
 * guide-line endpoints, bounds, rows and background color. None of these classes has methods, so
 * other code fills and reads their public fields directly.
 */
using System.Collections.Generic;
using System;
using System.Windows;
using System.Drawing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Media.Animation;

public class ChartAxis
{
    /// <summary>
    /// Both limits start from the shared Limits values, so every new axis begins with the same
    /// range until callers change it.
    /// </summary>
    public double UpperLimit = Limits.UpperBound;
    public double LowerLimit = Limits.LowerBound;
    public uint Period;
    public double Amplitude;
    public int TopValue;
    public int BottomValue;
    public uint Count;
}

public class ChartSeries
{
    public List<double> XPositions;
    public List<double> Points;
    public List<double> Samples;
    public List<double> PendingSamples;

    public string Title;
    public Color Tint;

    public RouteMode Style;

    public bool IsVisible;
    public int AxisIndex;

    public double MinValue;
    public double MaxValue;
}


public class HoverBox
{
    public bool IsActive;
    /// <summary>
    /// Every point and the bounds start as Empty, so a new box carries no geometry until it is
    /// assigned.
    /// </summary>
    public System.Drawing.Point LineTop = System.Drawing.Point.Empty;
    public System.Drawing.Point LineBottom = System.Drawing.Point.Empty;
    public System.Drawing.Point Origin = System.Drawing.Point.Empty;
    public System.Drawing.Point CursorPoint = System.Drawing.Point.Empty;
    public Rectangle Bounds = System.Drawing.Rectangle.Empty;

    public List<HoverRow> Rows = new List<HoverRow>();
    public Color BackColor = Color.White;
}
