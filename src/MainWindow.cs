/*
 * Starts the window's device and network work when it loads. usbCellInit launches a worker thread
 * that fetches update and slideshow data from the server and hands it to the UI thread. It also
 * registers a USB notifier whose arrival and removal events both go to onDeviceChanged, enumerates
 * devices once right away and loads saved presets from a JSON file under LOCALAPPDATA.
 * onDeviceArrived rebuilds param.records and opens the first matching board when none is open, and
 * MenuDeviceItem_Click switches to another listed board.
 */
using MadWizard.WinUSBNet;
using Newtonsoft.Json;
using publicType;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

public partial class MainWindow : System.Windows.Window
{
    /// <summary>
    /// The server fetch runs on its own thread so the window does not wait on the network;
    /// Window_Closed ends with Environment.Exit, which also ends this thread if it is still
    /// running.
    /// </summary>
    private void usbCellInit(object sender, RoutedEventArgs e)
    {
        Thread th = new Thread(usbCellCheckAndInit);

        th.Start();

        //新建USB监测器
        UsbDeviceHelper.Notifier = new USBNotifier("{00000000-0000-0000-0000-000000000000}");

        UsbDeviceHelper.Notifier.Arrival += new USBEventHandler(onDeviceChanged);
        UsbDeviceHelper.Notifier.Removal += new USBEventHandler(onDeviceChanged);

        // Enumerates now, since the notifier only reports later changes.
        onDeviceArrived();

        // A failure to open or parse the file leaves PresetParams as the field initializer made
        // it; JSON that reads as null is replaced by an empty collection below.
        try
        {
            string path = Environment.GetEnvironmentVariable("LOCALAPPDATA") + "\\fjConfig\\fjFirmVerion";
            // The usings close the file even when the JSON is malformed and deserializing throws.
            using (var filestream = System.IO.File.Open(path + "\\FirmList.json", FileMode.Open))
            using (var file = new StreamReader(filestream))
            {
                string presetjson = file.ReadToEnd();

                PresetParams = JsonConvert.DeserializeObject<ObservableCollection<DeviceProfile>>(presetjson);
            }
        }
        catch
        {

        }

        if (PresetParams == null)
        {
            PresetParams = new ObservableCollection<DeviceProfile>();
        }

        PresetList.DataContext = PresetParams;
    }

    /// <summary>
    /// Swallows every exception from the fetch, so a network error or a reply without data just
    /// leaves the update and slideshow values unset.
    /// </summary>
    private void usbCellCheckAndInit()
    {
        try
        {
            getFirmListResv();
        }
        catch
        {

        }
    }

    // 获取服务器上的版本信息与广告图
    private void getFirmListResv()
    {
        // The reply must deserialize, carry code 1 and exactly one row titled notice; otherwise
        // the method returns without touching the UI.
        string text = HttpHelper.GetText("http://203.0.113.10/firm/FirmDownload/TALTALIX/AppUpdate.php", "");

        HttpSoftInfo firm = new HttpSoftInfo();

        try
        {
            firm = JsonConvert.DeserializeObject<HttpSoftInfo>(text);
        }
        catch
        {

        }

        if (firm == null)
            return;

        if (firm.code != 1)
            return;

        if (firm.data.rows.Count != 1)
            return;

        if (firm.data.rows[0].title != "notice")
            return;

        var firmw = firm.data.rows[0];

        // param and the slideshow are bound to UI controls, so the updates run on the UI thread;
        // Invoke keeps this worker waiting until they finish.
        this.Dispatcher.Invoke(() =>
        {
            param.FirmVersionUpgrade = firmw.firmversion;

            if (param.FirmVersion != "")
            {
                if (Utilities.IsNewerVersion(param.FirmVersion, param.FirmVersionUpgrade) ||
                    Utilities.IsNewerVersion(param.FirmVersionNotNotice, param.FirmVersionUpgrade))
                {
                    MenuVersion_Click(null, null);
                }
            }

            param.SoftVersionUpgrade = firmw.softversion;

            if (Utilities.IsNewerVersion(param.SoftVersion, param.SoftVersionUpgrade) ||
                Utilities.IsNewerVersion(param.SoftVersionNotNotice, param.SoftVersionUpgrade))
            {
                MenuVersion_Click(null, null);
            }

            bool added = false;

            // Images and links are paired by position in their comma lists: adimages a.png,,b.png
            // with adlinks x gives a.png linked to x, skips the empty entry, and gives b.png an
            // empty link because links has no third item. A slide that fails to add is skipped.
            if (firmw.adimages != "")
            {
                string[] images = firmw.adimages.Split(new char[] { ',' });
                string[] links = firmw.adlinks.Split(new char[] { ',' });

                for (int i = 0; i < images.Length; i++)
                {
                    string image = images[i];

                    if (image == "")
                        continue;

                    try
                    {
                        string url = "http://203.0.113.10/firm/FirmDownload/TALTALIX/" + image;
                        string link = "";

                        if (i < links.Length)
                            link = links[i];

                        AdSlideshow.AddSlide(url, link);
                        added = true;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // The slideshow is sized and started only if at least one slide went in.
            if (added)
            {
                AdSlideshow.Height = firmw.adheight;
                AdSlideshow.Width = firmw.adwidth;
                AdSlideshow.TryStartSlideshow();
            }
        });
    }

    /// <summary>
    /// 枚举USB设备
    /// </summary>
    private void onDeviceArrived()
    {
        USBDeviceInfo[] usbDevices = USBDevice.GetDevices("{00000000-0000-0000-0000-000000000000}");

        // The device list is rebuilt from scratch on every call.
        param.records.Clear();

        foreach (USBDeviceInfo dev in usbDevices)
        {
            // Only devices with these VID and PID values are listed or opened.
            if (dev.VID != 0xffff)
                continue;

            if (dev.PID != 2)
                continue;

            param.records.Add(new UsbDeviceEntry { Info = dev });

            // ConnectUsbDevice sets OpenStatus, so only the first board that opens is connected
            // and later ones are just listed; a failed open goes through OnDisConnected, which
            // clears OpenStatus so the next match is tried.
            if (param.OpenStatus)
                continue;

            try
            {
                ConnectUsbDevice(dev);
            }
            catch (Exception)
            {
                OnDisConnected();
            }
        }
    }

    /// <summary>
    /// USB插入或移除
    /// </summary>
    private void onDeviceChanged(object sender, USBEvent e)
    {
        this.Dispatcher.Invoke(() =>
        {
            // A removal closes the connection only when it is the open device, compared without
            // regard to case; other removals leave param.records as it is until the next arrival
            // rebuilds it.
            if (e.Type == USBEventType.DeviceRemoval)
            {
                if (string.Equals(param.DevicePath.ToUpper(), e.DevicePath.ToUpper()))
                    OnDisConnected();
            }
            else
            {
                // The wait holds the UI thread for 200 ms before the device list is read again.
                Thread.Sleep(200);
                onDeviceArrived();
            }
        });
    }

    /// <summary>
    /// 从设备菜单选择设备
    /// </summary>
    private void MenuDeviceItem_Click(object sender, RoutedEventArgs e)
    {
        UsbDeviceEntry entry = (UsbDeviceEntry)(sender as MenuItem).DataContext;

        // Picking the board that is already open only shows a tip.
        if (string.Equals(entry.Info.DevicePath.ToUpper(), param.DevicePath.ToUpper()))
        {
            Utilities.ConfirmAction(MainApplication.GetThemeValue("TipsTitle"), MainApplication.GetThemeValue("DeviceAlreadyOpen"), this);
            return;
        }

        USBDevice usb = null;

        try
        {
            // The new board is opened before OnConnected disposes the current one, so when opening
            // fails the existing connection stays in place.
            usb = new USBDevice(entry.Info);
        }
        catch (Exception)
        {
            Utilities.ConfirmAction(MainApplication.GetThemeValue("ErrorTitle"), MainApplication.GetThemeValue("DeviceOpenFailed"), this);
            return;
        }

        if (usb != null)
            OnConnected(usb, entry.Info);
    }
}
