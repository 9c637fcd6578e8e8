/*
 * Packs several bit-range sections into one integer and unpacks it again. Reading Value parses
 * each section, shifts it left by its Start and ORs it into a long. Writing Value cuts each
 * section's range out of the given number with FetchBits. The byte buffer has the marshalled size
 * of ValueType, and SetBuffer and GetBuffer both go through Value, so buffer bytes and section
 * values stay tied together.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using TELVEVIO.LC.Base;
using TELVEVIO.LC.Device.Interfaces.CIPDef;

namespace TELVEVIO.LC.Device.Configurations.CIPDef
{
    public class CIPBitwiseInterpreter : CIPCompositeDataType
    {
        public CIPBitwiseInterpreter(ICIPBase parent)
            : base(parent)
        {
        }

        protected override CIPDataTypeBase CreateInstance(ICIPBase parent)
        {
            return new CIPBitwiseInterpreter(parent);
        }

        public override int BufferSize
        {
            // Replaces the composite sum of child sizes, because all sections share one integer of
            // ValueType; a ValueType of Int32, for example, gives 4 bytes.
            get { return Marshal.SizeOf(ValueType); }
        }

        public override string Value
        {
            get
            {
                long result = 0;
                long tmpVal;
                // Sections are visited in dictionary order, which doesn't affect the result
                // because OR is order-free. Example: section A at Start 0 with value 5 and section
                // B at Start 4 with value 2 give 5 | (2 << 4) = 37.
                foreach (var index in  ItemsList.Keys)
                {
                    var section = ItemsList[index] as CIPBitsSection;
                    // Every item must be a CIPBitsSection; a null entry or any other type makes
                    // the whole read throw.
                    if (null == section)
                    {
                        var msg = string.Format("The section is null, index={0}", index);
                        throw new LcException(ToString(), msg);
                    }
                    //Convert user setting value to long type
                    ConvertUtil.StringToNumber(section.Value, out tmpVal);
                    result = result | (tmpVal << section.Start);
                }

                return result.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                foreach (var index in ItemsList.Keys)
                {
                    var section = ItemsList[index] as CIPBitsSection;
                    if (null == section)
                    {
                        var msg = string.Format("The section is null, index={0}", index);
                        throw new LcException(ToString(), msg);
                    }
                    // Example: value "13" (binary 1101) with Start 1 and End 2 yields "10", which
                    // is stored as "2".
                    var bits = FetchBits(value, section.Start, section.End);
                    section.Value =
                        Convert.ToInt64(bits, 2).ToString(CultureInfo.InvariantCulture);
                }
            }
        }


        public override void SetBuffer(byte[] buf)
        {
            if (null == buf)
            {
                throw new ArgumentNullException("buf");
            }
            // The raw bytes first become a number of ValueType, and the Value setter then splits
            // its text into sections.
            var newValue = ConvertUtil.ToObject(buf, ValueType);

            Value = newValue.ToString();
        }

        public override byte[] GetBuffer()
        {
            // RealValue rebuilds the packed number from the sections on every call, so the bytes
            // reflect the current section values.
            return ConvertUtil.ToBytes(RealValue, BufferSize);
        }

        public override object RealValue
        {
            get { return ConvertUtil.ToObject(Value, ValueType); }
        }

        public static string FetchBits(string source, int start, int end)
        {
            if (string.IsNullOrWhiteSpace(source))
            {
                throw new ArgumentNullException("source");
            }
            // Bit positions count from 0 at the least significant end and go up to 63 at most,
            // with start no greater than end.
            if (start < 0 || end < 0 || start > end || end >= sizeof(UInt64) * 8)
            {
                var msg = string.Format("Invalid start({0}) and end({1}) for FetchBits.",
                                        start, end);
                throw new LcException(typeof(CIPBitwiseInterpreter).ToString(), msg);
            }
            long number;
            ConvertUtil.StringToNumber(source, out number);
            // A negative number comes out in its 64-digit two's-complement form, so every end up
            // to 63 is present.
            var bitsString = Convert.ToString(number, 2);
            // A shorter string is left-padded with zeros to end + 1 digits so the Substring below
            // stays in range; for example, "101" with end 4 becomes "00101".
            if (bitsString.Length <= end)
            {
                var chars = new char[end - bitsString.Length + 1];
                for (var i = 0; i < chars.Length; i++)
                {
                    chars[i] = '0';
                }
                bitsString = new string(chars) + bitsString;
            }

            // Digit k from the right holds bit k, so the slice starts Length - end - 1 from the
            // left and spans end - start + 1 digits. For "1101" with start 1 and end 2 that is
            // Substring(1, 2) = "10".
            bitsString = bitsString.Substring(bitsString.Length - end - 1, end - start + 1);
            return bitsString;
        }
    }
}
