using System;

namespace TELVEVIO.LC.Base
{
    /// <summary>
    /// The library's error; Source keeps the text of the object that threw it.
    /// </summary>
    [Serializable]
    public class LcException : Exception
    {
        public LcException(string source, string message)
            : base(message)
        {
            Source = source;
        }

        public LcException(string source, string message, Exception inner)
            : base(message, inner)
        {
            Source = source;
        }
    }
}
