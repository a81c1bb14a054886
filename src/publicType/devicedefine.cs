using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace publicType
{
    // 基本菜单类型
    public enum IOTYPEDef : byte
    {
        /// <summary>
        /// Members are numbered implicitly from 0 and stored as a byte. Inserting or reordering a
        /// member shifts the code of every member after it.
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
        /// Members are numbered implicitly from 0, so their order fixes each code.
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


    // 引脚状态,设置时也使用这种类型
    public enum PinTypeDef : byte
    {
        /// <summary>
        /// Order fixes the numeric codes. usbboard casts a device byte straight to this type, and
        /// each row of defaultIOMode lists the modes in this order. NONE is 0, the default value.
        /// </summary>
        NONE,        // 禁用
        INFL,        // 输入浮空
        INUP,        // 输入上拉
        INDOWN,      // 输入下拉
        OUTPP,       // 推挽输出
        OUTOD,       // 开漏输出
        PULSEOUTCNT, // 输出脉冲计时
        DUTYCAPTURE, // 占空比测试
        PWMOUT,      // 输出PWM波
        ADCSINGLE,   // ADC采集单端输入
        ADCDIFF      // pin0-3 差分使能
    }

    public enum InitFinishDef : byte
    {
        NoFinish,
        FirmUpgrading,
        HardWareFinish,
    }

    public class PinEnableInfoType
    {
        /// <summary>
        /// Enable drives IsEnabled of the matching ComboBoxItem, so a disabled mode stays listed
        /// but cannot be picked.
        /// </summary>
        public PinTypeDef Type { set; get; }
        public bool Enable { set; get; }
    }

    // 引脚定义
    public class IOPIN
    {
        /// <summary>
        /// Index is a one-bit mask set by InitPinList. PinTypeList is the matching defaultIOMode
        /// collection itself, not a copy.
        /// </summary>
        public uint Index { set; get; }
        public string Name { set; get; }

        public PinTypeDef PinType { set; get; } = PinTypeDef.NONE;
        public ObservableCollection<PinEnableInfoType> PinTypeList { set; get; }

        public bool SetHigh { set; get; } = false;
        public bool ShowCurve { set; get; } = false;
        public bool PWMOpen { set; get; } = false;
        public bool PulseOpen { set; get; } = false;
        public double PulseFreq { set; get; } = 0;
        public double PulseWidth { set; get; } = 0;
        /// <summary>
        /// The device reports duty in tenths, and devinitLoadPrarm stores it here divided by 10.
        /// </summary>
        public double Duty { set; get; } = 50;     
        public bool MeasureTime { set; get; } = false;
    }



    // usb textbox显示的枚举类型
    public enum OtherParamDef : int
    {
        IOStatus,
        MoveData,
        SpeedTiming,
        UDPTiming,

        BypassParam,
        Count,
    };

    // 串口类型
    public enum SerialPortInType
    {
        Unknown,
        CH343,
        Arduino,
        NXP,
    };

    // http网络请求响应结果
    public partial class HttpSoftInfo
    {
        /// <summary>
        /// The property names are the JSON field names of the server reply.
        /// </summary>
        public string action { set; get; }
        public HttpSoftInfoData data { set; get; }
        public long runtimeTime { set; get; }
        public string message { set; get; }
        public long updateTime { set; get; }
        public int code { set; get; }
        public bool upgradeSoft { set; get; }
        public string serverTime { set; get; }
    }

    public partial class HttpSoftInfoData
    {
        public List<HttpSoftInfoRows> rows { set; get; }
        public int total { set; get; }
    }

    public partial class HttpSoftInfoRows
    {
        public string title { set; get; }
        public string ctime { set; get; }
        public string ctimeLabel { set; get; }
        public string adimages { set; get; }
        public int adheight { set; get; }
        public int adwidth { set; get; }
        public string adlinks { set; get; }
        public string sendtime { set; get; }
        public string active { set; get; }
        public string firmversion { set; get; }
        public string softversion { set; get; }
    }

    // http请求上行报告数据
    public class HttpSoftUseDef
    {
        /// <summary>
        /// ReportUsage serializes this as is, so the property names become the posted JSON keys.
        /// </summary>
        public string title { set; get; }
        public string actived { set; get; }
        public string softversion { set; get; }
        public string firmversion { set; get; }
        public double holdtim { set; get; }
        public string osversion { set; get; }
        public string eventtrackjson { set; get; }
        public UInt64 ut { set; get; }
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
