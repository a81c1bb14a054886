using System.Collections.Generic;
using System;
using System.Windows;
using System.Drawing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Media.Animation;

public class AnimationSettings
{
    /// <summary>
    /// The limits default to a symmetric band of plus and minus 10; the other fields start at zero.
    /// </summary>
    public double UpperLimit = 10;
    public double LowerLimit = -10;
    public uint Period;
    public double Amplitude;
    public int StartIndex;
    public int EndIndex;
    public uint Count;
}

public class ChartSeries
{
    public List<double> XPositions;
    public List<double> YPositions;
    public List<double> XOffsets;
    public List<double> YOffsets;

    public string Title;
    public Color Tint;

    public RouteMode Style;

    public bool IsVisible;
    public int Index;

    public double MinValue;
    public double MaxValue;
}


public class SelectionState
{
    public bool IsActive;
    /// <summary>
    /// All points and the bounds start as Empty, which is zero.
    /// </summary>
    public System.Drawing.Point AnchorPoint = System.Drawing.Point.Empty;
    public System.Drawing.Point StartPoint = System.Drawing.Point.Empty;
    public System.Drawing.Point EndPoint = System.Drawing.Point.Empty;
    public System.Drawing.Point CursorPoint = System.Drawing.Point.Empty;
    public Rectangle Bounds = System.Drawing.Rectangle.Empty;

    /// <summary>
    /// Starts as an empty list, so markers can be added without a null check.
    /// </summary>
    public List<Marker> Markers = new List<Marker>();
    public Color BackColor = Color.White;
}
