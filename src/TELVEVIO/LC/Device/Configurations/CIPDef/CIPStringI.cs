namespace TELVEVIO.LC.Device.Configurations.CIPDef
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using TELVEVIO.LC.Base;
    using TELVEVIO.LC.Device.Interfaces.CIPDef;

    /// <summary>
    /// A list of international strings. On the wire it is one count byte followed by each entry's
    /// buffer. Value reads and writes only the first entry.
    /// </summary>
    public class CIPStringI : CIPStringBase
    {
        #region Constructor
        public CIPStringI(ICIPBase parent) : this(parent, string.Empty)
        {

        }
        public CIPStringI(ICIPBase parent,string value) : base(parent)
        {
            // There is always one entry at first, so GetValue and SetValue have a first string to
            // work on.
            InternationalStrings.Add(new InternationalString(value, 0, 0));
        }
        #endregion
        #region Private members
        /// <summary>
        /// Number of strings. The number is different by encoding suppported prefix
        /// </summary>
        private byte Number
        {
            get 
            {
                int number = InternationalStrings.Count;
                // The count has to fit the single count byte at the front of the buffer, so it may
                // be at most 255.
                if (number > byte.MaxValue || number < 0)
                {
                    string errorInformation = string.Format("{0} is out of range of byte", number);
                    throw new LcException(this.ToString(), errorInformation);
                }
                return (byte)number;
            }
        }
        /// <summary>
        /// Data member of Internitional Strings, do not use it directly
        /// </summary>
        private List<InternationalString> internationalStrings_;
        private List<InternationalString> InternationalStrings
        {
            get
            {
                if (internationalStrings_ == null)
                {
                    internationalStrings_ = new List<InternationalString>();
                }
                return internationalStrings_;
            }
        }
        /// <summary>
        /// Min length enforced by the device
        /// </summary>
        private uint minLength_;
        public override uint MinLength
        {
            get
            {
                return minLength_;
            }
            set
            {
                // A new bound is pushed to every entry, so each entry validates against the same
                // limits.
                if (minLength_ != value)
                {
                    minLength_ = value;
                    foreach (InternationalString item in InternationalStrings)
                    {
                        item.MinLength = value;
                    }
                }
            }
        }
        /// <summary>
        /// Max length enforced by the device
        /// </summary>
        private uint maxLength_;
        public override uint MaxLength
        {
            get
            {
                return maxLength_;
            }
            set
            {
                if (maxLength_ != value)
                {
                    maxLength_ = value;
                    foreach (InternationalString item in InternationalStrings)
                    {
                        item.MaxLength = value;
                    }
                }
            }
        }
        #endregion
        #region Public method overrides
        protected override CIPDataTypeBase CreateInstance(ICIPBase parent){
            return new CIPStringI(parent);
        }
        /// <summary>
        /// Get the buffer of the data type
        /// </summary>
        /// <returns>Buffer corresponded to the instance</returns>
        public override byte[] GetBuffer()
        {
            try
            {
                List<byte> buffer = new List<byte> { Number };
                foreach (InternationalString item in InternationalStrings)
                {
                    buffer.AddRange(item.GetBuffer());
                }
                return buffer.ToArray();
            }
            catch (Exception exception)
            {
                string errorInformation = string.Format("Get buffer failed for {0}", FullName);
                throw new LcException(ToString(), errorInformation, exception);
            }
        }

        /// <summary>
        /// Convert the buffer to string
        /// </summary>
        /// <param name="buf"></param>
        public override void SetBuffer(byte[] buf)
        {
            if (buf == null)
            {
                throw new ArgumentNullException("buf");
            }

            int number;
            try
            {
                // Entries are parsed into a new list that replaces the old one only once all are
                // read, so a failed parse keeps the previous entries.
                var internationalStrings = new List<InternationalString>();
                number = buf[0];
                int index = 1;
                for (int i = 0; i < number; i++)
                {
                    // Each entry receives all remaining bytes. Its BufferSize after parsing tells
                    // how far to advance to the next entry.
                    byte[] tempBuffer = new byte[buf.Length - index];
                    Buffer.BlockCopy(buf, index, tempBuffer, 0, buf.Length - index);
                    InternationalString internationalString = new InternationalString("", MinLength, MaxLength);
                    internationalString.SetBuffer(tempBuffer);
                    index += internationalString.BufferSize;
                    // SetBuffer keeps the bounds given to the constructor; they are applied again
                    // all the same.
                    internationalString.MaxLength = MaxLength;
                    internationalString.MinLength = MinLength;
                    internationalStrings.Add(internationalString);
                }
                internationalStrings_ = internationalStrings;
            }
            catch (Exception exception)
            {
                string errorInformation = string.Format("Data type({0}): Failed to convert buffer to string.", FullName);
                throw new LcException(ToString(), errorInformation, exception);
            }

            if (number != InternationalStrings.Count)
            {
                string errorInformation = string.Format("Invalid buffer, number mismatch (expect {0}, actual {1}).", number, InternationalStrings.Count);
                throw new LcException(ToString(), errorInformation);
            }
        }

        /// <summary>
        /// Buffer size of the object
        /// </summary>
        public override int BufferSize
        {
            get
            {
                // One count byte plus the size of every entry.
                return 1 + InternationalStrings.Sum(internationalString => internationalString.BufferSize);
            }
        }

        /// <summary>
        /// Return the value of current element
        /// </summary>
        /// <returns>The value of current element</returns>
        public override string GetValue()
        {
            if (InternationalStrings.Count > 0)
            {
                return InternationalStrings[0].Value;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Set the value of the data type
        /// </summary>
        /// <param name="value">Value to be set</param>
        /// <returns>True if the instance value updated; otherwise false</returns>
        public override bool SetValue(string value)
        {
            // With no entries the new value is discarded, yet the method still returns true.
            if (InternationalStrings.Count > 0)
            {
                InternationalString internationalString = InternationalStrings[0];
                if (internationalString == null)
                {
                    throw new LcException(this.ToString(), "The first international string is null");
                }
                if (!internationalString.Value.EqualsOrdinal(value))
                {
                    internationalString.Value = value;
                    OnValueChanged(this, EventArgs.Empty);
                }
            }
            return true;
        }
        #endregion
    }
}
