/// <summary>
/// Asks before VersionNoticeWindow starts the firmware upgrade: OK sets DialogResult to true,
/// Cancel leaves it unset.
/// </summary>
public class ConfirmWindow : MessageWindow
{
    public ConfirmWindow() : base("确认", "设备将重启进入固件升级，是否继续？", true)
    {
    }
}
