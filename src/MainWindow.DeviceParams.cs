/*
 * Opens the USB board, reads its parameters into the shared param object and the UI, and sends
 * changes back. ConnectUsbDevice and OnConnected both store the device in UsbDeviceHelper.Device,
 * record its path and ID, set OpenStatus and then call devinitLoadPrarm. That method issues a
 * series of GET_PARAM commands, each named by a UTF-8 string, and fills the option combo boxes,
 * version strings, limits, pin configs and one editor per listed parameter. OnDisConnected
 * disposes the device and clears what devinitLoadPrarm filled. Option changes go out at once with
 * SET_PARAM, while editor changes wait in paramEdits until Apply; every SET payload is the UTF-8
 * name followed by raw bytes.
 */
using MadWizard.WinUSBNet;
using publicType;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

public partial class MainWindow
{
    /// <summary>
    /// 打开USB设备
    /// </summary>
    /// <param name="dev">USB设备信息</param>
    private void ConnectUsbDevice(USBDeviceInfo dev)
    {
        // If the USBDevice constructor throws, nothing below runs and the exception reaches the
        // caller; onDeviceArrived catches it and calls OnDisConnected.
        UsbDeviceHelper.Device = new USBDevice(dev);
        param.DevicePath = dev.DevicePath;
        param.DeviceID = dev.BcdDevice;
        param.OpenStatus = true;
        devinitLoadPrarm();
    }


    /// <summary>
    /// 已连接USB
    /// </summary>
    /// <param name="usb">已打开的USB设备</param>
    /// <param name="dev">USB设备信息</param>
    private void OnConnected(USBDevice usb, USBDeviceInfo dev)
    {
        // Disposes any device already open and clears its lists first, so the new device's
        // options, editors and versions do not mix with the old ones.
        OnDisConnected();

        UsbDeviceHelper.Device = usb;

        // The path comes from the opened device's descriptor here but from the device info in
        // ConnectUsbDevice; later comparisons upper-case both sides, so letter case does not
        // matter.
        param.DevicePath = usb.Descriptor.PathName;
        param.DeviceID = dev.BcdDevice;
        param.OpenStatus = true;
        devinitLoadPrarm();
    }

    /// <summary>
    /// 断开USB
    /// </summary>
    private void OnDisConnected()
    {
        // Can be called with nothing open, and then it only clears OpenStatus; Device is set to
        // null after Dispose, so a second call skips the dispose.
        if (UsbDeviceHelper.Device != null)
        {
            UsbDeviceHelper.Device.Dispose();
            UsbDeviceHelper.Device = null;
            clearParams();
        }

        param.OpenStatus = false;
    }

    /// <summary>
    /// 设备初始化参数
    /// </summary>
    private void devinitLoadPrarm()
    {
        // Each option read fills the descriptor's EnumValues, which becomes the combo box's list;
        // items show EnumStr and are matched by EnumVal against the current value.
        if (UsbDeviceHelper.ExecuteCommand(firstOption, DeviceKind.DEVICE_COMMON, (byte)CommonMessage.MSG_COMMON_OUT_GET_PARAM, Encoding.UTF8.GetBytes("GetOptionA")) == ResultFlags.RetOK)
        {
            ComboBoxOptionA.ItemsSource = firstOption.EnumValues;
            ComboBoxOptionA.DisplayMemberPath = "EnumStr";
            ComboBoxOptionA.SelectedValuePath = "EnumVal";
            // The content is padded with four zero bytes so ToUInt32 always has four to read:
            // content {0x2C, 0x01} becomes {0x2C, 0x01, 0, 0, 0, 0} and, little-endian, gives 300;
            // bytes past the fourth are ignored. When the box had no selection before, this
            // SelectedValue raises a change with no removed items, which
            // OptionComboBox_SelectionChanged ignores, so the loaded value is not sent back.
            uint value = BitConverter.ToUInt32(firstOption.ParamContent.Concat(new byte[4]).ToArray(), 0);
            ComboBoxOptionA.SelectedValue = value;
        }

        if (UsbDeviceHelper.ExecuteCommand(secondOption, DeviceKind.DEVICE_COMMON, (byte)CommonMessage.MSG_COMMON_OUT_GET_PARAM, Encoding.UTF8.GetBytes("GetOptionB")) == ResultFlags.RetOK)
        {
            ComboBoxOptionB.ItemsSource = secondOption.EnumValues;
            ComboBoxOptionB.DisplayMemberPath = "EnumStr";
            ComboBoxOptionB.SelectedValuePath = "EnumVal";
            uint value = BitConverter.ToUInt32(secondOption.ParamContent.Concat(new byte[4]).ToArray(), 0);
            ComboBoxOptionB.SelectedValue = value;
        }

        // One descriptor serves all the single-value reads below; each value is taken from it
        // right after its own command.
        ParameterDescriptor desc = new ParameterDescriptor();
        ResultFlags ret = ResultFlags.RetNone;

        // ret collects results with |=, so each check below compares the combined flags of all
        // reads so far with RetOK, not only the latest result; the same combined value decides
        // IsConnectedFlag at the end.
        ret |= UsbDeviceHelper.ExecuteCommand(desc, DeviceKind.DEVICE_COMMON, (byte)CommonMessage.MSG_COMMON_OUT_GET_PARAM, Encoding.UTF8.GetBytes("GetHardId"));
        if (ret == ResultFlags.RetOK)
            param.HardId = desc.ParamContent[0];

        ret |= UsbDeviceHelper.ExecuteCommand(desc, DeviceKind.DEVICE_COMMON, (byte)CommonMessage.MSG_COMMON_OUT_GET_PARAM, Encoding.UTF8.GetBytes("GetPinCount"));
        if (ret == ResultFlags.RetOK)
            param.PinCnt = desc.ParamContent[0];

        ret |= UsbDeviceHelper.ExecuteCommand(desc, DeviceKind.DEVICE_COMMON, (byte)CommonMessage.MSG_COMMON_OUT_GET_PARAM, Encoding.UTF8.GetBytes("GetHardVersion"));
        if (ret == ResultFlags.RetOK)
            param.HardVersion = Encoding.UTF8.GetString(desc.ParamContent).Replace("\0", "");

        ret |= UsbDeviceHelper.ExecuteCommand(desc, DeviceKind.DEVICE_COMMON, (byte)CommonMessage.MSG_COMMON_OUT_GET_PARAM, Encoding.UTF8.GetBytes("GetFirmVersion"));
        if (ret == ResultFlags.RetOK)
            param.FirmVersion = Encoding.UTF8.GetString(desc.ParamContent).Replace("\0", "");

        // This read, GetCanCheck and GetPinConfig test only their own result and stay out of ret,
        // so they neither gate the later reads nor affect IsConnectedFlag.
        if (UsbDeviceHelper.ExecuteCommand(desc, DeviceKind.DEVICE_COMMON, (byte)CommonMessage.MSG_COMMON_OUT_GET_PARAM, Encoding.UTF8.GetBytes("GetBootVersion")) == ResultFlags.RetOK)
            param.BootVersion = Encoding.UTF8.GetString(desc.ParamContent).Replace("\0", "");

        ret |= UsbDeviceHelper.ExecuteCommand(desc, DeviceKind.DEVICE_COMMON, (byte)CommonMessage.MSG_COMMON_OUT_GET_PARAM, Encoding.UTF8.GetBytes("GetAdcMaxSamp"));
        if (ret == ResultFlags.RetOK)
            param.ADC_MAX_SAMP = BitConverter.ToUInt32(desc.ParamContent.Concat(new byte[4]).ToArray(), 0);

        ret |= UsbDeviceHelper.ExecuteCommand(desc, DeviceKind.DEVICE_COMMON, (byte)CommonMessage.MSG_COMMON_OUT_GET_PARAM, Encoding.UTF8.GetBytes("GetAdcMaxSampTimebase"));
        if (ret == ResultFlags.RetOK)
            param.ADC_MAX_SAMPTIMBASE = BitConverter.ToUInt32(desc.ParamContent.Concat(new byte[4]).ToArray(), 0);

        ret |= UsbDeviceHelper.ExecuteCommand(desc, DeviceKind.DEVICE_COMMON, (byte)CommonMessage.MSG_COMMON_OUT_GET_PARAM, Encoding.UTF8.GetBytes("GetAdcMinSamp"));
        if (ret == ResultFlags.RetOK)
            param.ADC_MIN_SAMP = BitConverter.ToUInt32(desc.ParamContent.Concat(new byte[4]).ToArray(), 0);

        ret |= UsbDeviceHelper.ExecuteCommand(desc, DeviceKind.DEVICE_COMMON, (byte)CommonMessage.MSG_COMMON_OUT_GET_PARAM, Encoding.UTF8.GetBytes("GetAdcSamp"));
        if (ret == ResultFlags.RetOK)
            param.ADCSamp = BitConverter.ToUInt32(desc.ParamContent.Concat(new byte[4]).ToArray(), 0);

        ret |= UsbDeviceHelper.ExecuteCommand(desc, DeviceKind.DEVICE_COMMON, (byte)CommonMessage.MSG_COMMON_OUT_GET_PARAM, Encoding.UTF8.GetBytes("GetPulseMaxFreq"));
        if (ret == ResultFlags.RetOK)
            param.PULSE_MAX_FREQ = BitConverter.ToUInt32(desc.ParamContent.Concat(new byte[4]).ToArray(), 0);

        ret |= UsbDeviceHelper.ExecuteCommand(desc, DeviceKind.DEVICE_COMMON, (byte)CommonMessage.MSG_COMMON_OUT_GET_PARAM, Encoding.UTF8.GetBytes("GetPwmMaxFreq"));
        if (ret == ResultFlags.RetOK)
            param.PWM_MAX_FREQ = BitConverter.ToUInt32(desc.ParamContent.Concat(new byte[4]).ToArray(), 0);

        ret |= UsbDeviceHelper.ExecuteCommand(desc, DeviceKind.DEVICE_COMMON, (byte)CommonMessage.MSG_COMMON_OUT_GET_PARAM, Encoding.UTF8.GetBytes("GetPwmFreq"));
        if (ret == ResultFlags.RetOK)
            param.PWMFreq = BitConverter.ToUInt32(desc.ParamContent.Concat(new byte[4]).ToArray(), 0);

        if (UsbDeviceHelper.ExecuteCommand(desc, DeviceKind.DEVICE_COMMON, (byte)CommonMessage.MSG_COMMON_OUT_GET_PARAM, Encoding.UTF8.GetBytes("GetCanCheck")) == ResultFlags.RetOK)
        {
            // Two bytes per value, so an odd trailing byte is dropped: 5 bytes give 2 values.
            // BlockCopy offsets count bytes in both arrays, which is why the destination offset is
            // i * 2 as well.
            ushort[] values = new ushort[desc.ParamContent.Length / 2];

            for (int i = 0; i < values.Length; i++)
            {
                Buffer.BlockCopy(desc.ParamContent, i * 2, values, i * 2, 2);
            }

            param.CanCheck = values;
        }

        // 引脚配置
        if (UsbDeviceHelper.ExecuteCommand(desc, DeviceKind.DEVICE_COMMON, (byte)CommonMessage.MSG_COMMON_OUT_GET_PARAM, Encoding.UTF8.GetBytes("GetPinConfig")) == ResultFlags.RetOK)
        {
            // Marshal.SizeOf gives PinConfig's unmanaged size; the loop below cuts the payload
            // into slices of exactly that length, slice i going to PinList[i].
            int configSize = Marshal.SizeOf(typeof(PinConfig));
            int length = desc.ParamContent.Length;

            // Applied only when the payload is a whole number of configs and their count equals
            // PinCnt; otherwise the pins stay as they are.
            if (length >= configSize && length % configSize == 0)
            {
                int count = length / configSize;

                if (count == param.PinCnt)
                {
                    for (int i = 0; i < count; i++)
                    {
                        PinConfig config = (PinConfig)StructMarshal.BytesToStruct(desc.ParamContent.Skip(i * configSize).Take(configSize).ToArray(), typeof(PinConfig));

                        // The PinType byte is cast straight to PinTypeDef, so that enum's numbering
                        // must match the device.
                        param.PinList[i].PinType = (PinTypeDef)config.PinType;
                        param.PinList[i].SetHigh = config.SetHigh != 0;
                        param.PinList[i].PWMOpen = config.Pwm.Open != 0;
                        // Duty arrives in tenths, so 455 becomes 45.5; OnDeviceDataReceived scales
                        // the captured duty the same way.
                        param.PinList[i].Duty = config.Pwm.Duty / 10d;
                        param.PinList[i].PulseOpen = config.Pulse.Open != 0;
                        param.PinList[i].PulseFreq = config.Pulse.Freq;
                    }
                }
            }
        }

        // 设备参数: each name the board lists is read with GET_PARAM and gets its own editor.
        List<string> names = new List<string>();
        // GET_PNAMES fills the names list; a name whose own GET_PARAM fails gets no editor and is
        // skipped without notice.
        if (UsbDeviceHelper.ExecuteCommand(names, DeviceKind.DEVICE_COMMON, (byte)CommonMessage.MSG_COMMON_OUT_GET_PNAMES, null) == ResultFlags.RetOK)
        {
            foreach (string name in names)
            {
                ParameterDescriptor item = new ParameterDescriptor();
                if (UsbDeviceHelper.ExecuteCommand(item, DeviceKind.DEVICE_COMMON, (byte)CommonMessage.MSG_COMMON_OUT_GET_PARAM, Encoding.UTF8.GetBytes(name)) == ResultFlags.RetOK)
                {
                    // Each editor reports edits through ParamEditor_SettingChanged; clearParams
                    // removes these ParamItems entries on disconnect.
                    SettingEditor editor = new SettingEditor { Setting = item };
                    editor.SettingChanged += ParamEditor_SettingChanged;
                    ParamItems.Items.Add(editor);
                }
            }
        }

        // Forces the PWM-frequency and ADC-sampling combo boxes to re-read their bound
        // SelectedValue from the source after the reads above; a box without such a binding is
        // left alone.
        BindingExpression binding = ComboBoxPwmFreq.GetBindingExpression(Selector.SelectedValueProperty);
        if (binding != null)
            binding.UpdateTarget();

        binding = ComboBoxAdcSamp.GetBindingExpression(Selector.SelectedValueProperty);
        if (binding != null)
            binding.UpdateTarget();

        // The board counts as connected only when the combined ret still equals RetOK.
        if (ret == ResultFlags.RetOK)
            UsbDeviceHelper.IsConnectedFlag = true;
        else
            UsbDeviceHelper.IsConnectedFlag = false;

        // An empty FirmVersion, as clearParams leaves it, skips the check. getFirmListResv runs
        // the same test when the server reply arrives, so the notice can appear whichever of the
        // two comes last; MenuVersion_Click only brings forward a version window that is already
        // open.
        if (param.FirmVersion != "")
        {
            if (Utilities.IsNewerVersion(param.FirmVersion, param.FirmVersionUpgrade) ||
                Utilities.IsNewerVersion(param.FirmVersionNotNotice, param.FirmVersionUpgrade))
            {
                MenuVersion_Click(null, null);
            }
        }
    }

    /// <summary>
    /// 清除设备信息
    /// </summary>
    private void clearParams()
    {
        // Leaves FirmVersion empty, which turns off the firmware-update check in devinitLoadPrarm
        // and getFirmListResv until a device is read again.
        firstOption.EnumValues.Clear();
        secondOption.EnumValues.Clear();
        ParamItems.Items.Clear();
        param.HardVersion = "";
        param.BootVersion = "";
        param.FirmVersion = "";
    }

    /// <summary>
    /// 设备选项改变时下发
    /// </summary>
    private void OptionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // A change with no removed item is a first selection, such as the one devinitLoadPrarm
        // makes while loading, and is not sent to the device.
        if (e.RemovedItems.Count == 0)
            return;

        // A cleared selection, for example after EnumValues is emptied on disconnect, sends
        // nothing.
        if (((ComboBox)sender).SelectedIndex < 0)
            return;

        // Both boxes share this handler and are told apart by their x:Name, so renaming either
        // control in XAML stops its values from being sent.
        string name = ((ComboBox)sender).Name;

        if (name == "ComboBoxOptionA")
        {
            // The value is copied little-endian into ContentLength bytes, zero-filled beyond 4 and cut
            // short below: ContentLength 2 and value 300 send {0x2C, 0x01}.
            byte[] data = new byte[(int)firstOption.ParamDesc.ContentLength];
            byte[] value = BitConverter.GetBytes((uint)ComboBoxOptionA.SelectedValue);

            for (int i = 0; i < data.Length; i++)
            {
                if (i >= value.Length)
                    data[i] = 0;
                else
                    data[i] = value[i];
            }

            byte[] send = Encoding.UTF8.GetBytes("SetOptionA").Concat(data).ToArray();
            UsbDeviceHelper.ExecuteCommand(null, DeviceKind.DEVICE_COMMON, (byte)CommonMessage.MSG_COMMON_OUT_SET_PARAM, send);
        }
        else if (name == "ComboBoxOptionB")
        {
            byte[] data = new byte[(int)secondOption.ParamDesc.ContentLength];
            byte[] value = BitConverter.GetBytes((uint)ComboBoxOptionB.SelectedValue);

            for (int i = 0; i < data.Length; i++)
            {
                if (i >= value.Length)
                    data[i] = 0;
                else
                    data[i] = value[i];
            }

            byte[] send = Encoding.UTF8.GetBytes("SetOptionB").Concat(data).ToArray();
            UsbDeviceHelper.ExecuteCommand(null, DeviceKind.DEVICE_COMMON, (byte)CommonMessage.MSG_COMMON_OUT_SET_PARAM, send);
        }
    }

    /// <summary>
    /// 设备参数修改后暂存, 应用时下发
    /// </summary>
    private void ParamEditor_SettingChanged(SettingEditor sender, string name, byte[] content)
    {
        // Only the latest content per name is kept, so editing a parameter twice before Apply
        // sends just the second value.
        paramEdits[name] = content;
    }

    /// <summary>
    /// The loop walks a ToList copy because removing from a Dictionary while enumerating it would
    /// throw.
    /// </summary>
    private void ButtonApply_Click(object sender, RoutedEventArgs e)
    {
        // The payload is the UTF-8 name followed by the content, as OptionComboBox_SelectionChanged
        // sends it. An edit the board takes is dropped; a failed one stays for the next Apply.
        foreach (KeyValuePair<string, byte[]> edit in paramEdits.ToList())
        {
            byte[] send = Encoding.UTF8.GetBytes(edit.Key).Concat(edit.Value).ToArray();
            if (UsbDeviceHelper.ExecuteCommand(null, DeviceKind.DEVICE_COMMON, (byte)CommonMessage.MSG_COMMON_OUT_SET_PARAM, send) == ResultFlags.RetOK)
                paramEdits.Remove(edit.Key);
        }
    }

    /// <summary>
    /// 设置设备ID
    /// </summary>
    private void ButtonDeviceId_Click(object sender, RoutedEventArgs e)
    {
        // The dialog opens with the current ID filled in.
        NumberInputDialog dialog = new NumberInputDialog(param.DeviceID) { Owner = this };

        if (dialog.ShowDialog() != true)
            return;

        // The bytes after the name are BitConverter's encoding of ParsedValue, so their count
        // follows ParsedValue's type.
        byte[] data = Encoding.UTF8.GetBytes("SetDeviceId").Concat(BitConverter.GetBytes(dialog.ParsedValue)).ToArray();

        if (UsbDeviceHelper.ExecuteCommand(null, DeviceKind.DEVICE_COMMON, (byte)CommonMessage.MSG_COMMON_OUT_SET_PARAM, data) != ResultFlags.RetOK)
        {
            Utilities.ConfirmAction(MainApplication.GetThemeValue("ErrorTitle"), MainApplication.GetThemeValue("SetDeviceIdFailed"), this);
            return;
        }

        // param.DeviceID changes only after the board accepts the new ID; on failure the error is
        // shown and the old ID stays.
        param.DeviceID = dialog.ParsedValue;
    }
}
