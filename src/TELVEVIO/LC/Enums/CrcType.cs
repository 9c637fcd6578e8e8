namespace TELVEVIO.LC.Enums
{
    /// <summary>
    /// The checksum CheckCrc computes over each data block.
    /// </summary>
    public enum CrcType
    {
        Crc16,
        Crc32
    }
}
