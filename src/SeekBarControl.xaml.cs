/*
 * A WPF seek bar wraps a slider and passes its value on shortly after each change. Each value
 * change starts a 15 ms timer. On the tick, the timer writes the slider's bound Value back to its
 * source, raises PositionChanged if the thumb is being dragged, and then stops. The thumb's drag
 * events set the isDragging flag that gates this event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

public partial class SeekBarControl : UserControl
{
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public SeekBarControl()
    {
        InitializeComponent();
        // Applying the template first makes PART_Track available to FindName here in the
        // constructor.
        this.SeekSlider.ApplyTemplate();
        Thumb thumb = (this.SeekSlider.Template.FindName("PART_Track", this.SeekSlider) as Track).Thumb;
        thumb.MouseEnter += this.thumbLayout_MouseEnter;
        thumb.DragStarted += this.thumb_DragStarted;
        thumb.DragCompleted += this.thumb_DragCompleted;
        this.changeValueTimer = new DispatcherTimer();
        this.changeValueTimer.Interval = TimeSpan.FromMilliseconds(15.0);
        this.changeValueTimer.Tick += this.ChangeValueTimer_Tick;
    }

    private void thumbLayout_MouseEnter(object sender, MouseEventArgs e)
    {
        // This matches a left press that began elsewhere and slid onto the thumb while no element
        // holds capture.
        if (e.LeftButton == MouseButtonState.Pressed && e.MouseDevice.Captured == null)
        {
            // A synthetic left-button-down raised on the thumb lets it start a drag as if it had
            // been clicked directly.
            MouseButtonEventArgs mouseButtonEventArgs = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left);
            mouseButtonEventArgs.RoutedEvent = UIElement.MouseLeftButtonDownEvent;
            (sender as Thumb).RaiseEvent(mouseButtonEventArgs);
            this.SeekSlider.Focus();
        }
    }

    private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        this.changeValueTimer.Start();
    }

    private void ChangeValueTimer_Tick(object sender, EventArgs e)
    {
        // With no binding on Value, nothing is written back and no event fires, but the timer
        // still stops.
        BindingExpression bindingExpression = BindingOperations.GetBindingExpression(this.SeekSlider, RangeBase.ValueProperty);
        if (bindingExpression != null)
        {
            bindingExpression.UpdateSource();
            if (this.PositionChanged != null && this.isDragging)
            {
                this.PositionChanged();
            }
        }
        // Stopping here makes each start yield a single tick.
        this.changeValueTimer.Stop();
    }

    private void thumb_DragStarted(object sender, DragStartedEventArgs e)
    {
        this.isDragging = true;
    }

    private void thumb_DragCompleted(object sender, DragCompletedEventArgs e)
    {
        this.isDragging = false;
    }

    public event SeekBarControl.PositionChangedHandler PositionChanged;

    private DispatcherTimer changeValueTimer;

    /// <summary>
    /// Set between DragStarted and DragCompleted, so value changes that don't come from dragging
    /// the thumb raise no event.
    /// </summary>
    private bool isDragging;

    public delegate void PositionChangedHandler();
}
