namespace TELVEVIO.LC.Device.Configurations.CIPDef
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    using TELVEVIO.LC.Base;
    using TELVEVIO.LC.Device.Interfaces.CIPDef;

    /// <summary>
    /// Represent a CIP object that follow ODVA spec
    /// </summary>
    [Serializable]
    public partial class CIPObject : ConfigObject, ICIPObject
    {
        #region Private fields

        /// <summary>
        /// Class attributes collection
        /// </summary>
        private readonly Dictionary<int, ICIPAttribute> classAttributes_ = new Dictionary<int, ICIPAttribute>();

        /// <summary>
        /// Instance attributes collection
        /// </summary>
        private readonly Dictionary<int, ICIPAttribute> instanceAttributes_ = new Dictionary<int, ICIPAttribute>();
        #endregion

        #region Private properties
        private Dictionary<int, ICIPAttribute> ClassAttributes
        {
            get
            {
                return classAttributes_;
            }
        }

        private Dictionary<int, ICIPAttribute> InstanceAttributes
        {
            get
            {
                return instanceAttributes_;
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Add attribute into class attributes collection
        /// </summary>
        /// <param name="attribute">Instance of the attribute</param>
        public void AddClassAttribute(ICIPAttribute attribute)
        {
            // Ids must be unique within the class collection; a second attribute with the same id
            // throws and the first one is kept.
            if (ClassAttributes.ContainsKey(attribute.Id))
            {
                throw new LcException(ToString(), String.Format("Duplicate class attribute '{0}' defined.", attribute.Name));
            }
            ClassAttributes.Add(attribute.Id, attribute);
        }

        /// <summary>
        /// Get an instance of class attribute by id.
        /// </summary>
        /// <param name="id">Id of the attribute</param>
        /// <returns>Instance of attribute found</returns>
        public ICIPAttribute GetClassAttribute(int id)
        {
            if (ClassAttributes.ContainsKey(id))
            {
                return ClassAttributes[id];
            }
            return null;
        }

        /// <summary>
        /// Add attribute into instance attributes collection
        /// </summary>
        /// <param name="attribute"></param>
        public void AddInstanceAttribute(ICIPAttribute attribute)
        {
            // Ids must be unique within the instance collection; a duplicate throws before any
            // handler is attached.
            if (InstanceAttributes.ContainsKey(attribute.Id))
            {
                throw new LcException(ToString(), String.Format("Duplicate instance attribute '{0}' defined.", attribute.Name));
            }
            InstanceAttributes.Add(attribute.Id, attribute);
            // Monitor if any attribute of an object has been changed.
            attribute.ValueChanged -= OnPropertyChanged;
            // Removing the handler before adding it keeps at most one subscription per attribute,
            // so one value change raises one OnPropertyChanged.
            attribute.ValueChanged += OnPropertyChanged;

        }

        /// <summary>
        /// Get an instance of instance attribute by id.
        /// </summary>
        /// <param name="id">Id of the attribute</param>
        /// <returns>Instance of attribute found</returns>
        public ICIPAttribute GetInstanceAttribute(int id)
        {
            if (InstanceAttributes.ContainsKey(id))
            {
                return InstanceAttributes[id];
            }
            return null;
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Enumerator for all class attributes
        /// </summary>
        public IEnumerable<ICIPAttribute> ClassAttributesList
        {
            get
            {
                return ClassAttributes.Values;
            }
        }

        /// <summary>
        /// Enumerator for all instance attributes
        /// </summary>
        public IEnumerable<ICIPAttribute> InstanceAttributesList
        {
            get
            {
                return InstanceAttributes.Values;
            }
        }
        #endregion

        #region Public virtual methods
        /// <summary>
        /// Convert a packet to instance
        /// </summary>
        /// <param name="data">The packet</param>
        public override void FromPacket(byte[] data)
        {
            // A null packet leaves every attribute unchanged.
            if (data == null)
            {
                return;
            }

            // Attributes are filled in the dictionary's enumeration order; each one gets the rest
            // of the packet from its offset and takes BufferSize bytes. For example, with sizes 2
            // and 4 and a 5-byte packet, the first attribute gets bytes 0-1, and the second would
            // need bytes 2-5, so parsing stops there.
            List<byte> list = data.ToList();
            int index = 0;
            int bufferSize;
            byte[] subData;
            foreach (ICIPAttribute attribute in InstanceAttributesList)
            {
                bufferSize = attribute.BufferSize;
                // Parsing stops at the first attribute that does not fit. Later attributes keep
                // their old values, and leftover bytes are ignored.
                if (index + bufferSize > list.Count)
                {
                    break;
                }

                subData = list.GetRange(index, list.Count - index).ToArray();
                attribute.SetBuffer(subData);
                // BufferSize is read again after SetBuffer. For variable-length types such as
                // strings it now reflects the value just parsed.
                index += attribute.BufferSize;
            }
        }

        /// <summary>
        /// Convert the instance to a packet
        /// </summary>
        /// <returns>The instance attributes' buffers joined in the order FromPacket reads them</returns>
        public override byte[] ToPacket()
        {
            var packet = new List<byte>();
            foreach (ICIPAttribute attribute in InstanceAttributesList)
            {
                packet.AddRange(attribute.GetBuffer());
            }
            return packet.ToArray();
        }

        /// <summary>
        /// The buffer downloaded to the device is the object's packet.
        /// </summary>
        public override byte[] GetDownloadableBuffer()
        {
            return ToPacket();
        }

        /// <summary>
        /// Serialize this class
        /// </summary>
        /// <param name="info"></param>
        public override void Serialize(SerializationInfo info)
        {
            // Only instance attributes are written; class attributes take no part in
            // serialization.
            foreach (ICIPAttribute attribute in InstanceAttributes.Values.ToList())
            {
                attribute.Serialize(info);
            }
        }
        /// <summary>
        /// Deserialize this class
        /// </summary>
        /// <param name="info"></param>
        public override void Deserialize(SerializationInfo info)
        {
            foreach (ICIPAttribute attribute in InstanceAttributes.Values.ToList())
            {
                attribute.Deserialize(info);
            }
        }

        /// <summary>
        /// Equal only if the base comparison passes and the instance attributes match pairwise in
        /// enumeration order. A different attribute count gives false.
        /// </summary>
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
            
            CIPObject srcObject = obj as CIPObject;
            return srcObject != null && InstanceAttributesList.SequenceEqual(srcObject.InstanceAttributesList, (src, dest) => src.Compare(dest));
        }

        /// <summary>
        /// Detaches the handlers added in AddInstanceAttribute, so the attributes stop calling back
        /// into this object.
        /// </summary>
        public override void Cleanup()
        {
            if(instanceAttributes_ == null)
            {
                return;
            }
            foreach (ICIPAttribute attribute in instanceAttributes_.Values)
            {
                if (attribute != null)
                {
                    attribute.ValueChanged -= OnPropertyChanged;
                }
            }
            base.Cleanup();
        }
        #endregion
    }
}
