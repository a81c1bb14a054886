/*
 * Drives a USB device over WinUSB pipes with framed request/reply commands, a separate input
 * stream, and a raw console pipe. A command goes from a Send* wrapper or a direct call into
 * ExecuteCommand, which holds a lock while it records the expected channel and command id.
 * BuildCommand then frames the bytes, posts a read on the reply endpoint and writes the frame to
 * pipe 2. ExecuteCommand waits for two events: one set when ParseResponse accepts a matching
 * reply, the other set when the pipe-2 write completes. Setting IsPolling to true starts a
 * self-renewing read loop on endpoint 3, whose frames DispatchPacket raises as DataReceived. All
 * state is static and shared between the caller's thread and the I/O callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using MadWizard.WinUSBNet;

internal static class UsbDeviceHelper
{
	public const string DeviceInterfaceGuid = "{20A94BEE-2401-0243-3500-123456789A2D}";

	public const int MaxReadLength = 65535;

	public const int MaxRetryCount = 2;

	public static USBDevice Device;

	public static USBNotifier Notifier;

	public static bool isPolling = false;

	private static bool connectedFlag;

	private const int ReceiveBufferSize = 1024;

	/// <summary>
	/// This leaves 512 payload bytes after the 6-byte frame header, since 518 = 6 + 512. It is the
	/// largest reply ParseResponse can see in one read.
	/// </summary>
	private const int Ep2BufferSize = 518;

	/// <summary>
	/// This leaves 4096 payload bytes for a stream frame after the 6-byte header, since 4102 = 6 +
	/// 4096.
	/// </summary>
	private const int Ep3BufferSize = 4102;

	public static byte[] receiveBuffer = new byte[ReceiveBufferSize];

	public static byte[] ep2Buffer = new byte[Ep2BufferSize];

	public static byte[] ep3Buffer = new byte[Ep3BufferSize];

	/// <summary>
	/// ExecuteCommand sets this for the life of one command. ParseResponse drops every reply that
	/// arrives while it is false.
	/// </summary>
	public static bool isCommandPending = false;

	/// <summary>
	/// ParseResponse compares a reply's Device and Command bytes with this field and
	/// currentCommandId. ExecuteCommand must therefore set both before the frame is sent.
	/// </summary>
	public static DeviceKind currentChannel = DeviceKind.DEVICE_COMMON;

	public static byte currentCommandId = 0;

	public static bool ep1WriteDone = true;

	public static bool ep2WriteDone = true;

	public static bool isInitialized = true;

	public static double adcReferenceVoltage = 3.3;

	private const byte HeadByte = 74;

	/// <summary>
	/// Index 0 is set by ParseResponse when a matching reply arrives, and index 1 by
	/// OnEp2WriteCompleted. Both are manual-reset events, so they stay signalled until
	/// ExecuteCommand resets them for the next command.
	/// </summary>
	public static EventWaitHandle[] syncEvents = new EventWaitHandle[]
	{
		new EventWaitHandle(false, EventResetMode.ManualReset),
		new EventWaitHandle(false, EventResetMode.ManualReset)
	};

	/// <summary>
	/// This holds the payload of the last accepted reply, without its header. ExecuteCommand reads
	/// it only after event 0 has been signalled.
	/// </summary>
	public static byte[] responseData = null;

	/// <summary>
	/// This serializes ExecuteCommand. The lock is held through both waits, so a second caller
	/// blocks for as long as 3 seconds.
	/// </summary>
	private static object lockObject = new object();

	public delegate void DataReceivedHandler(byte[] data);

	/// <summary>
	/// This is raised on the endpoint-3 callback thread with a fresh copy of each accepted stream
	/// payload.
	/// </summary>
	public static event DataReceivedHandler DataReceived;

	public static bool IsPolling
	{
		get
		{
			return UsbDeviceHelper.isPolling;
		}
		set
		{
			// Setting true posts the first endpoint-3 read, and OnEp3ReadCompleted renews it after
			// each read. Setting false cancels no pending read, but BuildCommand refuses new
			// commands while the flag is false.
			UsbDeviceHelper.isPolling = value;
			if (value)
			{
				UsbDeviceHelper.StartReading(UsbEndpoint.UsbEp3);
			}
		}
	}

	public static bool IsConnectedFlag
	{
		get
		{
			return UsbDeviceHelper.connectedFlag;
		}
		set
		{
			UsbDeviceHelper.connectedFlag = value;
		}
	}

	/// <summary>
	/// This posts one asynchronous read into the matching static buffer. Any exception is
	/// swallowed, so a detached device leaves no read posted and no error reported.
	/// </summary>
	public static void StartReading(UsbEndpoint endpoint)
	{
		if (endpoint == UsbEndpoint.UsbEp2)
		{
			try
			{
				// WinUSBNet indexes pipes by endpoint address. 130 (0x82) is the IN direction of
				// endpoint 2, and 131 (0x83) is the IN direction of endpoint 3.
				UsbDeviceHelper.Device.Interfaces[0].Pipes[130].BeginRead(UsbDeviceHelper.ep2Buffer, 0, UsbDeviceHelper.ep2Buffer.Length, new AsyncCallback(UsbDeviceHelper.OnEp2ReadCompleted), null);
			}
			catch
			{
			}
		}
		else if (endpoint == UsbEndpoint.UsbEp3)
		{
			try
			{
				UsbDeviceHelper.Device.Interfaces[0].Pipes[131].BeginRead(UsbDeviceHelper.ep3Buffer, 0, UsbDeviceHelper.ep3Buffer.Length, new AsyncCallback(UsbDeviceHelper.OnEp3ReadCompleted), null);
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Abort cancels the pending transfers on that IN pipe, and the exceptions are swallowed here
	/// as well.
	/// </summary>
	public static void StopReading(UsbEndpoint endpoint)
	{
		if (endpoint == UsbEndpoint.UsbEp2)
		{
			try
			{
				UsbDeviceHelper.Device.Interfaces[0].Pipes[130].Abort();
			}
			catch
			{
			}
		}
		else if (endpoint == UsbEndpoint.UsbEp3)
		{
			try
			{
				UsbDeviceHelper.Device.Interfaces[0].Pipes[131].Abort();
			}
			catch
			{
			}
		}
	}

	public static void OnIdle()
	{
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void OnEp1WriteCompleted(IAsyncResult asyncResult)
	{
		USBAsyncResult usbasyncResult = asyncResult as USBAsyncResult;
		if (usbasyncResult.Error != null)
		{
			UsbDeviceHelper.OnIdle();
			// A failed write frees pipe 1 as well, so TrySend can send again.
			UsbDeviceHelper.ep1WriteDone = true;
			return;
		}
		if (!usbasyncResult.IsCompleted)
		{
			return;
		}
		// A bulk transfer whose length is an exact multiple of the packet size needs a zero-length
		// packet to end it. Example: with a 64-byte packet size, a 128-byte write is followed by
		// an empty write, but a 100-byte write is not.
		if (usbasyncResult.BytesTransfered % UsbDeviceHelper.Device.Interfaces[0].Pipes[1].MaximumPacketSize == 0 && usbasyncResult.BytesTransfered != 0)
		{
			try
			{
				UsbDeviceHelper.Device.Interfaces[0].Pipes[1].Write(new byte[0]);
			}
			catch
			{
				// If the zero-length write fails, a confirmation dialog is shown, and the write is
				// still marked done below.
				Utilities.ConfirmAction(MainApplication.GetThemeValue(Module.eq<string>(-1218479758)), Module.ep<string>(-915512548), null);
			}
		}
		UsbDeviceHelper.ep1WriteDone = true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void OnEp1ReadCompleted(IAsyncResult asyncResult)
	{
		USBAsyncResult usbasyncResult = asyncResult as USBAsyncResult;
		if (usbasyncResult.Error != null)
		{
			UsbDeviceHelper.OnIdle();
			return;
		}
		if (!usbasyncResult.IsCompleted)
		{
			return;
		}
		// The received pipe-1 bytes are decoded with a named encoding and echoed to the console
		// only while Utilities.IsActive is set.
		if (Utilities.IsActive)
		{
			Console.Write(Encoding.GetEncoding(Module.en<string>(-1913146993)).GetString(UsbDeviceHelper.receiveBuffer.Take(usbasyncResult.BytesTransfered).ToArray()));
		}
		try
		{
			UsbDeviceHelper.StartReading(UsbEndpoint.UsbEp1);
		}
		catch
		{
		}
	}

	public static bool TrySend(byte[] data)
	{
		bool result;
		// Only one write on pipe 1 may be outstanding. The caller gets false while a write is in
		// flight, and OnEp1WriteCompleted sets the flag again.
		if (UsbDeviceHelper.ep1WriteDone)
		{
			UsbDeviceHelper.ep1WriteDone = false;
			// The data is sent as given, with no frame header added, unlike the pipe-2 commands.
			UsbDeviceHelper.Device.Interfaces[0].Pipes[1].BeginWrite(data, 0, data.Length, new AsyncCallback(UsbDeviceHelper.OnEp1WriteCompleted), null);
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void OnEp2WriteCompleted(IAsyncResult asyncResult)
	{
		USBAsyncResult usbasyncResult = asyncResult as USBAsyncResult;
		if (usbasyncResult.Error != null)
		{
			UsbDeviceHelper.OnIdle();
			// A failed write frees pipe 2 as well; with no reply the command still times out.
			UsbDeviceHelper.ep2WriteDone = true;
			UsbDeviceHelper.syncEvents[1].Set();
			return;
		}
		if (!usbasyncResult.IsCompleted)
		{
			return;
		}
		// This ends the transfer with a zero-length packet under the same rule as pipe 1, applied
		// to pipe 2's packet size.
		if (usbasyncResult.BytesTransfered % UsbDeviceHelper.Device.Interfaces[0].Pipes[2].MaximumPacketSize == 0 && usbasyncResult.BytesTransfered != 0)
		{
			try
			{
				UsbDeviceHelper.Device.Interfaces[0].Pipes[2].Write(new byte[0]);
			}
			catch
			{
				Utilities.ConfirmAction(MainApplication.GetThemeValue(Module.eo<string>(428817660)), Module.ep<string>(-915512548), null);
			}
		}
		UsbDeviceHelper.ep2WriteDone = true;
		// This releases ExecuteCommand's second wait. A frame is only counted as sent once the
		// write callback has run.
		UsbDeviceHelper.syncEvents[1].Set();
	}

	public static void OnEp2ReadCompleted(IAsyncResult asyncResult)
	{
		USBAsyncResult usbasyncResult = asyncResult as USBAsyncResult;
		if (usbasyncResult.Error != null)
		{
			UsbDeviceHelper.OnIdle();
			return;
		}
		// The pipe-130 read is not posted again here. Each command posts its own read from
		// BuildCommand.
		if (usbasyncResult.IsCompleted)
		{
			UsbDeviceHelper.ParseResponse(usbasyncResult.BytesTransfered);
		}
	}

	public static void ParseResponse(int bytesRead)
	{
		UsbFrameHeader header = default(UsbFrameHeader);
		byte[] buffer = UsbDeviceHelper.ep2Buffer;
		// A read shorter than 6 bytes cannot hold the frame header and is ignored.
		if (bytesRead < 6)
		{
			return;
		}
		header = (UsbFrameHeader)StructMarshal.BytesToStruct(buffer, typeof(UsbFrameHeader));
		// A reply counts only if it carries header byte 74, Direction 1, a length that matches the
		// bytes read, and the channel and command id of the command now pending. Example: 10 bytes
		// read need Length 4, and the payload is bytes 6 to 9. Anything else is dropped, so
		// ExecuteCommand's wait times out.
		if (header.Head != HeadByte || header.Direction != (byte)TransferDirection.TRANSC_IN || header.Length + 6 != bytesRead || !UsbDeviceHelper.isCommandPending || (int)UsbDeviceHelper.currentChannel != header.Device || UsbDeviceHelper.currentCommandId != header.Command)
		{
			return;
		}
		// The payload is copied out of ep2Buffer, so the next read into the buffer cannot change
		// responseData.
		UsbDeviceHelper.responseData = buffer.Skip(6).Take((int)header.Length).ToArray();
		UsbDeviceHelper.syncEvents[0].Set();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static ResultFlags ExecuteCommand(object target, DeviceKind device, byte command, byte[] payload)
	{
		bool completed = true;
		ResultFlags result = ResultFlags.RetNone;
		lock (UsbDeviceHelper.lockObject)
		{
			// This returns RetWaiting without sending anything if a command is flagged pending,
			// and clears the flag.
			if (UsbDeviceHelper.isCommandPending)
			{
				result = ResultFlags.RetWaiting;
				UsbDeviceHelper.isCommandPending = false;
				return result;
			}
			// Both events are reset before the send, so a signal left over from an earlier command
			// cannot satisfy this command's wait.
			UsbDeviceHelper.syncEvents[0].Reset();
			UsbDeviceHelper.syncEvents[1].Reset();
			// The expected channel and command id are recorded before the frame goes out.
			// Otherwise a fast reply could arrive before they are set and be dropped by
			// ParseResponse.
			UsbDeviceHelper.isCommandPending = true;
			UsbDeviceHelper.currentChannel = device;
			UsbDeviceHelper.currentCommandId = command;
			ResultFlags sendResult = UsbDeviceHelper.BuildCommand(device, command, payload);
			if (sendResult != ResultFlags.RetOK)
			{
				result = sendResult;
				UsbDeviceHelper.isCommandPending = false;
				return result;
			}
			// The waits run one after the other, each up to 1500 ms. The call fails only if the
			// reply or the write-done signal is missing after its own wait; both must arrive.
			foreach (EventWaitHandle eventWaitHandle in UsbDeviceHelper.syncEvents)
			{
				completed &= eventWaitHandle.WaitOne(1500, false);
			}
			// Clearing the flag here, still under the lock, makes ParseResponse ignore any reply
			// that arrives after a timeout.
			UsbDeviceHelper.isCommandPending = false;
		}
		// On a timeout, responseData may still hold an earlier reply, so it is not decoded.
		if (!completed)
		{
			return ResultFlags.RetTimeout;
		}
		if (device == DeviceKind.DEVICE_IO)
		{
			// For IO commands up to id 17, the first reply bytes are the device's status, and target
			// must be a ByteValueItem.
			if (command <= (byte)IoMessage.MSG_IO_SET_NONE)
			{
				StatusReply status = (StatusReply)StructMarshal.BytesToStruct(UsbDeviceHelper.responseData, typeof(StatusReply));
				((ByteValueItem)target).Value = status.Code;
			}
			return ResultFlags.RetOK;
		}
		// Only the DeviceKind whose value is zero gets the CommonMessage decoding below. Every
		// other non-IO kind succeeds without looking at the reply.
		if (device != default(DeviceKind))
		{
			return ResultFlags.RetOK;
		}
		switch ((CommonMessage)command)
		{
		case CommonMessage.MSG_COMMON_OUT_GET_PNAMES:
		{
			List<string> list = new List<string>();
			int start = 0;
			// This splits the reply at each NUL byte. Example: the bytes "ab\0c\0x" give ["ab",
			// "c"], and the trailing "x" is dropped because no NUL ends it.
			for (int i = 0; i < UsbDeviceHelper.responseData.Length; i++)
			{
				if (UsbDeviceHelper.responseData[i] == 0)
				{
					list.Add(Encoding.UTF8.GetString(UsbDeviceHelper.responseData.Skip(start).Take(i - start).ToArray()));
					start = i + 1;
				}
			}
			// The names go to the caller's list in target, as GET_PARAM fills the descriptor in target.
			if (target is List<string> names)
			{
				names.AddRange(list);
			}
			break;
		}
		case CommonMessage.MSG_COMMON_OUT_GET_PARAM:
		{
			if (target == null)
			{
				break;
			}
			ParameterDescriptor parameter = (ParameterDescriptor)target;
			List<byte> data = UsbDeviceHelper.responseData.ToList();
			int state = 0;
			int length = 0;
			// This walks the GET_PARAM reply as a state machine. It runs a status byte, the fixed
			// descriptor, ContentLength content bytes, a NameLength-byte name, an optional range, then an
			// optional enum block. The loop ends when the data runs out or an ErrorType is set, so
			// ErrorType must start at its default.
			while (data.Count != 0)
			{
				switch (state)
				{
				case 0:
					// A zero status byte stops the walk with ParamReadFail.
					if (data[0] != 0)
					{
						state = 1;
						data.RemoveAt(0);
					}
					else
					{
						parameter.ErrorType = ParamError.ParamReadFail;
					}
					break;
				case 1:
					// The check is strictly greater-than, so the fixed descriptor must be followed
					// by at least one more byte, or the reply is rejected.
					length = Marshal.SizeOf(typeof(ParamDescriptor));
					if (data.Count > length)
					{
						parameter.ParamDesc = (ParamDescriptor)StructMarshal.BytesToStruct(data.Take(length).ToArray(), typeof(ParamDescriptor));
						data.RemoveRange(0, length);
						state = 2;
					}
					else
					{
						parameter.ErrorType = ParamError.FixDescLenErr;
					}
					break;
				case 2:
					length = parameter.ParamDesc.ContentLength;
					// A zero ContentLength is rejected, and the content must also leave at least
					// one byte after it for the name.
					if (data.Count > length && length != 0)
					{
						parameter.ParamContent = data.Take(length).ToArray();
						data.RemoveRange(0, length);
						state = 3;
					}
					else
					{
						parameter.ErrorType = ParamError.ParamContentLenErr;
					}
					break;
				case 3:
					length = parameter.ParamDesc.NameLength;
					// Unlike the earlier steps, the name may use up exactly the remaining bytes,
					// and a zero NameLength is allowed.
					if (data.Count < length)
					{
						parameter.ErrorType = ParamError.ParamNameLenErr;
					}
					else
					{
						parameter.ParamName = Encoding.UTF8.GetString(data.Take(length).ToArray()).Replace(Module.eq<string>(152722258), "");
						data.RemoveRange(0, length);
						state = 4;
					}
					break;
				case 4:
					// A zero RangeFlag means no range block follows; a nonzero one means a Point2D
					// does.
					if (parameter.ParamDesc.RangeFlag == 0u)
					{
						state = 5;
					}
					else
					{
						parameter.IsRange = true;
						length = Marshal.SizeOf(typeof(Point2D));
						if (data.Count < length)
						{
							parameter.ErrorType = ParamError.ParamRangeLenErr;
						}
						else
						{
							parameter.Range = (Point2D)StructMarshal.BytesToStruct(data.Take(length).ToArray(), typeof(Point2D));
							data.RemoveRange(0, length);
							state = 5;
						}
					}
					break;
				case 5:
					if (parameter.ParamDesc.EnumFlag == 0u)
					{
						state = 6;
					}
					else
					{
						parameter.IsEnum = true;
						length = Marshal.SizeOf(typeof(ShortPair));
						if (data.Count > length)
						{
							parameter.EnumDesc = (ShortPair)StructMarshal.BytesToStruct(data.Take(length).ToArray(), typeof(ShortPair));
							data.RemoveRange(0, length);
							// The enum header's Length must equal the bytes left. Count entries
							// follow, each a 4-byte little-endian value and a NUL-terminated text.
							if (parameter.EnumDesc.Length == data.Count)
							{
								// The list is cleared first, so reading the same parameter twice
								// does not duplicate its entries.
								parameter.EnumValues.Clear();
								for (int index = 0; index < parameter.EnumDesc.Count; index++)
								{
									length = 4;
									uint enumValue = BitConverter.ToUInt32(data.Take(length).ToArray(), 0);
									data.RemoveRange(0, length);
									// The length includes the NUL terminator, so the terminator is
									// consumed as well. If no NUL remains, IndexOf gives -1, the
									// length is 0, the text is empty and no bytes are removed.
									length = data.IndexOf(0) + 1;
									string enumText = Encoding.UTF8.GetString(data.ToArray(), 0, length).Replace(Module.eq<string>(152722258), "");
									data.RemoveRange(0, length);
									parameter.EnumValues.Add(new EnumValueItem
									{
										EnumVal = enumValue,
										EnumStr = enumText
									});
								}
								state = 6;
							}
							else
							{
								parameter.ErrorType = ParamError.ParamEnumLenErr;
							}
						}
						else
						{
							parameter.ErrorType = ParamError.ParamEnumLenErr;
						}
					}
					break;
				case 6:
					// This state runs only if bytes remain after a complete descriptor. A reply
					// that ends exactly there leaves the loop through the while test with no
					// error.
					parameter.ErrorType = ParamError.ParamEndLenErr;
					break;
				}
				// Each step either advances the state or sets an error. The error check, together
				// with the empty-data test, is what ends the loop.
				if (parameter.ErrorType != default(ParamError))
				{
					break;
				}
			}
			break;
		}
		case CommonMessage.MSG_COMMON_OUT_SET_PARAM:
			// A zero first reply byte shows a confirmation dialog. A nonzero byte is treated as
			// success without a message.
			if (UsbDeviceHelper.responseData[0] == 0)
			{
				Utilities.ConfirmAction(MainApplication.GetThemeValue(Module.ep<string>(2108553780)), MainApplication.GetThemeValue(Module.ep<string>(901082726)), null);
			}
			break;
		case CommonMessage.MSG_COMMON_OUT_REBOOT:
			if (UsbDeviceHelper.responseData[0] == 0)
			{
				Utilities.ConfirmAction(MainApplication.GetThemeValue(Module.er<string>(197326726)), MainApplication.GetThemeValue(Module.eo<string>(-223144767)), null);
			}
			break;
		}
		return ResultFlags.RetOK;
	}

	public static ResultFlags BuildCommand(DeviceKind device, byte command, byte[] payload)
	{
		ResultFlags result = ResultFlags.RetOK;
		List<byte> list = new List<byte>();
		// The frame is laid out as head byte, device, direction, command, then a 16-bit
		// little-endian payload length, then the payload. ParseResponse expects the same 6-byte
		// header on replies.
		list.Add(HeadByte);
		list.Add((byte)device);
		list.Add((byte)TransferDirection.TRANSC_OUT);
		list.Add(command);
		if (payload != null)
		{
			// Example: a 300-byte payload gives the length bytes 0x2C and 0x01. Payloads longer
			// than 65535 bytes keep only the low 16 bits of their length.
			list.Add((byte)payload.Length);
			list.Add((byte)(payload.Length >> 8));
			list.AddRange(payload);
		}
		else
		{
			list.Add(0);
			list.Add(0);
		}
		// The connection check comes after the frame is built, so nothing is sent while polling is
		// off.
		if (!UsbDeviceHelper.IsPolling)
		{
			return ResultFlags.RetDisconnect;
		}
		if (UsbDeviceHelper.ep2WriteDone)
		{
			UsbDeviceHelper.ep2WriteDone = false;
			try
			{
				// The reply read is posted before the write, so a read is already waiting when the
				// device answers.
				UsbDeviceHelper.StartReading(UsbEndpoint.UsbEp2);
				UsbDeviceHelper.Device.Interfaces[0].Pipes[2].BeginWrite(list.ToArray(), 0, list.Count, new AsyncCallback(UsbDeviceHelper.OnEp2WriteCompleted), null);
			}
			catch
			{
				// No write is outstanding, so pipe 2 is free for the next command.
				UsbDeviceHelper.ep2WriteDone = true;
				result = ResultFlags.RetDisconnect;
			}
		}
		else
		{
			// RetBusy means the previous pipe-2 write has not completed. ExecuteCommand returns it
			// as is and clears the pending flag.
			result = ResultFlags.RetBusy;
		}
		return result;
	}

	public static void OnEp3ReadCompleted(IAsyncResult asyncResult)
	{
		USBAsyncResult usbasyncResult = asyncResult as USBAsyncResult;
		// After an error the read is not posted again, so streaming stops until IsPolling is set
		// to true once more.
		if (usbasyncResult.Error != null)
		{
			UsbDeviceHelper.OnIdle();
			return;
		}
		if (!usbasyncResult.IsCompleted)
		{
			return;
		}
		// The payload is handled before the next read is posted. A slow DataReceived handler
		// therefore delays the next endpoint-3 read.
		UsbDeviceHelper.DispatchPacket(usbasyncResult.BytesTransfered);
		try
		{
			UsbDeviceHelper.StartReading(UsbEndpoint.UsbEp3);
		}
		catch
		{
		}
	}

	public static void DispatchPacket(int bytesRead)
	{
		UsbFrameHeader header = default(UsbFrameHeader);
		byte[] buffer = UsbDeviceHelper.ep3Buffer;
		if (bytesRead < 6)
		{
			return;
		}
		header = (UsbFrameHeader)StructMarshal.BytesToStruct(buffer, typeof(UsbFrameHeader));
		// Stream frames are told apart from command replies by Device 4 and Command 255, on a
		// separate endpoint.
		if (header.Head != HeadByte || header.Device != (byte)DeviceKind.DEVICE_IO || header.Direction != (byte)TransferDirection.TRANSC_IN || header.Command != (byte)IoInMessage.MSG_IO_IN_LEVEL_IN || header.Length + 6 != bytesRead)
		{
			return;
		}
		// The payload is copied before the handlers run, so they may keep the array after
		// ep3Buffer is reused.
		byte[] data = buffer.Skip(6).Take((int)header.Length).ToArray();
		if (UsbDeviceHelper.DataReceived != null)
		{
			UsbDeviceHelper.DataReceived(data);
		}
	}

	/// <summary>
	/// This turns a transport-level OK into RetFailACK when the device's status byte, stored in
	/// reply by ExecuteCommand, is zero. Any other result passes through unchanged.
	/// </summary>
	private static ResultFlags CheckReply(ResultFlags result, ByteValueItem reply)
	{
		if (result != ResultFlags.RetOK)
		{
			return result;
		}
		if (reply.Value == 0)
		{
			return ResultFlags.RetFailACK;
		}
		return ResultFlags.RetOK;
	}

	public static ResultFlags SendSetIn(uint pin, uint pullUp, uint pullDown)
	{
		// Each wrapper below marshals its request struct as the payload, sends it as an IO
		// command, and maps a zero status to RetFailACK through CheckReply.
		ByteValueItem reply = new ByteValueItem();
		SetInRequest request = default(SetInRequest);
		request.Pin = pin;
		request.PullUp = pullUp;
		request.PullDown = pullDown;
		byte[] payload = StructMarshal.StructToBytes(request);
		return UsbDeviceHelper.CheckReply(UsbDeviceHelper.ExecuteCommand(reply, DeviceKind.DEVICE_IO, (byte)IoMessage.MSG_IO_SET_IN, payload), reply);
	}

	public static ResultFlags SendSetOut(uint b, uint e)
	{
		ByteValueItem reply = new ByteValueItem();
		SetOutRequest request = default(SetOutRequest);
		request.Begin = b;
		request.Finish = e;
		byte[] payload = StructMarshal.StructToBytes(request);
		return UsbDeviceHelper.CheckReply(UsbDeviceHelper.ExecuteCommand(reply, DeviceKind.DEVICE_IO, (byte)IoMessage.MSG_IO_SET_OUT, payload), reply);
	}

	public static ResultFlags SendSetOutVal(uint pin, uint pushPull, uint third)
	{
		ByteValueItem reply = new ByteValueItem();
		Triple request = default(Triple);
		request.First = pin;
		request.Second = pushPull;
		request.Third = third;
		byte[] payload = StructMarshal.StructToBytes(request);
		return UsbDeviceHelper.CheckReply(UsbDeviceHelper.ExecuteCommand(reply, DeviceKind.DEVICE_IO, (byte)IoMessage.MSG_IO_SET_OUTVAL, payload), reply);
	}

	public static ResultFlags SendSetVal(uint pin, uint level)
	{
		ByteValueItem reply = new ByteValueItem();
		SetValRequest request = default(SetValRequest);
		request.Pin = pin;
		request.Level = level;
		byte[] payload = StructMarshal.StructToBytes(request);
		return UsbDeviceHelper.CheckReply(UsbDeviceHelper.ExecuteCommand(reply, DeviceKind.DEVICE_IO, (byte)IoMessage.MSG_IO_SET_VAL, payload), reply);
	}

	public static ResultFlags SendPulseOff(uint pin)
	{
		ByteValueItem reply = new ByteValueItem();
		PulseOffRequest request = default(PulseOffRequest);
		request.Pin = pin;
		byte[] payload = StructMarshal.StructToBytes(request);
		return UsbDeviceHelper.CheckReply(UsbDeviceHelper.ExecuteCommand(reply, DeviceKind.DEVICE_IO, (byte)IoMessage.MSG_IO_PULSE_OFF, payload), reply);
	}

	public static ResultFlags SendPwmFreq(uint frequency)
	{
		ByteValueItem reply = new ByteValueItem();
		PwmFreqRequest request = default(PwmFreqRequest);
		request.Frequency = frequency;
		byte[] payload = StructMarshal.StructToBytes(request);
		return UsbDeviceHelper.CheckReply(UsbDeviceHelper.ExecuteCommand(reply, DeviceKind.DEVICE_IO, (byte)IoMessage.MSG_IO_PWM_FREQ, payload), reply);
	}

	public static ResultFlags SendPwmOut(uint pin, uint e)
	{
		ByteValueItem reply = new ByteValueItem();
		PwmOutRequest request = default(PwmOutRequest);
		request.Pin = pin;
		request.End = e;
		byte[] payload = StructMarshal.StructToBytes(request);
		return UsbDeviceHelper.CheckReply(UsbDeviceHelper.ExecuteCommand(reply, DeviceKind.DEVICE_IO, (byte)IoMessage.MSG_IO_PWM_OUT, payload), reply);
	}

	public static ResultFlags SendPwmOn(uint pin)
	{
		ByteValueItem reply = new ByteValueItem();
		PwmSwitchRequest request = default(PwmSwitchRequest);
		request.Pin = pin;
		byte[] payload = StructMarshal.StructToBytes(request);
		return UsbDeviceHelper.CheckReply(UsbDeviceHelper.ExecuteCommand(reply, DeviceKind.DEVICE_IO, (byte)IoMessage.MSG_IO_PWM_ON, payload), reply);
	}

	public static ResultFlags SendPwmOff(uint pin)
	{
		ByteValueItem reply = new ByteValueItem();
		PwmSwitchRequest request = default(PwmSwitchRequest);
		request.Pin = pin;
		byte[] payload = StructMarshal.StructToBytes(request);
		return UsbDeviceHelper.CheckReply(UsbDeviceHelper.ExecuteCommand(reply, DeviceKind.DEVICE_IO, (byte)IoMessage.MSG_IO_PWM_OFF, payload), reply);
	}

	public static ResultFlags SendDutyIn(uint pin)
	{
		ByteValueItem reply = new ByteValueItem();
		PinModeRequest request = default(PinModeRequest);
		request.Pin = pin;
		byte[] payload = StructMarshal.StructToBytes(request);
		return UsbDeviceHelper.CheckReply(UsbDeviceHelper.ExecuteCommand(reply, DeviceKind.DEVICE_IO, (byte)IoMessage.MSG_IO_DUTY_IN, payload), reply);
	}

	public static ResultFlags SendDutyClear(uint pin)
	{
		ByteValueItem reply = new ByteValueItem();
		DutyClearRequest request = default(DutyClearRequest);
		request.Pin = pin;
		byte[] payload = StructMarshal.StructToBytes(request);
		return UsbDeviceHelper.CheckReply(UsbDeviceHelper.ExecuteCommand(reply, DeviceKind.DEVICE_IO, (byte)IoMessage.MSG_IO_DUTY_CLEAR, payload), reply);
	}

	public static ResultFlags SendAdcIn(uint pin, uint diffPin)
	{
		ByteValueItem reply = new ByteValueItem();
		AdcInRequest request = default(AdcInRequest);
		request.Pin = pin;
		request.DiffPin = diffPin;
		byte[] payload = StructMarshal.StructToBytes(request);
		return UsbDeviceHelper.CheckReply(UsbDeviceHelper.ExecuteCommand(reply, DeviceKind.DEVICE_IO, (byte)IoMessage.MSG_IO_ADC_IN, payload), reply);
	}

	public static ResultFlags SendAdcSamp(uint rate)
	{
		ByteValueItem reply = new ByteValueItem();
		AdcSampRequest request = default(AdcSampRequest);
		request.Rate = rate;
		byte[] payload = StructMarshal.StructToBytes(request);
		return UsbDeviceHelper.CheckReply(UsbDeviceHelper.ExecuteCommand(reply, DeviceKind.DEVICE_IO, (byte)IoMessage.MSG_IO_ADC_SAMP, payload), reply);
	}

	public static ResultFlags SendSetNone(uint pin)
	{
		ByteValueItem reply = new ByteValueItem();
		PinModeRequest request = default(PinModeRequest);
		request.Pin = pin;
		byte[] payload = StructMarshal.StructToBytes(request);
		return UsbDeviceHelper.CheckReply(UsbDeviceHelper.ExecuteCommand(reply, DeviceKind.DEVICE_IO, (byte)IoMessage.MSG_IO_SET_NONE, payload), reply);
	}

	/// <summary>
	/// The pulse-output requests carry the pin mask, then one slot per mask bit (32 in all) in the
	/// blocks that follow it.
	/// </summary>
	public static ResultFlags SendPulseCount(uint pinMask, uint[] count, uint[] freq)
	{
		ByteValueItem reply = new ByteValueItem();
		PulseCountRequest request = default(PulseCountRequest);
		request.PinMask = pinMask;
		byte[] payload = StructMarshal.StructToBytes(request);
		// Counts are copied just after the 4-byte mask. Frequencies start at 132, which is 4 + 32
		// × 4 bytes of count slots. Buffer.BlockCopy throws if an array runs past the end of the
		// marshaled request.
		Buffer.BlockCopy(count, 0, payload, 4, Buffer.ByteLength(count));
		Buffer.BlockCopy(freq, 0, payload, 132, Buffer.ByteLength(freq));
		return UsbDeviceHelper.CheckReply(UsbDeviceHelper.ExecuteCommand(reply, DeviceKind.DEVICE_IO, (byte)IoMessage.MSG_IO_PULSE_CNT, payload), reply);
	}

	public static ResultFlags SendPulseOn(uint pinMask, uint[] freq)
	{
		ByteValueItem reply = new ByteValueItem();
		PulseOnRequest request = default(PulseOnRequest);
		request.PinMask = pinMask;
		byte[] payload = StructMarshal.StructToBytes(request);
		// This copies the frequency slots just after the 4-byte mask. For 32 uints,
		// Buffer.ByteLength gives 128 bytes.
		Buffer.BlockCopy(freq, 0, payload, 4, Buffer.ByteLength(freq));
		return UsbDeviceHelper.CheckReply(UsbDeviceHelper.ExecuteCommand(reply, DeviceKind.DEVICE_IO, (byte)IoMessage.MSG_IO_PULSE_ON, payload), reply);
	}

	public static ResultFlags SendPulseFreq(uint pinMask, uint[] freq)
	{
		ByteValueItem reply = new ByteValueItem();
		PulseFreqRequest request = default(PulseFreqRequest);
		request.PinMask = pinMask;
		byte[] payload = StructMarshal.StructToBytes(request);
		Buffer.BlockCopy(freq, 0, payload, 4, Buffer.ByteLength(freq));
		return UsbDeviceHelper.CheckReply(UsbDeviceHelper.ExecuteCommand(reply, DeviceKind.DEVICE_IO, (byte)IoMessage.MSG_IO_PULSE_FREQ, payload), reply);
	}

	public static ResultFlags SendPwmVal(uint pinMask, ushort[] duty)
	{
		ByteValueItem reply = new ByteValueItem();
		PwmValRequest request = default(PwmValRequest);
		request.PinMask = pinMask;
		byte[] payload = StructMarshal.StructToBytes(request);
		// The duty values are ushorts, so 32 slots fill 64 bytes starting at offset 4.
		Buffer.BlockCopy(duty, 0, payload, 4, Buffer.ByteLength(duty));
		return UsbDeviceHelper.CheckReply(UsbDeviceHelper.ExecuteCommand(reply, DeviceKind.DEVICE_IO, (byte)IoMessage.MSG_IO_PWM_VAL, payload), reply);
	}
}
