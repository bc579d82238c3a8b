/// <summary>
/// CRC-32 (IEEE 802.3, the zlib polynomial). Calculate continues from a previous value, so a
/// file can be checked piece by piece: Calculate(Calculate(0, a), b) equals the CRC of a then b.
/// </summary>
public static class CRC32
{
    private static readonly uint[] table = CreateTable();

    private static uint[] CreateTable()
    {
        uint[] result = new uint[256];
        for (uint n = 0; n < 256; n++)
        {
            uint c = n;
            for (int k = 0; k < 8; k++)
            {
                c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            }
            result[n] = c;
        }
        return result;
    }

    public static uint Calculate(uint crc, byte[] data, int offset, int length)
    {
        uint c = crc ^ 0xFFFFFFFFu;
        for (int i = offset, end = offset + length; i < end; i++)
        {
            c = table[(c ^ data[i]) & 0xFF] ^ (c >> 8);
        }
        return c ^ 0xFFFFFFFFu;
    }
}
