/*
 * A configuration object made of fields kept by Id, whose packet layout is the fields' buffers
 * back to back in ascending Id order. FromPacket splits incoming bytes across the fields and
 * raises one PropertyChanged at the end. ToPacket joins the field buffers, and Serialize and
 * Deserialize pass the same SerializationInfo to each field. AddField forwards each field's
 * ValueChanged to PropertyChanged until Cleanup unhooks it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELVEVIO.LC.Base;
using TELVEVIO.LC.Device.Interfaces.CIPDef;
using System.Runtime.Serialization;

namespace TELVEVIO.LC.Device.Configurations.CIPDef
{
    [Serializable]
    public class CIPFile : ConfigObject, ICIPFile
    {
        #region Private Fields

        private readonly Dictionary<int, ICIPField> fieldsDic_ = new Dictionary<int, ICIPField>();
        #endregion

        #region ICIPFile Interface

        public uint ConfigDataSize
        {
            get { return (uint)fieldsDic_.Values.Sum(field => field.BufferSize); }
        }

        // Owner Implementation must set the value.
        public uint MinDataSize { get; set; }

        // Owner Implementation must set the value.
        public uint MaxDataSize { get; set; }

        public uint FileSize
        {
            get { throw new NotImplementedException(); }
        }

        public bool IsReadOnly { get; set; }

        public IEnumerable<ICIPField> FieldsList
        {
            get { return fieldsDic_.Values; }
        }

        public void AddField(ICIPField field)
        {
            if (field == null)
            {
                throw new ArgumentNullException("field");
            }
            var id = field.Id;
            // Ids must be unique because they decide both lookup and packet order.
            if (fieldsDic_.ContainsKey(id))
            {
                throw new LcException(ToString(), string.Format("Field {0} already exist in CIPFile", field.Name));
            }
            fieldsDic_.Add(id, field);
            // Removing the handler first keeps it from being attached twice if the field was
            // already subscribed.
            field.ValueChanged -= OnPropertyChanged;
            field.ValueChanged += OnPropertyChanged;
        }

        public ICIPField GetField(int id)
        {
            if (fieldsDic_.ContainsKey(id))
            {
                return fieldsDic_[id];
            }
            return null;
        }

        public override void FromPacket(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // Sorting by Id matters because FieldsList follows dictionary order, not packet order.
            var sortedFields = fieldsDic_.Values.OrderBy(cipField => cipField.Id);
            var start = 0;
            foreach (var field in sortedFields)
            {
                // Each field gets a copy of everything from its offset to the end and reads from
                // the start of it. With a 4-byte field at Id 1 and a 2-byte field at Id 2, the
                // second field's slice starts at byte 4. The offset is advanced by BufferSize as
                // read after SetBuffer.
                var subBuffer = data.Skip(start).ToArray();
                field.SetBuffer(subBuffer);
                start += field.BufferSize;
            }
            OnPropertyChanged(this, EventArgs.Empty);
        }

        public override byte[] ToPacket()
        {
            var ret = new List<byte>();
            var sortedFields = fieldsDic_.Values.OrderBy(cipField => cipField.Id);
            foreach (var field in sortedFields)
            {
                var subBuffer = field.GetBuffer();
                // A field whose bytes differ in length from its BufferSize would shift every later
                // field, so the packet is rejected.
                if (field.BufferSize != subBuffer.Length)
                {
                    throw new LcException(ToString(), string.Format("Buffer size of {0} is invalid.", field.FullName));
                }
                ret.AddRange(subBuffer);
            }
            return ret.ToArray();
        }
        #endregion

        #region Exposed Methods

        public override byte[] GetDownloadableBuffer()
        {
            throw new NotImplementedException();
        }

        public override void Serialize(SerializationInfo info)
        {
            // Null fields are skipped; the rest write or read under their own full names in the
            // shared info.
            foreach (ICIPField field in fieldsDic_.Values.Where(el => el != null))
            {
                field.Serialize(info);
            }
        }

        public override void Deserialize(SerializationInfo info)
        {
            foreach (ICIPField field in fieldsDic_.Values.Where(el => el != null))
            {
                field.Deserialize(info);
            }
        }
        #endregion

        #region Protected Methods

        protected virtual void ValidateDataSize(uint dataSize)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region IDisposable Interface

        public override void Cleanup()
        {
            if (fieldsDic_ == null)
            {
                return;
            }
            foreach (var field in fieldsDic_.Values)
            {
                field.ValueChanged -= OnPropertyChanged;
            }
            base.Cleanup();
        }
        #endregion
    }
}
