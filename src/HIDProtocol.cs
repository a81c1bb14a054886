using System;

using System.Runtime.InteropServices;
using Microsoft.Win32;
using MadWizard.WinUSBNet;
using taltalix;

/// <summary>
/// Pack = 1 removes padding in these structs, so field order and types are the byte layout. This
/// one is 1 byte.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct StatusReply // 普通按键
{
    public Byte Code;
}

/// <summary>
/// 4 + 128 + 128 = 260 bytes in total.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PulseCountRequest // usb数据包内信息包
{

    public UInt32 PinMask;       // 数组大小(不算First这个)

    public FirstReserved FirstBlock;
    public SecondReserved SecondBlock;

    /// <summary>
    /// Size pads the block to 128 bytes, though only its first 4 bytes have a field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 128)]
    [System.Runtime.CompilerServices.UnsafeValueType]
    public struct SecondReserved
    {
        public UInt32 Reserved;
    }

    [StructLayout(LayoutKind.Sequential, Size = 128)]
    [System.Runtime.CompilerServices.UnsafeValueType]
    public struct FirstReserved
    {
        public UInt32 Reserved;
    }
}


/// <summary>
/// 4 + 128 = 132 bytes in total.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PulseOnRequest // usb数据包
{
    public UInt32 PinMask;       // 数组大小
    public BufferBlock Buffer;

    [StructLayout(LayoutKind.Sequential, Size = 128)]
    [System.Runtime.CompilerServices.UnsafeValueType]
    public struct BufferBlock
    {
        public UInt32 Value;
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct DutyClearRequest // 设备ID类型
{
    public UInt32 Pin;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct AdcSampRequest // usb数据包序列号
{
    public UInt32 Rate;       // 序列号
}

/// <summary>
/// 8 bytes, with Start before End.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct Range // 操作区域查询请求
{
    public UInt32 Start;       // 查找的地址区域
    public UInt32 End;       // 查找的长度
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct AdcInRequest // IAP启动参数
{
    public UInt32 Pin;       // 写入FLASH的地址
    public UInt32 DiffPin;       // 要写入的长度
}

/// <summary>
/// 整形类型定义
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PulseFreqRequest
{
    /// <summary>
    /// PulseFreqRequest is 132 bytes: 4 for PinMask plus the 128-byte block.
    /// </summary>
    public UInt32 PinMask;               // 类型
    public PayloadBlock Payload;

    [StructLayout(LayoutKind.Sequential, Size = 128)]
    [System.Runtime.CompilerServices.UnsafeValueType]
    public struct PayloadBlock
    {
        public UInt32 Data;
    }
}

/// <summary>
/// 字符类型定义
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PacketHeader
{
    /// <summary>
    /// PacketHeader is 44 bytes: 4 + 16 + 8 + 16. Middle holds a 2-byte Length padded out to 8.
    /// </summary>
    public UInt32 Version;           // 类型
    public PrefixBlock Prefix;
    public MiddleBlock Middle;
    public SuffixBlock Suffix;

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [System.Runtime.CompilerServices.UnsafeValueType]
    public struct SuffixBlock
    { // 存储数值
        public UInt32 Value;
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [System.Runtime.CompilerServices.UnsafeValueType]
    public struct MiddleBlock
    {
        public ushort Length;   // uint16_t 范围值
    }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [System.Runtime.CompilerServices.UnsafeValueType]
    public struct PrefixBlock
    {
        public UInt32 Value;
    }
}

/// <summary>
/// 枚举类型定义
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PwmConfig
{
    public byte Open;       // 枚举类型
    /// <summary>
    /// With Pack = 1, Duty sits at byte 1 right after Open, making the struct 5 bytes.
    /// </summary>
    public UInt32 Duty;       // 数值
}
/// <summary>
/// 数值类型定义
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PulseConfig
{
    /// <summary>
    /// 14 bytes: two single bytes, then three UInt32 values starting at offset 2.
    /// </summary>
    public byte Open;       // 数值标志
    public byte Beta;
    public UInt32 Freq;       // 最小值
    public UInt32 Delta;       // 最大值
    public UInt32 Epsilon;       // 步进值
}
/// <summary>
/// 参数描述类型定义
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ConfigRecord
{
    /// <summary>
    /// 20 bytes: 4+4+2+1+4+1+4, with no alignment padding.
    /// </summary>
    public UInt32 FirstValue;       // 参数类型
    public UInt32 SecondValue;       // 参数偏移
    public ushort ShortValue;   // 当前参数数值
    public byte ByteValue; // defulat值
    public UInt32 ThirdValue;       // 参数最小值 或者 枚举描述数组长度
    public byte FlagByte; // 步进值
    public UInt32 FinalValue;       // 参数最大值 或者 枚举描述指针偏移
}
/// <summary>
/// 固件参数描述类型定义
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PinConfig
{
    /// <summary>
    /// 42 bytes: three bytes, then Pwm at offset 3, Pulse at 8 and Config at 22.
    /// </summary>
    public byte Tag;  // 下个Pack块所需包数
    public byte PinType;  // 下个Pack块第一包的pck_num的值
    public byte SetHigh;  // 固件参数结构的编号
    public PwmConfig Pwm;  // 枚举结构体信息
    public PulseConfig Pulse;  // 该数值的范围和步进
    public ConfigRecord Config;  // 描述固件参数的结构体
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct Triple
{ // 传入的参数
    /// <summary>
    /// 12 bytes in total.
    /// </summary>
    public UInt32 First;       // 传入的参数
    public UInt32 Second;       // 传入的参数
    public UInt32 Third;       // 传入的参数
}

public enum RouteMode : int
{
    Line = 0,        // 线性
    Stairs,          // 阶梯
};


public enum FieldType : int
{ // 数据类型
    /// <summary>
    /// Numbering starts at 1, so 0 is no defined type.
    /// </summary>
    TYPE_INT = 1,       // 整数
    TYPE_UINT = 2,
    TYPE_FLOAT = 3,
    TYPE_HEX = 4,      // 十六进制
    TYPE_STRING = 5,     // 字符串
}
public enum ParamError : int
{ // 错误状态
    None = 0,            // 正常
    ParamReadFail,       // 参数读取失败
    FixDescLenErr,       // 固定字符串长度错误
    ParamContentLenErr,  //参数内容长度错误
    ParamNameLenErr,     //参数名称长度错误
    ParamRangeLenErr,    //参数范围长度错误
    ParamEnumLenErr,     //参数枚举长度错误
    ParamEndLenErr,      //固定尾部长度错误
    ParamContentErr,     //参数内容格式错误
}
/// <summary>
/// Implicit values run 0 to 4, so MSG_COMMON_OUT_MAX is 5, one past the last message.
/// </summary>
public enum CommonMessage : int {
    MSG_COMMON_OUT_GET_PNAMES = 0,
    MSG_COMMON_OUT_GET_PARAM,
    MSG_COMMON_OUT_SET_PARAM,
    MSG_COMMON_OUT_REBOOT,
    MSG_COMMON_OUT_EP3INPIPE_FLUAH,
    MSG_COMMON_OUT_MAX,
}
