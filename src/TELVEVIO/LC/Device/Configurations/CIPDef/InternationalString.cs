namespace TELVEVIO.LC.Device.Configurations.CIPDef
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using TELVEVIO.LC.Base;

    /// <summary>
    /// CIP International String
    /// </summary>
    internal class InternationalString
    {
        #region const & enum
        /// <summary>
        /// Language code for "eng"
        /// </summary>
        internal static class LanguageCode
        {
            public const string English = "eng";
        }
        /// <summary>
        /// Type of the string used in CIP
        /// </summary>
        internal enum StringStructType : byte
        {
            CIPString = 0xD0,   // one byte length
            CIPString2 = 0xD5,  // two bytes length
        }
        /// <summary>
        /// Supported character set
        /// </summary>
        internal enum CharSet : int
        {
            ISO_10646_UCS_2 = 1000,
            // Only support this charset so far
        }
        /// <summary>
        /// Size of the byte array that to store the language info of a string
        /// </summary>
        public static readonly int LanguageLength = 3;
        #endregion
        #region data members
        /// <summary>
        /// Language of the string
        /// </summary>
        private string language_;
        /// <summary>
        /// CIP type of the string
        /// </summary>
        private StringStructType stringStructType_;
        /// <summary>
        /// Character set used in the string, keep the value for record even we don't support other charsets
        /// </summary>
        private CharSet charSet_;
        /// <summary>
        /// Implement of CIPString base on string structure type
        /// </summary>
        private CIPStringBase innerString_;
        #endregion
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value"></param>
        public InternationalString(string value, uint min, uint max)
        {
            // Defaults: English language, UCS-2 character set, and a two-byte-length inner string.
            language_ = LanguageCode.English;
            this.charSet_ = CharSet.ISO_10646_UCS_2;
            stringStructType_ = StringStructType.CIPString2;
            this.InnerString.MinLength = min;
            this.InnerString.MaxLength = max;
            this.Value = value;
        }
        public InternationalString(string value, uint min, uint max, string lang, CharSet charSet)
            : this(value, min, max)
        {
            language_ = lang;
            this.charSet_ = charSet;
        }
        #endregion
        #region properties and methods
        private CIPStringBase InnerString
        {
            get
            {
                // Created on first use from the struct type. An unrecognised type gives null.
                return innerString_ ?? (innerString_ = CreateStringValue(stringStructType_));
            }
        }
        public string Value
        {
            get
            {
                // A whitespace-only value reads as empty. This also hides the space placeholder
                // written while a buffer is being parsed.
                return (this.InnerString == null) || string.IsNullOrWhiteSpace(this.InnerString.Value) ? string.Empty : this.InnerString.Value;
            }
            set
            {
                if (this.InnerString != null)
                {
                    this.InnerString.Value = value;
                }
            }
        }
        public int BufferSize
        {
            get
            {
                // Language bytes + 1 type byte + 2 charset bytes + inner string. For example,
                // "eng" with "AB" as CIPString2 takes 3 + 1 + 2 + 6 = 12 bytes.
                Encoding enc = new ASCIIEncoding();

                int bufferSize = enc.GetByteCount(language_); //"eng"
                bufferSize++;                           // 1 byte for structure
                bufferSize += 2;                        // 2 bytes for character set
                if (InnerString != null)
                {
                    bufferSize += InnerString.BufferSize;
                }
                return bufferSize;
            }
        }
        public uint MinLength 
        {
            get 
            {
                return (InnerString == null) ? 0 : InnerString.MinLength;
            } 
            set 
            { 
                this.InnerString.MinLength = value; 
            } 
        }
        public uint MaxLength
        {
            get
            {
                return (InnerString == null) ? 0 : InnerString.MaxLength;
            }
            set
            {
                this.InnerString.MaxLength = value;
            }
        }
        #endregion
        #region Private methods
        private static CIPStringBase CreateStringValue(StringStructType type)
        {
            switch (type)
            {
                case InternationalString.StringStructType.CIPString:
                    return new CIPString(null);
                case InternationalString.StringStructType.CIPString2:
                    return new CIPString2(null);
                default:
                    return null;
            }
            
        }
        #endregion
        #region Public methods
        /// <summary>
        /// The layout is the language in ASCII, one struct type byte, a two-byte charset, then the
        /// inner string's buffer.
        /// </summary>
        public byte[] GetBuffer()
        {
            try
            {
                List<byte> sourceData = new List<byte>();

                Encoding enc = new ASCIIEncoding();
                byte[] langData = enc.GetBytes(language_);
                sourceData.AddRange(langData);
                sourceData.Add((byte)stringStructType_);
                sourceData.AddRange(BitConverter.GetBytes((UInt16)charSet_));
                sourceData.AddRange(InnerString.GetBuffer());

                return sourceData.ToArray();
            }
            catch (Exception exception)
            {
                throw new LcException(this.ToString(), "GetBuffer exception", exception);
            }
        }
        public void SetBuffer(byte[] buffer)
        {
            try
            {
                int index = 0;
                Encoding enc = new ASCIIEncoding();
                // On read, the language is always exactly LanguageLength bytes.
                this.language_ = enc.GetString(buffer, index, LanguageLength);
                index += LanguageLength;
                this.stringStructType_ = (StringStructType)buffer[index];
                index++;
				// The charset is read in BitConverter's machine byte order, the same order
				// GetBuffer writes it in.
				this.charSet_ = (CharSet)BitConverter.ToUInt16(buffer, index);
                index += 2;
                int buf_length = buffer.Length - index;
                byte[] data_array = new byte[buf_length];
                Buffer.BlockCopy(buffer, index, data_array, 0, buf_length);
                // The inner string is rebuilt from the type byte just read and keeps the length
                // bounds. For an unrecognised type it stays null and the rest of the buffer is
                // skipped.
                uint minLength = MinLength;
                uint maxLength = MaxLength;
                innerString_ = CreateStringValue(stringStructType_);
                if (innerString_ != null)
                {
                    innerString_.MinLength = minLength;
                    innerString_.MaxLength = maxLength;
                    innerString_.SetBuffer(data_array);
                }
            }
            catch (Exception exception)
            {
                throw new LcException(this.ToString(), "SetBuffer exception", exception);
            }
        }
        #endregion
    }
}
