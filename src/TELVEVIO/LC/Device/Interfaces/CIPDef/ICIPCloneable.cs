namespace TELVEVIO.LC.Device.Interfaces.CIPDef
{
    public interface ICIPCloneable
    {
        /// <summary>
        /// The clone's FullName follows the parent passed here.
        /// </summary>
        ICIPBase Clone(ICIPBase parent);
    }
}
