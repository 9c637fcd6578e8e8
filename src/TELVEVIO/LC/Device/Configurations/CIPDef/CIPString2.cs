/*
 * A two-byte-length variant of CIPString: text is encoded as UTF-16 little-endian, and the prefix
 * is the character count as a ushort from BitConverter, while GetBuffer, SetBuffer and BufferSize
 * are inherited.
 */
namespace TELVEVIO.LC.Device.Configurations.CIPDef
{
    using System;
    using System.Text;
    using TELVEVIO.LC.Device.Interfaces.CIPDef;

    /// <summary>
    /// Represent a string in CIP object
    /// </summary>
    public class CIPString2 : CIPString
    {
        /// <summary>
        /// Constructor with parent parameter
        /// </summary>
        /// <param name="parent">Parent instance</param>
        public CIPString2(ICIPBase parent) : base(parent) 
        {
            this.Enc = Encoding.Unicode;
        }
        #region Public method overrides

        protected override byte[] BytesOfLength
        {
            get
            {
                ushort length = (ushort)Length;
                return BitConverter.GetBytes(length);
            }
            set
            {
                // The placeholder spaces count two bytes each under UTF-16, so a prefix of 2 makes
                // SetBuffer read 4 text bytes.
                ushort length = BitConverter.ToUInt16(value, 0);
                Value = new String(' ', length);
            }
        }
        #endregion

        protected override CIPDataTypeBase CreateInstance(ICIPBase parent){
            return new CIPString2(parent);
        }
    }
}
