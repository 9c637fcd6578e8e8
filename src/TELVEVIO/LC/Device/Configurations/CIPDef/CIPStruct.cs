/*
 * Adds nothing to CIPCompositeDataType except CreateInstance, which returns a new CIPStruct for
 * the given parent.
 */
namespace TELVEVIO.LC.Device.Configurations.CIPDef
{
    using TELVEVIO.LC.Device.Interfaces.CIPDef;

    public class CIPStruct : CIPCompositeDataType
    {
        public CIPStruct(ICIPBase parent) : base(parent)
        {
        }

        protected override CIPDataTypeBase CreateInstance(ICIPBase parent)
        {
            return new CIPStruct(parent);
        }
    }
}
