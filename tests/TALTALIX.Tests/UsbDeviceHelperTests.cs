/*
 * Drives UsbDeviceHelper's static state against the stub device: BuildCommand's refusals, the hex
 * text helpers, ParseResponse matching a reply in the pipe 2 buffer to the pending command, and
 * DispatchPacket passing stream frames from the pipe 3 buffer to DataReceived. The constructor and
 * Dispose reset the shared static fields around each test, and parallel runs are turned off for
 * the whole assembly because every test touches the same statics.
 */
using System;
using MadWizard.WinUSBNet;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The command and stream paths of UsbDeviceHelper on a stand-in device.
/// </summary>
public class UsbDeviceHelperTests : IDisposable
{
    public UsbDeviceHelperTests()
    {
        // The stub device opens nothing, and disposing it completes any pending read with an
        // error.
        UsbDeviceHelper.Device = new USBDevice(new USBDeviceInfo());
        UsbDeviceHelper.ep1WriteDone = true;
        UsbDeviceHelper.ep2WriteDone = true;
        UsbDeviceHelper.isCommandPending = false;
        UsbDeviceHelper.IsPolling = true;
    }

    public void Dispose()
    {
        UsbDeviceHelper.IsPolling = false;
        UsbDeviceHelper.Device.Dispose();
        // Device is cleared, so no later test sees this test's device.
        UsbDeviceHelper.Device = null;
    }

    /// <summary>Writes a frame header and payload into buffer and returns the frame length.</summary>
    private static int Frame(byte[] buffer, byte channel, byte id, params byte[] payload)
    {
        // Byte 0 is the header byte, 1 the channel, 2 the direction, 3 the command id, 4 and 5 the
        // payload length with the low byte first, and the payload starts at 6.
        buffer[0] = 74;
        buffer[1] = channel;
        buffer[2] = 1;
        buffer[3] = id;
        buffer[4] = (byte)payload.Length;
        buffer[5] = (byte)(payload.Length >> 8);
        payload.CopyTo(buffer, 6);
        return 6 + payload.Length;
    }

    [Fact]
    public void BuildCommandSendsNothingWhileNotPollingOrWhileAWriteIsOutstanding()
    {
        // A completed write (OnEp2WriteCompleted) and ExecuteCommand reach WPF's message windows,
        // which Mono cannot load, so the send itself is not run here.
        UsbDeviceHelper.ep2WriteDone = false;
        // While the last write has not completed, the command is refused as busy.
        Assert.Equal(ResultFlags.RetBusy, UsbDeviceHelper.BuildCommand(DeviceKind.DEVICE_IO, 1, new byte[3]));

        UsbDeviceHelper.ep2WriteDone = true;
        UsbDeviceHelper.IsPolling = false;
        // When not polling, the result is RetDisconnect and the write flag stays free.
        Assert.Equal(ResultFlags.RetDisconnect, UsbDeviceHelper.BuildCommand(DeviceKind.DEVICE_IO, 1, null));
        Assert.True(UsbDeviceHelper.ep2WriteDone);

        // A write that throws, as when the board is pulled, leaves pipe 2 free for the next one.
        USBDevice device = UsbDeviceHelper.Device;
        UsbDeviceHelper.IsPolling = true;
        UsbDeviceHelper.Device = null;
        Assert.Equal(ResultFlags.RetDisconnect, UsbDeviceHelper.BuildCommand(DeviceKind.DEVICE_IO, 1, null));
        Assert.True(UsbDeviceHelper.ep2WriteDone);
        UsbDeviceHelper.Device = device;
    }

    [Fact]
    public void HexTextTakesBothCasesAndKeepsItsZeros()
    {
        Assert.Equal(new byte[] { 0x0A, 0xFF, 0x10 }, Utilities.FromHexString("0A ff 10"));
        // Spaces and dashes are dropped, and the letter case is kept as typed.
        Assert.Equal("0AfF10", Utilities.NormalizeHexString("0A fF-10"));
    }

    [Theory]
    [InlineData(-1, 0)]
    [InlineData(0, 75)]
    [InlineData(1, 3)]
    [InlineData(2, 2)]
    [InlineData(3, 8)]
    [InlineData(4, 9)]
    public void ParseResponseTakesOnlyTheReplyToThePendingCommand(int index, byte value)
    {
        UsbDeviceHelper.isCommandPending = true;
        UsbDeviceHelper.currentChannel = DeviceKind.DEVICE_IO;
        UsbDeviceHelper.currentCommandId = 7;
        UsbDeviceHelper.responseData = null;
        UsbDeviceHelper.syncEvents[0].Reset();
        // The reply frame is on channel 4 with id 7, and DEVICE_IO with id 7 waits, which the
        // success case shows is a match; each other case changes one byte, and a length byte of 9
        // no longer equals the 3 payload bytes read.
        int length = Frame(UsbDeviceHelper.ep2Buffer, 4, 7, 1, 2, 3);

        if (index < 0)
        {
            UsbDeviceHelper.ParseResponse(length);
            Assert.Equal(new byte[] { 1, 2, 3 }, UsbDeviceHelper.responseData);
            // A matching reply stores the payload and sets syncEvents[0].
            Assert.True(UsbDeviceHelper.syncEvents[0].WaitOne(0));

            // Nothing is taken while no command waits for it.
            UsbDeviceHelper.responseData = null;
            UsbDeviceHelper.isCommandPending = false;
            UsbDeviceHelper.ParseResponse(length);
            Assert.Null(UsbDeviceHelper.responseData);
            return;
        }

        // Header byte, channel, direction, command id, or a length that is not the bytes read.
        UsbDeviceHelper.ep2Buffer[index] = value;
        UsbDeviceHelper.ParseResponse(length);
        Assert.Null(UsbDeviceHelper.responseData);
        Assert.False(UsbDeviceHelper.syncEvents[0].WaitOne(0));
    }

    [Theory]
    [InlineData(-1, 0)]
    [InlineData(0, 75)]
    [InlineData(1, 0)]
    [InlineData(2, 2)]
    [InlineData(3, 0)]
    [InlineData(4, 9)]
    public void DispatchPacketHandsOnOnlyStreamFrames(int index, byte value)
    {
        byte[] received = null;
        UsbDeviceHelper.DataReceivedHandler handler = data => received = data;
        UsbDeviceHelper.DataReceived += handler;
        try
        {
            // Stream frames here carry channel 4 and id 255; the other cases change the header,
            // channel, direction, id or length byte.
            int length = Frame(UsbDeviceHelper.ep3Buffer, 4, 255, 9, 8, 7, 6);
            if (index >= 0)
                UsbDeviceHelper.ep3Buffer[index] = value;

            UsbDeviceHelper.DispatchPacket(length);

            if (index < 0)
                Assert.Equal(new byte[] { 9, 8, 7, 6 }, received);
            else
                Assert.Null(received);

            received = null;
            // Five bytes are shorter than the six-byte header, so nothing is passed on.
            UsbDeviceHelper.DispatchPacket(5);
            Assert.Null(received);
        }
        finally
        {
            // Removing the handler in finally keeps a failed assert from leaving it on the static
            // event for later tests.
            UsbDeviceHelper.DataReceived -= handler;
        }
    }
}
