/*
 * An enumerated data type over T that starts at "0", like CIPDigital, and keeps a map from item
 * names to values of T.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELVEVIO.LC.Base;
using TELVEVIO.LC.Device.Interfaces.CIPDef;

namespace TELVEVIO.LC.Device.Configurations.CIPDef
{
    public sealed class CIPEnum<T> : CIPDataType where T : struct, IComparable
    {
        private const string DefaultValueString = "0";

        private readonly Dictionary<string, T> itemsList_ = new Dictionary<string, T>();

        public CIPEnum(ICIPBase parent, Dictionary<string, T> items)
            : base(parent)
        {
            ValueType = typeof(T);
            Value = DefaultValueString;
            DefaultValue = DefaultValueString;
            // The caller's dictionary is kept by reference and replaces the empty one made by the
            // field initializer; CreateInstance gives each new instance its own copy.
            itemsList_ = items;
        }

        public sealed override string Value
        {
            get { return base.Value; }
            set { base.Value = value; }
        }

        protected override CIPDataTypeBase CreateInstance(ICIPBase parent)
        {
            var itemsList = itemsList_.ToDictionary(item => item.Key, item => item.Value);  // the items list must be copied because this map is fixed.
            return  new CIPEnum<T>(parent, itemsList);
        }
    }
}
