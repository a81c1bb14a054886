/*
 * Runs a timed picture rotation with clickable slides: AddSlide loads pictures with their links
 * into state.Slides, TryStartSlideshow shows the first one and starts a repeating timer, and each
 * tick or button press moves state.Index around the list and cross-fades from the old picture to
 * the new. Two stacked Image elements share the work: CurrentImage receives the incoming picture
 * and fades in, while NextImage takes the outgoing one and fades out. Timer ticks arrive off the
 * UI thread and are handed to the dispatcher before any element is touched. Clicking the grid
 * opens the link of the slide at state.Index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

public partial class ImageSlideshow : UserControl
{
	/// <summary>
	/// Pairs a loaded picture with the link that is opened when the slideshow is clicked while that
	/// picture is current.
	/// </summary>
	private struct SlideEntry
	{
		public BitmapImage Picture;

		public string Link;

		public SlideEntry(BitmapImage picture, string link)
		{
			Picture = picture;
			Link = link;
		}
	}

	private enum TransitionKind
	{
		None,
		LeftRight,
		UpDown,
		Alpha
	}

	/// <summary>
	/// Kept as a plain field rather than a property, so members such as Index can be assigned in
	/// place. Index is a ushort, so the wrap arithmetic casts back to it.
	/// </summary>
	private struct SlideshowState
	{
		public ushort Index;

		public TransitionKind Transition;

		public uint Interval;

		public List<SlideEntry> Slides;
	}

	private System.Timers.Timer slideTimer;

	private SlideshowState state;

	public ImageSlideshow()
	{
		InitializeComponent();
		state.Index = 0;
		state.Transition = TransitionKind.None;
		// The interval is in milliseconds, so 30000 gives one automatic advance every 30 seconds.
		state.Interval = 30000u;
		state.Slides = new List<SlideEntry>();
		state.Slides.Clear();
	}

	private void ImageSlideshow_Loaded(object sender, RoutedEventArgs e)
	{
	}

	/// <summary>
	/// System.Timers.Timer raises Elapsed on a thread-pool thread, and WPF elements may only be
	/// changed on their own thread. The advance is therefore queued on this control's dispatcher
	/// instead of being run here.
	/// </summary>
	private void OnTimerElapsed(object sender, EventArgs e)
	{
		BeginInvokeOnDispatcher(GetDispatcher(this), new Action(AdvanceSlide), Array.Empty<object>());
	}

	/// <summary>
	/// Returns false and changes nothing when no slide has been added. Otherwise it shows the grid,
	/// replaces any earlier timer and starts with slide 0 fully visible, while the last slide sits
	/// transparent in NextImage.
	/// </summary>
	public bool TryStartSlideshow()
	{
		if (state.Slides.Count < 1)
		{
			return false;
		}
		SetVisibility(RootGrid, Visibility.Visible);
		// Stopping and disposing the old timer before creating a new one keeps repeated calls from
		// leaving several timers advancing the slides.
		if (slideTimer != null)
		{
			StopTimer(slideTimer);
			CloseTimer(slideTimer);
			DisposeComponent(slideTimer);
		}
		slideTimer = CreateTimer(state.Interval);
		AddTimerElapsed(slideTimer, OnTimerElapsed);
		// AutoReset keeps the timer firing every interval rather than only once.
		SetTimerAutoReset(slideTimer, value: true);
		SetImageSource(CurrentImage, state.Slides[0].Picture);
		SetOpacity(CurrentImage, 1.0);
		SetImageSource(NextImage, state.Slides[state.Slides.Count - 1].Picture);
		SetOpacity(NextImage, 0.0);
		StartTimer(slideTimer);
		return true;
	}

	/// <summary>
	/// The path is parsed as relative or absolute, and a malformed path throws from the Uri
	/// constructor before anything is added. Slides added after the start still join the rotation,
	/// because the count is read on every move.
	/// </summary>
	public void AddSlide(string picturePath, string link)
	{
		state.Slides.Add(new SlideEntry(CreateImageFromUri(CreateUri(picturePath, UriKind.RelativeOrAbsolute)), link));
	}

	/// <summary>
	/// Steps forward and wraps around: with three slides, index 2 goes back to 0.
	/// </summary>
	private void ShowNextSlide()
	{
		if (state.Index >= state.Slides.Count - 1)
		{
			state.Index = 0;
		}
		else
		{
			state.Index++;
		}
		// The picture leaving CurrentImage moves to NextImage first, so RunCrossFade can fade it
		// out while the new picture fades in.
		SetImageSource(NextImage, GetImageSource(CurrentImage));
		SetImageSource(CurrentImage, state.Slides[state.Index].Picture);
		RunCrossFade();
	}

	/// <summary>
	/// Steps back and wraps around: with three slides, index 0 goes to 2.
	/// </summary>
	private void ShowPreviousSlide()
	{
		if (state.Index <= 0)
		{
			state.Index = (ushort)(state.Slides.Count - 1);
		}
		else
		{
			state.Index--;
		}
		SetImageSource(NextImage, GetImageSource(CurrentImage));
		SetImageSource(CurrentImage, state.Slides[state.Index].Picture);
		RunCrossFade();
	}

	/// <summary>
	/// Both fades last 2000 ms and start at the same moment. BackEase in EaseOut mode overshoots
	/// past the target before settling, so the opacity briefly goes beyond its end value.
	/// </summary>
	private void RunCrossFade()
	{
		DoubleAnimation fadeIn = CreateDoubleAnimation();
		SetAnimationFrom(fadeIn, 0.0);
		SetAnimationTo(fadeIn, 1.0);
		SetBeginTime(fadeIn, TimeSpan.FromMilliseconds(0.0));
		SetDuration(fadeIn, TimeSpan.FromMilliseconds(2000.0));
		BackEase fadeInEase = CreateBackEase();
		SetEasingMode(fadeInEase, EasingMode.EaseOut);
		SetEasingFunction(fadeIn, fadeInEase);
		DoubleAnimation fadeOut = CreateDoubleAnimation();
		SetAnimationFrom(fadeOut, 1.0);
		SetAnimationTo(fadeOut, 0.0);
		SetBeginTime(fadeOut, TimeSpan.FromMilliseconds(0.0));
		SetDuration(fadeOut, TimeSpan.FromMilliseconds(2000.0));
		BackEase fadeOutEase = CreateBackEase();
		SetEasingMode(fadeOutEase, EasingMode.EaseOut);
		SetEasingFunction(fadeOut, fadeOutEase);
		BeginAnimation(NextImage, UIElement.OpacityProperty, fadeOut);
		BeginAnimation(CurrentImage, UIElement.OpacityProperty, fadeIn);
		// Restarting the timer gives every change, manual or automatic, a full interval before the
		// next automatic advance.
		StopTimer(slideTimer);
		StartTimer(slideTimer);
	}

	private void NextButton_Click(object sender, RoutedEventArgs e)
	{
		ShowNextSlide();
	}

	private void PreviousButton_Click(object sender, RoutedEventArgs e)
	{
		ShowPreviousSlide();
	}

	/// <summary>
	/// Opens the current slide's link through the shell. Any failure, such as a missing or unusable
	/// link, is swallowed, so a click never throws out of the handler.
	/// </summary>
	private void RootGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
	{
		try
		{
			OpenUrl(state.Slides[state.Index].Link);
		}
		catch
		{
		}
	}

	/// <summary>
	/// Builds an image from encoded bytes between BeginInit and EndInit. Any failure to decode
	/// gives null.
	/// </summary>
	private static BitmapImage BytesToBitmapImage(byte[] data)
	{
		BitmapImage result = null;
		try
		{
			result = CreateEmptyBitmapImage();
			BeginBitmapInit(result);
			SetStreamSource(result, CreateMemoryStream(data));
			EndBitmapInit(result);
			return result;
		}
		catch
		{
			return null;
		}
	}

	/// <summary>
	/// Reads the whole stream behind an image, starting from position 0. Returns null when the
	/// image has no stream, the stream is empty or reading fails. Disposing the BinaryReader also
	/// closes that stream.
	/// </summary>
	private static byte[] BitmapImageToBytes(BitmapImage image)
	{
		byte[] result = null;
		try
		{
			Stream stream = GetStreamSource(image);
			if (stream != null && GetStreamLength(stream) > 0)
			{
				SetStreamPosition(stream, 0L);
				BinaryReader binaryReader = CreateBinaryReader(stream);
				try
				{
					result = ReadBytes(binaryReader, (int)GetStreamLength(stream));
				}
				finally
				{
					if (binaryReader != null)
					{
						DisposeObject(binaryReader);
					}
				}
			}
		}
		catch
		{
		}
		return result;
	}

	private void AdvanceSlide()
	{
		ShowNextSlide();
	}

	internal static Dispatcher GetDispatcher(DispatcherObject source)
	{
		return source.Dispatcher;
	}

	internal static DispatcherOperation BeginInvokeOnDispatcher(Dispatcher dispatcher, Delegate method, object[] args)
	{
		return dispatcher.BeginInvoke(method, args);
	}

	internal static void SetVisibility(UIElement element, Visibility visibility)
	{
		element.Visibility = visibility;
	}

	internal static void SetImageSource(Image image, ImageSource source)
	{
		image.Source = source;
	}

	internal static void SetOpacity(UIElement element, double opacity)
	{
		element.Opacity = opacity;
	}

	internal static void StopTimer(System.Timers.Timer timer)
	{
		timer.Stop();
	}

	internal static void CloseTimer(System.Timers.Timer timer)
	{
		timer.Close();
	}

	internal static void DisposeComponent(System.ComponentModel.Component component)
	{
		component.Dispose();
	}

	internal static System.Timers.Timer CreateTimer(double interval)
	{
		return new System.Timers.Timer(interval);
	}

	internal static void AddTimerElapsed(System.Timers.Timer timer, System.Timers.ElapsedEventHandler handler)
	{
		timer.Elapsed += handler;
	}

	internal static void SetTimerAutoReset(System.Timers.Timer timer, bool value)
	{
		timer.AutoReset = value;
	}

	internal static void StartTimer(System.Timers.Timer timer)
	{
		timer.Start();
	}

	internal static Uri CreateUri(string uriString, UriKind kind)
	{
		return new Uri(uriString, kind);
	}

	internal static BitmapImage CreateImageFromUri(Uri uri)
	{
		return new BitmapImage(uri);
	}

	internal static ImageSource GetImageSource(Image image)
	{
		return image.Source;
	}

	internal static DoubleAnimation CreateDoubleAnimation()
	{
		return new DoubleAnimation();
	}

	internal static void SetAnimationFrom(DoubleAnimation animation, double? from)
	{
		animation.From = from;
	}

	internal static void SetAnimationTo(DoubleAnimation animation, double? to)
	{
		animation.To = to;
	}

	internal static void SetBeginTime(Timeline timeline, TimeSpan? beginTime)
	{
		timeline.BeginTime = beginTime;
	}

	internal static void SetDuration(Timeline timeline, Duration duration)
	{
		timeline.Duration = duration;
	}

	internal static BackEase CreateBackEase()
	{
		return new BackEase();
	}

	internal static void SetEasingMode(EasingFunctionBase easing, EasingMode mode)
	{
		easing.EasingMode = mode;
	}

	internal static void SetEasingFunction(DoubleAnimation animation, IEasingFunction easing)
	{
		animation.EasingFunction = easing;
	}

	internal static void BeginAnimation(UIElement element, DependencyProperty property, AnimationTimeline animation)
	{
		element.BeginAnimation(property, animation);
	}

	internal static System.Diagnostics.Process OpenUrl(string url)
	{
		return System.Diagnostics.Process.Start(url);
	}

	internal static BitmapImage CreateEmptyBitmapImage()
	{
		return new BitmapImage();
	}

	internal static void BeginBitmapInit(System.Windows.Media.Imaging.BitmapImage image)
	{
		image.BeginInit();
	}

	internal static MemoryStream CreateMemoryStream(byte[] data)
	{
		return new MemoryStream(data);
	}

	internal static void SetStreamSource(System.Windows.Media.Imaging.BitmapImage image, System.IO.Stream stream)
	{
		image.StreamSource = stream;
	}

	internal static void EndBitmapInit(System.Windows.Media.Imaging.BitmapImage image)
	{
		image.EndInit();
	}

	internal static Stream GetStreamSource(System.Windows.Media.Imaging.BitmapImage image)
	{
		return image.StreamSource;
	}

	internal static long GetStreamLength(System.IO.Stream stream)
	{
		return stream.Length;
	}

	internal static void SetStreamPosition(System.IO.Stream stream, long position)
	{
		stream.Position = position;
	}

	internal static BinaryReader CreateBinaryReader(System.IO.Stream stream)
	{
		return new BinaryReader(stream);
	}

	internal static byte[] ReadBytes(System.IO.BinaryReader reader, int count)
	{
		return reader.ReadBytes(count);
	}

	internal static void DisposeObject(System.IDisposable disposable)
	{
		disposable.Dispose();
	}
}
