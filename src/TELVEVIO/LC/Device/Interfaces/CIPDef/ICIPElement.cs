using System;

namespace TELVEVIO.LC.Device.Interfaces.CIPDef
{
    public interface ICIPElement : ICIPBase
    {
        string Name { get; }

        ICIPBase Parent { get; }

        /// <summary>
        /// Key, names and type names joined by slashes, e.g. 00640001/Speed/UINT.
        /// </summary>
        string FullName { get; }

        ICIPDataType DataType { get; }

        int BufferSize { get; }

        void SetBuffer(byte[] buffer);

        byte[] GetBuffer();

        event EventHandler<EventArgs> ValueChanged;
    }
}
