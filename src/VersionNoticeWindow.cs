/*
 * Shows the software version, offers an upgrade link when a newer version is known, and binds the
 * firmware labels to mainWindow.param. The confirm button asks through ConfirmWindow, then drives
 * the device through UsbDeviceHelper in a fixed sequence: set a parameter, read it back and check
 * it, then reboot. mainWindow.param is shared state: OnLoaded reads it, and OnClosing writes the
 * mute choice back into it when the checkbox is ticked.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

public partial class VersionNoticeWindow : Window
{
    /// <summary>
    /// The owner whose param object supplies the versions and flags and receives the mute choice on
    /// closing.
    /// </summary>
    private MainWindow mainWindow;

    /// <summary>
    /// Passing true for fromCode hides the mute checkbox, so closing this instance cannot mute further
    /// notices.
    /// </summary>
    public VersionNoticeWindow(MainWindow owner, bool fromCode = false)
    {
        InitializeComponent();
        mainWindow = owner;
        if (fromCode)
        {
            // Hidden keeps the checkbox's layout space, so the window arrangement stays the same.
            noticeCheckBox.Visibility = Visibility.Hidden;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        softwareVersionLabel.Content = mainWindow.param.SoftVersion;
        // The upgrade branch needs a non-empty upgrade version that Utilities.IsNewerVersion
        // accepts against the current one; otherwise the status shows the plain text in black.
        if (mainWindow.param.SoftVersionUpgrade != "" && Utilities.IsNewerVersion(mainWindow.param.SoftVersion, mainWindow.param.SoftVersionUpgrade))
        {
            upgradeIndicator.Visibility = Visibility.Visible;
            statusText.Text = MainApplication.GetThemeValue(Module.eq<string>(2015381184)) + mainWindow.param.SoftVersionUpgrade;
            statusText.Foreground = new SolidColorBrush(Color.FromArgb(byte.MaxValue, 24, 68, 247));
            // The click handler is attached only in the upgrade branch, so the plain status text
            // is not clickable; a failure to launch is ignored.
            statusText.MouseLeftButtonUp += delegate
            {
                try
                {
                    Process.Start(Module.eq<string>(2099421144));
                }
                catch
                {
                }
            };
        }
        else
        {
            upgradeIndicator.Visibility = Visibility.Hidden;
            statusText.Text = MainApplication.GetThemeValue(Module.eo<string>(560538442));
            statusText.Foreground = new SolidColorBrush(Color.FromArgb(byte.MaxValue, 0, 0, 0));
        }
        // These labels bind to the same mainWindow.param instance that OnClosing later writes to.
        upgradeLabel.DataContext = (upgradeVersionLabel.DataContext = (firmVersionLabel.DataContext = (firmStatusText.DataContext = mainWindow.param)));
        firmIndicator.DataContext = mainWindow.param;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnHelpLinkMouseUp(object sender, MouseButtonEventArgs e)
    {
        try
        {
            Process.Start("https://www.vendor.example/faq-public/help-list.html?code=plugin_remove");
        }
        catch
        {
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnConfirmClick(object sender, RoutedEventArgs e)
    {
        ConfirmWindow confirmWindow = new ConfirmWindow();
        confirmWindow.Owner = this;
        bool? dialogResult = confirmWindow.ShowDialog();
        // Goes on only on an explicit true; Cancel or closing the confirm window gives false or
        // null and leaves the device untouched.
        if (!(dialogResult.GetValueOrDefault() == true && dialogResult.HasValue))
        {
            return;
        }
        // The payload is the UTF-8 key followed by a single byte 1; the read-back below sends the
        // same key without that byte.
        byte[] payload = Encoding.UTF8.GetBytes(Module.er<string>(1016982807)).Concat(new byte[] { 1 }).ToArray();
        // Order is write, read back, then reboot. Each failure shows a message and returns
        // without closing, so the user can retry.
        if (UsbDeviceHelper.ExecuteCommand(null, DeviceKind.DEVICE_COMMON, (byte)CommonMessage.MSG_COMMON_OUT_SET_PARAM, payload) != ResultFlags.RetOK)
        {
            Utilities.ConfirmAction(MainApplication.GetThemeValue(Module.eq<string>(-1218479758)), MainApplication.GetThemeValue(Module.eq<string>(-2063638786)), this);
            return;
        }
        ParameterDescriptor descriptor = new ParameterDescriptor();
        if (UsbDeviceHelper.ExecuteCommand(descriptor, DeviceKind.DEVICE_COMMON, (byte)CommonMessage.MSG_COMMON_OUT_GET_PARAM, Encoding.UTF8.GetBytes(Module.er<string>(1016982807))) != ResultFlags.RetOK)
        {
            Utilities.ConfirmAction(MainApplication.GetThemeValue(Module.ep<string>(2108553780)), MainApplication.GetThemeValue(Module.eq<string>(-2063638786)), this);
            return;
        }
        // The first content byte is read as the stored flag; zero means the set did not take, so
        // the device is not rebooted.
        if (!BitConverter.ToBoolean(descriptor.ParamContent, 0))
        {
            Utilities.ConfirmAction(MainApplication.GetThemeValue(Module.en<string>(1207746432)), MainApplication.GetThemeValue(Module.eq<string>(-2063638786)), this);
            return;
        }
        if (UsbDeviceHelper.ExecuteCommand(null, DeviceKind.DEVICE_COMMON, (byte)CommonMessage.MSG_COMMON_OUT_REBOOT, null) != ResultFlags.RetOK)
        {
            Utilities.ConfirmAction(MainApplication.GetThemeValue(Module.en<string>(1207746432)), MainApplication.GetThemeValue(Module.ep<string>(1478491989)), this);
            return;
        }
        Close();
    }

    private void OnClosed(object sender, EventArgs e)
    {
        Window owner = base.Owner;
        if (owner != null)
        {
            owner.Activate();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnFirmStatusMouseUp(object sender, MouseButtonEventArgs e)
    {
        // The firmware link opens only while FirmNewVersionShow is set; otherwise the click does
        // nothing.
        if (mainWindow.param.FirmNewVersionShow)
        {
            try
            {
                Process.Start(Module.er<string>(-126718540));
            }
            catch
            {
            }
        }
    }

    private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        bool? isChecked = noticeCheckBox.IsChecked;
        // Copying both upgrade versions into the not-notice fields records which versions the user
        // muted; an unchecked box leaves the earlier values as they were.
        if (isChecked.GetValueOrDefault() == true && isChecked.HasValue)
        {
            mainWindow.param.SoftVersionNotNotice = mainWindow.param.SoftVersionUpgrade;
            mainWindow.param.FirmVersionNotNotice = mainWindow.param.FirmVersionUpgrade;
        }
    }
}
