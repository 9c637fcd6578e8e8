/*
 * Exercises the Helper catalog number routines and GenerateSystemStatus against CIP objects built
 * in memory. The catalog number tests use a file object holding one USINT array field sized by
 * LcUtilities.FirmwareCompressByteSize, and check round trips, the 32-character limit and rejected
 * input.
 */
using TELVEVIO.LC.Base;
using TELVEVIO.LC.Device.Configurations;
using TELVEVIO.LC.Device.Configurations.CIPDef;
using TELVEVIO.LC.Enums;
using TELVEVIO.LC.Utilities;
using Xunit;

namespace TELVEVIO.LC.Tests
{
    public class HelperTests
    {
        #region Catalog number
        [Fact]
        public void CatalogNumberRoundTripsThroughTheSystemInfoFile()
        {
            var file = CreateSystemInfoFile();
            // A value written into the field must read back unchanged, and the shorter second
            // value must not keep leftovers of the first.
            Helper.SetCatalogNumber(file, "1234-AB56-78CDX");
            Assert.Equal("1234-AB56-78CDX", Helper.GetCatalogNumber(file));

            Helper.SetCatalogNumber(file, "AB");
            Assert.Equal("AB", Helper.GetCatalogNumber(file));
        }

        [Fact]
        public void CatalogNumberKeepsACharacterEndingOnTheLastBit()
        {
            Assert.Equal("ABCD", "ABCD".StringToFwBytes().FwBytesToString());
            var file = CreateSystemInfoFile();
            // 32 characters is the longest value that round trips; 33 is refused in the next test.
            var longest = "0123456789-ABCDEFGHIJKLMNOPQRSTU";
            Helper.SetCatalogNumber(file, longest);
            Assert.Equal(longest, Helper.GetCatalogNumber(file));
        }

        [Fact]
        public void CatalogNumberRefusesWhatTheFirmwareCannotHold()
        {
            var file = CreateSystemInfoFile();
            // Lowercase letters, 33 characters and a byte that does not decode all throw
            // LcException.
            Assert.Throws<LcException>(() => Helper.SetCatalogNumber(file, "ab"));
            Assert.Throws<LcException>(() => Helper.SetCatalogNumber(file, new string('A', 33)));
            Assert.Throws<LcException>(() => new byte[] { 0x3F }.FwBytesToString());
        }

        private static CIPFile CreateSystemInfoFile()
        {
            var file = new CIPFile { ClassCode = 0x37, InstanceId = 1 };
            Cip.AddField(file, 1, "CatalogNumber", parent => Cip.UsintArray(parent, file, LcUtilities.FirmwareCompressByteSize));
            return file;
        }
        #endregion

        #region System status
        [Theory]
        [InlineData("0", "0", SystemStatus.Normal)]
        [InlineData("1", "0", SystemStatus.Error)]
        [InlineData("0", "5", SystemStatus.Error)]
        public void SystemStatusIsAnErrorOnStatusOrErrorInformation(string status, string errorInformation, SystemStatus expected)
        {
            // Status is Normal only when both SystemStatus and ErrorInformation are 0; a nonzero
            // value in either gives Error, as the inline cases show.
            var lcObject = new CIPObject { ClassCode = 0x64, InstanceId = 1 };
            var statusAttribute = Cip.AddAttribute(lcObject, 1, "SystemStatus", parent => Cip.Digital<ushort>(parent, "UINT", status));
            var errorAttribute = Cip.AddAttribute(lcObject, 2, "ErrorInformation", parent => Cip.Digital<ushort>(parent, "UINT", errorInformation));
            lcObject.AddToCIPDataTypeMap(statusAttribute.DataType);
            lcObject.AddToCIPDataTypeMap(errorAttribute.DataType);
            Assert.Equal(expected, lcObject.GenerateSystemStatus());
        }
        #endregion
    }
}
