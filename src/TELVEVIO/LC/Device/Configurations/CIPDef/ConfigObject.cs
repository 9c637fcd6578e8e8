/*
 * Base for a CIP configuration object identified by class code and instance id. It keeps a map
 * from full names to data types; element types register themselves into it, and GetValue, SetValue
 * and GetCIPDataType read it. It also keeps lists of supported service and feature codes that
 * reject duplicates. Copying between objects goes through the subclasses' Serialize and
 * Deserialize. CheckCrc compares CRCs computed over ToPacket output with CRC values read from the
 * map. Cleanup empties the service codes and the map and drops them, so the map is unusable
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using TELVEVIO.LC.Base;
using TELVEVIO.LC.Device.Interfaces.CIPDef;
using TELVEVIO.LC.Enums;
using TELVEVIO.LC.Logger;
using TELVEVIO.LC.Utilities;

namespace TELVEVIO.LC.Device.Configurations.CIPDef
{
    [Serializable]
    public abstract class ConfigObject : IConfigObject
    {
        #region Private Fields

        /// <summary>
        /// Keys are data type full names and values the registered data types; a full name can
        /// appear only once.
        /// </summary>
        private Dictionary<string, ICIPDataType> cipDataTypeMaps_ = new Dictionary<string, ICIPDataType>();

        private List<int> serviceCodes_;
        private List<CIPFeatureEnum> featureCodes_;
        #endregion

        #region Properties

        /// <summary>
        /// Both lists are created on first use, so an object that never gets codes allocates none.
        /// </summary>
        private List<int> ServiceCodesList
        {
            get { return serviceCodes_ ?? (serviceCodes_ = new List<int>()); }
        }

        private List<CIPFeatureEnum> FeatureCodesList
        {
            get { return featureCodes_ ?? (featureCodes_ = new List<CIPFeatureEnum>()); }
        }

        private Dictionary<string, ICIPDataType> CipDataTypeMaps
        {
            get { return cipDataTypeMaps_; }
        }

        public void AddToCIPDataTypeMap(ICIPDataType dataType)
        {
            if (dataType == null)
            {
                throw new ArgumentNullException("dataType");
            }
            var fullName = dataType.FullName;
            // A second registration under the same full name throws instead of replacing the
            // first.
            if (CipDataTypeMaps.ContainsKey(fullName))
            {
                throw new LcException(ToString(), string.Format("The full name {0} has already exist in configure object {1}", fullName, Key));
            }
            CipDataTypeMaps.Add(fullName, dataType);
        }

        public void RemoveFromCIPDataTypeMap(ICIPDataType dataType)
        {
            if (dataType == null)
            {
                throw new ArgumentNullException("dataType");
            }
            // Matching keys are gathered first and removed afterwards because removing from a
            // Dictionary while enumerating it throws InvalidOperationException. Removing A/B takes
            // A/B and A/B/0 but leaves A/BC.
            var items = new List<string>();
            foreach (var item in CipDataTypeMaps)
            {
                // Removes the item and all its descendants, whose names go on after a separator;
                // a sibling whose name only starts with the same text stays.
                if (item.Key.EqualsOrdinal(dataType.FullName) || item.Key.StartsWith(dataType.FullName + "/"))
                {
                    items.Add(item.Key);
                }
            }

            foreach (var item in items)
            {
                CipDataTypeMaps.Remove(item);
            }
        }
        #endregion

        #region ICipBase Interface

        public ushort ClassCode { get; set; }

        public ushort InstanceId { get; set; }

        public ushort MajorRev { get; set; }

        public ushort MinorRev { get; set; }

        public IEnumerable<int> ServiceCodes
        {
            get { return ServiceCodesList; }
        }

        public IEnumerable<CIPFeatureEnum> FeatureCodes
        {
            get { return FeatureCodesList; }
        }

        public string Key
        {
            get
            {
                // Each code is written as four uppercase hex digits, so ClassCode 0x64 and
                // InstanceId 1 give 00640001. ToString, the error messages, Compare and CopyTo all
                // use this key.
                return string.Format(CultureInfo.CurrentCulture, "{0:X4}{1:X4}", ClassCode, InstanceId);
            }
        }

        public void AddServiceCode(int serviceCode)
        {
            // Adding a code that is already present throws rather than being ignored.
            if (!ServiceCodesList.Contains(serviceCode))
            {
                ServiceCodesList.Add(serviceCode);
            }
            else
            {
                throw new LcException(ToString(), string.Format("Service code {0} already exists in configuration object {1}", serviceCode, Key));
            }
        }

        public void AddFeatureCode(CIPFeatureEnum featureCode)
        {
            if (!FeatureCodesList.Contains(featureCode))
            {
                FeatureCodesList.Add(featureCode);
            }
            else
            {
                throw new LcException(ToString(), string.Format("Feature code {0} already exists in configuration object {1}", featureCode, Key));
            }
        }
        #endregion

        #region ICipConfigObject

        public abstract void FromPacket(byte[] data);

        public abstract byte[] ToPacket();

        public abstract byte[] GetDownloadableBuffer();

        #endregion

        #region ICipData Interface

        public event EventHandler<EventArgs> PropertyChanged;

        /// <summary>
        /// GetValue and SetValue throw for an unknown full name, while GetCIPDataType returns null.
        /// </summary>
        public string GetValue(string fullName)
        {
            if (!CipDataTypeMaps.ContainsKey(fullName))
            {
                throw new LcException(ToString(), string.Format("There isn't the specified CIPDataType '{0}' in configuration object '{1}'", fullName, Key));
            }
            return CipDataTypeMaps[fullName].Value;
        }

        public bool SetValue(string fullName, string value)
        {
            if (!CipDataTypeMaps.ContainsKey(fullName))
            {
                throw new LcException(ToString(), string.Format("There isn't the specified CIPDataType '{0}' in configuration object '{1}'", fullName, Key));
            }
            // The value goes through the data type's own Value setter, so any change notification
            // comes from the data type; this method returns true whenever the name exists.
            CipDataTypeMaps[fullName].Value = value;
            return true;
        }

        public ICIPDataType GetCIPDataType(string fullName)
        {
            if (CipDataTypeMaps.ContainsKey(fullName))
            {
                return CipDataTypeMaps[fullName];
            }
            return null;
        }

        public IEnumerable<string> DataTypeFullNames
        {
            get { return CipDataTypeMaps.Keys; }
        }
        #endregion

        #region ICipSerializable Interface

        /// <summary>
        /// Two objects match when their keys and both revision numbers are equal; the data values
        /// are not compared.
        /// </summary>
        public virtual bool Compare(ICIPBase obj)
        {
            if(obj == null)
            {
                return false;
            }
            if(ReferenceEquals(this, obj))
            {
                return true;
            }
            var other = obj as IConfigObject;
            if (other == null)
            {
                return false;
            }
            return ((other.Key.EqualsOrdinal(Key) && (MajorRev == other.MajorRev) && (MinorRev == other.MinorRev)));
        }

        public void CopyTo(ICIPBase dest)
        {
            // A dest that is null or not an IConfigObject throws ArgumentNullException, and a dest
            // with a different key throws before anything is written.
            var destination = dest as IConfigObject;
            if (destination == null)
            {
                throw new ArgumentNullException("dest");
            }
            if(!Key.EqualsOrdinal(destination.Key))
            {
                throw new LcException(ToString(), string.Format("Cannot copy because the configure object are not matched, source object is {0}, destination object is {1}", Key, destination.Key));
            }
            try
            {
                // The source writes its values into one SerializationInfo under full names, and
                // the destination reads them back by name. PropertyChanged is then raised on this
                // source object, with it as sender. Any exception inside is rethrown as
                // LcException with the original as inner exception.
                var info = new SerializationInfo(typeof(IConfigObject), new FormatterConverter());

                Serialize(info);
                destination.Deserialize(info);

                OnPropertyChanged(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                throw new LcException(ToString(), string.Format("Failed to copy the configure object {0} - {1}", Key, ex.Message), ex);
            }
        }

        public void OnPropertyChanged(object sender, EventArgs args)
        {
            // The delegate is copied to a local so a handler removed between the null check and
            // the call cannot cause a null invocation. CIPFile subscribes this method to field
            // ValueChanged events, so the sender passed on there is the field.
            var eventHandler = PropertyChanged;
            if (eventHandler != null)
            {
                eventHandler(sender, args);
            }
        }

        public abstract void Serialize(SerializationInfo info);

        public abstract void Deserialize(SerializationInfo info);
        #endregion

        #region Implementing IToString

        public override string ToString()
        {
            return Key;
        }
        #endregion

        #region IDisposable Interface

        public virtual void Cleanup()
        {
            if (serviceCodes_ != null)
            {
                serviceCodes_.Clear();
                serviceCodes_ = null;
            }
            if (cipDataTypeMaps_ != null)
            {   
                cipDataTypeMaps_.Clear();
                cipDataTypeMaps_ = null;
            }
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Validate CRC.
        /// </summary>
        /// <param name="crcFullName">CRC Full Name which get it from Configure Object.</param>
        /// <param name="crcCount">How many CRC in the block group？</param>
        /// <param name="crcType">Crc16 or Crc32</param>
        public bool CheckCrc(string crcFullName, int crcCount, CrcType crcType)
        {
            // The packet holds crcCount equal data blocks back to back and a 4-byte CRC for each;
            // for example, 40 bytes with 2 blocks gives 16 data bytes per block.
            var allBuffer = ToPacket();
            // A crcCount of 0 throws DivideByZeroException here. Each block's data is copied out
            // and its CRC computed with the chosen 16-bit or 32-bit calculator.
            var blockDataSize = allBuffer.Length/crcCount - sizeof(uint);
            var startPoint = 0;
            for (int i = 0; i < crcCount; i++)
            {
                var dataBuff = new byte[blockDataSize];
                Array.Copy(allBuffer, startPoint, dataBuff, 0, blockDataSize);
                var calcCrc = crcType == CrcType.Crc16 ? Crc16Calculator.Calculate(dataBuff) : Crc32Calculator.Compute(dataBuff);

                // The block index fills the {0} placeholder in crcFullName to find that block's
                // stored CRC. The calculated value's ToString text is compared with that stored
                // string.
                var realCrc = this.GetValue(string.Format(crcFullName, i));
                LcLogger.DebugFormat(ToString(), "CheckCrc from CIP File key {0}, Index {1}, Calculated CRC: {2}, Got CRC: {3}", ToString(), i, calcCrc, realCrc);

                startPoint += blockDataSize;
                // The check stops at the first block whose CRC differs and returns false; true
                // means every block matched.
                if (calcCrc.ToString().Equals(realCrc) == false)
                {
                return false;
            }
            }
            return true;
        }

        #endregion
    }
}
