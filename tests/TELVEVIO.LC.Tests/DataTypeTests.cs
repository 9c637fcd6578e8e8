using System.Collections.Generic;
using System.Text;
using TELVEVIO.LC.Base;
using TELVEVIO.LC.Device.Configurations.CIPDef;
using Xunit;

namespace TELVEVIO.LC.Tests
{
    public class DataTypeTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so attribute Ids on this owner do not clash
        /// across tests.
        /// </summary>
        private readonly CIPObject owner_ = new CIPObject { ClassCode = 0x64, InstanceId = 1 };

        #region Numbers and enums
        [Fact]
        public void DigitalAndEnumGoToAndFromWireBytesAndClone()
        {
            var attribute = Cip.AddAttribute(owner_, 1, "Speed", parent => Cip.Digital<ushort>(parent, "UINT", "4660"));
            var digital = (CIPDigital<ushort>)attribute.DataType;
            digital.Min = 1;
            // 4660 is 0x1234, written little-endian as 34 12.
            Assert.Equal(new byte[] { 0x34, 0x12 }, digital.GetBuffer());
            // Parents hand each part the rest of their buffer, so bytes past the value are ignored.
            digital.SetBuffer(new byte[] { 0x78, 0x56, 0xFF });
            // 0x5678 read little-endian is 22136.
            Assert.Equal("22136", digital.Value);

            var clone = (CIPDigital<ushort>)digital.Clone(attribute);
            Assert.Equal("22136", clone.Value);
            // Clone keeps Min and Max; Max defaults to the type's largest value.
            Assert.Equal((ushort)1, clone.Min);
            Assert.Equal(ushort.MaxValue, clone.Max);
            // The clone's FullName is built from the parent given to Clone.
            Assert.Equal("00640001/Speed/UINT", clone.FullName);

            var items = new Dictionary<string, byte> { { "Off", 0 }, { "On", 3 } };
            // Items map names to stored values; the buffer holds the stored value 3, not an item
            // position.
            var cipEnum = new CIPEnum<byte>(attribute, items) { TypeName = "USINT" };
            cipEnum.SetBuffer(new byte[] { 3 });
            var enumClone = Assert.IsType<CIPEnum<byte>>(cipEnum.Clone(attribute));
            Assert.Equal(new byte[] { 3 }, enumClone.GetBuffer());
        }

        [Fact]
        public void DigitalRaisesValueChangedOnlyForANewValue()
        {
            var digital = Cip.Digital<int>(owner_, "DINT", "-2");
            var changes = 0;
            digital.ValueChanged += (sender, args) => changes++;
            // Setting the value it already has raises no event.
            digital.Value = "-2";
            digital.Value = "7";
            Assert.Equal(1, changes);
        }

        [Fact]
        public void DigitalRefusesShortBuffersAndText()
        {
            var digital = Cip.Digital<uint>(owner_, "UDINT");
            // A UDINT needs four bytes, so two throw.
            Assert.Throws<LcException>(() => digital.SetBuffer(new byte[] { 1, 2 }));
            // Text that is not a number is accepted here and only fails when bytes are made.
            digital.Value = "not a number";
            Assert.Throws<LcException>(() => digital.GetBuffer());
        }
        #endregion

        #region Strings
        [Fact]
        public void StringAndString2CarryTheirCountAndText()
        {
            var ascii = new CIPString(owner_) { MaxLength = 10, Value = "AB" };
            // One count byte, then one ASCII byte per character.
            Assert.Equal(new byte[] { 2, 0x41, 0x42 }, ascii.GetBuffer());
            // Trailing NUL characters are dropped and bytes past the count are ignored.
            ascii.SetBuffer(new byte[] { 3, 0x58, 0, 0, 0x5A });
            Assert.Equal("X", ascii.Value);
            // The size follows the value now held: one count byte plus "X" is 2.
            Assert.Equal(2, ascii.BufferSize);

            var unicode = new CIPString2(owner_) { MaxLength = 10, Value = "AB" };
            // Two count bytes, then two UTF-16 little-endian bytes per character; the count is
            // characters, not bytes.
            Assert.Equal(new byte[] { 2, 0, 0x41, 0, 0x42, 0 }, unicode.GetBuffer());
            var copy = (CIPString2)unicode.Clone(owner_);
            // Clone keeps the encoding and MaxLength.
            Assert.Equal(Encoding.Unicode, copy.Enc);
            copy.SetBuffer(new byte[] { 1, 0, 0x43, 0 });
            Assert.Equal("C", copy.Value);
            Assert.Equal(10u, copy.MaxLength);
        }

        [Fact]
        public void StringOutsideItsLengthBoundsHasNoBuffer()
        {
            var tooLong = new CIPString(owner_) { MaxLength = 1, Value = "AB" };
            // Length bounds are checked when bytes are made, not when Value is set.
            Assert.Throws<LcException>(() => tooLong.GetBuffer());
            var tooShort = new CIPString2(owner_) { MinLength = 3, MaxLength = 5, Value = "AB" };
            Assert.Throws<LcException>(() => tooShort.GetBuffer());
        }
        #endregion

        #region International strings
        [Fact]
        public void StringIReadsEveryEntryAndShowsTheFirst()
        {
            // Entry count 2, then two entries whose fourth header byte differs, and with it the
            // text's length field and character width; the final 0xEE lies past both entries.
            var buffer = new byte[]
            {
                2,
                0x65, 0x6E, 0x67, 0xD5, 0xE8, 0x03, 1, 0, 0x41, 0,
                0x66, 0x72, 0x65, 0xD0, 0xE8, 0x03, 1, 0x42,
                0xEE,
            };
            var stringI = new CIPStringI(owner_) { MaxLength = 8 };
            stringI.SetBuffer(buffer);
            // Value shows only the first entry's text.
            Assert.Equal("A", stringI.Value);
            // The trailing byte is not counted in the size.
            Assert.Equal(buffer.Length - 1, stringI.BufferSize);
            // GetBuffer writes both entries back unchanged.
            Assert.Equal(buffer[..^1], stringI.GetBuffer());

            var changes = 0;
            stringI.ValueChanged += (sender, args) => changes++;
            // Same text as the first entry, so no event.
            stringI.Value = "A";
            stringI.Value = "Line1";
            Assert.Equal(1, changes);
            // The new text replaces the first entry's text only; the count stays 2 and the length
            // becomes 5.
            Assert.Equal(new byte[] { 2, 0x65, 0x6E, 0x67, 0xD5, 0xE8, 0x03, 5, 0, 0x4C, 0 }, stringI.GetBuffer()[..11]);
        }

        [Fact]
        public void StringIRefusesABufferShortOfItsCount()
        {
            var attribute = Cip.AddAttribute(owner_, 4, "Name", parent => new CIPStringI(parent) { MaxLength = 8 });
            // The count says two entries but the buffer ends inside the first; the error reaches
            // the caller through the attribute.
            var ex = Assert.Throws<LcException>(() => attribute.SetBuffer(new byte[] { 2, 0x65, 0x6E, 0x67, 0xD0, 0xE8, 0x03, 0 }));
            Assert.Contains("Failed to convert buffer to string", ex.Message);
        }
        #endregion

        #region Bit sections
        [Fact]
        public void BitwiseInterpreterSplitsAndPacksSections()
        {
            // ValueType alone sets the size: a ushort gives 2 bytes, whatever sections are added.
            var bits = new CIPBitwiseInterpreter(owner_) { ValueType = typeof(ushort) };
            bits.AddElement(0, new CIPBitsSection(bits, 0, 3));
            bits.AddElement(1, new CIPBitsSection(bits, 4, 7));
            Assert.Equal(2, bits.BufferSize);

            // 0xAB is 1010 1011: bits 0 to 3 give 11 and bits 4 to 7 give 10.
            bits.SetBuffer(new byte[] { 0xAB, 0x00 });
            Assert.Equal("11", bits.GetElement(0).Value);
            Assert.Equal("10", bits.GetElement(1).Value);

            // Bits 4 to 7 become 0011, so the whole is 0011 1011, which is 0x3B or 59.
            bits.GetElement(1).Value = "3";
            Assert.Equal("59", bits.Value);
            Assert.Equal(new byte[] { 0x3B, 0x00 }, bits.GetBuffer());
        }

        [Fact]
        public void FetchBitsPadsAndChecksItsRange()
        {
            // The value is decimal text; the bits come back high to low, padded to the section
            // width.
            Assert.Equal("1010", CIPBitwiseInterpreter.FetchBits("171", 4, 7));
            Assert.Equal("0001", CIPBitwiseInterpreter.FetchBits("1", 0, 3));
            // A start bit after the end bit, or bit 64, is refused.
            Assert.Throws<LcException>(() => CIPBitwiseInterpreter.FetchBits("1", 3, 2));
            Assert.Throws<LcException>(() => CIPBitwiseInterpreter.FetchBits("1", 0, 64));

            var bits = new CIPBitwiseInterpreter(owner_) { ValueType = typeof(byte) };
            bits.AddElement(0, Cip.Digital<byte>(bits, "USINT"));
            // A part that is not a CIPBitsSection makes SetBuffer throw.
            Assert.Throws<LcException>(() => bits.SetBuffer(new byte[] { 1 }));
        }
        #endregion

        #region Structs and arrays
        [Fact]
        public void StructPacksPartsBackToBackAndClones()
        {
            var attribute = Cip.AddAttribute(owner_, 2, "Limits", parent => new CIPStruct(parent) { TypeName = "STRUCT" });
            var limits = (CIPStruct)attribute.DataType;
            limits.AddElement(0, new CIPDigital<ushort>(limits) { Name = "Low", TypeName = "UINT" });
            limits.AddElement(1, new CIPDigital<uint>(limits) { Name = "High", TypeName = "UDINT" });
            // Element names are the index followed by the type name.
            Assert.Equal("00640001/Limits/STRUCT/1UDINT", limits.GetElement(1).FullName);

            var changes = 0;
            attribute.ValueChanged += (sender, args) => changes++;
            // UINT 1 and then UDINT 2 lie back to back in six bytes; each changed part raises
            // ValueChanged on the attribute.
            limits.SetBuffer(new byte[] { 1, 0, 2, 0, 0, 0 });
            Assert.Equal("1", limits.GetValue("Low"));
            // Parts are reached by name or by index.
            Assert.Equal("2", limits.GetValue(1u));
            Assert.Equal(2, changes);

            limits.SetValue("Low", "3");
            limits.SetValue(1u, "4");
            Assert.Equal(new byte[] { 3, 0, 4, 0, 0, 0 }, limits.GetBuffer());

            var clone = Assert.IsType<CIPStruct>(limits.Clone(attribute));
            Assert.True(limits.Compare(clone));
            // The clone holds its own parts, so changing it leaves the source as it was.
            clone.SetValue("High", "5");
            Assert.Equal("4", limits.GetValue("High"));
            // An unknown part name returns null instead of throwing.
            Assert.Null(clone.GetValue("Missing"));

            var array = new CIPArray(attribute) { TypeName = "STRUCT" };
            array.AddElement(0, Cip.Digital<ushort>(array, "UINT"));
            // One TypeName is not enough: another composite kind or fewer parts compare unequal.
            Assert.False(limits.Compare(array));
            var shorter = new CIPStruct(attribute) { TypeName = "STRUCT" };
            shorter.AddElement(0, Cip.Digital<ushort>(shorter, "UINT"));
            Assert.False(limits.Compare(shorter));
        }
        #endregion

        #region Dynamic arrays
        [Fact]
        public void DynamicArrayIsSizedFromTheBufferAndRegistersItsElements()
        {
            var items = CreateDynamicArray(owner_);
            var size = Cip.AddAttribute(owner_, 4, "Items", parent => Cip.Digital<ushort>(parent, "ARRAY_SIZE"));
            // Registered as 00640001/Items/ARRAY_SIZE; this entry must survive the array's
            // resizing.
            owner_.AddToCIPDataTypeMap(size.DataType);
            // Six bytes of UINT elements make three elements, each registered as
            // .../ARRAY/{index}UINT.
            items.SetBuffer(new byte[] { 1, 0, 2, 0, 3, 0 });
            Assert.Equal(3u, items.ElementsCount);
            Assert.Equal("3", owner_.GetValue("00640001/Items/ARRAY/2UINT"));

            // Shrinking unregisters the elements past the new count.
            items.SetBuffer(new byte[] { 9, 0 });
            Assert.Equal(1u, items.ElementsCount);
            Assert.Equal("9", owner_.GetValue("00640001/Items/ARRAY/0UINT"));
            Assert.Null(owner_.GetCIPDataType("00640001/Items/ARRAY/2UINT"));
            Assert.Same(size.DataType, owner_.GetCIPDataType("00640001/Items/ARRAY_SIZE"));

            // Three bytes are not a whole number of UINTs.
            Assert.Throws<LcException>(() => items.SetBuffer(new byte[] { 1, 2, 3 }));
        }

        [Fact]
        public void DynamicArrayCountTravelsWithItsValues()
        {
            var source = CreateDynamicArray(owner_);
            source.SetBuffer(new byte[] { 1, 0, 2, 0 });
            var other = new CIPObject { ClassCode = 0x64, InstanceId = 1 };
            var target = CreateDynamicArray(other);

            // The copy resizes the target's array to the source's count before its values arrive.
            owner_.CopyTo(other);
            Assert.Equal(2u, target.ElementsCount);
            Assert.Equal("2", other.GetValue("00640001/Items/ARRAY/1UINT"));
        }

        private static CIPDynamicArray CreateDynamicArray(CIPObject obj)
        {
            var attribute = Cip.AddAttribute(obj, 3, "Items", parent => new CIPDynamicArray(parent) { TypeName = "ARRAY" });
            var items = (CIPDynamicArray)attribute.DataType;
            // Every element is made from this template, and its size decides how a buffer is
            // split.
            items.ElementDataTypeTemplate = Cip.Digital<ushort>(items, "UINT");
            return items;
        }
        #endregion
    }
}
