using System;
using System.Diagnostics;

namespace ReflectionStudio.Core.Events
{
    /// <summary>
    /// Writes the program's errors and details to System.Diagnostics.Trace.
    /// </summary>
    public static class Tracer
    {
        public static void Error(string message, Exception exception)
        {
            Trace.TraceError(message + Environment.NewLine + exception);
        }

        public static void Verbose(string category, string message)
        {
            Trace.WriteLine(message, category);
        }
    }
}
