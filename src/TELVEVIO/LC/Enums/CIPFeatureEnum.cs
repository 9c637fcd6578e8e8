namespace TELVEVIO.LC.Enums
{
    /// <summary>
    /// Feature codes of a configuration object; the device's feature list defines the members.
    /// </summary>
    public enum CIPFeatureEnum
    {
    }
}
