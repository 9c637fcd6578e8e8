/*
 * Base of the element hierarchy: a name, a parent, an optional nested data type, a read-only flag
 * and a byte size, plus abstract value, buffer and serialization operations. Compare rests on
 * runtime type and FullName. ValueChanged is raised through OnValueChanged, which composite and
 * identifiable elements subscribe to their children's events, so a change travels up through the
 * parents.
 */
using System;
using System.Runtime.Serialization;
using TELVEVIO.LC.Base;
using TELVEVIO.LC.Device.Interfaces.CIPDef;
using TELVEVIO.LC.Enums;

namespace TELVEVIO.LC.Device.Configurations.CIPDef
{
    [Serializable]
    public abstract class CIPElement : ICIPElement
    {
        public virtual string Name { get; set; }
        /// <summary>
        /// Set from the constructor; only subclasses can change it.
        /// </summary>
        public ICIPBase Parent { get; protected set; }

        public virtual ICIPDataType DataType { get; set; }
        public abstract string FullName { get; }

        public virtual bool IsReadOnly { get; set; }
        public abstract int BufferSize { get; }
        protected const string FullNameSeparator = "/";

        protected CIPElement(ICIPBase parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// Null or a different runtime type is unequal and the same instance is equal; otherwise
        /// the two match when their FullName strings are equal under EqualsOrdinal, and a missing
        /// parent makes FullName throw.
        /// </summary>
        public virtual bool Compare(ICIPBase obj)
        {
            if (null == obj)
            {
                return false;
            }

            if (GetType() != obj.GetType())
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var element = obj as ICIPElement;
            if (null == element)
            {
                return false;
            }

            return FullName.EqualsOrdinal(element.FullName);
        }

        public void CopyTo(ICIPBase dest)
        {
            throw new NotImplementedException();
        }

        public abstract bool SetValue(string value);

        public abstract string GetValue();

        public abstract void SetBuffer(byte[] buffer);

        public abstract byte[] GetBuffer();

        public abstract void Serialize(SerializationInfo info);

        public abstract void Deserialize(SerializationInfo info);

        public event EventHandler<EventArgs> ValueChanged;

        
        /// <summary>
        /// Re-raises the event with the original sender, so a listener at the top sees the element
        /// that changed; the handler is read into a local so it can't become null between the check
        /// and the call.
        /// </summary>
        public virtual void OnValueChanged(object sender, EventArgs args)
        {
            var handler = ValueChanged;
            if (null != handler)
            {
                handler(sender, args);
            }
        }
    }
}
