namespace TELVEVIO.LC.Device.Interfaces.CIPFullName
{
    /// <summary>
    /// Full names in the controller's own object (class 0x64, instance 1).
    /// </summary>
    public static class LcObjectFullNames
    {
        public const string SystemStatus = "00640001/SystemStatus/UINT";

        public const string ErrorInformation = "00640001/ErrorInformation/UINT";
    }
}
