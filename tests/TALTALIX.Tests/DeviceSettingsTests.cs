/*
 * Sets DeviceSettings values directly and checks what follows: a board limit rebuilds its option
 * list, PinCnt builds the pins, CanCheck enables pin modes from bit masks, the two firmware
 * strings decide the upgrade notice, and RegistrySettingsStore writes values to the current user's
 * registry and reads them back. Each test starts from a fresh DeviceSettings, since xUnit makes a
 * new instance of the class for each test.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using TALTALIX;
using Xunit;

/// <summary>
/// DeviceSettings as the main window keeps it: the option lists built from the board's limits, the
/// pins built from its pin count and mode masks, the firmware notice, and the settings kept in the
/// registry (Mono keeps a registry of its own).
/// </summary>
public class DeviceSettingsTests
{
    private readonly DeviceSettings settings = new DeviceSettings();

    [Fact]
    public void PwmFrequenciesAreTheWholeDivisionsOfTheMaximumBy65536OrLess()
    {
        settings.PWM_MAX_FREQ = 1000;
        // Every divisor of 1000 appears in ascending order, and Name is the number as text, so
        // index 14 is 500.
        Assert.Equal(new uint[] { 1, 2, 4, 5, 8, 10, 20, 25, 40, 50, 100, 125, 200, 250, 500, 1000 }, settings.PWMFreqList.Select(x => x.Number));
        Assert.Equal("500", settings.PWMFreqList[14].Name);

        // 200000 / 100000 and 200000 / 200000 need divisors above 65536.
        settings.PWM_MAX_FREQ = 200000;
        // 3 does not divide 200000, and 200000 / 4 = 50000 is within 65536, so 4 is the first rate
        // left.
        Assert.Equal(4u, settings.PWMFreqList[0].Number);
    }

    [Fact]
    public void PulseFrequenciesAreEveryWholeDivisionOfTheMaximum()
    {
        settings.PULSE_MAX_FREQ = 12;
        Assert.Equal(new uint[] { 1, 2, 3, 4, 6, 12 }, settings.PulseFreqList.Select(x => x.Number));

        settings.PULSE_MAX_FREQ = 0;
        // A maximum of 0 gives an empty list.
        Assert.Empty(settings.PulseFreqList);
    }

    [Fact]
    public void AdcRatesAreTheRatesBetweenTheLimitsThatDivideTheTimeBase()
    {
        settings.ADC_MAX_SAMP = 100;
        settings.ADC_MIN_SAMP = 50;
        settings.ADC_MAX_SAMPTIMBASE = 2000000;
        // Of the rates from 50 to 100, only those that divide 2000000 stay: 2000000 / 64 = 31250
        // and 2000000 / 80 = 25000, while 60 or 90 leave a remainder.
        Assert.Equal(new uint[] { 50, 64, 80, 100 }, settings.ADCSampList.Select(x => x.Number));

        settings.ADC_MIN_SAMP = 0;
        Assert.Empty(settings.ADCSampList);
    }

    [Fact]
    public void PinCountBuildsMaskedPinsAndCanCheckEnablesTheirModes()
    {
        settings.PinCnt = 3;
        // Index is a one-bit mask per pin, so pins 0 to 2 give 1, 2 and 4.
        Assert.Equal(new uint[] { 1, 2, 4 }, settings.PinList.Select(p => p.Index));
        Assert.Equal(3, settings.PinList.Select(p => p.Name).Distinct().Count());

        settings.PinCnt = 0;
        // A count of 0 leaves the three existing pins in place.
        Assert.Equal(3, settings.PinList.Count);

        // A pin put in place of another passes on its changes; the one it replaced no longer does.
        List<object> changed = new List<object>();
        settings.PinList.ItemPropertyChanged += (sender, e) => changed.Add(sender);
        publicType.IOPIN old = settings.PinList[0];
        publicType.IOPIN pin = new publicType.IOPIN();
        settings.PinList[0] = pin;
        old.Name = "old";
        pin.Name = "new";
        Assert.Equal(new object[] { pin }, changed);
        settings.PinList[0] = old;

        // Two words for three pins: the third keeps its (empty) list.
        settings.CanCheck = new ushort[] { 0x0005, 0x07FF };
        // The word 0x0005 sets bits 0 and 2, so the first pin enables modes 0 and 2 of its eleven;
        // 0x07FF sets all eleven bits for the second pin.
        Assert.Equal(new[] { true, false, true, false, false, false, false, false, false, false, false }, settings.PinList[0].PinTypeList.Select(t => t.Enable));
        Assert.Equal(Enumerable.Range(0, 11), settings.PinList[1].PinTypeList.Select(t => (int)t.Type));
        Assert.All(settings.PinList[1].PinTypeList, t => Assert.True(t.Enable));
        Assert.Empty(settings.PinList[2].PinTypeList);
    }

    [Fact]
    public void FirmwareNoticeShowsOnlyForANewerUpgradeOfAKnownVersion()
    {
        settings.FirmVersionUpgrade = "1.3";
        // With no current version known, the notice stays hidden.
        Assert.False(settings.FirmNewVersionShow);

        settings.FirmVersion = "V1.2";
        // A leading V is ignored, and 1.2 is older than 1.3.
        Assert.True(settings.FirmNewVersionShow);

        settings.FirmVersion = "1.10";
        // Parts compare as numbers, so 1.10 is newer than 1.3.
        Assert.False(settings.FirmNewVersionShow);

        settings.FirmVersionUpgrade = "1.10.1";
        // The extra part makes 1.10.1 newer than 1.10, while an equal or empty upgrade hides the
        // notice.
        Assert.True(settings.FirmNewVersionShow);

        settings.FirmVersionUpgrade = "1.10";
        Assert.False(settings.FirmNewVersionShow);

        settings.FirmVersionUpgrade = "";
        Assert.False(settings.FirmNewVersionShow);
    }

    [Fact]
    public void SavedSettingsLoadBackAndEachLoadCountsAStart()
    {
        settings.MPPath = "C:\\mp";
        settings.FirmVersionNotNotice = "2.0";
        settings.WinWidth = 900;
        settings.IsMaxState = true;
        settings.UT = 4;
        settings.Refresh1S = true;
        RegistrySettingsStore.SaveSettings(settings);

        DeviceSettings loaded = new DeviceSettings();
        RegistrySettingsStore.LoadSettings(loaded);
        Assert.Equal("C:\\mp", loaded.MPPath);
        Assert.Equal("2.0", loaded.FirmVersionNotNotice);
        Assert.Equal(900, loaded.WinWidth);
        Assert.True(loaded.IsMaxState);
        Assert.True(loaded.Refresh1S);
        // UT comes back one higher than it was saved, because each load counts a start.
        Assert.Equal(5, loaded.UT);

        using (RegistryKey key = Registry.CurrentUser.CreateSubKey("SOFTWARE"))
        {
            // CreateSubKey opens the key if it exists; a negative count written there straight
            // loads back as 1.
            key.SetValue("UT", -3);
        }
        RegistrySettingsStore.LoadSettings(loaded);
        Assert.Equal(1, loaded.UT);
    }
}
