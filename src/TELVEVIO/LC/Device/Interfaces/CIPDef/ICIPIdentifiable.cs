namespace TELVEVIO.LC.Device.Interfaces.CIPDef
{
    public interface ICIPIdentifiable : ICIPElement
    {
        /// <summary>
        /// Adding a second part with one Id throws LcException.
        /// </summary>
        int Id { get; }
    }
}
