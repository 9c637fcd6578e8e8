using System;

namespace TELVEVIO.LC.Device.Interfaces.CIPDef
{
    public interface IConfigObject : ICIPBase
    {
        string Key { get; }

        ushort MajorRev { get; }

        ushort MinorRev { get; }

        event EventHandler<EventArgs> PropertyChanged;

        /// <summary>
        /// GetValue and SetValue throw LcException for any unregistered full name.
        /// </summary>
        string GetValue(string fullName);

        bool SetValue(string fullName, string value);

        void Cleanup();
    }
}
