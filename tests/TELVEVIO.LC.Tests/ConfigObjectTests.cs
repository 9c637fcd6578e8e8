using System;
using System.Text;
using TELVEVIO.LC.Base;
using TELVEVIO.LC.Device.Configurations.CIPDef;
using TELVEVIO.LC.Enums;
using Xunit;

namespace TELVEVIO.LC.Tests
{
    public class ConfigObjectTests
    {
        #region Values by full name
        [Fact]
        public void ValuesAreReachedByFullName()
        {
            var obj = new CIPObject { ClassCode = 0x64, InstanceId = 0x2A };
            // Class and instance as four hex digits each: 0x64 and 0x2A give 0064002A.
            Assert.Equal("0064002A", obj.Key);
            var attribute = Cip.AddAttribute(obj, 1, "SystemStatus", parent => Cip.Digital<ushort>(parent, "UINT"));
            // A data type is reachable by full name only once registered, and registering it twice
            // throws.
            obj.AddToCIPDataTypeMap(attribute.DataType);

            Assert.True(obj.SetValue("0064002A/SystemStatus/UINT", "5"));
            Assert.Equal("5", obj.GetValue("0064002A/SystemStatus/UINT"));
            Assert.Same(attribute.DataType, obj.GetCIPDataType("0064002A/SystemStatus/UINT"));
            // GetCIPDataType returns null for an unknown name, while GetValue and SetValue throw.
            Assert.Null(obj.GetCIPDataType("0064002A/Missing/UINT"));
            Assert.Throws<LcException>(() => obj.GetValue("0064002A/Missing/UINT"));
            Assert.Throws<LcException>(() => obj.SetValue("0064002A/Missing/UINT", "1"));
            Assert.Throws<LcException>(() => obj.AddToCIPDataTypeMap(attribute.DataType));
        }

        [Fact]
        public void ServiceAndFeatureCodesAreKeptOnce()
        {
            var obj = new CIPObject { ClassCode = 0x64, InstanceId = 1 };
            obj.AddServiceCode(0x0E);
            obj.AddFeatureCode((CIPFeatureEnum)1);
            // ServiceCodes keeps each code once; the second add throws rather than being ignored.
            Assert.Equal(new[] { 0x0E }, obj.ServiceCodes);
            Assert.Single(obj.FeatureCodes);
            Assert.Throws<LcException>(() => obj.AddServiceCode(0x0E));
            Assert.Throws<LcException>(() => obj.AddFeatureCode((CIPFeatureEnum)1));
        }
        #endregion

        #region CIP object packets
        [Fact]
        public void ObjectPacketReadsBackIntoAFreshObject()
        {
            var identity = Cip.Identity();
            identity.GetInstanceAttribute(1).DataType.Value = "42";
            identity.GetInstanceAttribute(15).DataType.Value = "Line1";
            var packet = identity.ToPacket();
            // 42 as a little-endian UINT, then the AssignedName STRINGI: entry count 1, the entry
            // header, length 5 as two bytes, then the text.
            Assert.Equal(new byte[] { 0x2A, 0, 1, 0x65, 0x6E, 0x67, 0xD5, 0xE8, 0x03, 5, 0, 0x4C, 0 }, packet[..13]);
            // For a CIP object the downloadable buffer is the same bytes as ToPacket.
            Assert.Equal(packet, identity.GetDownloadableBuffer());

            var readBack = Cip.Identity();
            var changes = 0;
            readBack.PropertyChanged += (sender, args) => changes++;
            // Each value that changes during the read raises PropertyChanged.
            readBack.FromPacket(packet);
            Assert.Equal("42", readBack.GetInstanceAttribute(1).DataType.Value);
            Assert.Equal("Line1", readBack.GetInstanceAttribute(15).DataType.Value);
            Assert.True(changes > 0);
            Assert.True(identity.Compare(readBack));
        }

        [Fact]
        public void ObjectPacketStopsAtTheFirstAttributeThatDoesNotFit()
        {
            var identity = Cip.Identity();
            identity.GetInstanceAttribute(15).DataType.Value = "Old";
            // VendorID takes two bytes; the one byte left cannot hold the STRINGI, so reading
            // stops there without throwing and AssignedName keeps its old text.
            identity.FromPacket(new byte[] { 7, 0, 1 });
            Assert.Equal("7", identity.GetInstanceAttribute(1).DataType.Value);
            Assert.Equal("Old", identity.GetInstanceAttribute(15).DataType.Value);
        }

        [Fact]
        public void ObjectsCompareByKeyRevisionsAndAttributes()
        {
            var identity = Cip.Identity();
            var newer = Cip.Identity();
            // Compare also checks revisions, so MinorRev alone makes the objects differ.
            newer.MinorRev = 2;
            Assert.False(identity.Compare(newer));
            var fewer = new CIPObject { ClassCode = 0x01, InstanceId = 1 };
            Cip.AddAttribute(fewer, 1, "VendorID", parent => Cip.Digital<ushort>(parent, "UINT"));
            // An object with fewer attributes never compares equal.
            Assert.False(identity.Compare(fewer));
            Assert.Throws<LcException>(() => Cip.AddAttribute(fewer, 1, "Other", parent => Cip.Digital<ushort>(parent, "UINT")));
        }

        [Fact]
        public void CleanupStopsPropertyChanged()
        {
            var identity = Cip.Identity();
            var changes = 0;
            identity.PropertyChanged += (sender, args) => changes++;
            identity.GetInstanceAttribute(1).DataType.Value = "1";
            // Cleanup detaches the handlers, so only the change before it is counted.
            identity.Cleanup();
            identity.GetInstanceAttribute(1).DataType.Value = "2";
            Assert.Equal(1, changes);
        }
        #endregion

        #region CIP file packets
        [Fact]
        public void FilePacketFollowsFieldIds()
        {
            var file = new CIPFile { ClassCode = 0x37, InstanceId = 1 };
            // Fields are added out of Id order; the packet follows Id: Mode 7, then Count 258 as
            // little-endian 02 01.
            Cip.AddField(file, 2, "Count", parent => Cip.Digital<ushort>(parent, "UINT", "258"));
            Cip.AddField(file, 1, "Mode", parent => Cip.Digital<byte>(parent, "USINT", "7"));
            // One USINT plus one UINT: 1 + 2 = 3 bytes.
            Assert.Equal(3u, file.ConfigDataSize);
            Assert.Equal(new byte[] { 7, 2, 1 }, file.ToPacket());

            var changes = 0;
            file.PropertyChanged += (sender, args) => changes++;
            file.FromPacket(new byte[] { 9, 4, 0 });
            Assert.Equal("9", file.GetField(1).DataType.Value);
            Assert.Equal("4", file.GetField(2).DataType.Value);
            Assert.Equal(3, changes);
            // GetField returns null for an unknown Id; only a duplicate add throws.
            Assert.Null(file.GetField(3));
            Assert.Throws<LcException>(() => Cip.AddField(file, 1, "Again", parent => Cip.Digital<byte>(parent, "USINT")));
        }
        #endregion

        #region CopyTo
        [Fact]
        public void CopyToPassesValuesBetweenObjectsOfOneKey()
        {
            var source = Cip.Identity();
            source.GetInstanceAttribute(15).DataType.Value = "Press2";
            var target = Cip.Identity();
            var changes = 0;
            source.PropertyChanged += (sender, args) => changes++;
            source.CopyTo(target);
            Assert.Equal("Press2", target.GetInstanceAttribute(15).DataType.Value);
            Assert.Equal(1, changes);

            var other = new CIPObject { ClassCode = 0x01, InstanceId = 2 };
            // Instance 2 gives another key, and CopyTo refuses a destination whose key differs.
            Assert.Throws<LcException>(() => source.CopyTo(other));
        }
        #endregion

        #region CRC
        [Fact]
        public void CheckCrc16OverOneBlock()
        {
            var file = CreateCrcFile("123456789", 1);
            // Array elements are named by index then type name, so entry 0 is 0UDINT.
            file.SetValue("00370001/Crc/ARRAY/0UDINT", "10673");
            // {0} takes the block index. 10673 is the expected CRC-16 of the nine bytes
            // "123456789", and the same value fails as CRC-32.
            Assert.True(file.CheckCrc("00370001/Crc/ARRAY/{0}UDINT", 1, CrcType.Crc16));
            Assert.False(file.CheckCrc("00370001/Crc/ARRAY/{0}UDINT", 1, CrcType.Crc32));
        }

        [Fact]
        public void CheckCrc32OverEveryBlock()
        {
            // Two CRC entries, one per block; the check passes only when every block matches.
            var file = CreateCrcFile("12345678", 2);
            file.SetValue("00370001/Crc/ARRAY/0UDINT", "2615402659");
            file.SetValue("00370001/Crc/ARRAY/1UDINT", "2119325191");
            Assert.True(file.CheckCrc("00370001/Crc/ARRAY/{0}UDINT", 2, CrcType.Crc32));

            // Changing the last data byte breaks one block's CRC, which is enough to fail the
            // whole check.
            file.SetValue("00370001/Data/ARRAY/7USINT", "0");
            Assert.False(file.CheckCrc("00370001/Crc/ARRAY/{0}UDINT", 2, CrcType.Crc32));
        }

        /// <summary>
        /// A file of the data blocks back to back, then one UDINT CRC per block.
        /// </summary>
        private static CIPFile CreateCrcFile(string data, int crcCount)
        {
            var file = new CIPFile { ClassCode = 0x37, InstanceId = 1 };
            var bytes = Encoding.ASCII.GetBytes(data);
            // UsintArray registers every data entry, so the SetValue calls below can reach them by
            // name.
            var dataField = Cip.AddField(file, 1, "Data", parent => Cip.UsintArray(parent, file, bytes.Length));
            for (var i = 0; i < bytes.Length; i++)
            {
                file.SetValue(string.Format("00370001/Data/ARRAY/{0}USINT", i), bytes[i].ToString());
            }
            Cip.AddField(file, 2, "Crc", parent =>
            {
                var crcs = new CIPArray(parent) { TypeName = "ARRAY" };
                for (uint i = 0; i < crcCount; i++)
                {
                    var crc = Cip.Digital<uint>(crcs, "UDINT");
                    crcs.AddElement(i, crc);
                    // CRC entries are registered as they are made, so CheckCrc and SetValue can
                    // find them by full name.
                    file.AddToCIPDataTypeMap(crc);
                }
                return crcs;
            });
            return file;
        }
        #endregion
    }
}
