/*
 * Holds one device's settings and state as change-notifying properties. Several setters push their
 * change on to other state. OpenStatus drives the static polling and endpoint flags on
 * UsbDeviceHelper. FirmVersion and FirmVersionUpgrade both recompute FirmNewVersionShow. PinCnt
 * rebuilds PinList, and CanCheck then fills each pin's type-enable list. The frequency and
 * sample-rate limits rebuild the selectable lists. ADCSamp and PWMFreq may send the value to the
 * device before storing it. Set PinCnt before CanCheck, because CanCheck only touches pins that
 * already exist.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace TALTALIX
{
	public class DeviceSettings : ObservableObject
	{
		private bool english;

		private double winWidth;

		private double winHeight;

		private bool isMaxState;

		private int ut;

		private bool openStatus;

		private int deviceId;

		private bool firmNewVersionShow;

		private bool debugShow;

		private bool rtLogSave;

		private bool adCurveMerge;

		private bool refresh1S;

		private byte hardId;

		private string mpPath = "";

		private string mpHard = "";

		private string devicePath = "";

		private string softVersion = Module.er<string>(-218500976);

		private string softVersionNotNotice = "";

		private string softVersionUpgrade = "";

		private string firmVersionNotNotice = "";

		private string firmVersion = "";

		private string firmVersionUpgrade = "";

		private string firmVersionLast = "";

		private string hardVersion = "";

		private string bootVersion = "";

		public DateTime createdUtc = DateTime.UtcNow;

		public ObservableCollection<UsbDeviceEntry> records = new ObservableCollection<UsbDeviceEntry>();

		/// <summary>
		/// The default of 4 does not fill PinList, which stays empty until the PinCnt setter runs.
		/// </summary>
		private int pinCnt = 4;

		private ushort[] canCheck = new ushort[0];

		private TrackingObservableCollection<NumberedItem> pwmFreqList = new TrackingObservableCollection<NumberedItem>();

		private TrackingObservableCollection<NumberedItem> adcSampList = new TrackingObservableCollection<NumberedItem>();

		private TrackingObservableCollection<NumberedItem> pulseFreqList = new TrackingObservableCollection<NumberedItem>();

		/// <summary>
		/// Default limit for BuildPwmFreqList; 170000 yields PWM choices from 4 up to 170000.
		/// </summary>
		private uint pwmMaxFreq = 170000u;

		private uint adcMaxSamp = 10000u;

		private uint adcMinSamp = 50u;

		/// <summary>
		/// Sample rates are offered only if they divide this value exactly.
		/// </summary>
		private uint adcMaxSampTimeBase = 2000000u;

		private uint pulseMaxFreq = 400000u;

		private uint adcSamp = 50u;

		private uint pwmFreq = 1000u;

		private TrackingObservableCollection<publicType.IOPIN> pinList = new TrackingObservableCollection<publicType.IOPIN>();

		public bool English
		{
			get
			{
				return english;
			}
			set
			{
				// ApplyTheme runs on every assignment, because the result of SetProperty is not
				// checked, so setting the same value again still reapplies the theme.
				NotifyPropertyExtensions.SetProperty(this, ref english, value, GetRaisePropertyChanged(), Module.eq<string>(184633862));
				if (value)
				{
					MainApplication.ApplyTheme(Module.eq<string>(-445915077));
				}
				else
				{
					MainApplication.ApplyTheme(Module.ep<string>(882530901));
				}
			}
		}

		public double WinWidth
		{
			get
			{
				return winWidth;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref winWidth, value, GetRaisePropertyChanged(), Module.ep<string>(-990309363));
			}
		}

		public double WinHeight
		{
			get
			{
				return winHeight;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref winHeight, value, GetRaisePropertyChanged(), Module.eq<string>(1635614888));
			}
		}

		public bool IsMaxState
		{
			get
			{
				return isMaxState;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref isMaxState, value, GetRaisePropertyChanged(), Module.eo<string>(-957636174));
			}
		}

		public int UT
		{
			get
			{
				return ut;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref ut, value, GetRaisePropertyChanged(), Module.er<string>(-690885508));
			}
		}

		public string MPPath
		{
			get
			{
				return mpPath;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref mpPath, value, GetRaisePropertyChanged(), Module.ep<string>(-1498310504));
			}
		}

		public string MPHard
		{
			get
			{
				return mpHard;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref mpHard, value, GetRaisePropertyChanged(), Module.eq<string>(493392287));
			}
		}

		public bool OpenStatus
		{
			get
			{
				return openStatus;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref openStatus, value, GetRaisePropertyChanged(), Module.er<string>(429589556));
				// Both endpoint write flags are set before IsPolling, which is assigned last on
				// both paths.
				if (value)
				{
					UsbDeviceHelper.ep1WriteDone = true;
					UsbDeviceHelper.ep2WriteDone = true;
				}
				else
				{
					// Clearing goes through the DevicePath property rather than the field, so
					// bound listeners are notified that the path is gone.
					DevicePath = "";
				}
				UsbDeviceHelper.IsPolling = value;
			}
		}

		public string DevicePath
		{
			get
			{
				return devicePath;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref devicePath, value, GetRaisePropertyChanged(), Module.eq<string>(-1720045044));
			}
		}

		public int DeviceID
		{
			get
			{
				return deviceId;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref deviceId, value, GetRaisePropertyChanged(), Module.ep<string>(1529348286));
			}
		}

		public string SoftVersion
		{
			get
			{
				return softVersion;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref softVersion, value, GetRaisePropertyChanged(), Module.eq<string>(1944373313));
			}
		}

		public string SoftVersionNotNotice
		{
			get
			{
				return softVersionNotNotice;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref softVersionNotNotice, value, GetRaisePropertyChanged(), Module.en<string>(1456111027));
			}
		}

		public string SoftVersionUpgrade
		{
			get
			{
				return softVersionUpgrade;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref softVersionUpgrade, value, GetRaisePropertyChanged(), Module.eo<string>(1523191729));
			}
		}

		public string FirmVersionNotNotice
		{
			get
			{
				return firmVersionNotNotice;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref firmVersionNotNotice, value, GetRaisePropertyChanged(), Module.er<string>(1152972417));
			}
		}

		public string FirmVersion
		{
			get
			{
				return firmVersion;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref firmVersion, value, GetRaisePropertyChanged(), Module.eo<string>(1857507237));
				// The flag is recomputed here and in the FirmVersionUpgrade setter, so it is
				// correct whichever of the two values arrives last. An empty FirmVersion always
				// clears it.
				if (IsDifferent(FirmVersion, "") && Utilities.IsNewerVersion(FirmVersion, FirmVersionUpgrade))
				{
					FirmNewVersionShow = true;
				}
				else
				{
					FirmNewVersionShow = false;
				}
				// FirmVersionLast keeps the most recent non-empty version. Setting "1.2" and then
				// "" leaves FirmVersionLast at "1.2".
				if (IsDifferent(value, ""))
				{
					FirmVersionLast = value;
				}
			}
		}

		public string FirmVersionUpgrade
		{
			get
			{
				return firmVersionUpgrade;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref firmVersionUpgrade, value, GetRaisePropertyChanged(), Module.eq<string>(-108168761));
				// Same test as in the FirmVersion setter; the current FirmVersion is compared
				// against the new upgrade value.
				if (IsDifferent(FirmVersion, "") && Utilities.IsNewerVersion(FirmVersion, FirmVersionUpgrade))
				{
					FirmNewVersionShow = true;
				}
				else
				{
					FirmNewVersionShow = false;
				}
			}
		}

		public bool FirmNewVersionShow
		{
			get
			{
				return firmNewVersionShow;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref firmNewVersionShow, value, GetRaisePropertyChanged(), Module.eo<string>(545812359));
			}
		}

		public string FirmVersionLast
		{
			get
			{
				return firmVersionLast;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref firmVersionLast, value, GetRaisePropertyChanged(), Module.er<string>(-1134430277));
			}
		}

		public string HardVersion
		{
			get
			{
				return hardVersion;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref hardVersion, value, GetRaisePropertyChanged(), Module.eq<string>(-986576630));
			}
		}

		public string BootVersion
		{
			get
			{
				return bootVersion;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref bootVersion, value, GetRaisePropertyChanged(), Module.eq<string>(-1250391362));
			}
		}

		public bool DebugShow
		{
			get
			{
				return debugShow;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref debugShow, value, GetRaisePropertyChanged(), Module.ep<string>(1909900084));
			}
		}

		public bool RTLogSave
		{
			get
			{
				return rtLogSave;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref rtLogSave, value, GetRaisePropertyChanged(), Module.en<string>(-813808380));
			}
		}

		public bool ADCurveMerge
		{
			get
			{
				return adCurveMerge;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref adCurveMerge, value, GetRaisePropertyChanged(), Module.en<string>(1391855000));
			}
		}

		public bool Refresh1S
		{
			get
			{
				return refresh1S;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref refresh1S, value, GetRaisePropertyChanged(), Module.en<string>(1832987676));
			}
		}

		public byte HardId
		{
			get
			{
				return hardId;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref hardId, value, GetRaisePropertyChanged(), Module.eo<string>(1844723660));
			}
		}

		public int PinCnt
		{
			get
			{
				return pinCnt;
			}
			set
			{
				// Zero or negative counts are ignored entirely: no notification and no rebuild.
				if (value <= 0)
				{
					return;
				}
				NotifyPropertyExtensions.SetProperty(this, ref pinCnt, value, GetRaisePropertyChanged(), Module.en<string>(-1086478155));
				int count = value;
				// The list is rebuilt even when the count is unchanged, and the new IOPIN objects
				// have empty type lists, so CanCheck must be applied again afterwards.
				PinList.Clear();
				for (int i = 0; i < count; i++)
				{
					PinList.Add(new publicType.IOPIN());
					// Each pin gets a one-bit mask: pin 0 gets 1, pin 3 gets 8. C# takes uint
					// shift counts modulo 32, so the masks are distinct only for up to 32 pins.
					PinList[i].Index = 1u << i;
					// Display names are 1-based: i = 0 gets the prefix followed by "1".
					PinList[i].Name = JoinStrings(Module.ep<string>(389489123), (i + 1).ToString());
				}
			}
		}

		public ushort[] CanCheck
		{
			get
			{
				return canCheck;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref canCheck, value, GetRaisePropertyChanged(), Module.en<string>(1171288662));
				// Only pins that have both an entry in the array and an existing IOPIN are
				// updated. Extra array entries are ignored, and pins beyond the array keep their
				// previous type lists. A null array throws when its Length is read.
				int count = SmallerOf(value.Length, PinList.Count);
				for (int i = 0; i < count; i++)
				{
					PinList[i].PinTypeList.Clear();
					// Bits 0 to 10 of each word map to pin types 0 to 10, and bits 11 to 15 are
					// unused. For example, 0x0005 enables types 0 and 2 and disables the other
					// nine.
					for (int type = 0; type < 11; type++)
					{
						PinList[i].PinTypeList.Add(new publicType.PinEnableInfoType
						{
							Type = (publicType.PinTypeDef)type,
							Enable = (value[i] & (1 << type)) != 0
						});
					}
				}
			}
		}

		public TrackingObservableCollection<NumberedItem> PWMFreqList
		{
			get
			{
				return pwmFreqList;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref pwmFreqList, value, GetRaisePropertyChanged(), Module.eo<string>(-1511214997));
			}
		}

		public TrackingObservableCollection<NumberedItem> ADCSampList
		{
			get
			{
				return adcSampList;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref adcSampList, value, GetRaisePropertyChanged(), Module.eo<string>(-1845530505));
			}
		}

		public TrackingObservableCollection<NumberedItem> PulseFreqList
		{
			get
			{
				return pulseFreqList;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref pulseFreqList, value, GetRaisePropertyChanged(), Module.eo<string>(-842583981));
			}
		}

		public uint PWM_MAX_FREQ
		{
			get
			{
				return pwmMaxFreq;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref pwmMaxFreq, value, GetRaisePropertyChanged(), Module.er<string>(-1718455440));
				// Each new limit replaces the whole choice list, so any selection bound to the old
				// items must be reselected.
				BuildPwmFreqList();
			}
		}

		public uint ADC_MAX_SAMP
		{
			get
			{
				return adcMaxSamp;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref adcMaxSamp, value, GetRaisePropertyChanged(), Module.en<string>(846515450));
				// Any of the three ADC limits rebuilds the same list, so setting all three
				// rebuilds it three times; only the last result stays.
				BuildAdcSampList();
			}
		}

		public uint ADC_MIN_SAMP
		{
			get
			{
				return adcMinSamp;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref adcMinSamp, value, GetRaisePropertyChanged(), Module.en<string>(1287648126));
				BuildAdcSampList();
			}
		}

		public uint ADC_MAX_SAMPTIMBASE
		{
			get
			{
				return adcMaxSampTimeBase;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref adcMaxSampTimeBase, value, GetRaisePropertyChanged(), Module.er<string>(2109740804));
				BuildAdcSampList();
			}
		}

		public uint PULSE_MAX_FREQ
		{
			get
			{
				return pulseMaxFreq;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref pulseMaxFreq, value, GetRaisePropertyChanged(), Module.er<string>(-1105590514));
				BuildPulseFreqList();
			}
		}

		public uint ADCSamp
		{
			get
			{
				return adcSamp;
			}
			set
			{
				// While polling without IsConnectedFlag, the rate is sent to the device first. If
				// the send does not return RetOK, the setter returns early and the old value stays
				// with no notification. In any other state the value is only stored locally.
				if (UsbDeviceHelper.IsPolling && !UsbDeviceHelper.IsConnectedFlag)
				{
					if (UsbDeviceHelper.SendAdcSamp(value) != ResultFlags.RetOK)
					{
						return;
					}
				}
				NotifyPropertyExtensions.SetProperty(this, ref adcSamp, value, GetRaisePropertyChanged(), Module.ep<string>(436163443));
			}
		}

		public uint PWMFreq
		{
			get
			{
				return pwmFreq;
			}
			set
			{
				// Same send-then-store rule as ADCSamp: a failed SendPwmFreq leaves pwmFreq
				// unchanged.
				if (UsbDeviceHelper.IsPolling && !UsbDeviceHelper.IsConnectedFlag)
				{
					if (UsbDeviceHelper.SendPwmFreq(value) != ResultFlags.RetOK)
					{
						return;
					}
				}
				NotifyPropertyExtensions.SetProperty(this, ref pwmFreq, value, GetRaisePropertyChanged(), Module.en<string>(2109150528));
			}
		}

		public TrackingObservableCollection<publicType.IOPIN> PinList
		{
			get
			{
				return pinList;
			}
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref pinList, value, GetRaisePropertyChanged(), Module.en<string>(513082725));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DeviceSettings()
		{
			// The three choice lists are built from the field defaults. The order does not matter,
			// since each reads only its own limits.
			BuildPwmFreqList();
			BuildPulseFreqList();
			BuildAdcSampList();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildPwmFreqList()
		{
			PWMFreqList.Clear();
			// Walks every divisor num of PWM_MAX_FREQ from 65536 down to 1 and adds PWM_MAX_FREQ /
			// num, so the list comes out in ascending frequency. With 170000, the first divisor
			// found is 42500, giving 4, and num = 1 gives the final 170000. Divisors above 65536
			// are skipped, which caps how low the frequency can go.
			for (uint num = 65536u; num >= 1u; num--)
			{
				if (PWM_MAX_FREQ % num != 0)
				{
					continue;
				}
				uint num2 = PWM_MAX_FREQ / num;
				TrackingObservableCollection<NumberedItem> pWMFreqList = PWMFreqList;
				NumberedItem item = new NumberedItem
				{
					Name = ((num2 >= 1000) ? (num2 / 1000.0).ToString() + Module.eo<string>(-1779670114) : num2.ToString()),
					Number = num2
				};
				pWMFreqList.Add(item);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildPulseFreqList()
		{
			PulseFreqList.Clear();
			// Unlike the PWM list, every divisor down from the limit itself is tried, so the list
			// always starts at 1. With 400000 it runs 1, 2, 4, 5 and so on up to 400000. A limit
			// of 0 skips the loop and leaves the list empty.
			for (uint num = PULSE_MAX_FREQ; num >= 1; num--)
			{
				if (PULSE_MAX_FREQ % num != 0)
				{
					continue;
				}
				uint num2 = PULSE_MAX_FREQ / num;
				TrackingObservableCollection<NumberedItem> pulseFreqList = PulseFreqList;
				NumberedItem item = new NumberedItem
				{
					Name = ((num2 >= 1000) ? (num2 / 1000.0).ToString() + Module.eo<string>(-1779670114) : num2.ToString()),
					Number = num2
				};
				pulseFreqList.Add(item);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildAdcSampList()
		{
			ADCSampList.Clear();
			uint num = ADC_MIN_SAMP;
			// Scans ADC_MIN_SAMP..ADC_MAX_SAMP upward and keeps the rates that divide
			// ADC_MAX_SAMPTIMBASE. With the defaults 50..10000 and 2000000, the list starts 50,
			// 64, 80, and so on. The list is empty if the minimum exceeds the maximum.
			while (num <= ADC_MAX_SAMP)
			{
				// Stops before a modulo by zero when ADC_MIN_SAMP is 0, leaving the list empty. It
				// also ends the loop if num wraps to 0 after passing uint.MaxValue, which
				// otherwise would never fail the while test.
				if (num == 0)
				{
					return;
				}
				if (ADC_MAX_SAMPTIMBASE % num == 0)
				{
					TrackingObservableCollection<NumberedItem> aDCSampList = ADCSampList;
					NumberedItem item = new NumberedItem
					{
						Name = ((num >= 1000) ? (num / 1000.0).ToString() + Module.er<string>(-1805747092) : num.ToString()),
						Number = num
					};
					aDCSampList.Add(item);
				}
				num++;
			}
		}

		/// <summary>
		/// Ordinal string inequality; a null argument compares unequal to "".
		/// </summary>
		internal static bool IsDifferent(string first, string second)
		{
			return first != second;
		}

		internal static string JoinStrings(string first, string second)
		{
			// Plain concatenation; a null part is treated as empty.
			return first + second;
		}

		internal static int SmallerOf(int first, int second)
		{
			return Math.Min(first, second);
		}
	}
}
