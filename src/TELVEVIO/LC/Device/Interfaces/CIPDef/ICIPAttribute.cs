namespace TELVEVIO.LC.Device.Interfaces.CIPDef
{
    /// <summary>
    /// An instance attribute of an object, unique by Id there.
    /// </summary>
    public interface ICIPAttribute : ICIPIdentifiable
    {
    }
}
