using System;

namespace TELVEVIO.LC.Base
{
    public interface IBoolEventArgs
    {
        bool Value { get; }
    }

    /// <summary>
    /// Event arguments carrying the new value of a flag.
    /// </summary>
    public class BoolEventArgs : EventArgs, IBoolEventArgs
    {
        public BoolEventArgs(bool value)
        {
            Value = value;
        }

        public bool Value { get; private set; }
    }
}
