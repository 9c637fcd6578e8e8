/*
 * Elements with an integer Id whose value and bytes live in an attached DataType. FullName joins
 * the parent config object's Key and the element's Name, so the parent must be an IConfigObject,
 * which CIPAttribute's constructor requires. Setting DataType moves the ValueChanged subscription
 * from the old type to the new one. Value, buffer, size and serialization calls are forwarded to
 * the data type. Compare adds Id and DataType equality to the base type and FullName check.
 */
using System;
using System.Runtime.Serialization;

using TELVEVIO.LC.Base;
using TELVEVIO.LC.Device.Interfaces.CIPDef;

namespace TELVEVIO.LC.Device.Configurations.CIPDef
{
    [Serializable]
    public abstract class CIPIdentifiableElement : CIPElement, ICIPIdentifiable
    {
        public int Id { get; set; }
        private ICIPDataType dataType_;

        public override string FullName
        {
            get
            {
                var configObj = Parent as IConfigObject;
                if (null == configObj)
                {
                    throw new LcException(ToString(), String.Format("The parent of element {0} is not the type IConfigObject", Name));
                }
                // Example: Key "Obj1" and Name "Speed" give "Obj1/Speed".
                return configObj.Key + FullNameSeparator + Name;
            }
        }

        public override ICIPDataType DataType
        {
            get { return dataType_; }

            set
            {
                var oldValue = dataType_;
                // Assigning the same instance again changes nothing, so no second handler is
                // attached.
                if (oldValue != value)
                {
                    if (null != oldValue)
                    {
                        oldValue.ValueChanged -= OnValueChanged;
                    }
                    dataType_ = value;
                    if (null != dataType_)
                    {
                        // Removing first ensures only one subscription, even if the type was
                        // already wired to this element.
                        dataType_.ValueChanged -= OnValueChanged;
                        dataType_.ValueChanged += OnValueChanged;
                    }
                }
            }
        }

        public override int BufferSize
        {
            get
            {
                // The size comes from the data type alone; without one it can't be known, so this
                // throws.
                if (null == DataType)
                {
                    throw new LcException(ToString(), String.Format("The DataType property is null for CIPField {0}", Name));
                }
                return DataType.BufferSize;
            }
        }

        public override bool SetValue(string value)
        {
            // Only a scalar data type takes a single string; a composite type needs access per
            // element, so the call returns false and changes nothing.
            if (null != DataType && !(DataType is ICIPCompositeDataType))
            {
                DataType.Value = value;
                return true;
            }
            return false;
        }

        public override string GetValue()
        {
            // Returns null when the data type is missing or composite.
            if (null != DataType && !(DataType is ICIPCompositeDataType))
            {
                return DataType.Value;
            }

            return null;
        }

        public override void SetBuffer(byte[] buffer)
        {
            if (null == DataType)
            {
                throw new LcException(ToString(), String.Format("Data type of element {0} is null.", Name));
            }
            DataType.SetBuffer(buffer);
        }

        public override byte[] GetBuffer()
        {
            if (null == DataType)
            {
                throw new LcException(ToString(), String.Format("Data type of element {0} is null.", Name));
            }
            return DataType.GetBuffer();
        }


        protected CIPIdentifiableElement(ICIPBase parent)
            : base(parent)
        {
        }

        public override void Serialize(SerializationInfo info)
        {
            // All serialized data comes from the data type; the element writes nothing of its own.
            DataType.Serialize(info);
        }

        public override void Deserialize(SerializationInfo info)
        {
            DataType.Deserialize(info);

        }

        public override bool Compare(ICIPBase obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (!base.Compare(obj))
            {
                return false;
            }

            var element = obj as CIPIdentifiableElement;
            // Beyond type and FullName, equality needs the same Id and a DataType that compares
            // equal.
            return null != element && (Id == element.Id && DataType.Compare(element.DataType));
        }
    }

    /// <summary>
    /// Attribute element; its constructor takes an IConfigObject so FullName can use the parent's
    /// Key.
    /// </summary>
    public class CIPAttribute : CIPIdentifiableElement, ICIPAttribute
    {
        public CIPAttribute(IConfigObject parent)
            : base(parent)
        {
        }
    }
}
