/*
 * Converts text to and from a packed firmware character encoding, and reads and writes a catalog
 * number stored as numbered per-byte entries of a system-info config object. GetCatalogNumber
 * collects each indexed entry into a byte buffer and decodes it with FwBytesToString, while
 * SetCatalogNumber encodes with StringToFwBytes and writes every byte back under the same indexed
 * names. Both codecs depend on the shared FwCharsDictionary and return an empty result when it has
 * no entries. The class also climbs an element's parent chain to its nearest ConfigObject and
 * builds a SystemStatus from two status values.
 */
using TELVEVIO.LC.Base;
using TELVEVIO.LC.Device.Configurations.CIPDef;
using TELVEVIO.LC.Device.Interfaces;
using TELVEVIO.LC.Device.Interfaces.CIPDef;
using TELVEVIO.LC.Device.Interfaces.CIPFullName;
using TELVEVIO.LC.Enums;
using TELVEVIO.LC.Logger;
using TELVEVIO.LC.Utilities;
using System;
using System.Collections;
using System.Linq;
using System.Text;

namespace TELVEVIO.LC.Device.Configurations
{
    public static class Helper
    {
        private const int NoError = 0;

        /// <summary>
        /// Recurses through Parent links until one is a ConfigObject. A null element gives null,
        /// and a missing parent is logged before returning null. A parent that is neither a
        /// ConfigObject nor an ICIPElement gives null without logging, because the cast passes null
        /// to the recursive call.
        /// </summary>
        public static ConfigObject GetRootParent(ICIPElement element)
        {
            if (element == null)
            {
                return null;
            }

            var parent = element.Parent;
            if (parent == null)
            {
                LcLogger.ErrorFormat(typeof(Helper).ToString(), "Failed to find parent for element {0}.", element.Name);
                return null;
            }

            if (parent is ConfigObject)
            {
                return parent as ConfigObject;
            }

            return GetRootParent(parent as ICIPElement);
        }

        public static string GetCatalogNumber(ICIPFile systemInfoFile)
        {
            // Entry names are formatted from the index, so buffer position i always comes from
            // entry i.
            var i = 0;
            var buf = new byte[LcUtilities.FirmwareCompressByteSize];
            while (LcUtilities.FirmwareCompressByteSize > i)
            {
                var fullName = string.Format(SystemInfoFullNames.CatalogNumber, i);
                var value = ((IConfigObject)systemInfoFile).GetValue(fullName);
                byte tempVal;
                value.StringToNumber(out tempVal);
                buf[i] = tempVal;

                i++;
            }

            // Decodes the whole fixed-size buffer, including any trailing bytes that were padded
            // when the value was written.
            return buf.FwBytesToString();
        }

        public static void SetCatalogNumber(ICIPFile systemInfoFile, string catalogNum)
        {
            // Packs the characters into bytes before they are written, so an unsupported character
            // throws before any entry is changed.
            var bufBytes = catalogNum.StringToFwBytes();
            // Every entry is written, zero past the packed bytes, so nothing of a longer earlier
            // catalog number is left behind; one too long for the entries still fails.
            Array.Resize(ref bufBytes, Math.Max(bufBytes.Length, LcUtilities.FirmwareCompressByteSize));
            var i = 0;
            foreach (var b in bufBytes)
            {
                var fullName = string.Format(SystemInfoFullNames.CatalogNumber, i);
                ((IConfigObject)systemInfoFile).SetValue(fullName, b.ToString());

                i++;
            }
        }

        /// <summary>
        /// Change string to fw bytes by the reference dictionary defined by the FW team.
        /// Each character takes 6 bits.
        /// </summary>
        public static byte[] StringToFwBytes(this string str)
        {
            if (FwCharsUtil.FwCharsDictionary.Count == 0)
            {
                return new byte[0];
            }

            var totalLen = str.GetFwBytesNum();
            var buf = new byte[totalLen];
            var bitNeededToTranslate = LcUtilities.FwCharBitCount;
            var fromBitPos = 0;
            foreach (var c in str)
            {
                int realData;
                try
                {
                    // Reverse lookup by value scans the dictionary linearly. If two keys map to
                    // the same character, the first match wins. When nothing matches, First
                    // throws, and that exception is rethrown as an LcException naming the
                    // character.
                    realData = FwCharsUtil.FwCharsDictionary.First(x => x.Value == c.ToString()).Key;
                }
                catch (Exception)
                {
                    var errStr = string.Format("THe dictionary defined by FW team does not support charactor '{0}'", c);
                    throw new LcException(typeof(Helper).ToString(), errStr);
                }

                // Writes this character's bits at the current bit offset, then moves to the next
                // start position, so characters may cross byte boundaries.
                LcUtilities.SetBitsValueToBytes(realData, buf, fromBitPos, bitNeededToTranslate);
                fromBitPos = fromBitPos.SetBitStartPos();
            }

            return buf;
        }

        public static string FwBytesToString(this byte[] buf)
        {
            if (FwCharsUtil.FwCharsDictionary.Count == 0)
            {
                return string.Empty;
            }

            var sb = new StringBuilder();
            // A BitArray has eight bits per byte, so a 3-byte buffer gives 24 bits to walk.
            var totalLen = new BitArray(buf).Count;
            var fromPos = 0;
            var bitNeededToTranslate = LcUtilities.FwCharBitCount;
            // Stops once fewer than six bits remain from fromPos, so trailing pad bits left by
            // 6-bit packing never yield a spurious character, while a final character ending
            // exactly on the buffer's last bit is still read.
            while (fromPos + bitNeededToTranslate <= totalLen)
            {
                var readData = buf.GetBitsValueFromBytes(fromPos, bitNeededToTranslate);
                // A bit pattern with no dictionary key aborts the whole decode instead of skipping
                // that character.
                if (!FwCharsUtil.FwCharsDictionary.ContainsKey(readData))
                {
                    var errStr = string.Format("THe dictionary defined by FW team does not support key '{0}'", readData);
                    throw new LcException(typeof(Helper).ToString(), errStr);
                }

                var str = FwCharsUtil.FwCharsDictionary[readData];
                sb.Append(str);
                fromPos = fromPos.SetBitStartPos();
            }

            return sb.ToString();
        }

        public static SystemStatus GenerateSystemStatus(this IConfigObject configObject)
        {
            var hasError = configObject.GetValue(LcObjectFullNames.SystemStatus);
            var errorInfo = configObject.GetValue(LcObjectFullNames.ErrorInformation);
            int hasErrorNum;
            hasError.StringToNumber(out hasErrorNum);
            int errorInfoNum;
            errorInfo.StringToNumber(out errorInfoNum);
            // The SystemStatus value is passed as read, and the error information only contributes
            // whether it differs from zero.
            return EnumUtil<SystemStatus>.GetSystemStatusEnum(hasErrorNum, errorInfoNum != NoError);
        }
    }
}
