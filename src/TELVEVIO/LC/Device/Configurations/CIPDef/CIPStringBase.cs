/*
 * Holds the state shared by the CIP string types: the text, the length bounds checked by
 * CIPString.GetBuffer, and the encoding each subclass picks. MinLength and MaxLength are virtual
 * so that CIPStringI can pass new bounds on to its entries. Clone copies the bounds, encoding and
 * text onto the copy made by the base class.
 */
namespace TELVEVIO.LC.Device.Configurations.CIPDef
{
    using System;
    using System.Text;

    using TELVEVIO.LC.Base;
    using TELVEVIO.LC.Device.Interfaces.CIPDef;

    public abstract class CIPStringBase : CIPDataType
    {
        private string value_;

        protected CIPStringBase(ICIPBase parent) : base(parent)
        {
        }
        #region Public properties
        public virtual uint MinLength { get; set; }
        public virtual uint MaxLength { get; set; }
        public Encoding Enc { get; set; }
        #endregion
        #region Public refined methods
        public override string GetValue()
        {
            // A string that was never set reads as empty rather than null.
            if (value_ == null)
            {
                value_ = string.Empty;
            }
            return value_;
        }

        /// <summary>
        /// Set the value of the data type
        /// </summary>
        /// <param name="value">Value to be set</param>
        /// <returns>True if the instance value updated; otherwise false</returns>
        public override bool SetValue(string value)
        {
            // OnValueChanged is called only when the text differs by ordinal comparison; the
            // result is true either way.
            if (!value_.EqualsOrdinal(value))
            {
                value_ = value;
                OnValueChanged(this, EventArgs.Empty);
            }
            return true;
        }
        #endregion

        public override object RealValue
        {
            get
            {
                return this.Value;
            }
        }

        public override Type ValueType
        {
            get 
            {
                return typeof(string);
            }
        }

        public override ICIPBase Clone(ICIPBase parent)
        {
            // The copy must be a CIPStringBase for the fields below to be set, hence the type
            // check.
            CIPStringBase instance = base.Clone(parent) as CIPStringBase;
            if (instance == null)
            {
                throw new LcException(this.ToString(),"The cloned instance is not the right type");
            }
            instance.MinLength = this.MinLength;
            instance.MaxLength = this.MaxLength;
            instance.Enc = this.Enc;
            instance.Value = this.Value;
            return instance;
        }
    }
}
