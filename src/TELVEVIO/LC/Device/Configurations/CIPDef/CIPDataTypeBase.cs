/*
 * Base for data types; it adds a type name, a default value, a string Value and a CLR value type
 * to CIPElement. Clone relies on each subclass's CreateInstance to build an empty object of the
 * same runtime type, then copies the shared properties and clones any nested DataType. FullName is
 * built from the parent's FullName, with the element's index in a composite parent placed before
 * TypeName.
 */
using System;

using TELVEVIO.LC.Base;
using TELVEVIO.LC.Device.Interfaces;
using TELVEVIO.LC.Device.Interfaces.CIPDef;

namespace TELVEVIO.LC.Device.Configurations.CIPDef
{
    public abstract class CIPDataTypeBase : CIPElement, ICIPDataType
    {
        public abstract object RealValue { get; }

        #region Assign from parent
        protected CIPDataTypeBase(ICIPBase parent)
            : base(parent)
        {
        }

        protected abstract CIPDataTypeBase CreateInstance(ICIPBase parent);

        #endregion

        #region ICIPDataType
        public string TypeName { get; set; }

        public string DefaultValue { get; set; }

        public virtual string Value { get; set; }

        public virtual ICIPBase Clone(ICIPBase parent)
        {
            // The clone's parent comes only from this argument; Parent is not copied from the
            // source.
            CIPDataTypeBase clonedObj = CreateInstance(parent);
            if (null == clonedObj)
            {
                throw new LcException(ToString(), "clonedObj is null");
            }

            // A subclass that doesn't override CreateInstance would produce its base type here and
            // fail this check.
            if (clonedObj.GetType() != GetType())
            {
                string msg = string.Format("Data type mismatch! Source data type:{0}, Cloned data type:{1}", GetType(),
                    clonedObj.GetType());
                throw new LcException(ToString(), msg);
            }

            clonedObj.Name = Name;
            clonedObj.IsReadOnly = IsReadOnly;
            clonedObj.TypeName = TypeName;
            clonedObj.DefaultValue = DefaultValue;
            clonedObj.ValueType = ValueType;
            clonedObj.Value = Value;
            if (null != DataType)
            {
                // The nested type gets the clone as its parent, so its FullName resolves under the
                // clone.
                clonedObj.DataType = DataType.Clone(clonedObj) as ICIPDataType;
            }

            return clonedObj;
        }

        public virtual Type ValueType { get; set; }

        public override string FullName
        {
            get
            {
                var element = Parent as ICIPElement;
                if (null == element)
                {
                    throw new LcException(ToString(), "The Parent property must be set.");
                }
                var parentDatatype = element as ICIPCompositeDataType;

                if (null == parentDatatype)
                {
                    // Example: parent FullName "Obj/Attr" and TypeName "INT" give "Obj/Attr/INT";
                    // under a composite parent at index 3 the result is "Obj/Attr/3INT".
                    return element.FullName + FullNameSeparator + TypeName;
                }
                else
                {
                    uint index = GetIndexForFullName(parentDatatype);
                    return element.FullName + FullNameSeparator + index + TypeName;
                }
            }
        }

        private uint GetIndexForFullName(ICIPCompositeDataType parentDatatype)
        {
            var keyAsNullable = parentDatatype.GetElementIndex(this);
            var defaultValue = parentDatatype.ElementsCount;
            // An element not found in its parent falls back to the parent's entry count, for
            // example 4 for a parent with four entries.
            return keyAsNullable ?? defaultValue;
        }
        #endregion
    }
}
