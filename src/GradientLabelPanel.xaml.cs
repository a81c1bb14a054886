/*
 * Runs a scrolling text banner. StartTextAnimation sets the label text, measures its pixel width
 * with MeasureTextSize and may wrap it in a hyperlink that opens eleurl. It then builds one
 * storyboard: a first pass that slides the text out to the left, In_delay further passes that each
 * enter from the canvas's right edge, a gradient and opacity fade-in, and a fade-out after the
 * last pass. Every scroll duration is a pixel distance multiplied by speed.
 */
using System;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Diagnostics;
using System.Windows;

public partial class GradientLabelPanel : UserControl
{
    public GradientLabelPanel()
    {
        InitializeComponent();
    }

    public void StartTextAnimation(string val, uint In_millis, uint speed, uint In_delay, bool isred, string eleurl)
    {
        // Only the exact empty string returns early, which leaves the current label and any
        // running animation untouched.
        if (val == "")
        {
            return;
        }
        this.TextLabel.Content = val;

        // The width is measured from the plain string before any hyperlink replaces the content,
        // and it scales every scroll timing below.
        double letsLeft = this.MeasureTextSize(this.TextLabel.Content.ToString(), this.TextLabel.FontSize, this.TextLabel.FontFamily);
        // Before layout has run, ActualWidth is 0, so repeat passes would then start at the left
        // edge.
        double CanvasLeft = this.MeasureCanvas.ActualWidth;
        // Clearing the animation on Canvas.Left first is needed because an animated value would
        // otherwise override the SetLeft reset.
        this.TextLabel.BeginAnimation(Canvas.LeftProperty, null);
        Canvas.SetLeft(this.TextLabel, 0);

        if (isred)
        {
            // new Uri throws on a null or malformed eleurl, and the empty catch then keeps the
            // plain text content.
            try
            {
                Hyperlink link = new Hyperlink(new Run(this.TextLabel.Content.ToString()))
                {
                    Foreground = this.TextLabel.Foreground,
                    NavigateUri = new System.Uri(eleurl)
                };
                link.RequestNavigate += (n, ev) =>
                {
                    Process.Start(new System.Diagnostics.ProcessStartInfo(ev.Uri.AbsoluteUri));
                    // Marking the event handled stops it from routing any further once the URI has
                    // been opened.
                    ev.Handled = true;
                };

                // The enter and leave handlers both restore the label's foreground, so hovering
                // never recolors the link.
                link.MouseEnter += delegate (object n, MouseEventArgs s)
                {
                    ((Hyperlink)s.OriginalSource).Foreground = this.TextLabel.Foreground;
                };

                link.MouseLeave += delegate (object n, MouseEventArgs s)
                {
                    ((Hyperlink)s.OriginalSource).Foreground = this.TextLabel.Foreground;
                };

                this.TextLabel.Content = link;
            }
            catch (Exception) { }
        }

        Storyboard sb = new Storyboard();
        System.Windows.Media.Animation.DoubleAnimation ele;

        ele = new System.Windows.Media.Animation.DoubleAnimation();
        ele.From = 0;
        // The first pass starts at the left edge and slides the text fully out; with a width of
        // 200 and a speed of 5 it lasts 1000 ms.
        ele.To = -letsLeft;
        ele.BeginTime = TimeSpan.FromMilliseconds(In_millis);
        ele.Duration = TimeSpan.FromMilliseconds(letsLeft * speed);
        Storyboard.SetTarget(ele, this.TextLabel);
        Storyboard.SetTargetProperty(ele, new System.Windows.PropertyPath("(Canvas.Left)"));
        sb.Children.Add(ele);

        int count = 0;
        while (count < In_delay)
        {
            #region run
            ele = new System.Windows.Media.Animation.DoubleAnimation();

            ele.From = CanvasLeft;
            ele.To = -letsLeft;
            // With In_millis 500, width 200, canvas 300 and speed 5, pass 0 begins at 1500 ms and
            // lasts 2500 ms, and pass 1 begins at 4000 ms.
            ele.BeginTime = TimeSpan.FromMilliseconds(In_millis + letsLeft * speed + (count == 0 ? 0 : (letsLeft + CanvasLeft) * speed * count));
            ele.Duration = TimeSpan.FromMilliseconds((letsLeft + CanvasLeft) * speed);
            Storyboard.SetTarget(ele, this.TextLabel);
            Storyboard.SetTargetProperty(ele, new System.Windows.PropertyPath("(Canvas.Left)"));
            sb.Children.Add(ele);
            #endregion

            count++;
        }

        // The offsets are reset so that each call restarts the gradient from the same state.
        this.TrailingStop.Offset = 0.43;
        this.LeadingStop.Offset = 0.08;
        // The path indices refer to this array: Background, then GradientStops, then Offset, so
        // the background must be a gradient brush with at least three stops.
        DependencyProperty[] stopPath = new DependencyProperty[] {
                        Border.BackgroundProperty,
                        GradientBrush.GradientStopsProperty,
                        GradientStop.OffsetProperty
                    };

        ele = new System.Windows.Media.Animation.DoubleAnimation();
        ele.From = 0.43;
        ele.To = 1;
        ele.BeginTime = TimeSpan.FromMilliseconds(0);
        // This is integer division on uint, so 500 gives 62 ms and any value below 8 gives an
        // instant change.
        ele.Duration = TimeSpan.FromMilliseconds(In_millis / 8);
        Storyboard.SetTarget(ele, this.AnimationCanvas);
        Storyboard.SetTargetProperty(ele, new System.Windows.PropertyPath("(0).(1)[2].(2)", stopPath));
        sb.Children.Add(ele);

        ele = new System.Windows.Media.Animation.DoubleAnimation();
        ele.From = 0.08;
        ele.To = 0.5;
        ele.BeginTime = TimeSpan.FromMilliseconds(0);
        ele.Duration = TimeSpan.FromMilliseconds(In_millis / 8);
        Storyboard.SetTarget(ele, this.AnimationCanvas);
        Storyboard.SetTargetProperty(ele, new System.Windows.PropertyPath("(0).(1)[1].(2)", stopPath));
        sb.Children.Add(ele);

        ele = new System.Windows.Media.Animation.DoubleAnimation();
        ele.From = 0.5;
        ele.To = 1;
        ele.BeginTime = TimeSpan.FromMilliseconds(0);
        ele.Duration = TimeSpan.FromMilliseconds(In_millis / 8);
        Storyboard.SetTarget(ele, this.AnimationCanvas);
        Storyboard.SetTargetProperty(ele, new System.Windows.PropertyPath(UIElement.OpacityProperty));
        sb.Children.Add(ele);

        ele = new System.Windows.Media.Animation.DoubleAnimation();
        ele.From = 1;
        ele.To = 0;
        // This begins 300 ms after the last pass ends; in the example above, 6500 + 300 gives 6800
        // ms.
        ele.BeginTime = TimeSpan.FromMilliseconds(300 + In_millis + letsLeft * speed + (In_delay * (letsLeft + CanvasLeft) * speed));
        ele.Duration = TimeSpan.FromMilliseconds(100);
        Storyboard.SetTarget(ele, this.AnimationCanvas);
        Storyboard.SetTargetProperty(ele, new System.Windows.PropertyPath(UIElement.OpacityProperty));
        sb.Children.Add(ele);

        // A new call builds a fresh storyboard whose animations replace earlier ones on the same
        // properties.
        sb.Begin();

    }
    /// <summary>
    /// Trailing spaces count toward the width, so they lengthen the scroll distance.
    /// </summary>
    private double MeasureTextSize(string text, double fontSize, FontFamily fontfam)
    {
        #region FormattedText Class
        var formattedText = new FormattedText(
        text, //The text
        System.Globalization.CultureInfo.InvariantCulture, //Establish locale
        FlowDirection.LeftToRight,//Establish directionality
        new Typeface(fontfam.ToString()),//Establish typeface
        fontSize,//Define size
        System.Windows.Media.Brushes.Black//Define brush property for come font
        );
        #endregion

        return formattedText.WidthIncludingTrailingWhitespace;
    }
}
