namespace TELVEVIO.LC.Device.Interfaces
{
    /// <summary>
    /// Declares no members; the shown callers use DeviceConfiguration itself.
    /// </summary>
    public interface IDeviceConfiguration
    {
    }
}
