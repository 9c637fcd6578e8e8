using System.IO.Hashing;

namespace TELVEVIO.LC.Utilities
{
    public static class Crc32Calculator
    {
        /// <summary>
        /// CRC-32 (IEEE 802.3) of the data.
        /// </summary>
        public static uint Compute(byte[] data)
        {
            return Crc32.HashToUInt32(data);
        }
    }
}
