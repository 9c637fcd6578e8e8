/*
 * An element of a CIPFile: an identifiable element that also satisfies ICIPField.
 */
using TELVEVIO.LC.Base;
using TELVEVIO.LC.Device.Interfaces.CIPDef;

namespace TELVEVIO.LC.Device.Configurations.CIPDef
{
    public class CIPField : CIPIdentifiableElement, ICIPField
    {
        public CIPField(IConfigObject parent)
            : base(parent)
        {
        }
    }
}
