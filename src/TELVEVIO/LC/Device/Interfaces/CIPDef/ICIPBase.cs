using System.Runtime.Serialization;

namespace TELVEVIO.LC.Device.Interfaces.CIPDef
{
    /// <summary>
    /// Shared by config objects and their data types and elements.
    /// </summary>
    public interface ICIPBase
    {
        bool Compare(ICIPBase obj);

        void CopyTo(ICIPBase dest);

        void Serialize(SerializationInfo info);

        void Deserialize(SerializationInfo info);
    }
}
