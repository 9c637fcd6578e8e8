/*
 * Holds one scalar value as a string and converts it to and from bytes through ValueType. Value,
 * RealValue, GetBuffer and SetBuffer all pass through GetValue and SetValue, so a byte write ends
 * as a string write. That write raises ValueChanged only when the text differs. BufferSize is the
 * unmanaged size of ValueType, cached after the first nonzero result.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using TELVEVIO.LC.Base;
using TELVEVIO.LC.Device.Interfaces.CIPDef;

namespace TELVEVIO.LC.Device.Configurations.CIPDef
{
    [Serializable]
    public class CIPDataType : CIPDataTypeBase
    {
        private string value_;
        private int bufferSize_;

        public CIPDataType(ICIPBase parent)
            : base(parent)
        {
        }

        public override string Value
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        public override object RealValue
        {
            get { return ConvertUtil.ToObject(Value, ValueType); }
        }

        public override string GetValue()
        {
            return value_;
        }

        public override bool SetValue(string value)
        {
            // Returns true even when nothing changes; the event fires only for a different string
            // under ordinal comparison.
            if (!value_.EqualsOrdinal(value))
            {
                value_ = value;
                OnValueChanged(this, null);
            }

            return true;
        }

        public override int BufferSize
        {
            get
            {
                // A size of 0 means not yet computed; while ValueType is null it stays 0 and is
                // tried again on the next read. For example, typeof(int) gives 4.
                if (bufferSize_ == 0 && ValueType != null)
                {
                    bufferSize_ = Marshal.SizeOf(ValueType);
                }
                return bufferSize_;
            }
        }

        public override void SetBuffer(byte[] buffer)
        {
            try
            {
                var value = ConvertUtil.ToObject(buffer, ValueType);
                Value = value.ToString();
            }
            catch (Exception ex) { throw new LcException(ToString(), ex.Message); }
        }

        public override byte[] GetBuffer()
        {
            try
            {
                return ConvertUtil.ToBytes(RealValue, BufferSize);
            }
            catch (Exception ex) { throw new LcException(ToString(), ex.Message); }
        }

        protected override CIPDataTypeBase CreateInstance(ICIPBase parent)
        {
            return new CIPDataType(parent);
        }

        public override void Serialize(SerializationInfo info)
        {
            if (info == null)
            {
                return;
            }
            // Each value is stored under its own full name, so many data types can share one
            // SerializationInfo.
            info.AddValue(FullName, Value);
        }

        public override void Deserialize(SerializationInfo info)
        {
            Value = info.GetValue(FullName, typeof (string)) as string;
        }
    }
}
