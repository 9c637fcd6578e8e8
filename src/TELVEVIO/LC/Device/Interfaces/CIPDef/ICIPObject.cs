namespace TELVEVIO.LC.Device.Interfaces.CIPDef
{
    public interface ICIPObject : IConfigObject
    {
        /// <summary>
        /// By Id, e.g. 15 is AssignedName in the Identity object.
        /// </summary>
        ICIPAttribute GetInstanceAttribute(int id);
    }
}
