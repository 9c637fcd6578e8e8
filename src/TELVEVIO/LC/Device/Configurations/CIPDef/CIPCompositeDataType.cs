/*
 * Holds child data types in a dictionary keyed by unsigned index and treats them as one structured
 * value. Buffers are laid out by ascending key: GetBuffer concatenates each child's bytes, and
 * SetBuffer hands each child the input from its running offset onward, with BufferSize the sum of
 * child sizes. AddElement wires each child's ValueChanged to this object's OnValueChanged, so
 * changes bubble up to whoever listens here. Lookup by name or index, cloning, comparison and
 * serialization all walk the same dictionary. Null entries are allowed and are skipped for bytes
 * and serialization.
 */
using TELVEVIO.LC.Base;
using TELVEVIO.LC.Device.Interfaces;
using TELVEVIO.LC.Device.Interfaces.CIPDef;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TELVEVIO.LC.Device.Configurations.CIPDef
{
    [Serializable]
    public class CIPCompositeDataType : CIPDataTypeBase, ICIPCompositeDataType
    {
        /// <summary>
        /// Keys are element indices and need not be contiguous; values may be null.
        /// </summary>
        private readonly Dictionary<uint, ICIPDataType> itemsList_ =
            new Dictionary<uint, ICIPDataType>();

        protected Dictionary<uint, ICIPDataType> ItemsList
        {
            get { return itemsList_; }
        }

        public CIPCompositeDataType(ICIPBase parent)
            : base(parent)
        {

        }

        /// <summary>
        /// Returns the element's own Value and, unlike the index overload, ignores its DataType;
        /// returns null when no element has the name.
        /// </summary>
        public virtual string GetValue(string elementName)
        {
            ICIPDataType element = GetElement(elementName);
            if (null == element)
            {
                return null;
            }

            return element.Value;
        }

        public string GetValue(uint elementIndex)
        {
            ICIPDataType element = GetElement(elementIndex);
            if (null == element)
            {
                return null;
            }

            // An element that carries a DataType reports that type's value instead of its own.
            if (null != element.DataType)
            {
                return element.DataType.Value;
            }

            return element.Value;
        }

        /// <summary>
        /// An unknown name is ignored without error.
        /// </summary>
        public void SetValue(string elementName, string value)
        {
            ICIPDataType element = GetElement(elementName);
            if (null != element)
            {
                element.Value = value;
            }
        }

        /// <summary>
        /// A missing index is ignored; as in GetValue(uint), the value goes to the element's
        /// DataType when it has one.
        /// </summary>
        public void SetValue(uint elementIndex, string value)
        {
            ICIPDataType element = GetElement(elementIndex);
            if (null == element)
            {
                return;
            }

            if (null != element.DataType)
            {
                element.DataType.Value = value;
                return;
            }

            element.Value = value;
        }

        public virtual ICIPDataType GetElement(uint elementIndex)
        {
            if (ItemsList.ContainsKey(elementIndex))
            {
                return ItemsList[elementIndex];
            }

            return null;
        }

        public virtual ICIPDataType GetElement(string elementName)
        {
            // Takes the first entry in enumeration order whose Name matches by EqualsOrdinal; with
            // no match, FirstOrDefault gives a default pair whose Value is null.
            KeyValuePair<uint, ICIPDataType> element = ItemsList.FirstOrDefault(x => x.Value != null && x.Value.Name.EqualsOrdinal(elementName));
            return element.Value;
        }

        public uint? GetElementIndex(ICIPDataType element)
        {
            // ContainsValue uses the element's default equality while First matches by reference;
            // the null result for an absent element becomes a fallback index in
            // CIPDataTypeBase.GetIndexForFullName.
            if (ItemsList.ContainsValue(element))
            {
                KeyValuePair<uint, ICIPDataType> pair = ItemsList.First(it => it.Value == element);
                return pair.Key;
            }

            return null;
        }

        public uint ElementsCount
        {
            // Null entries are counted too, so this can exceed the number of elements that
            // contribute bytes.
            get { return (uint)ItemsList.Count(); }
        }

        public override object RealValue
        {
            // A composite has no single scalar value; subclasses such as CIPBitwiseInterpreter
            // override this.
            get { throw new NotSupportedException(); }
        }

        public override bool SetValue(string value)
        {
            throw new NotSupportedException();
        }

        public override string GetValue()
        {
            throw new NotSupportedException();
        }

        public override int BufferSize
        {
            get
            {
                // Null entries take no bytes, as GetBuffer and SetBuffer skip them.
                return ItemsList.Sum(pair => null == pair.Value ? 0 : pair.Value.BufferSize);
            }
        }

        public override ICIPBase Clone(ICIPBase parent)
        {
            // base.Clone builds the instance through CreateInstance and copies the scalar
            // properties before any children are added, so a Value setter that runs during
            // base.Clone sees an empty ItemsList.
            CIPCompositeDataType result = base.Clone(parent) as CIPCompositeDataType;
            if (null == result)
            {
                throw new LcException(ToString(), "The cloned instance is not the right type");
            }
            foreach (var item in itemsList_)
            {
                // Each child is cloned with the new composite as its parent and stored under the
                // same key; null entries stay null.
                ICIPDataType dataType = null == item.Value ? null : item.Value.Clone(result) as ICIPDataType;
                result.AddElement(item.Key, dataType);
            }

            return result;
        }

        protected override CIPDataTypeBase CreateInstance(ICIPBase parent)
        {
            return new CIPCompositeDataType(parent);
        }

        public override void Serialize(SerializationInfo info)
        {
            if (null == info)
            {
                return;
            }
            // The children share one SerializationInfo and are written in dictionary enumeration
            // order; a null info is ignored.
            foreach (var item in ItemsList.Where(item => null != item.Value))
            {
                item.Value.Serialize(info);
            }
        }

        public override void Deserialize(SerializationInfo info)
        {
            if (null == info)
            {
                return;
            }
            foreach (var item in ItemsList.Where(item => null != item.Value))
            {
                item.Value.Deserialize(info);
            }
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
            CIPCompositeDataType compositeDataType = obj as CIPCompositeDataType;

            if (null != compositeDataType)
            {
                // Children are paired by enumeration order and compared with their own Compare;
                // the keys themselves are not compared.
                var datatypeList = ItemsList.Values.ToList();
                var objList = compositeDataType.itemsList_.Values.ToList();
                return datatypeList.SequenceEqual(objList, (src, dest) => src.Compare(dest));
            }
            return false;
        }

        public void AddElement(uint index, ICIPDataType element)
        {
            // When an entry is replaced, the previous element's handler is detached so that
            // element no longer forwards events here.
            if (!ItemsList.ContainsKey(index))
            {
                ItemsList.Add(index, element);
            }
            else
            {
                var oldElement = ItemsList[index];
                if (null != oldElement)
                {
                    oldElement.ValueChanged -= OnValueChanged;
                }
                ItemsList[index] = element;
            }
            if (null != element)
            {
                // Removing before adding leaves a single subscription when the same element is
                // added again.
                element.ValueChanged -= OnValueChanged;
                element.ValueChanged += OnValueChanged;
            }
        }

        public override byte[] GetBuffer()
        {
            var result = new byte[BufferSize];
            // Example: key 0 with 2 bytes and key 2 with 4 bytes put key 0 in bytes 0-1 and key 2
            // in bytes 2-5, whatever order they were added in.
            var items = ItemsList.OrderBy(pair => pair.Key);
            var offset = 0;

            foreach (var pair in items)
            {
                var item = pair.Value;
                if (null == item)
                {
                    continue;
                }
                var count = item.BufferSize;
                // Copies exactly the child's BufferSize bytes; if the child's buffer is shorter,
                // BlockCopy throws.
                Buffer.BlockCopy(item.GetBuffer(), 0, result, offset, count);
                offset += count;
            }

            // Catches parts whose GetBuffer length disagrees with the summed BufferSize.
            if (BufferSize != offset)
            {
                var msg = String.Format("Expect size of buffer is {0} but actual size is {1}", BufferSize, offset);
                throw new LcException(ToString(), msg);
            }

            return result;
        }

        public override void SetBuffer(byte[] buffer)
        {
            if (null == buffer)
            {
                throw new ArgumentNullException("buffer");
            }
            var items = ItemsList.OrderBy(pair => pair.Key);
            int remain = 0;

            foreach (var pair in items)
            {
                var item = pair.Value;
                if (null == item)
                {
                    continue;
                }
                // Each child gets a copy of everything from its offset onward and reads from the
                // start of that slice; the offset then grows by the child's BufferSize, matching
                // GetBuffer's layout.
                var temp = buffer.Skip(remain).ToArray();
                item.SetBuffer(temp);
                remain += item.BufferSize;
            }
        }
    }

    /// <summary>
    /// Behaves as CIPCompositeDataType; its CreateInstance override makes Clone produce a CIPArray,
    /// which passes the type check in CIPDataTypeBase.Clone.
    /// </summary>
    public class CIPArray : CIPCompositeDataType
    {
        public CIPArray(ICIPBase parent)
            : base(parent)
        {
        }
        protected override CIPDataTypeBase CreateInstance(ICIPBase parent)
        {
            return new CIPArray(parent);
        }
    }
}
