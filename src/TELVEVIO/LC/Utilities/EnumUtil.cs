using TELVEVIO.LC.Enums;

namespace TELVEVIO.LC.Utilities
{
    public static class EnumUtil<T> where T : struct
    {
        /// <summary>
        /// Error when the status is nonzero or there is error information; otherwise Normal.
        /// </summary>
        public static SystemStatus GetSystemStatusEnum(int systemStatus, bool hasErrorInformation)
        {
            return (0 != systemStatus || hasErrorInformation) ? SystemStatus.Error : SystemStatus.Normal;
        }
    }
}
