/// <summary>
/// Numeric codes for endpoint device kinds and IO acknowledgement messages; DeviceKind runs from 0
/// to 4, and DEVICE_ID_MAX, at 5, counts them.
/// </summary>
public enum DeviceKind : int
{ // endpoint设备号
    DEVICE_COMMON = 0,             // 通用设备
    DEVICE_I2C,                    // I2C接口
    DEVICE_SPI,                    // SPI接口
    DEVICE_QSPI,                   // QSPI接口
    DEVICE_IO,                     // IO口
    DEVICE_ID_MAX,                 // 设备数量
}
public enum IoInMessage : int
{ // IO类型
    MSG_IO_SET_IN_ACK = 0,
    MSG_IO_SET_OUT_ACK,
    MSG_IO_SET_OUTVAL_ACK,
    MSG_IO_SET_VAL_ACK,
    MSG_IO_PULSE_CNT_ACK,
    MSG_IO_PULSE_ON_ACK,
    MSG_IO_PULSE_OFF_ACK,
    MSG_IO_PULSE_FREQ_ACK,
    MSG_IO_PWM_OUT_ACK,
    MSG_IO_PWM_FREQ_ACK,
    MSG_IO_PWM_VAL_ACK,
    MSG_IO_PWM_ON_ACK,
    MSG_IO_PWM_OFF_ACK,
    MSG_IO_DUTY_CLEAR_ACK,
    MSG_IO_DUTY_IN_ACK,
    MSG_IO_ADC_IN_ACK,
    MSG_IO_ADC_SAMP_ACK,

    /// <summary>
    /// Implicit numbering continues past the blank line, so this value is 17 and MSG_IO_GET_ADC_ACK
    /// is 21.
    /// </summary>
    MSG_IO_SET_NONE_ACK,
    MSG_IO_GET_INVAL_ACK,   // 获取GPIO输入值
    MSG_IO_GET_PULSECNT_ACK,// 获取脉冲计数值
    MSG_IO_GET_DUTY_ACK,    // 获取脉冲占空比
    MSG_IO_GET_ADC_ACK,     // 获取ADC数值

    MSG_IO_IN_LEVEL_IN = 255,
    MSG_IO_IN_MAX = 256,
}
