using System.Diagnostics;

namespace TELVEVIO.LC.Logger
{
    /// <summary>
    /// Writes the library's log lines, each with its source, through System.Diagnostics.Trace.
    /// </summary>
    public static class LcLogger
    {
        public static void DebugFormat(string source, string format, params object[] args)
        {
            Trace.WriteLine(string.Format(format, args), string.Format("DEBUG {0}", source));
        }

        public static void ErrorFormat(string source, string format, params object[] args)
        {
            Trace.WriteLine(string.Format(format, args), string.Format("ERROR {0}", source));
        }
    }
}
