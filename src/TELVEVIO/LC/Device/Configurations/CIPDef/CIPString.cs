/*
 * Turns a string into a CIP buffer made of a length prefix followed by the encoded text, and back
 * again. GetBuffer, SetBuffer and BufferSize all take the prefix from BytesOfLength and the byte
 * count from Enc. A subclass that overrides the prefix and sets another encoding, as CIPString2
 * does, therefore gets a matching layout from the same three methods.
 */
namespace TELVEVIO.LC.Device.Configurations.CIPDef
{
    using System;
    using System.Text;
    using TELVEVIO.LC.Base;
    using TELVEVIO.LC.Device.Interfaces.CIPDef;

    /// <summary>
    /// Represent a string in CIP object
    /// </summary>
    public class CIPString : CIPStringBase
    {
        /// <summary>
        /// Constructor with parent parameter
        /// </summary>
        /// <param name="parent">Parent instance</param>
        public CIPString(ICIPBase parent) : base(parent) 
        {
            this.Enc = Encoding.ASCII;
        }
        #region Public method overrides

        protected virtual byte[] BytesOfLength 
        {
            get 
            {
                // The prefix is the character count in a single byte; under ASCII that count
                // equals the number of bytes that follow, so "abc" gives {3, 'a', 'b', 'c'}.
                return new byte[] { (byte)Length };
            }
            set 
            {
                byte length = value[0];
                // Only the first byte is read. The value becomes that many spaces so that
                // GetValueByteCount and BytesOfLength report the sizes to read before the real
                // text is known.
                Value = new string(' ', length);
            }
        }

        protected virtual int Length 
        {
            get {
                return Value.Length;
            }
        }

        /// <summary>
        /// Get the buffer of the data type
        /// </summary>
        /// <returns>Buffer corresponded to the instance</returns>
        public override byte[] GetBuffer()
        {
            // Validate data
            if (this.Length > MaxLength || this.Length < MinLength)
            {
                // The check counts characters, not bytes; with both bounds left at zero, only an
                // empty value passes.
                string errorInformation = String.Format("Buffer size of string is {0} not in range ({1}, {2}).", Length, MinLength, MaxLength);
                throw new LcException(ToString(), errorInformation);
            }

            try
            {
                int valueByteCount = GetValueByteCount();
                valueByteCount += BytesOfLength.Length;

                byte[] valueBytes = Enc.GetBytes(Value);
                byte[] value = new byte[valueByteCount];
                Buffer.BlockCopy(BytesOfLength, 0, value, 0, BytesOfLength.Length);
                Buffer.BlockCopy(valueBytes, 0, value, BytesOfLength.Length, valueBytes.Length);

                return value;
            }
            catch (Exception excp)
            {
                 string errorInformation = String.Format("Data type({0}): get buffer from string exception.", FullName);
                 throw new LcException(ToString(), errorInformation, excp);
            }
        }

        /// <summary>
        /// Set buffer
        /// </summary>
        /// <param name="buf">Buffer contents</param>
        public override void SetBuffer(byte[] buf)
        {
            try
            {
                BytesOfLength = buf;
                int byteCount = GetValueByteCount();
                byte[] tempBuffer = new byte[byteCount];
                Buffer.BlockCopy(buf, BytesOfLength.Length, tempBuffer, 0, byteCount);
                // Trailing NUL characters are dropped, so the value, and BufferSize afterward, can
                // be shorter than the count given in the prefix.
                Value = Enc.GetString(tempBuffer).TrimEnd(new char[] { '\0' });
                
            }
            catch (Exception excp)
            {
                string errorInformation = String.Format("Data type({0}): convert buffer to string exception.", FullName);
                throw new LcException(ToString(), errorInformation, excp);
            }
        }

        /// <summary>
        /// Buffer size of the object
        /// </summary>
        public override int BufferSize
        {
            get 
            {
                // Matches the length of GetBuffer's result; InternationalString.BufferSize adds
                // this to its own header size.
                return BytesOfLength.Length + GetValueByteCount(); 
            }
        }

        private int GetValueByteCount() 
        {
            return Enc.GetByteCount(Value);
        }
        #endregion

        protected override CIPDataTypeBase CreateInstance(ICIPBase parent){
            return new CIPString(parent);
        }
    }
}
