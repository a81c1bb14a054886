/// <summary>
/// Computes a one-byte checksum over a byte array as a wrapping sum, an XOR of all bytes, or a
/// CRC-8 with caller-chosen settings. Compute picks the method by ChecksumMethod and uses poly,
/// init, xorOut, refIn and refOut only for Crc8; SUM and XOR ignore them. Reflect mirrors the low
/// bits of a value for the CRC's input and output reflection options, and ComputeCrc8 calls it only
/// with the 8-bit width.
/// </summary>
public static class Checksums
{
    public enum CrcWidth
    {
        REF_4BIT = 4,
        REF_5BIT = 5,
        REF_6BIT = 6,
        REF_7BIT = 7,
        REF_8BIT = 8,
        REF_16BIT = 16,
        REF_32BIT = 32
    }

    public enum ChecksumMethod
    {
        SUM = 0,
        XOR = 1,
        Crc8 = 2
    }

    /// <summary>
    /// Adds in byte arithmetic, so the total wraps modulo 256: {0xFF, 0x02} gives 0x01. An empty
    /// array gives 0, and a null one throws on Length.
    /// </summary>
    public static byte ComputeSum(byte[] data)
    {
        byte[] _arr = data;
        byte _count = (byte)0;
        byte _data = 0;

        for (int i = 0;i < _arr.Length;i++)
        {
            _data = _arr[i];
            _count += (byte)_data;
        }

        return _count;
    }

    /// <summary>
    /// {0x0F, 0xFF} gives 0xF0, and an empty array gives 0.
    /// </summary>
    public static byte ComputeXor(byte[] data)
    {
        byte[] _arr = data;
        byte _data;
        byte _count = (byte)0;

        for (int i = 0;i < _arr.Length;i++)
        {
            _data = _arr[i];
            _count ^= _data;
        }

        return _count;
    }

    /// <summary>
    /// Reverses all 32 bits by swapping halves, bytes, nibbles, bit pairs and single bits, then
    /// shifts down the top width bits, which are the mirrored low bits: 0x01 at 8 bits becomes
    /// 0x80000000, then 0x80. A width not listed in the switch gives 0.
    /// </summary>
    private static uint Reflect(uint value, CrcWidth width)
    {
        value = ((value & 0xffff0000) >> 16) | ((value & 0x0000ffff) << 16);
        value = ((value & 0xff00ff00) >> 8) | ((value & 0x00ff00ff) << 8);
        value = ((value & 0xf0f0f0f0) >> 4) | ((value & 0x0f0f0f0f) << 4);
        value = ((value & 0xcccccccc) >> 2) | ((value & 0x33333333) << 2);
        value = ((value & 0xaaaaaaaa) >> 1) | ((value & 0x55555555) << 1);

        switch (width)
        {
            case CrcWidth.REF_4BIT:
                return (uint)((value >> 28) & 0x0f);
            case CrcWidth.REF_5BIT:
                return (uint)((value >> 27) & 0x1f);
            case CrcWidth.REF_6BIT:
                return (uint)((value >> 26) & 0x3f);
            case CrcWidth.REF_7BIT:
                return (uint)((value >> 25) & 0x7f);
            case CrcWidth.REF_8BIT:
                return (uint)((value >> 24) & 0xff);
            case CrcWidth.REF_16BIT:
                return (uint)((value >> 16) & 0xffff);
            case CrcWidth.REF_32BIT:
                return (uint)value;
        }

        return 0;
    }

    private static byte ComputeCrc8(byte[] data, byte poly, byte init, byte xorOut, bool refIn, bool refOut)
    {
        byte _data;
        byte _returnCode = init;
        byte[] _arr = data;

        for (int i = 0,j;i < _arr.Length;i++)
        {
            _data = _arr[i];
            if (refIn)
            {
                _returnCode ^= (byte)Reflect((uint)_data, CrcWidth.REF_8BIT);
            }
            else
            {
                _returnCode ^= _data;
            }

            // Shifts the register left one bit per pass, high bit first, and XORs in the
            // polynomial after the shift whenever the bit shifted out was set.
            for (j = 0;j < 8;j++)
            {
                _returnCode = ((_returnCode & 0x80) != 0) ? (byte)((_returnCode << 1) ^ poly) : (byte)(_returnCode << 1);
            }
        }

        // The register is reflected before the final XOR with xorOut, not after it.
        if (refOut)
        {
            _returnCode = (byte)Reflect((uint)_returnCode, CrcWidth.REF_8BIT);
        }

        return (byte)(_returnCode ^ xorOut);
    }
    
    public static byte Compute(byte[] data, ChecksumMethod method, byte poly = 0, byte init = 0, byte xorOut = 0, bool refIn = false, bool refOut = false)
    {
        switch (method)
        {
            case ChecksumMethod.SUM:
                return Checksums.ComputeSum(data);
            case ChecksumMethod.XOR:
                return Checksums.ComputeXor(data);
            case ChecksumMethod.Crc8:
                return Checksums.ComputeCrc8(data, poly, init, xorOut, refIn, refOut);
        }

        return 0;
    }
}
