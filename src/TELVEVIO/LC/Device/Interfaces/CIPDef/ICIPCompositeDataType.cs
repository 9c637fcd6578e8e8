namespace TELVEVIO.LC.Device.Interfaces.CIPDef
{
    /// <summary>
    /// A data type made of elements indexed from zero.
    /// </summary>
    public interface ICIPCompositeDataType : ICIPDataType
    {
        uint? GetElementIndex(ICIPDataType element);

        uint ElementsCount { get; }

        ICIPDataType GetElement(uint elementIndex);
    }
}
