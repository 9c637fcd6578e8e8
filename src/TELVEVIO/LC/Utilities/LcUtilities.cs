namespace TELVEVIO.LC.Utilities
{
    /// <summary>
    /// Packing of the firmware's 6-bit characters; bit n of a buffer is bit n % 8 of byte n / 8.
    /// </summary>
    public static class LcUtilities
    {
        /// <summary>
        /// Bytes that hold the packed catalog number.
        /// </summary>
        public const int FirmwareCompressByteSize = 24;

        public const int FwCharBitCount = 6;

        /// <summary>
        /// Bytes needed for the string at 6 bits a character, rounded up.
        /// </summary>
        public static int GetFwBytesNum(this string str)
        {
            return (str.Length * FwCharBitCount + 7) / 8;
        }

        /// <summary>
        /// Bit position of the character that follows the one at bitPos.
        /// </summary>
        public static int SetBitStartPos(this int bitPos)
        {
            return bitPos + FwCharBitCount;
        }

        public static void SetBitsValueToBytes(int value, byte[] buf, int fromBitPos, int bitCount)
        {
            for (var i = 0; i < bitCount; i++)
            {
                var pos = fromBitPos + i;
                var mask = (byte)(1 << (pos % 8));
                if (((value >> i) & 1) != 0)
                {
                    buf[pos / 8] |= mask;
                }
                else
                {
                    buf[pos / 8] &= (byte)~mask;
                }
            }
        }

        public static int GetBitsValueFromBytes(this byte[] buf, int fromBitPos, int bitCount)
        {
            var value = 0;
            for (var i = 0; i < bitCount; i++)
            {
                var pos = fromBitPos + i;
                value |= ((buf[pos / 8] >> (pos % 8)) & 1) << i;
            }
            return value;
        }
    }
}
