namespace TELVEVIO.LC.Device.Interfaces
{
    /// <summary>
    /// Key prefixes of configuration objects: the CIP class code in four hex digits.
    /// </summary>
    public static class ConfigObjectKeys
    {
        public const string IdentityObj = "0001";
    }
}
