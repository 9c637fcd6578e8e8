namespace TELVEVIO.LC.Device.Interfaces.CIPDef
{
    /// <summary>
    /// A field of a file; the packet orders fields by Id.
    /// </summary>
    public interface ICIPField : ICIPIdentifiable
    {
    }
}
