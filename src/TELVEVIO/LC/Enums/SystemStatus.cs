namespace TELVEVIO.LC.Enums
{
    /// <summary>
    /// Error when SystemStatus or ErrorInformation is non-zero.
    /// </summary>
    public enum SystemStatus
    {
        Normal,
        Error
    }
}
