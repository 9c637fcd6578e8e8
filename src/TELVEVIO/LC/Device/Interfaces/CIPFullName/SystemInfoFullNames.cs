namespace TELVEVIO.LC.Device.Interfaces.CIPFullName
{
    /// <summary>
    /// Full names in the system information file (CIP File object, class 0x37, instance 1).
    /// </summary>
    public static class SystemInfoFullNames
    {
        /// <summary>
        /// One USINT entry per packed byte of the catalog number; {0} is the entry index.
        /// </summary>
        public const string CatalogNumber = "00370001/CatalogNumber/ARRAY/{0}USINT";
    }
}
