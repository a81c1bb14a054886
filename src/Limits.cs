/// <summary>
/// Shared constants: ±2147483647.0 is Int32.MaxValue as a double, plus ±10 bounds, 8 bits, and 100
/// and 50 percent.
/// </summary>
public static class Limits
{

    /*    DEFINE    */
    public const double MaxValue = 2147483647.0;
    public const double MinValue = -2147483647.0;
    public const double UpperBound = 10.0;
    public const double LowerBound = -10.0;
    public const int BitCount = 8;
    public const uint MaxPercent = 100;
    public const uint HalfPercent = 50;

}
