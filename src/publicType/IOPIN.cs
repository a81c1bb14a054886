/*
 * Holds the settings and live readings of one I/O pin for a WPF view, and sends mode and output
 * changes to the device through UsbDeviceHelper before storing them. Each device-facing setter or
 * command first checks that UsbDeviceHelper.IsPolling is true and IsConnectedFlag is false. Only
 * then is a Send call made, and any result other than RetOK returns early, so the stored value
 * stays unchanged. When that check fails, the value is stored with no device call. Index is passed
 * as the pin argument to every Send call and is also read bit by bit as a mask over 32 array
 * slots.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Newtonsoft.Json;

namespace publicType
{
    /// <summary>
    /// With OptOut, every public property is serialized unless it is marked JsonIgnore. The saved
    /// form keeps configuration such as type, limits, pulse settings and expression, and drops live
    /// readings and open/closed states. Newtonsoft assigns through these setters when loading, so
    /// loading can run the device and window logic below.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class IOPIN : ObservableObject
    {
        /// <summary>
        /// Starts empty. The setter replaces the whole collection instead of editing its items.
        /// </summary>
        private ObservableCollection<PinEnableInfoType> _PinTypeList = new ObservableCollection<PinEnableInfoType>();
        public ObservableCollection<PinEnableInfoType> PinTypeList
        {
            get => this._PinTypeList;
            set => this.SetProperty<ObservableCollection<PinEnableInfoType>>(ref this._PinTypeList, value, this.GetRaisePropertyChanged());
        }

        private string _Name = nameof(IOPIN);
        public string Name
        {
            get => this._Name;
            set => this.SetProperty(ref this._Name, value, this.GetRaisePropertyChanged());
        }

        private bool _ShowPopup = false;
        /// <summary>
        /// Only IOClickCommand sets this, and only to true. It is not saved.
        /// </summary>
        [JsonIgnore]
        public bool ShowPopup
        {
            get => this._ShowPopup;
            set => this.SetProperty(ref this._ShowPopup, value, this.GetRaisePropertyChanged());
        }

        /// <summary>
        /// Pin argument for every Send call. PulseOpen, PulseFreq, Duty and SendPulseCntCommand
        /// also read it as a bit mask, where each set bit selects one of 32 array slots.
        /// </summary>
        private uint _Index = 0;
        public uint Index
        {
            get => this._Index;
            set => this.SetProperty(ref this._Index, value, this.GetRaisePropertyChanged());
        }

        private PinTypeDef _PinType = PinTypeDef.INFL;
        public PinTypeDef PinType
        {
            get => this._PinType;
            set
            {
                // Device branch. When this check fails, none of the Send calls run, and the code
                // falls straight to the defaults reset and the store.
                if (UsbDeviceHelper.IsPolling && !UsbDeviceHelper.IsConnectedFlag)
                {
                    if (value == PinTypeDef.INDOWN || value == PinTypeDef.INUP || value == PinTypeDef.INFL)
                    {
                        // INDOWN puts Index into pullDown, INUP puts it into pullUp, and INFL
                        // leaves both at 0. For example, Index 8 with INUP sends SendSetIn(8, 8,
                        // 0).
                        uint pullUp = 0;
                        uint pullDown = 0;
                        if (value == PinTypeDef.INDOWN)
                        {
                            pullDown = this.Index;
                        }
                        else if (value == PinTypeDef.INUP)
                        {
                            pullUp = this.Index;
                        }
                        // On failure a themed notice is shown and the setter returns before any
                        // reset or store, so PinType keeps its old value.
                        if (UsbDeviceHelper.SendSetIn(this.Index, pullUp, pullDown) != ResultFlags.RetOK)
                        {
                            Utilities.ShowNotice(MainApplication.GetThemeValue("ipSetErr"), MainApplication.GetThemeValue("ipSetErrMes"), null);
                            return;
                        }
                    }
                    else if (value == PinTypeDef.OUTPP || value == PinTypeDef.OUTOD || value == PinTypeDef.PULSEOUTCNT)
                    {
                        // OUTPP and PULSEOUTCNT pass Index as the push-pull mask. OUTOD passes 0.
                        uint pushPull = (value == PinTypeDef.OUTPP || value == PinTypeDef.PULSEOUTCNT) ? this.Index : 0;
                        if (UsbDeviceHelper.SendSetOutVal(this.Index, pushPull, 0) != ResultFlags.RetOK)
                        {
                            Utilities.ShowNotice(MainApplication.GetThemeValue("ipSetErr"), MainApplication.GetThemeValue("ipSetErrMes"), null);
                            return;
                        }
                        // _PinType still holds the previous type here. SetHigh therefore makes its
                        // own device call only if the previous type was an output. PulseOpen =
                        // false sends SendPulseOff whatever the type.
                        if (value != PinTypeDef.PULSEOUTCNT)
                        {
                            this.SetHigh = false;
                        }
                        else
                        {
                            this.PulseOpen = false;
                        }
                    }
                    else if (value == PinTypeDef.PWMOUT)
                    {
                        if (UsbDeviceHelper.SendPwmOut(this.Index, 0) != ResultFlags.RetOK)
                        {
                            Utilities.ShowNotice(MainApplication.GetThemeValue("ipSetErr"), MainApplication.GetThemeValue("ipSetErrMes"), null);
                            return;
                        }
                        // Stored early because the Duty setter returns without storing unless
                        // PinType is already PWMOUT, and PWMOpen only sends SendPwmOn for PWMOUT.
                        this.SetProperty(ref this._PinType, value, this.GetRaisePropertyChanged());
                        this.Duty = this.MinLimit;
                        this.PWMOpen = true;
                    }
                    else if (value == PinTypeDef.DUTYCAPTURE)
                    {
                        if (UsbDeviceHelper.SendDutyIn(this.Index) != ResultFlags.RetOK)
                        {
                            Utilities.ShowNotice(MainApplication.GetThemeValue("ipSetErr"), MainApplication.GetThemeValue("ipSetErrMes"), null);
                            return;
                        }
                    }
                    else if (value == PinTypeDef.ADCSINGLE || value == PinTypeDef.ADCDIFF)
                    {
                        uint diffPin = 0;
                        if (value == PinTypeDef.ADCDIFF)
                        {
                            // Differential mode is accepted only for Index 1 or 4. Any other pin
                            // returns with no notice and no change.
                            if (this.Index != 1 && this.Index != 4)
                            {
                                return;
                            }
                            diffPin = this.Index;
                        }
                        if (UsbDeviceHelper.SendAdcIn(this.Index, diffPin) != ResultFlags.RetOK)
                        {
                            Utilities.ShowNotice(MainApplication.GetThemeValue("ipSetErr"), MainApplication.GetThemeValue("ipSetErrMes"), null);
                            return;
                        }
                    }
                    else
                    {
                        // Any type not handled above, including one with no dedicated call, clears
                        // the pin mode with SendSetNone.
                        if (UsbDeviceHelper.SendSetNone(this.Index) != ResultFlags.RetOK)
                        {
                            Utilities.ShowNotice(MainApplication.GetThemeValue("ipSetErr"), MainApplication.GetThemeValue("ipSetErrMes"), null);
                            return;
                        }
                    }
                }
                if (this._PinType == PinTypeDef.PULSEOUTCNT)
                {
                    // PulseFreq's setter sends only while PinType is PULSEOUTCNT. That still holds
                    // here when leaving pulse mode, so under the device check a frequency of 1000
                    // is sent before the type changes.
                    this.PulseCntSend = 1000;
                    this.PulseCntRemain = 0;
                    this.PulseFreq = 1000;
                }
                else if (this._PinType == PinTypeDef.PWMOUT)
                {
                    this.StepTick = 1;
                    this.MaxLimit = Limits.MaxPercent;
                    this.MinLimit = 0;
                }
                else if (this._PinType == PinTypeDef.ADCSINGLE || this._PinType == PinTypeDef.ADCDIFF)
                {
                    // ADC display defaults: raw AD view, no expression, two decimals.
                    this.ShowType = ADCShowTypeDef.ShowAD;
                    this.Expression = "";
                    this.Dot = 2;
                }
                // On the PWM path the value already equals the stored one.
                this.SetProperty(ref this._PinType, value, this.GetRaisePropertyChanged());
                // Setting ShowCurve calls RefreshPinFlags on the main window. UpdatePinVisibility
                // follows. Both cast Application.Current.MainWindow to MainWindow, which throws
                // InvalidCastException if it is another window type.
                this.ShowCurve = false;
                ((MainWindow)Application.Current.MainWindow).UpdatePinVisibility();
            }
        }

        private bool _SetHigh = false;
        [JsonIgnore]
        public bool SetHigh
        {
            get => this._SetHigh;
            set
            {
                if (UsbDeviceHelper.IsPolling && !UsbDeviceHelper.IsConnectedFlag)
                {
                    // The device is written only for output types. setOut is Index when true and 0
                    // when false. Other types just store the flag.
                    if (this.PinType == PinTypeDef.OUTPP || this.PinType == PinTypeDef.OUTOD || this.PinType == PinTypeDef.PULSEOUTCNT)
                    {
                        uint setOut = 0;
                        if (value)
                        {
                            setOut |= this.Index;
                        }
                        if (UsbDeviceHelper.SendSetVal(this.Index, setOut) != ResultFlags.RetOK)
                        {
                            return;
                        }
                    }
                }
                this.SetProperty(ref this._SetHigh, value, this.GetRaisePropertyChanged());
            }
        }

        private bool _PulseOpen = false;
        [JsonIgnore]
        public bool PulseOpen
        {
            get => this._PulseOpen;
            set
            {
                if (UsbDeviceHelper.IsPolling && !UsbDeviceHelper.IsConnectedFlag)
                {
                    if (value)
                    {
                        // One frequency slot per bit of Index. For example, Index 5 (binary 101)
                        // sets freqs[0] and freqs[2] to PulseFreq and leaves the other 30 at 0.
                        uint[] freqs = new uint[32];
                        uint pinMask = this.Index;
                        for (int i = 0; i < 32; i++)
                        {
                            if ((this.Index & (1 << i)) != 0)
                            {
                                freqs[i] = this.PulseFreq;
                            }
                        }
                        if (UsbDeviceHelper.SendPulseOn(pinMask, freqs) != ResultFlags.RetOK)
                        {
                            return;
                        }
                    }
                    else
                    {
                        // Turning off does not check PinType.
                        if (UsbDeviceHelper.SendPulseOff(this.Index) != ResultFlags.RetOK)
                        {
                            return;
                        }
                    }
                }

                this.SetProperty(ref this._PulseOpen, value, this.GetRaisePropertyChanged());
            }
        }

        private uint _PulseCntSend = 1000;
        public uint PulseCntSend
        {
            get => this._PulseCntSend;
            set => this.SetProperty(ref this._PulseCntSend, value, this.GetRaisePropertyChanged());
        }

        /// <summary>
        /// Set to PulseCntSend after a successful SendPulseCntCommand and zeroed by
        /// ClearPulseCntCommand. It is not saved.
        /// </summary>
        private uint _PulseCntRemain = 0;
        [JsonIgnore]
        public uint PulseCntRemain
        {
            get => this._PulseCntRemain;
            set => this.SetProperty(ref this._PulseCntRemain, value, this.GetRaisePropertyChanged());
        }

        private uint _PulseFreq = 1000;
        public uint PulseFreq
        {
            get => this._PulseFreq;
            set
            {
                if (UsbDeviceHelper.IsPolling && !UsbDeviceHelper.IsConnectedFlag)
                {
                    // Other types store the frequency locally. It is sent later by PulseOpen or
                    // SendPulseCntCommand.
                    if (this.PinType == PinTypeDef.PULSEOUTCNT)
                    {
                        uint[] freqs = new uint[32];
                        uint pinMask = this.Index;
                        for (int i = 0; i < 32; i++)
                        {
                            if ((this.Index & (1 << i)) != 0)
                            {
                                freqs[i] = value;
                            }
                        }
                        if (UsbDeviceHelper.SendPulseFreq(pinMask, freqs) != ResultFlags.RetOK)
                        {
                            return;
                        }
                    }
                }

                this.SetProperty(ref this._PulseFreq, value, this.GetRaisePropertyChanged());
            }
        }

        /// <summary>
        /// Each get builds a new RelayCommand. Pin state is read when the command runs, not when it
        /// is built.
        /// </summary>
        [JsonIgnore]
        public RelayCommand SendPulseCntCommand
        {
            get
            {
                return new RelayCommand(obj =>
                {
                    if (UsbDeviceHelper.IsPolling && !UsbDeviceHelper.IsConnectedFlag)
                    {
                        if (this.PinType != PinTypeDef.PULSEOUTCNT)
                        {
                            return;
                        }
                        // Slots for set bits of Index get the count and frequency. All other slots
                        // are zeroed.
                        uint[] counts = new uint[32];
                        uint[] freqs = new uint[32];
                        uint pinMask = this.Index;
                        for (int i = 0; i < 32; i++)
                        {
                            if ((this.Index & (1 << i)) != 0)
                            {
                                counts[i] = this.PulseCntSend;
                                freqs[i] = this.PulseFreq;
                            }
                            else
                            {
                                counts[i] = 0;
                                freqs[i] = 0;
                            }
                        }
                        // PulseCntRemain changes only on RetOK. When the device check fails, the
                        // command does nothing at all.
                        if (UsbDeviceHelper.SendPulseCount(pinMask, counts, freqs) == ResultFlags.RetOK)
                        {
                            this.PulseCntRemain = this.PulseCntSend;
                        }
                    }
                });
            }
        }

        [JsonIgnore]
        public RelayCommand ClearPulseCntCommand
        {
            get
            {
                return new RelayCommand(obj =>
                {
                    if (UsbDeviceHelper.IsPolling && !UsbDeviceHelper.IsConnectedFlag)
                    {
                        // While PulseOpen is true, no device call is made and the count is just
                        // zeroed. Otherwise a pulse pin must first accept SendPulseOff. Outside
                        // the device check, the count is zeroed directly.
                        if (!this.PulseOpen)
                        {
                            if (this.PinType != PinTypeDef.PULSEOUTCNT)
                            {
                                return;
                            }
                            if (UsbDeviceHelper.SendPulseOff(this.Index) != ResultFlags.RetOK)
                            {
                                return;
                            }
                        }
                    }
                    this.PulseCntRemain = 0;
                });
            }
        }

        /// <summary>
        /// Starts true and is not saved. The setter sends on/off only for PWMOUT, and other types
        /// just store the flag.
        /// </summary>
        private bool _PWMOpen = true;
        [JsonIgnore]
        public bool PWMOpen
        {
            get => this._PWMOpen;
            set
            {
                if (UsbDeviceHelper.IsPolling && !UsbDeviceHelper.IsConnectedFlag)
                {
                    if (this.PinType == PinTypeDef.PWMOUT)
                    {
                        if (value)
                        {
                            if (UsbDeviceHelper.SendPwmOn(this.Index) != ResultFlags.RetOK)
                            {
                                return;
                            }
                        }
                        else
                        {
                            if (UsbDeviceHelper.SendPwmOff(this.Index) != ResultFlags.RetOK)
                            {
                                return;
                            }
                        }
                    }
                }
                this.SetProperty(ref this._PWMOpen, value, this.GetRaisePropertyChanged());
            }
        }

        private double _Duty = 0;
        [JsonIgnore]
        public double Duty
        {
            get => this._Duty;
            set
            {
                // Rounded to one decimal, then clamped to 0..Limits.MaxPercent. MaxLimit and
                // MinLimit are enforced only by their own setters when they change. For example,
                // 37.46 becomes 37.5.
                value = Math.Round(value, 1);
                if(value > Limits.MaxPercent)
                {
                    value = Limits.MaxPercent;
                }
                if(value<0)
                {
                    value = 0;
                }
                if (UsbDeviceHelper.IsPolling && !UsbDeviceHelper.IsConnectedFlag)
                {
                    // Under the device check, a non-PWM pin returns without storing Duty.
                    if (this.PinType != PinTypeDef.PWMOUT)
                    {
                        return;
                    }
                    ushort[] duties = new ushort[32];
                    uint pinMask = this.Index;
                    for(int i = 0; i < 32; i++)
                    {
                        if ((this.Index & (1 << i)) != 0)
                        {
                            // The rounded value times 10 is a whole number of tenths. For example,
                            // 37.5 is sent as 375 in each slot selected by Index.
                            duties[i] = (ushort)(value * 10);
                        }
                        else
                        {
                            duties[i] = 0;
                        }
                    }
                    if (UsbDeviceHelper.SendPwmVal(pinMask, duties) != ResultFlags.RetOK)
                    {
                        return;
                    }
                }
                this.SetProperty(ref this._Duty, value, this.GetRaisePropertyChanged());
            }
        }

        private double _StepTick = 1;
        public double StepTick
        {
            get => this._StepTick;
            set
            {
                // Zero or negative becomes 1, and the upper bound is Limits.MaxPercent. For
                // example, 0.04 rounds to 0.0 and becomes 1.
                value = Math.Round(value, 1);
                if(value<=0)
                {
                    value = 1;
                }
                if(value > Limits.MaxPercent)
                {
                    value = Limits.MaxPercent;
                }
                this.SetProperty(ref this._StepTick, value, this.GetRaisePropertyChanged());
            }
        }
        private double _MaxLimit = Limits.MaxPercent;
        public double MaxLimit
        {
            get => this._MaxLimit;
            set
            {
                // Unlike MinLimit, a value of zero or below becomes Limits.MaxPercent, not 0. For
                // example, -5 becomes Limits.MaxPercent.
                value = Math.Round(value, 1);
                if (value > Limits.MaxPercent)
                {
                    value = Limits.MaxPercent;
                }
                if(value<=0)
                {
                    value = Limits.MaxPercent;
                }
                this.SetProperty(ref this._MaxLimit, value, this.GetRaisePropertyChanged());
                // Pulls Duty down to the new limit through Duty's setter, which may also send it
                // to the device.
                if (this.Duty > value)
                {
                    this.Duty = value;
                }
            }
        }

        private double _MinLimit = 0;
        public double MinLimit
        {
            get => this._MinLimit;
            set
            {
                // Clamped to 0..Limits.MaxPercent. It is not checked against MaxLimit.
                value = Math.Round(value, 1);
                if (value > Limits.MaxPercent)
                {
                    value = Limits.MaxPercent;
                }
                if (value < 0)
                {
                    value = 0;
                }
                this.SetProperty(ref this._MinLimit, value, this.GetRaisePropertyChanged());
                // Raises Duty to the new minimum through Duty's setter.
                if (this.Duty < value)
                {
                    this.Duty = value;
                }
            }
        }

        /// <summary>
        /// FreqCap, DutyCap and PulseCnt hold readings with no device logic in this class. None of
        /// them are saved.
        /// </summary>
        private uint _FreqCap = 0;
        [JsonIgnore]
        public uint FreqCap
        {
            get => this._FreqCap;
            set => this.SetProperty(ref this._FreqCap, value, this.GetRaisePropertyChanged());
        }

        private double _DutyCap = 0;
        [JsonIgnore]
        public double DutyCap
        {
            get => this._DutyCap;
            set => this.SetProperty(ref this._DutyCap, value, this.GetRaisePropertyChanged());
        }

        private uint _PulseCnt = 0;
        [JsonIgnore]
        public uint PulseCnt
        {
            get => this._PulseCnt;
            set => this.SetProperty(ref this._PulseCnt, value, this.GetRaisePropertyChanged());
        }

        [JsonIgnore]
        public RelayCommand ClearCapCntCommand
        {
            get
            {
                return new RelayCommand(obj =>
                {
                    // Under the device check, the pin must be DUTYCAPTURE and SendDutyClear must
                    // succeed before the count is zeroed. Outside it, the count is zeroed
                    // directly.
                    if (UsbDeviceHelper.IsPolling && !UsbDeviceHelper.IsConnectedFlag)
                    {
                        if (this.PinType != PinTypeDef.DUTYCAPTURE)
                        {
                            return;
                        }
                        if (UsbDeviceHelper.SendDutyClear(this.Index) != ResultFlags.RetOK)
                        {
                            return;
                        }
                    }
                    this.PulseCnt = 0;
                });
            }
        }

        /// <summary>
        /// No initializer, so it starts at the enum's default value until an ADC type reset sets
        /// ShowAD.
        /// </summary>
        private ADCShowTypeDef _ShowType;
        public ADCShowTypeDef ShowType
        {
            get => this._ShowType;
            set => this.SetProperty(ref this._ShowType, value, this.GetRaisePropertyChanged());
        }

        private string _Expression = "";
        public string Expression
        {
            get => this._Expression;
            set
            {
                // Double operators are folded to single ones. For example, "a==1&&b||c" becomes
                // "a=1&b|c". A null value throws NullReferenceException at Replace.
                value = value.Replace("&&", "&").Replace("||", "|").Replace("==", "=");
                this.SetProperty(ref this._Expression, value, this.GetRaisePropertyChanged());
            }
        }

        private byte _Dot = 2;
        public byte Dot
        {
            get => this._Dot;
            set
            {
                // Capped at 10 decimals. Being a byte, it cannot go below 0.
                if (value > 10)
                {
                    value = 10;
                }
                this.SetProperty(ref this._Dot, value, this.GetRaisePropertyChanged());
            }
        }

        private double _ADCValue = 0;
        [JsonIgnore]
        public double ADCValue
        {
            get => this._ADCValue;
            set => this.SetProperty(ref this._ADCValue, value, this.GetRaisePropertyChanged());
        }

        [JsonIgnore]
        public RelayCommand CalcClickCommand
        {
            get
            {
                return new RelayCommand(obj =>
                {
                   // Opens the editor modally for this pin, owned by the main window. ShowDialog
                   // blocks until the editor closes.
                   ExpressionEditorWindow diyMath = new ExpressionEditorWindow(this);
                   diyMath.Owner = (MainWindow)Application.Current.MainWindow;
                   diyMath.ShowDialog();
                });
            }
        }

        private bool _ShowCurve = false;
        public bool ShowCurve
        {
            get => this._ShowCurve;
            set
            {
                // Stores the flag, then refreshes the main window's pin flags. ShowCurve is saved,
                // so loading also triggers this refresh.
                this.SetProperty(ref this._ShowCurve, value, this.GetRaisePropertyChanged());
                ((MainWindow)Application.Current.MainWindow).RefreshPinFlags();
            }

        }

        [JsonIgnore]
        public RelayCommand IOClickCommand
        {
            get
            {
                return new RelayCommand(obj =>
                {
                    // Only opens the popup. Nothing in this class closes it.
                    this.ShowPopup = true;
                });
            }
        }
    }
}
