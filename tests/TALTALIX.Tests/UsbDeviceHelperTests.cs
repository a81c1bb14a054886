using MadWizard.WinUSBNet;
using Xunit;

public class UsbDeviceHelperTests
{
    [Fact]
    public void Smoke()
    {
        UsbDeviceHelper.Device = null;
        UsbDeviceHelper.isConnected = false;
        Assert.Equal(ResultFlags.RetDisconnect, UsbDeviceHelper.BuildCommand(DeviceKind.DEVICE_IO, 1, null));
    }
}
