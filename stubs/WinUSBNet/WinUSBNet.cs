// Stand-in for the WinUSBNet library (namespace MadWizard.WinUSBNet), which is not served here,
// and for the USB board it talks to, which is not attached. Only the members the program calls.
// No board is attached, so GetDevices finds none and the notifier never fires. A device made from
// an info has its pipes: a write completes at once, a read stays pending until Abort, which
// completes it with an error.
using System;
using System.Collections.Generic;
using System.Threading;

namespace MadWizard.WinUSBNet
{
    public class USBDeviceInfo
    {
        /// <summary>
        /// These properties have no setters, so every info made here has a null path and zero IDs,
        /// where WinUSBNet fills them from the device found on the system.
        /// </summary>
        public string DevicePath { get; }
        public int VID { get; }
        public int PID { get; }
        public int BcdDevice { get; }
    }

    public class USBDeviceDescriptor
    {
        internal USBDeviceDescriptor(string pathName)
        {
            PathName = pathName;
        }

        public string PathName { get; }
    }

    public class USBDevice : IDisposable
    {
        /// <summary>
        /// Opens nothing, unlike WinUSBNet, whose constructor opens the device at the info's path;
        /// here every device gets one interface with the fixed pipes 1, 2, 130 and 131.
        /// </summary>
        public USBDevice(USBDeviceInfo info)
        {
            Descriptor = new USBDeviceDescriptor(info.DevicePath);
            Interfaces = new[] { new USBInterface() };
        }

        public USBDeviceDescriptor Descriptor { get; }

        public USBInterface[] Interfaces { get; }

        public static USBDeviceInfo[] GetDevices(string guid)
        {
            return new USBDeviceInfo[0];
        }

        public void Dispose()
        {
            foreach (USBPipe pipe in Interfaces[0].Pipes.All)
            {
                pipe.Abort();
            }
        }
    }

    public class USBInterface
    {
        public USBPipeCollection Pipes { get; } = new USBPipeCollection();
    }

    public class USBPipeCollection
    {
        private readonly Dictionary<byte, USBPipe> pipes = new Dictionary<byte, USBPipe>
        {
            [1] = new USBPipe(), [2] = new USBPipe(), [130] = new USBPipe(), [131] = new USBPipe(),
        };

        public USBPipe this[byte address] => pipes[address];

        internal IEnumerable<USBPipe> All => pipes.Values;
    }

    public class USBPipe
    {
        private readonly List<USBAsyncResult> pendingReads = new List<USBAsyncResult>();

        /// <summary>A full-speed bulk packet.</summary>
        public int MaximumPacketSize => 64;

        public IAsyncResult BeginRead(byte[] buffer, int offset, int length, AsyncCallback userCallback, object stateObject)
        {
            USBAsyncResult result = new USBAsyncResult(userCallback, stateObject);
            lock (pendingReads)
            {
                pendingReads.Add(result);
            }
            return result;
        }

        public IAsyncResult BeginWrite(byte[] buffer, int offset, int length, AsyncCallback userCallback, object stateObject)
        {
            USBAsyncResult result = new USBAsyncResult(userCallback, stateObject);
            result.Complete(length, null);
            return result;
        }

        /// <summary>
        /// Sends nothing and ignores buffer, unlike WinUSBNet, whose Write sends the bytes to the
        /// device.
        /// </summary>
        public void Write(byte[] buffer)
        {
        }

        public void Abort()
        {
            USBAsyncResult[] reads;
            lock (pendingReads)
            {
                reads = pendingReads.ToArray();
                pendingReads.Clear();
            }
            foreach (USBAsyncResult read in reads)
            {
                read.Complete(0, new Exception("The pipe was aborted."));
            }
        }
    }

    public class USBAsyncResult : IAsyncResult
    {
        private readonly AsyncCallback callback;
        private readonly ManualResetEvent done = new ManualResetEvent(false);

        internal USBAsyncResult(AsyncCallback callback, object state)
        {
            this.callback = callback;
            AsyncState = state;
        }

        public object AsyncState { get; }
        public WaitHandle AsyncWaitHandle => done;
        public bool CompletedSynchronously => IsCompleted;
        public bool IsCompleted { get; private set; }
        public int BytesTransfered { get; private set; }
        public Exception Error { get; private set; }

        internal void Complete(int bytes, Exception error)
        {
            BytesTransfered = bytes;
            Error = error;
            IsCompleted = true;
            done.Set();
            callback?.Invoke(this);
        }
    }

    public enum USBEventType
    {
        DeviceArrival,
        DeviceRemoval,
    }

    public class USBEvent : EventArgs
    {
        public USBEventType Type { get; }
        public string DevicePath { get; }
    }

    public delegate void USBEventHandler(object sender, USBEvent e);

    public class USBNotifier
    {
        public USBNotifier(string guid)
        {
        }

        public event USBEventHandler Arrival;
        public event USBEventHandler Removal;
    }
}
