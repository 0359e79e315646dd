// Stand-in for the host program's tracing, part of its common library (ManagedCommon), which can't be had.
using System.Diagnostics;

namespace Tracing
{
    /// <summary>
    /// Writes messages with their level to System.Diagnostics.Trace.
    /// </summary>
    public static class TraceMessage
    {
        public static void Error(string message)
        {
            Trace.TraceError(message);
        }

        public static void Info(string message)
        {
            Trace.TraceInformation(message);
        }
    }
}
