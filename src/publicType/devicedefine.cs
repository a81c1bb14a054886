/*
 * Declares shared enums and plain data classes for the device and network code. The enums are
 * backed by byte or int, and most of their members are numbered implicitly from 0 in declaration
 * order. The classes only hold public get/set properties for JSON-shaped data; HttpSoftInfo is the
 * type getFirmListResv deserializes the server reply into.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace publicType
{
    // 基本菜单类型
    public enum IOTYPEDef : byte
    {
        /// <summary>
        /// Only the first member has an explicit value and the rest count up from it, so ADCSAMNUM
        /// is 7, and inserting or moving a member renumbers every member after it.
        /// </summary>
        PULSEOUTLENGTH = 0,
        TIMERBASE,      //定时器基准
        TIMERINT,       //定时器溢出
        TIMERPRE,       //定时器预分频
        TIMEXPRE,       //Timex溢出
        ADCR1,
        ADCR2,
        ADCSAMNUM,      //ADC采样个数
        ADCSAMINTERVAL,  //ADC采样间隔 时钟
        ADCTICKFAST,
        ADCR1DEFSET,      //芯片默认设置  
        ADCR2DEFSET,      //芯片默认设置  
        ADCR2MUX,       //芯片MUX值  
        ADCR26,
        ADCCALIBRATION,    //校准设置，下面补偿值保持原来的值 0普通校准 1是内部斩波校准 2噪声电路 3 短路 关闭校准，显示原始数据 4读取ADC上下限 
        ADCEXTOFFSET,   //ADC外部偏置           
   
    }

    public enum IOTYPE_CALIBRATION : int
    {
        /// <summary>
        /// Values are explicit, 0 to 5.
        /// </summary>
        STATE_NORM = 0,         //普通校准
        STATE_CHOP = 1,
        STATE_NOISE = 2,
        STATE_SAMPLE = 3,
        MAX_VAL = 4,
        MIN = 5,
    };


    public enum TRANSTYPE : int
    {
        /// <summary>
        /// Implicit numbering: PININ is 0 and COMPRESSRESULT is 13.
        /// </summary>
        PININ,
        INITFINISH,
        PINVALUE,
        PINVALUEPERCENT,
        ADCSAMINTERVALTIME,
        ADCSAMINTERVAL,
        ADCTICKSAMP,
        ADCTICKMAXSAMP,
        ADCSAMRESOLUTION,
        TESTLED,
        REF5VACTIVATE,
        COMPRESSCOUNT,
        COMPRESSTEST,
        COMPRESSRESULT
    }


    public enum InitFinishDef : byte
    {
        NoFinish,
        FirmUpgrading,
        HardWareFinish,
    }

    // usb textbox显示的枚举类型
    public enum OtherParamDef : int
    {
        IOStatus,
        MoveData,
        SpeedTiming,
        UDPTiming,

        BypassParam,
        /// <summary>
        /// Count is 5, the number of members before it, for as long as it stays last.
        /// </summary>
        Count,
    };

    // 串口类型
    public enum SerialPortInType
    {
        /// <summary>
        /// Unknown is 0, the value a new field of this type starts with.
        /// </summary>
        Unknown,
        CH343,
        Arduino,
        NXP,
    };

    // http网络请求响应结果
    public partial class HttpSoftInfo
    {
        /// <summary>
        /// Newtonsoft fills these by property name when getFirmListResv deserializes the reply.
        /// </summary>
        public string action { set; get; }
        public long runtimeTime { set; get; }
        public string message { set; get; }
        public long updateTime { set; get; }
        public bool upgradeSoft { set; get; }
        public string serverTime { set; get; }
    }

    public partial class HttpSoftInfoRows
    {
        public string ctime { set; get; }
        public string ctimeLabel { set; get; }
        public string sendtime { set; get; }
    }

    // 接口报文类型
    public partial class ResponseMessage
    {
        public DataInfo Data { set; get; }
        public string Err { set; get; }
        public bool IsError { set; get; }
    }

    public class DataInfo
    {
        public float Distance { set; get; }
        public float CamX { set; get; }
        public float BodyLength { set; get; }
        public float BodyLengthError { set; get; }
        public float Stretch { set; get; }
        public float Asymmetry { set; get; }
        public float Symmetry { set; get; }
        public float UpDown { set; get; }
    }
}
