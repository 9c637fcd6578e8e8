/*
 * A data type that adds a fixed Start and End pair to CIPDataType's string value; both are set
 * once in the constructor, and CreateInstance hands them on to each new instance.
 */
using TELVEVIO.LC.Device.Interfaces.CIPDef;

namespace TELVEVIO.LC.Device.Configurations.CIPDef
{
    public class CIPBitsSection : CIPDataType
    {
        public CIPBitsSection(ICIPBase parent, int start, int end)
            : base(parent)
        {
            Start = start;
            End = end;
        }

        public int Start { get; private set; }

        public int End { get; private set; }

        protected override CIPDataTypeBase CreateInstance(ICIPBase parent)
        {
            return new CIPBitsSection(parent, Start, End);
        }
    }
}
