/*
 * An array whose element count is set at run time, either directly, from a saved count or from the
 * length of a byte buffer. Each time the count is set, every element is rebuilt by cloning
 * ElementDataTypeTemplate. The root ConfigObject's name map is updated to match: the array's old
 * entries go, and each new non-composite element is registered by full name.
 * ElementDataTypeTemplate must be set before any count is set.
 */
using System;
using System.Linq;
using TELVEVIO.LC.Base;
using TELVEVIO.LC.Device.Interfaces;
using TELVEVIO.LC.Device.Interfaces.CIPDef;
using System.Runtime.Serialization;

namespace TELVEVIO.LC.Device.Configurations.CIPDef
{
    [Serializable]
    public class CIPDynamicArray : CIPArray
    {
        public CIPDynamicArray(ICIPBase parent)
            : base(parent)
        {
        }

        public ICIPDataType ElementDataTypeTemplate { get; set; }

        public void SetCount(uint count)
        {
            ItemsList.Clear();  // Before Set the count, first remove all element from list.
            RemoveFromConfigObjectDataMap(this);  // the map must be removed data type.
            // Removal must come before adding because AddToCIPDataTypeMap throws on a full name
            // already present; a count of 0 leaves the array empty.
            for (uint i = 0; i < count; i++)
            {
                var element = ElementDataTypeTemplate.Clone(this);
                AddElement(i, element as ICIPDataType);
                AddToConfigObjectDataMap(element as ICIPDataType);
            }
        }

        private void RemoveFromConfigObjectDataMap(ICIPDataType dataType)
        {
            ConfigObject root = Helper.GetRootParent(dataType);
            if (root != null)
            {
                root.RemoveFromCIPDataTypeMap(dataType);
            }
        }

        /// <summary>
        /// Recurses through composite elements and registers only the non-composite ones; when the
        /// element has no root ConfigObject above it, nothing is registered.
        /// </summary>
        private void AddToConfigObjectDataMap(ICIPDataType dataType)
        {
            var compositeDataType = dataType as ICIPCompositeDataType;
            if (compositeDataType != null)
            {
                for (uint i = 0; i < compositeDataType.ElementsCount; i++)
                { 
                    AddToConfigObjectDataMap(compositeDataType.GetElement(i));
                }
                return;
            }

            ConfigObject root = Helper.GetRootParent(dataType);
            if (root != null)
            {
                root.AddToCIPDataTypeMap(dataType);
            }
        }

        public override ICIPBase Clone(ICIPBase parent)
        {
            var ret = base.Clone(parent) as CIPDynamicArray;
            if (ret == null)
            {
                throw new LcException(ToString(), "The cloned instance is not the right type");
            }
            if (ElementDataTypeTemplate == null)
            {
                throw new LcException(ToString(), "ElementDataTypeTemplate is null");
            }
            // The template is cloned too, with the new array as its parent, so the copy does not
            // share a template with this array.
            ret.ElementDataTypeTemplate = ElementDataTypeTemplate.Clone(ret) as ICIPDataType;
            return ret;
        }

        protected override CIPDataTypeBase CreateInstance(ICIPBase parent)
        {
            return new CIPDynamicArray(parent);
        }

        public override void Serialize(SerializationInfo info)
        {
            if (info == null)
            {
                return;
            }
            info.AddValue(CountSerializationName, ElementsCount);
            base.Serialize(info);
        }

        public override void Deserialize(SerializationInfo info)
        {
            if (info == null)
            {
                return;
            }
            // The count is read and applied before base.Deserialize so the elements exist by the
            // time their own values are read.
            var count = info.GetUInt32(CountSerializationName);
            SetCount(count);
            base.Deserialize(info);
        }

        private string CountSerializationName
        {
            get
            {
                return FullName + "_Count";
            }
        }

        public override void SetBuffer(byte[] buffer)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (ElementDataTypeTemplate == null)
            {
                throw new LcException(ToString(), "ElementDataTypeTemplate is null");
            }
            // The element count comes from the buffer length: 12 bytes with a 4-byte element gives
            // 3 elements, while 10 bytes leaves a remainder of 2 and throws.
            int remainder = buffer.Length%ElementDataTypeTemplate.BufferSize;
            if (remainder != 0)
            {
                var msg = string.Format("The buffer length from Firmware is not correct. Buffer length:{0}, Element size:{1}",
                    buffer.Length, ElementDataTypeTemplate.BufferSize);
                throw new LcException(ToString(), msg);
            }
            var count = (uint) (buffer.Length/ElementDataTypeTemplate.BufferSize);
            SetCount(count);
            base.SetBuffer(buffer);
        }
    }
}
