namespace TELVEVIO.LC.Device.Interfaces.CIPDef
{
    public interface ICIPDataType : ICIPElement, ICIPCloneable
    {
        /// <summary>
        /// Numbers are kept as text; bad text fails on GetBuffer.
        /// </summary>
        string Value { get; set; }
    }
}
