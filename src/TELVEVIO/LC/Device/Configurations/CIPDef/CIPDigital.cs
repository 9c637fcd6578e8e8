/*
 * A numeric data type whose CLR type is T. It starts with the text "0" as both value and default,
 * with Max at T's MaxValue while Min keeps default(T). Clone carries Min and Max over to the copy.
 */
using System;
using System.Reflection;
using TELVEVIO.LC.Base;
using TELVEVIO.LC.Device.Interfaces.CIPDef;

namespace TELVEVIO.LC.Device.Configurations.CIPDef
{
    public sealed class CIPDigital<T> : CIPDataType where T : struct, IComparable
    {
        private const string DefaultValueString = "0";

        public CIPDigital(ICIPBase parent)
            : base(parent)
        {
            ValueType = typeof(T);
            Value = DefaultValueString;
            DefaultValue = DefaultValueString;
            SetDefaultMaxValue();
        }

        public sealed override string Value
        {
            get { return base.Value; }
            set { base.Value = value; }
        }

        public T Min { get;  set; }

        public T Max { get; set; }

        private void SetDefaultMaxValue()
        {
            // T must have a public static MaxValue field, as the built-in numeric types do; it is
            // read by reflection because the generic constraint cannot reach it.
            FieldInfo fi = typeof(T).GetField("MaxValue");
            object val = fi.GetValue(null);

            Max = (T)val;
        }

        public override ICIPBase Clone(ICIPBase parent)
        {
            var ret = base.Clone(parent) as CIPDigital<T>;
            if (ret == null)
            {
                throw new LcException(ToString(), "The cloned instance is not the right type");
            }
            ret.Min = Min;
            ret.Max = Max;
            return ret;
        }

        protected override CIPDataTypeBase CreateInstance(ICIPBase parent)
        {
            return new CIPDigital<T>(parent);
        }
    }
}
