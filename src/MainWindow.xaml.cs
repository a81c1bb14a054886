/*
 * Runs the main window: it restores size and settings, builds four pins with their allowed types,
 * binds the UI to the shared DeviceSettings object and turns device data reports into pin values,
 * charts and an optional real-time log. OnDeviceDataReceived decodes one Triple per pin per row on
 * the UI thread, updates the pins and feeds the duty, input and ADC charts, whose rows
 * RefreshPinFlags shows or hides by pin type. Log text gathers under a lock, and a one-shot timer
 * writes it every five seconds. On close, presets, settings and a usage report are saved or sent
 * before the process exits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using Microsoft.Win32;
using Newtonsoft.Json;
using publicType;
using TALTALIX;


/// <summary>
/// MainWindow.xaml 的交互逻辑
/// </summary>
public partial class MainWindow : Window
{
    // 设备名称
    public const string AppTag = "TALTALIX";

    /// <summary>
    /// Keys into charts; the XAML buttons' Tag must hold one of them for pause, clear and export to
    /// act, and ChartExport_Click drops the first seven characters, so Chart__Duty exports as
    /// Chart_Duty.csv.
    /// </summary>
    private const string DutyChartKey = "Chart__Duty";
    private const string InputChartKey = "Chart__Input";
    private const string AdcChartKey = "Chart__Adc";

    //分配到控制台
    [DllImport("kernel32.dll")]
    public static extern Boolean AllocConsole();

    //释放控制台
    [DllImport("kernel32.dll")]
    public static extern Boolean FreeConsole();

    //附加到控制台
    [DllImport("kernel32.dll")]
    public static extern Boolean AttachConsole(Int32 dwProcessId);

    [DllImport("kernel32.dll", EntryPoint = "GetConsoleWindow")]
    private static extern IntPtr GetConsoleWindow();

    [DllImport("kernel32.dll")]
    static extern bool GetConsoleMode(IntPtr hConsoleHandle, out UInt32 lpMode);

    [DllImport("kernel32.dll")]
    static extern bool SetConsoleMode(IntPtr hConsoleHandle, UInt32 dwMode);

    [DllImport("kernel32.dll", SetLastError = true)]
    static extern IntPtr GetStdHandle(Int32 nStdHandle);

    [DllImport("User32.dll", EntryPoint = "ShowWindow")]
    private static extern bool ShowWindow(IntPtr hWnd, int type);

    [DllImport("User32.dll", EntryPoint = "FindWindow")]
    private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

    [DllImport("user32.dll")]
    private static extern IntPtr GetSystemMenu(IntPtr hWnd, IntPtr bRevert);

    [DllImport("user32.dll")]
    private static extern IntPtr RemoveMenu(IntPtr hMenu, int nPos, int flags);

    [DllImport("user32.dll")]
    public static extern int DeleteMenu(IntPtr hMenu, int nPos, int flags);

    private const int SW_HIDE = -1;
    private const int SW_SHOW = -11;
    private const uint MF_BYCOMMAND = 4U;

    //定义控制台名称
    private const string DebugWindowTitle = "TALTALIX 终端";

    /// <summary>
    /// One color per pin position: OnDeviceDataReceived picks colors[index of the pin in PinList],
    /// so the array needs at least as many entries as PinList has pins.
    /// </summary>
    private System.Drawing.Color[] colors = new System.Drawing.Color[]
    {
        System.Drawing.Color.FromArgb(255, 208, 84, 84),
        System.Drawing.Color.FromArgb(255, 84, 158, 84),
        System.Drawing.Color.DarkGoldenrod,
        System.Drawing.Color.DarkSlateBlue,
    };

    public DeviceSettings param = new DeviceSettings();
    ObservableCollection<DeviceProfile> PresetParams = new ObservableCollection<DeviceProfile>();
    /// <summary>
    /// Allowed pin types per pin, indexed by pin position; its length sets how many pins
    /// InitPinList creates. Every list names the same eleven types and differs only in Enable: P1
    /// enables all, P3 disables DUTYCAPTURE, and P2 and P4 disable DUTYCAPTURE and ADCDIFF, in line
    /// with the ADCDIFF rule in PinTypeItem_PreviewMouseLeftButtonUp. Each pin gets the list object
    /// itself, not a copy.
    /// </summary>
    ObservableCollection<PinEnableInfoType>[] defaultIOMode = new ObservableCollection<PinEnableInfoType>[4]
    {
        new ObservableCollection<PinEnableInfoType>()
        {
            new PinEnableInfoType(){ Type=PinTypeDef.NONE , Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.INFL, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.INUP, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.INDOWN, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.OUTPP, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.OUTOD, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.PULSEOUTCNT, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.DUTYCAPTURE, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.PWMOUT, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.ADCSINGLE, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.ADCDIFF, Enable= true},
        },

        new ObservableCollection<PinEnableInfoType>()
        {
            new PinEnableInfoType(){ Type=PinTypeDef.NONE , Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.INFL, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.INUP, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.INDOWN, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.OUTPP, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.OUTOD, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.PULSEOUTCNT, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.DUTYCAPTURE, Enable= false},
            new PinEnableInfoType(){ Type=PinTypeDef.PWMOUT, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.ADCSINGLE, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.ADCDIFF, Enable= false},
        },

        new ObservableCollection<PinEnableInfoType>()
        {
            new PinEnableInfoType(){ Type=PinTypeDef.NONE , Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.INFL, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.INUP, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.INDOWN, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.OUTPP, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.OUTOD, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.PULSEOUTCNT, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.DUTYCAPTURE, Enable= false},
            new PinEnableInfoType(){ Type=PinTypeDef.PWMOUT, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.ADCSINGLE, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.ADCDIFF, Enable= true},
        },

        new ObservableCollection<PinEnableInfoType>()
        {
            new PinEnableInfoType(){ Type=PinTypeDef.NONE , Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.INFL, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.INUP, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.INDOWN, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.OUTPP, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.OUTOD, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.PULSEOUTCNT, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.DUTYCAPTURE, Enable= false},
            new PinEnableInfoType(){ Type=PinTypeDef.PWMOUT, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.ADCSINGLE, Enable= true},
            new PinEnableInfoType(){ Type=PinTypeDef.ADCDIFF, Enable= false},
        },
    };


    /// <summary>
    /// Rtlogtxt buffers log lines from OnDeviceDataReceived until logTimerCall writes them to
    /// Rtlogfile; the append, the write and the closing of the file all take Rtlogtxtlck.
    /// </summary>
    string Rtlogtxt = "";
    object Rtlogtxtlck = new object();
    StreamWriter Rtlogfile = null;
    /// <summary>
    /// A System.Threading timer run one-shot: each Change(5000, 0) arms a single call of
    /// logTimerCall, which arms the next one while RTLogSave holds.
    /// </summary>
    Timer rtLogTime = null;

    VersionNoticeWindow versionNotice = null;

    /// <summary>
    /// Descriptors for the two option combo boxes; devinitLoadPrarm fills their EnumValues and
    /// OptionComboBox_SelectionChanged sizes the sent value by their ParamDesc.ContentLength.
    /// </summary>
    ParameterDescriptor firstOption = new ParameterDescriptor();
    ParameterDescriptor secondOption = new ParameterDescriptor();
    // 设备参数的待下发修改, 按参数名
    Dictionary<string, byte[]> paramEdits = new Dictionary<string, byte[]>();

    /// <summary>
    /// Three charts created with the window; InitCharts styles them, gives the duty chart its two
    /// fixed series and puts each into its WindowsFormsHost.
    /// </summary>
    Dictionary<string, ChartControl> charts = new Dictionary<string, ChartControl>()
    {
        [DutyChartKey] = new ChartControl(),
        [InputChartKey] = new ChartControl(),
        [AdcChartKey] = new ChartControl(),
    };

    public MainWindow()
    {
        // 初始化
        InitializeComponent();
        RegistrySettingsStore.LoadSettings(param);

        // A maximized state wins; otherwise the saved size is used only when both sides lie
        // strictly between 500 and 1920, so 1024 by 768 is restored while 2560 by 1440 keeps the
        // XAML size.
        if (param.IsMaxState)
        {
            this.WindowState = WindowState.Maximized;
        }
        else if (param.WinWidth > 500 && param.WinWidth < 1920 && param.WinHeight > 500 && param.WinHeight < 1920)
        {
            this.Width = param.WinWidth;
            this.Height = param.WinHeight;
        }

        InitPinList();

        MenuDeviceList.DataContext = param.records;
        MenuOptions.DataContext = param;
        TextBoxDeviceInfo.DataContext = param;
        DeviceImage.DataContext = param;
        MenuAbout.DataContext = param;
        MenuSettings.DataContext = param;
        ButtonDeviceId.DataContext = param;
        DataContext = param;

        // DataReceived is a static event, and the handler marshals to the UI thread itself.
        UsbDeviceHelper.DataReceived += new UsbDeviceHelper.DataReceivedHandler(OnDeviceDataReceived);
        InitCharts();

        // init timer
        rtLogTime = new Timer(this.logTimerCall, null, 0, 100);
        // Created with due time 0, the timer is stopped at once with Change(-1, 0), where -1 means
        // never; MenuRtLogSave_Click starts it when logging is turned on.
        rtLogTime.Change(-1, 0);

        // Theme changes redraw the pin and parameter lists through RefreshThemeLists.
        MainApplication.ThemeChanged += new MainApplication.ThemeChangedHandler(RefreshThemeLists);
    }

    // 设备数据上报
    private void OnDeviceDataReceived(byte[] data)
    {
        this.Dispatcher.Invoke(() =>
        {
            // Each row holds one Triple per pin in PinList order; a trailing part row is dropped.
            int size = Marshal.SizeOf(typeof(Triple));
            // If Triple marshals to 12 bytes and there are 4 pins, a 100-byte report gives 100 /
            // 48 = 2 rows and its last 4 bytes are ignored.
            int rows = data.Length / (size * param.PinList.Count);
            if (rows == 0)
                return;

            // One timestamp is taken per report, so every row from it carries the same label in
            // the charts and the log.
            string time = DateTime.Now.ToString("HH:mm:ss.fff");
            // Only the first shown DUTYCAPTURE pin feeds the duty chart; the input and ADC charts
            // take every shown pin of their kind, in PinList order.
            IOPIN dutyPin = param.PinList.FirstOrDefault(p => p.ShowCurve && p.PinType == PinTypeDef.DUTYCAPTURE);
            List<IOPIN> inputPins = param.PinList.Where(p => p.ShowCurve && (p.PinType == PinTypeDef.INFL || p.PinType == PinTypeDef.INUP || p.PinType == PinTypeDef.INDOWN)).ToList();
            List<IOPIN> adcPins = param.PinList.Where(p => p.ShowCurve && (p.PinType == PinTypeDef.ADCSINGLE || p.PinType == PinTypeDef.ADCDIFF)).ToList();
            // Two lists, frequency then duty, matching the Frequency and Duty series InitCharts
            // adds to the duty chart.
            List<List<double>> dutyValues = new List<List<double>>() { new List<double>(), new List<double>() };
            List<List<double>> inputValues = inputPins.Select(p => new List<double>()).ToList();
            List<List<double>> adcValues = adcPins.Select(p => new List<double>()).ToList();
            List<string> labels = new List<string>();
            string log = "";

            for (int row = 0; row < rows; row++)
            {
                string line = time;

                for (int i = 0; i < param.PinList.Count; i++)
                {
                    IOPIN pin = param.PinList[i];
                    // Row r, pin i starts at byte (r * pin count + i) * size; with 4 pins, row 1
                    // pin 2 starts at 6 * size.
                    Triple reading = (Triple)StructMarshal.BytesToStruct(data.Skip((row * param.PinList.Count + i) * size).Take(size).ToArray(), typeof(Triple));
                    // The log shows First unless a pin type below replaces the text.
                    string value = reading.First.ToString();

                    // Inputs report their level (0 or 1) in First, which only the chart and the log
                    // keep.
                    if (pin.PinType == PinTypeDef.PULSEOUTCNT)
                    {
                        pin.PulseCntRemain = reading.First;
                    }
                    else if (pin.PinType == PinTypeDef.DUTYCAPTURE)
                    {
                        // Duty comes in tenths, as devinitLoadPrarm reads it.
                        pin.FreqCap = reading.First;
                        pin.DutyCap = reading.Second / 10d;
                        pin.PulseCnt = reading.Third;
                        // A duty pin logs as frequency/duty, for example 1000/45.5.
                        value = pin.FreqCap + "/" + pin.DutyCap;
                    }
                    else if (pin.PinType == PinTypeDef.ADCSINGLE || pin.PinType == PinTypeDef.ADCDIFF)
                    {
                        pin.ADCValue = reading.First;
                    }

                    if (pin == dutyPin)
                    {
                        dutyValues[0].Add(pin.FreqCap);
                        dutyValues[1].Add(pin.DutyCap);
                    }
                    int curve = inputPins.IndexOf(pin);
                    if (curve >= 0)
                        inputValues[curve].Add(reading.First);
                    curve = adcPins.IndexOf(pin);
                    if (curve >= 0)
                        adcValues[curve].Add(pin.ADCValue);

                    line = line + " " + pin.Name + ":" + value;
                }

                labels.Add(time);
                log = log + line + "\r\n";
            }

            // The duty chart keeps its fixed series and is fed only while a duty pin is shown.
            if (dutyPin != null)
                charts[DutyChartKey].AddReadings(dutyValues, labels);

            // The input and ADC charts carry one series per shown pin; when those pins change, the
            // series are built again, each ADC series on its own axis as SingleAxis_Unchecked does.
            string[] keys = { InputChartKey, AdcChartKey };
            List<IOPIN>[] curvePins = { inputPins, adcPins };
            List<List<double>>[] curveValues = { inputValues, adcValues };
            for (int k = 0; k < keys.Length; k++)
            {
                ChartControl chart = charts[keys[k]];
                List<IOPIN> pins = curvePins[k];
                bool adc = keys[k] == AdcChartKey;
                if (pins.Count == 0)
                    continue;

                // Series titles are compared with pin names in order, so showing, hiding, renaming
                // or retyping a pin triggers a Reset and fresh series.
                if (!chart.Items.Select(s => s.Title).SequenceEqual(pins.Select(p => p.Name)))
                {
                    chart.Reset();
                    if (adc)
                        chart.AxisCount = pins.Count;

                    // Colors follow the pin's place in PinList, so a pin keeps its color across
                    // rebuilds; input curves share axis 0 and draw as stairs.
                    for (int i = 0; i < pins.Count; i++)
                        chart.AddSeries(pins[i].Name, colors[param.PinList.IndexOf(pins[i])], adc ? RouteMode.Line : RouteMode.Stairs, true, adc ? i : 0);
                }

                chart.AddReadings(curveValues[k], labels);
            }

            // Text is kept only while RTLogSave is on; the lock stops logTimerCall from writing
            // and clearing the buffer halfway through an append.
            if (param.RTLogSave)
            {
                lock (Rtlogtxtlck)
                {
                    Rtlogtxt = Rtlogtxt + log;
                }
            }
        });
    }

    // 按引脚类型刷新曲线区域
    public void RefreshPinFlags()
    {
        // Only pins with ShowCurve count; a chart row stays open while at least one shown pin has
        // its kind.
        bool showDuty = false;
        bool showInput = false;
        bool showAdc = false;

        for (int i = 0; i < param.PinList.Count; i++)
        {
            if (!param.PinList[i].ShowCurve)
                continue;

            PinTypeDef type = param.PinList[i].PinType;

            if (type == PinTypeDef.INFL || type == PinTypeDef.INUP || type == PinTypeDef.INDOWN)
                showInput = true;

            if (type == PinTypeDef.ADCSINGLE || type == PinTypeDef.ADCDIFF)
                showAdc = true;

            if (type == PinTypeDef.DUTYCAPTURE)
                showDuty = true;
        }

        // The flags are worked out on the calling thread and the layout changes run through
        // Dispatcher.Invoke, so any thread may call this.
        this.Dispatcher.Invoke(() =>
        {
            if (showDuty)
            {
                RowDutyChart.Height = new GridLength(1, GridUnitType.Star);
                DutyChartGrid.Visibility = Visibility.Visible;
                charts[DutyChartKey].Visible = true;
            }
            else
            {
                // A star height of 0 gives the row no space, so the other chart rows share the
                // height.
                RowDutyChart.Height = new GridLength(0, GridUnitType.Star);
                DutyChartGrid.Visibility = Visibility.Collapsed;
                // The duty chart is only cleared, not Reset: its Frequency and Duty series come
                // from InitCharts, while OnDeviceDataReceived rebuilds only the input and ADC
                // series after a Reset.
                charts[DutyChartKey].ResetSeries();
                charts[DutyChartKey].ResetAxisLimits();
                charts[DutyChartKey].Visible = false;
            }

            if (showInput)
            {
                RowInputChart.Height = new GridLength(1, GridUnitType.Star);
                InputChartGrid.Visibility = Visibility.Visible;
                charts[InputChartKey].Visible = true;
            }
            else
            {
                RowInputChart.Height = new GridLength(0, GridUnitType.Star);
                InputChartGrid.Visibility = Visibility.Collapsed;
                charts[InputChartKey].Reset();
                charts[InputChartKey].Visible = false;
            }

            if (showAdc)
            {
                RowAdcChart.Height = new GridLength(1, GridUnitType.Star);
                AdcChartGrid.Visibility = Visibility.Visible;
                charts[AdcChartKey].Visible = true;
            }
            else
            {
                RowAdcChart.Height = new GridLength(0, GridUnitType.Star);
                AdcChartGrid.Visibility = Visibility.Collapsed;
                charts[AdcChartKey].Reset();
                charts[AdcChartKey].Visible = false;
            }
        });
    }

    /// <summary>
    /// Unlike RefreshPinFlags, this ignores ShowCurve: the PWM and ADC panels appear when any pin
    /// has that type. It sets controls directly, so it must run on the UI thread.
    /// </summary>
    public void UpdatePinVisibility()
    {
        bool pwm = false;
        bool adc = false;

        for (int i = 0; i < param.PinList.Count; i++)
        {
            if (param.PinList[i].PinType == PinTypeDef.ADCSINGLE)
                adc = true;

            if (param.PinList[i].PinType == PinTypeDef.ADCDIFF)
                adc = true;

            if (param.PinList[i].PinType == PinTypeDef.PWMOUT)
                pwm = true;
        }

        BorderPwm.Visibility = pwm ? Visibility.Visible : Visibility.Collapsed;
        BorderAdc.Visibility = adc ? Visibility.Visible : Visibility.Collapsed;
    }

    private void InitPinList()
    {
        param.PinList.Clear();

        // 初始化引脚映射列表
        for (int i = 0; i < defaultIOMode.Length; i++)
        {
            // Index is a one-bit mask, P1 = 1, P2 = 2, P3 = 4, P4 = 8, and names run P1 to P4.
            param.PinList.Add(new IOPIN() { Index = (uint)(1 << i), Name = $"P{i + 1}", PinTypeList = defaultIOMode[i] });
        }

        UpdatePinVisibility();
    }

    // dev device 模式
    private void DeviceMode()
    {
        // Refreshes the panels and chart rows after the pin list is replaced, as Load_Click does.
        UpdatePinVisibility();
        RefreshPinFlags();
    }

    private void MenuHelp_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            Process.Start("http://help.example/TALTALIX");
        }
        catch
        {
        }
    }

    /// <summary>
    /// Code calls this with a null sender and menu clicks pass the menu item; the window is built
    /// with true in the first case and false in the second. If a version window is already open it
    /// is restored and activated instead, so repeated checks do not open a second one.
    /// </summary>
    private void MenuVersion_Click(object sender, RoutedEventArgs e)
    {
        bool found = false;

        foreach (Window window in Application.Current.Windows)
        {
            if (window.GetType() == typeof(VersionNoticeWindow))
            {
                window.WindowState = WindowState.Normal;
                window.Activate();
                found = true;
            }
        }

        if (found)
            return;

        if (sender != null)
            versionNotice = new VersionNoticeWindow(this, false);
        else
            versionNotice = new VersionNoticeWindow(this, true);

        versionNotice.Owner = this;
        versionNotice.Show();
    }

    private void CheckedMenuItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // An already checked item swallows the mouse-up, so clicking it does not uncheck it.
        if (((MenuItem)sender).IsChecked)
            e.Handled = true;
    }

    private void ReportUsage()
    {
        string url = "http://203.0.113.10/firm/FirmDownload/TALTALIX/AppUse.php";
        bool ok = false;

        HttpSoftUseDef use = new HttpSoftUseDef()
        {
            title = AppTag,
            actived = "1",
            softversion = param.SoftVersion,
            firmversion = param.FirmVersionLast
        };

        // Usage time is the whole minutes since createdUtc, and a negative span is sent as 0.
        TimeSpan span = DateTime.UtcNow - param.createdUtc;
        use.holdtim = (int)span.TotalMinutes >= 0 ? (int)span.TotalMinutes : 0;
        use.osversion = GetOsVersion();
        use.eventtrackjson = "";
        use.ut = param.UT;

        string json = JsonConvert.SerializeObject(use);
        // The ok flag is filled but not read, and Window_Closed swallows any exception from here,
        // so a failed report does not stop the close.
        HttpHelper.PostText(url, json, ref ok);
    }

    public static string GetOsVersion()
    {
        try
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
            string caption = "";

            foreach (ManagementObject obj in searcher.Get())
            {
                // When WMI returns several objects, the last caption is kept.
                caption = obj["Caption"].ToString().Trim();
            }

            // Takes the ten characters starting at index 10; a caption shorter than 20 characters
            // makes Substring throw, and the method then returns an empty string.
            return caption.Substring(10, 10);
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Saves the presets to FirmList.json, creating the folder if needed, then the settings through
    /// RegistrySettingsStore, then tries the usage report; the file and report steps swallow their
    /// own errors, and Environment.Exit finally ends the whole process, all threads included.
    /// </summary>
    private void Window_Closed(object sender, EventArgs e)
    {
        try
        {
            string json = JsonConvert.SerializeObject(PresetParams);
            string dirName = Environment.GetEnvironmentVariable("LOCALAPPDATA") + "\\fjConfig\\fjFirmVerion";
            string fileName = dirName + "\\FirmList.json";

            if (!Directory.Exists(dirName))
                Directory.CreateDirectory(dirName);

            FileStream filestream = new FileStream(fileName, FileMode.Create);
            StreamWriter file = new StreamWriter(filestream);
            file.Write(json);
            file.Flush();
            file.Close();
            filestream.Close();
        }
        catch
        {
        }

        RegistrySettingsStore.SaveSettings(param);

        try
        {
            ReportUsage();
        }
        catch
        {
        }

        Environment.Exit(Environment.ExitCode);
    }

    /// <summary>
    /// RestoreBounds holds the normal-state size even while maximized, so the constructor can
    /// restore both the size and the maximized flag next time.
    /// </summary>
    private void Window_Closing(object sender, CancelEventArgs e)
    {
        param.WinWidth = this.RestoreBounds.Width;

        if (this.WindowState == WindowState.Maximized)
        {
            param.IsMaxState = true;
        }
        else
        {
            param.IsMaxState = false;
        }

        param.WinHeight = this.RestoreBounds.Height;
    }

    /// <summary>
    /// GotFocus bubbles from child controls, so focusing a box inside a row selects that row.
    /// </summary>
    private void ListViewItem_GotFocus(object sender, RoutedEventArgs e)
    {
        ((ListViewItem)sender).IsSelected = true;
    }

    private void MenuAbout_Click(object sender, RoutedEventArgs e)
    {
    }

    private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
    {
    }

    public void ShowStatusMessage(string text)
    {
        // Marshals to the UI thread so worker threads may report status.
        this.Dispatcher.Invoke(() =>
        {
            if (StatusPanel != null)
            {
                StatusPanel.StartTextAnimation(text, 2000u, 2u, 0u, false, "");
            }
        });
    }

    public void ClearStatus(string text)
    {
    }

    private void MenuRtLogSave_Click(object sender, RoutedEventArgs e)
    {
        param.RTLogSave = !param.RTLogSave;

        if (param.RTLogSave)
        {
            // Logs go into a Log folder under the current working directory, which need not be the
            // program's folder.
            string dirName = Directory.GetCurrentDirectory() + "\\Log\\";
            if (!Directory.Exists(dirName))
                Directory.CreateDirectory(dirName);

            DateTime now = DateTime.Now;
            // The file name is Log__RT_ plus this stamp plus .log, so each start of logging makes
            // a new file, distinct down to the second.
            string time = now.ToString("_yyyyMMdd_HHmmss_");

            Rtlogfile = File.AppendText(
                dirName + "Log__RT_" + time + ".log"
            );
            // AutoFlush sends each timer write straight to disk.
            Rtlogfile.AutoFlush = true;
            // The first write comes after five seconds.
            rtLogTime.Change(5000, 0);
        }
        else
        {
            // The final flush must come before the file is closed so buffered text is kept.
            // RTLogSave is already false here, so logTimerCall does not rearm the timer.
            // The file is closed under the log lock, so a timer write already past its null check
            // finds it gone and skips the write.
            logTimerCall(null);
            rtLogTime.Change(-1, 0);
            lock (Rtlogtxtlck)
            {
                Rtlogfile.Close();
                Rtlogfile = null;
            }
        }
    }

    /// <summary>
    /// Runs on a thread-pool thread and from MenuRtLogSave_Click. The outer null check skips the
    /// lock when logging is off, and the inner one repeats it because the file may be closed
    /// between the two. Writing and clearing inside the same lock as OnDeviceDataReceived's append
    /// keeps text from arriving between the two steps and being lost.
    /// </summary>
    private void logTimerCall(object e)
    {
        if (Rtlogfile != null)
        {
            lock (Rtlogtxtlck)
            {
                if (Rtlogfile != null)
                {
                    Rtlogfile.Write(Rtlogtxt);
                    Rtlogtxt = "";
                }
            }
        }

        // Rearming only while RTLogSave is true ends the cycle once logging is turned off.
        if (param.RTLogSave)
            rtLogTime.Change(5000, 0);
    }

    private void MenuSettings_Click(object sender, RoutedEventArgs e)
    {
    }

    private void MenuOptions_Click(object sender, RoutedEventArgs e)
    {
    }

    private void InitCharts()
    {
        // Every chart gets the same look, and the RangeChanged and AxisTooMuch events of all three
        // go to shared handlers.
        foreach (KeyValuePair<string, ChartControl> item in charts)
        {
            ChartControl chart = item.Value;

            chart.BackColor = System.Drawing.Color.FromArgb(255, 240, 240, 240);
            chart.AutoScrollToEnd = true;
            chart.ShowChannelValues = true;
            chart.RulerBoxBackColor = System.Drawing.Color.FromArgb(150, 135, 206, 235);
            chart.RulerBoxForeColor = System.Drawing.Color.FromArgb(255, 70, 70, 70);
            chart.RulerLineColor = System.Drawing.Color.FromArgb(255, 150, 150, 150);
            chart.PlotBackColor = System.Drawing.Color.FromArgb(255, 240, 240, 240);
            chart.ShowSpacingAndSampling = true;
            chart.AutoFitX = false;
            chart.AutoFitY = true;
            chart.IsOpen = true;
            chart.SelectionBoxColor = System.Drawing.Color.FromArgb(70, 150, 150, 150);
            chart.HeadBackColor = System.Drawing.Color.FromArgb(255, 240, 240, 240);
            chart.ScrollThumbColor = System.Drawing.Color.FromArgb(255, 206, 206, 206);
            chart.GridColor = System.Drawing.Color.FromArgb(105, 200, 200, 200);
            chart.LimitDataCache = false;
            chart.RowHeaderColor = System.Drawing.Color.FromArgb(255, 50, 50, 50);
            chart.RowHeaderSegmentColor = System.Drawing.Color.FromArgb(255, 50, 50, 50);
            chart.AllowVerticalPan = true;
            chart.AllowVerticalZoom = true;
            chart.RangeChanged += new ChartControl.RangeChangedHandler(Chart_RangeChanged);
            chart.AxisTooMuch += new ChartControl.AxisEventHandler(Chart_AxisTooMuch);
            chart.ShowTopHead = false;
            chart.ShowBottomHead = false;
            chart.ShowXLabels = false;
            chart.RealTimeX = true;
            chart.AllowHorizontalPan = true;
            chart.RowHeaderLineColor = System.Drawing.Color.FromArgb(255, 180, 180, 180);
            chart.AllowHorizontalZoom = true;
            chart.AllowRightClickCapture = true;
            chart.AllowCtrlAFit = true;
        }

        // The duty chart has two axes, frequency on 0 and duty on 1, and OnDeviceDataReceived
        // sends its values in that order.
        charts[DutyChartKey].AxisCount = 2;
        charts[DutyChartKey].AddSeries("Frequency", System.Drawing.Color.FromArgb(255, 208, 84, 84), RouteMode.Line, true, 0);
        charts[DutyChartKey].AddSeries("Duty", System.Drawing.Color.FromArgb(255, 84, 158, 84), RouteMode.Line, true, 1);

        // ChartControl is a Windows Forms control, so each one sits inside a WindowsFormsHost.
        DutyChartHost.Child = charts[DutyChartKey];
        InputChartHost.Child = charts[InputChartKey];
        AdcChartHost.Child = charts[AdcChartKey];

        charts[DutyChartKey].UseInputAsX = true;
        // Input levels are 0 or 1, so the input chart is fixed from -0.5 to 1.5 with vertical pan
        // and zoom off, leaving a half-unit margin around both levels.
        charts[InputChartKey].Axes[0].LowerLimit = -0.5;
        charts[InputChartKey].Axes[0].UpperLimit = 1.5;
        charts[InputChartKey].AllowVerticalPan = false;
        charts[InputChartKey].AllowVerticalZoom = false;
        charts[InputChartKey].UseInputAsX = true;
    }

    // 选区放大到新窗口
    private void Chart_RangeChanged(ChartControl source, int start, int end)
    {
        // Copies the source chart's look and options to a new chart in its own window, with
        // AutoFitX on so the picked range fills the width.
        ChartControl chart = new ChartControl();

        chart.BackColor = source.BackColor;
        chart.HeadBackColor = source.HeadBackColor;
        chart.RowHeaderColor = source.RowHeaderColor;
        chart.RowHeaderLineColor = source.RowHeaderLineColor;
        chart.RowHeaderSegmentColor = source.RowHeaderSegmentColor;
        chart.PlotBackColor = source.PlotBackColor;
        chart.PlotForeColor = source.PlotForeColor;
        chart.ScrollThumbHighlightColor = source.ScrollThumbHighlightColor;
        chart.ScrollThumbColor = source.ScrollThumbColor;
        chart.ScrollBackColor = source.ScrollBackColor;
        chart.RulerBoxBackColor = source.RulerBoxBackColor;
        chart.RulerBoxForeColor = source.RulerBoxForeColor;
        chart.RulerLineColor = source.RulerLineColor;
        chart.SelectionBoxColor = source.SelectionBoxColor;
        chart.ShowGrid = source.ShowGrid;
        chart.GridColor = source.GridColor;
        chart.AxisCount = source.AxisCount;
        chart.IsOpen = source.IsOpen;
        chart.AutoScrollToEnd = source.AutoScrollToEnd;
        chart.ShowChannelValues = source.ShowChannelValues;
        chart.AllowRightClickCapture = source.AllowRightClickCapture;
        chart.AutoFitX = true;
        chart.AutoFitY = source.AutoFitY;
        chart.LimitDataCache = source.LimitDataCache;
        chart.MaxCacheSize = source.MaxCacheSize;
        chart.UseInputAsX = source.UseInputAsX;
        chart.ShowTopHead = source.ShowTopHead;
        chart.ShowLeftHead = source.ShowLeftHead;
        chart.ShowBottomHead = source.ShowBottomHead;
        chart.ShowScrollBar = source.ShowScrollBar;
        chart.ShowYLabels = source.ShowYLabels;
        chart.ShowXLabels = source.ShowXLabels;
        chart.AllowHorizontalPan = source.AllowHorizontalPan;
        chart.AllowVerticalPan = source.AllowVerticalPan;
        chart.AllowHorizontalZoom = source.AllowHorizontalZoom;
        chart.AllowVerticalZoom = source.AllowVerticalZoom;
        chart.AllowCtrlAFit = source.AllowCtrlAFit;
        chart.ShowSpacingAndSampling = source.ShowSpacingAndSampling;
        chart.IsOpen = true;

        Window window = new Window();
        window.Owner = this;

        WindowsFormsHost host = new WindowsFormsHost();
        host.Width = source.Width;
        host.Height = source.Height;
        host.Child = chart;
        host.Margin = new Thickness(1, 0, 1, 1);

        window.Title = this.Title;
        window.ResizeMode = ResizeMode.CanMinimize;
        window.SizeToContent = SizeToContent.WidthAndHeight;
        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        window.Content = host;
        window.Closed += new EventHandler(SubWindow_Closed);

        // The new chart raises RangeChanged into this same handler, so a range can be zoomed again
        // from the zoomed window.
        chart.RangeChanged += new ChartControl.RangeChangedHandler(Chart_RangeChanged);

        List<List<double>> values = new List<List<double>>();
        foreach (ChartSeries series in source.Items)
        {
            chart.AddSeries(series.Title, series.Tint, series.Style, series.IsVisible, series.AxisIndex);
            // start and end are both included: start 10 and end 19 copy 10 samples from each
            // series and 10 labels.
            values.Add(series.Samples.GetRange(start, end - start + 1));
        }

        List<string> labels = source.Labels.GetRange(start, end - start + 1);

        // With no series or an empty range, a message box is shown and the new window is never
        // opened.
        if (values.Count == 0)
        {
            MessageBox.Show("没有可显示的曲线");
            return;
        }

        if (values[0].Count == 0)
        {
            MessageBox.Show("选区内没有数据");
            return;
        }

        chart.AddReadings(values, labels);
        window.Show();
    }

    private void Chart_AxisTooMuch(object sender, ChartControl.AxisStatus e)
    {
    }

    // 暂停/继续曲线
    private void ChartPause_Click(object sender, RoutedEventArgs e)
    {
        ToggleButton button = (ToggleButton)sender;
        string key = (string)button.Tag;

        if (key == null)
            return;

        if (!charts.ContainsKey(key))
            return;

        // A checked button pauses by setting IsOpen false; unchecking it resumes.
        if (button.IsChecked == true)
            charts[key].IsOpen = false;
        else
            charts[key].IsOpen = true;
    }

    // 清除曲线
    private void ChartClear_Click(object sender, RoutedEventArgs e)
    {
        string key = (string)((Button)sender).Tag;

        if (key == null)
            return;

        if (!charts.ContainsKey(key))
            return;

        charts[key].ResetSeries();
        charts[key].Refresh();

        // ResetView is skipped for the input chart, the one chart InitCharts gives fixed axis
        // limits.
        if (key != InputChartKey)
            charts[key].ResetView();
    }

    // 导出曲线为CSV
    private void ChartExport_Click(object sender, RoutedEventArgs e)
    {
        string key = (string)((Button)sender).Tag;

        if (key == null)
            return;

        string name = key.Substring(7);

        SaveFileDialog dialog = new SaveFileDialog();
        dialog.FileName = "Chart_" + name + ".csv";
        dialog.Filter = MainApplication.GetThemeValue("CsvFileFilter") + "|*.csv";

        if (dialog.ShowDialog() != true)
            return;

        StreamWriter writer = File.CreateText(dialog.FileName);
        ChartControl chart = charts[key];
        string line = "";

        // Only the duty and input charts get a Time column, filled from the chart labels.
        if (key == DutyChartKey || key == InputChartKey)
            line = line + "Time,";

        for (int i = 0; i < chart.Items.Count; i++)
        {
            line = line + chart.Items[i].Title + ",";
        }

        // Drops the trailing comma; the same happens for each data row below. A chart with no
        // series and no Time column has none, and writes an empty header and no rows.
        if (line != "")
            line = line.Remove(line.Length - 1);
        writer.WriteLine(line);

        // The row count comes from the first series, and every other series and the labels are
        // read at the same row, so they need at least as many entries.
        for (int row = 0; chart.Items.Count > 0 && row < chart.Items[0].Samples.Count; row++)
        {
            line = "";

            if (key == DutyChartKey || key == InputChartKey)
                line = line + chart.Labels[row] + ",";

            for (int col = 0; col < chart.Items.Count; col++)
            {
                double value = chart.Items[col].Samples[row];
                line = line + value.ToString() + ",";
            }

            line = line.Remove(line.Length - 1);
            writer.WriteLine(line);
        }

        writer.Flush();
        writer.Close();
    }

    // ADC曲线共用一个坐标轴
    private void SingleAxis_Checked(object sender, RoutedEventArgs e)
    {
        // Every series moves to axis 0 before AxisCount drops to 1, so none is left on an axis
        // index past the new count; limits are then reset and refitted.
        for (int i = 0; i < charts[AdcChartKey].Items.Count; i++)
        {
            charts[AdcChartKey].Items[i].AxisIndex = 0;
        }

        charts[AdcChartKey].AxisCount = 1;
        charts[AdcChartKey].ResetAxisLimits();
        charts[AdcChartKey].RefitAxes();
    }

    // ADC曲线各自一个坐标轴
    private void SingleAxis_Unchecked(object sender, RoutedEventArgs e)
    {
        if (charts[AdcChartKey].Items.Count == 0)
            return;

        // AxisCount grows first so each series i has an axis i to move to; with no series the
        // method returns early and leaves AxisCount as it is.
        charts[AdcChartKey].AxisCount = charts[AdcChartKey].Items.Count;

        for (int i = 0; i < charts[AdcChartKey].Items.Count; i++)
        {
            charts[AdcChartKey].Items[i].AxisIndex = i;
        }

        charts[AdcChartKey].ResetAxisLimits();
        charts[AdcChartKey].RefitAxes();
    }

    private void ResetPins_Click(object sender, RoutedEventArgs e)
    {
        // Every pin goes to NONE and then to INFL, so each PinType changes even for a pin already
        // at INFL; ADC sampling and PWM frequency go back to 50 and 1000, the same defaults as a
        // new DeviceProfile.
        for (int i = 0; i < param.PinList.Count; i++)
        {
            param.PinList[i].PinType = PinTypeDef.NONE;
        }

        param.ADCSamp = 50u;
        param.PWMFreq = 1000u;

        for (int i = 0; i < param.PinList.Count; i++)
        {
            param.PinList[i].PinType = PinTypeDef.INFL;
        }
    }

    private void ShowPresets_Click(object sender, RoutedEventArgs e)
    {
        PresetPopup.IsOpen = true;
    }

    /// <summary>
    /// 保存预设数据
    /// </summary>
    private void Save_Click(object sender, RoutedEventArgs e)
    {
        TextEntryWindow window = new TextEntryWindow() { Owner = this };

        if (window.ShowDialog() == true)
        {
            // A preset snapshots the hard ID, ADC sampling, PWM frequency and the whole pin list
            // as JSON; it reaches disk only when Window_Closed saves PresetParams.
            PresetParams.Add(new DeviceProfile
            {
                Name = window.EnteredText,
                HardId = param.HardId,
                ADCSamp = param.ADCSamp,
                PWMFreq = param.PWMFreq,
                ClassJson = JsonConvert.SerializeObject(param.PinList)
            });

            PresetPopup.IsOpen = true;
        }
    }

    /// <summary>
    /// 删除预设数据
    /// </summary>
    private void Del_Click(object sender, RoutedEventArgs e)
    {
        // Each row's button carries its preset as DataContext.
        var item = (sender as Button).DataContext as DeviceProfile;

        if (item == null)
            return;

        PresetParams.Remove(item);
    }

    /// <summary>
    /// 载入预设数据
    /// </summary>
    private void Load_Click(object sender, RoutedEventArgs e)
    {
        var item = (sender as Button).DataContext as DeviceProfile;

        if (item == null)
            return;

        // A preset made on hardware with another hard ID is refused without changing anything.
        if (item.HardId != param.HardId)
        {
            Utilities.ShowNotice(MainApplication.GetThemeValue("TipsTitle"), MainApplication.GetThemeValue("PresetHardIdMismatch"), null);
            return;
        }

        var pins = JsonConvert.DeserializeObject<TrackingObservableCollection<IOPIN>>(item.ClassJson);

        // A pin count that differs from the current list is reported, and all current pins are set
        // to NONE.
        if (pins.Count != param.PinList.Count)
        {
            Utilities.ShowNotice(MainApplication.GetThemeValue("TipsTitle"), MainApplication.GetThemeValue("PresetFormatError"), null);

            for (int i = 0; i < param.PinList.Count; i++)
            {
                param.PinList[i].PinType = PinTypeDef.NONE;
            }

            return;
        }

        // The whole list is replaced by the deserialized pins, and DeviceMode then refreshes the
        // panels and chart rows for their types.
        param.PinList = pins;

        if (param.PinList == null)
            return;

        param.ADCSamp = item.ADCSamp;
        param.PWMFreq = item.PWMFreq;

        DeviceMode();
    }

    // 引脚类型选择校验
    private void PinTypeItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // Runs before a pin-type choice takes effect, and setting e.Handled cancels the choice.
        // The pin is the ComboBox's DataContext, and its position in PinList decides which rules
        // apply.
        ComboBoxItem item = sender as ComboBoxItem;

        if (item == null)
            return;

        PinTypeDef type = ((PinEnableInfoType)item.DataContext).Type;

        ComboBox combo = ItemsControl.ItemsControlFromItemContainer(item) as ComboBox;

        if (combo == null)
            return;

        IOPIN pin = (IOPIN)combo.DataContext;
        int index = param.PinList.IndexOf(pin);

        // Picking the type already selected skips every check.
        if (item.IsSelected)
            return;

        // 差分只能在P1、P3上设置，并占用相邻引脚
        if (type == PinTypeDef.ADCDIFF)
        {
            // Choosing ADCDIFF on P1 sets P2 to NONE, and on P3 sets P4 to NONE, before the pick
            // goes through.
            if (index == 0)
            {
                param.PinList[1].PinType = PinTypeDef.NONE;
            }
            else if (index == 2)
            {
                param.PinList[3].PinType = PinTypeDef.NONE;
            }
            else
            {
                Utilities.ConfirmAction(MainApplication.GetThemeValue("TipsTitle"), MainApplication.GetThemeValue("PinAdcDiffInvalid"), null);
                e.Handled = true;
                return;
            }
        }

        if (type != PinTypeDef.NONE)
        {
            // While P1 or P3 is ADCDIFF, its partner P2 or P4 may only be set to NONE.
            if ((index == 1 && param.PinList[0].PinType == PinTypeDef.ADCDIFF) ||
                (index == 3 && param.PinList[2].PinType == PinTypeDef.ADCDIFF))
            {
                Utilities.ConfirmAction(MainApplication.GetThemeValue("NoticeTitle"), MainApplication.GetThemeValue("PinPairOccupied"), null);
                e.Handled = true;
                return;
            }
        }

        // 占空比测试与PWM输出冲突
        if (type == PinTypeDef.DUTYCAPTURE && index == 0)
        {
            // Duty capture on P1 is refused while any of P2 to P4 outputs PWM.
            bool hasPwm = false;

            for (int i = 1; i < param.PinList.Count; i++)
            {
                if (param.PinList[i].PinType == PinTypeDef.PWMOUT)
                    hasPwm = true;
            }

            if (hasPwm)
            {
                Utilities.ConfirmAction(MainApplication.GetThemeValue("NoticeTitle"), MainApplication.GetThemeValue("PinDutyPwmConflict"), null);
                e.Handled = true;
                return;
            }
        }

        // PWMOUT is refused on any pin while P1 captures duty, P1 included: switching P1 straight
        // from DUTYCAPTURE to PWMOUT is refused, so another type must be picked first.
        if (type == PinTypeDef.PWMOUT && param.PinList[0].PinType == PinTypeDef.DUTYCAPTURE)
        {
            Utilities.ConfirmAction(MainApplication.GetThemeValue("ErrorTitle"), MainApplication.GetThemeValue("PinPwmDutyConflict"), null);
            e.Handled = true;
        }
    }

    private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return)
        {
            // Enter drops keyboard focus from the box, as clicking elsewhere would.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope((TextBox)sender), null);
            Keyboard.ClearFocus();
        }
    }

    private void RefreshThemeLists()
    {
        // Items.Refresh regenerates both lists' views so text taken from the theme is shown in the
        // new theme.
        PinItems.Items.Refresh();
        ParamItems.Items.Refresh();
    }

    private void SubWindow_Closed(object sender, EventArgs e)
    {
        // Brings the main window back to the front when a zoom window closes.
        this.Activate();
    }

    // 预设数据
    internal class DeviceProfile : ObservableObject
    {
        /// <summary>
        /// A saved preset, shown in the preset list and stored in FirmList.json with the rest of
        /// PresetParams. Each setter goes through SetProperty with the property's name so bound
        /// views update; ADCSamp and PWMFreq start at the same 50 and 1000 that ResetPins_Click
        /// sets.
        /// </summary>
        private string name = MainApplication.GetThemeValue("PresetDefaultName");
        private byte hardId;
        private uint adcSamp = 50u;
        private uint pwmFreq = 1000u;
        /// <summary>
        /// ClassJson holds param.PinList serialized by Newtonsoft, and Load_Click reads it back.
        /// </summary>
        private string classJson = "";

        public string Name
        {
            get { return name; }
            set { NotifyPropertyExtensions.SetProperty(this, ref name, value, GetRaisePropertyChanged(), nameof(Name)); }
        }

        public byte HardId
        {
            get { return hardId; }
            set { NotifyPropertyExtensions.SetProperty(this, ref hardId, value, GetRaisePropertyChanged(), nameof(HardId)); }
        }

        public uint ADCSamp
        {
            get { return adcSamp; }
            set { NotifyPropertyExtensions.SetProperty(this, ref adcSamp, value, GetRaisePropertyChanged(), nameof(ADCSamp)); }
        }

        public uint PWMFreq
        {
            get { return pwmFreq; }
            set { NotifyPropertyExtensions.SetProperty(this, ref pwmFreq, value, GetRaisePropertyChanged(), nameof(PWMFreq)); }
        }

        public string ClassJson
        {
            get { return classJson; }
            set { NotifyPropertyExtensions.SetProperty(this, ref classJson, value, GetRaisePropertyChanged(), nameof(ClassJson)); }
        }
    }
}
