/*
 * Declares byte-packed structs and enums that lay out message frames, IO and PWM requests,
 * parameter descriptors, message ids and result codes. The structs use Pack = 1, so their fields
 * sit back to back with no padding, and nested structs with an explicit Size reserve fixed-width
 * regions. The publicType namespace adds pin-mode and ADC display enums whose Description
 * attributes carry their display labels.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;

/// <summary>
/// Checksum sits at offset 0 and Payload at offset 4, so the whole header spans 132 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct FrameHeader
{
    public uint Checksum;
    public FramePayload Payload;

    /// <summary>
    /// Size = 128 makes this struct 128 bytes wide even though only Buffer is declared; Buffer
    /// covers its first 4 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 128)]
    [System.Runtime.CompilerServices.UnsafeValueType]
    public struct FramePayload
    {
        public uint Buffer;
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PulseOffRequest
{
    public uint Pin;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct Point2D
{
    public double X;
    public double Y;
}
/// <summary>
/// OUT is 0 and IN is 1.
/// </summary>
public enum TransferDirection
{
    TRANSC_OUT = 0,
    TRANSC_IN,
}
public enum CommonInMessage
{
    MSG_COMMON_IN_GET_PNAMES_ACK = 0,
    MSG_COMMON_IN_GET_PARAM_ACK,
    MSG_COMMON_IN_SET_PARAM_ACK,
    MSG_COMMON_IN_REBOOT_ACK,
    MSG_COMMON_IN_EP3INPIPE_FLUAH_ACK,

    /// <summary>
    /// 0xFF is the largest single-byte value, and MAX at 0x100 lies one past it.
    /// </summary>
    MSG_COMMON_IN_INT = 0xFF,
    MSG_COMMON_IN_MAX = 0x100,
};

/// <summary>
/// Two ushorts with no padding, 4 bytes in total.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ShortPair
{
    public ushort Count;
    public ushort Length;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PacketBundle
{
    public Range Header;
    public PulseFreqRequest Body;
    public PacketHeader Tail;
    public ChannelState State;
}
public enum ParamType
{
    TYPE_BOOL,
    TYPE_INT,
    TYPE_UINT,
    TYPE_FLOAT,
    TYPE_HEX,
    TYPE_STRING,
    TYPE_ENUM,
};

/// <summary>
/// With Pack = 1 the fields sit at offsets 0, 1, 2, 3, 4 (ContentLength), 6 (NameLength),
/// 7 (RangeFlag) and 11 (EnumFlag), 15 bytes in total, so the uints are unaligned.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ParamDescriptor
{
    public byte Kind;
    public byte ReadOnly;
    public byte Type;
    public byte ItemSize;
    public ushort ContentLength;
    public byte NameLength;
    public uint RangeFlag;
    public uint EnumFlag;
}
public enum UsbEndpoint
{
    UsbEp1 = 0,
    UsbEp2 = 1,
    UsbEp3 = 2,
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PwmOutRequest
{
    public uint Pin;

    public uint End;
}
/// <summary>
/// Each nonzero value is a distinct bit, so results can be OR-ed together and tested by mask;
/// RetNone has no bits set.
/// </summary>
public enum ResultFlags
{
    RetNone = 0,
    RetOK = 1,
    RetDisconnect = 2,
    RetBusy = 4,
    RetWaiting = 8,
    RetTimeout = 0x10,
    RetFailACK = 32
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PwmValRequest
{
    /// <summary>
    /// PinMask fills offsets 0 to 3, and Slot starts at offset 4.
    /// </summary>
    public uint PinMask;

    public PwmValRequest.PageSlot Slot;
    /// <summary>
    /// Size = 64 reserves 64 bytes although only the 2-byte Offset is declared, so PwmValRequest
    /// spans 68 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 64)]
    [System.Runtime.CompilerServices.UnsafeValueType]
    public struct PageSlot
    {
        public ushort Offset;
    }
}
/// <summary>
/// Counting from 0, the set-style ids run 0 to 17, the get-style ids run 18 to 21, and
/// MSG_IO_OUT_MAX is 22, the number of ids before it.
/// </summary>
public enum IoMessage
{
    MSG_IO_SET_IN = 0,
    MSG_IO_SET_OUT,
    MSG_IO_SET_OUTVAL,
    MSG_IO_SET_VAL,
    MSG_IO_PULSE_CNT,
    MSG_IO_PULSE_ON,
    MSG_IO_PULSE_OFF,
    MSG_IO_PULSE_FREQ,
    MSG_IO_PWM_OUT,
    MSG_IO_PWM_FREQ,
    MSG_IO_PWM_VAL,
    MSG_IO_PWM_ON,
    MSG_IO_PWM_OFF,
    MSG_IO_DUTY_CLEAR,
    MSG_IO_DUTY_IN,
    MSG_IO_ADC_IN,
    MSG_IO_ADC_SAMP,
    MSG_IO_SET_NONE,

    MSG_IO_GET_INVAL,
    MSG_IO_GET_PULSECNT,
    MSG_IO_GET_DUTY,
    MSG_IO_GET_ADC,

    MSG_IO_OUT_MAX,
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PwmFreqRequest
{
    public uint Frequency;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct SetOutRequest
{
    public uint Begin;
    public uint Finish;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct SetValRequest
{
    public uint Pin;

    public uint Level;
}

/// <summary>
/// Four single bytes come first, then Length at offset 4, for 6 bytes in total.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct UsbFrameHeader
{
    public byte Head;
    public byte Device;
    public byte Direction;
    public byte Command;
    public ushort Length;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct PinModeRequest
{
    public uint Pin;
}

internal class VersionInfo
{
    internal const string FirmwareVersion = "6.5.5.0";
    internal const string ProtocolVersion = "5.7.0";
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PwmSwitchRequest
{
    public uint Pin;
}

/// <summary>
/// Three uints packed back to back, 12 bytes in total.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct SetInRequest
{
    public uint Pin;

    public uint PullUp;

    public uint PullDown;
}

/// <summary>
/// Count fills offsets 0 to 3 and Mode sits at offset 4, 5 bytes in total.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ChannelState
{
    public uint Count;
    public byte Mode;
}

namespace publicType
{
    /// <summary>
    /// The Description label of each member is its display text.
    /// </summary>
    public enum ADCShowTypeDef
    {
        [Description("AD值")]
        ShowAD,
        [Description("电压值")]
        ShowVoltage,
        [Description("AD公式")]
        ShowADExp,
    }
    public enum PinTypeDef
    {
        [Description("无")]
        NONE, //0
        [Description("IN浮空")]
        INFL, //1
        [Description("IN上拉")]
        INUP, //2
        [Description("IN下拉")]
        INDOWN, //3
        [Description("OUT推挽")]
        OUTPP, //4
        [Description("OUT开漏")]
        OUTOD, //5
        [Description("脉冲数输出")]
        PULSEOUTCNT, //6
        [Description("PWM频率/占空比捕获")]
        DUTYCAPTURE, //7
        [Description("PWM输出")]
        PWMOUT, //8
        [Description("ADC采样")]
        ADCSINGLE,  //9
        [Description("ADC差分采样")]
        ADCDIFF, //10
        /// <summary>
        /// Max is 11, one past ADCDIFF, so it equals the number of pin modes declared before it.
        /// </summary>
        Max //11
    };
};
