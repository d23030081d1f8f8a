// Stand-in for the maker's support framework, which can't be had: the debug log, on when the
// setting Debug is "1", and the call into a module loaded by reflection.
using System;
using System.IO;
using System.Reflection;

namespace HP.SupportFramework.Common.Utilities
{
    /// <summary>
    /// Appends time-stamped lines to SupportFramework.log in the temporary folder.
    /// </summary>
    public static class DebugLog
    {
        private static readonly object _lock = new object();
        private static StreamWriter _writer;

        public static bool IsDebug
        {
            get
            {
                return StandInSettings.Get("Debug", "0") == "1";
            }
        }

        public static void LogDebugMessage(string message)
        {
            lock (_lock)
            {
                if (_writer == null)
                {
                    _writer = new StreamWriter(Path.Combine(Path.GetTempPath(), "SupportFramework.log"), true);
                    _writer.AutoFlush = true;
                }
                _writer.WriteLine(DateTime.Now.ToString("s") + " " + message);
            }
        }

        /// <summary>
        /// Flushes the log, and closes it when close is true; the next message opens it again.
        /// </summary>
        public static void Flush(bool close)
        {
            lock (_lock)
            {
                if (_writer != null)
                {
                    _writer.Flush();
                    if (close)
                    {
                        _writer.Dispose();
                        _writer = null;
                    }
                }
            }
        }
    }

    public static class DynamicInvoke
    {
        /// <summary>
        /// Loads the assembly at the path and calls the public method on the type, on a new
        /// instance unless isStatic; returns its result, or null where the type or method is
        /// missing and throwOnError is false.
        /// </summary>
        public static object Invoke(string assemblyPath, string typeName, string methodName, object[] methodArgs, object[] constructorArgs, bool isStatic, bool throwOnError)
        {
            Type type = Assembly.LoadFrom(assemblyPath).GetType(typeName, throwOnError);
            MethodInfo method = type == null ? null : type.GetMethod(methodName);
            if (method == null)
            {
                if (throwOnError)
                {
                    throw new MissingMethodException(typeName, methodName);
                }
                return null;
            }

            object target = isStatic ? null : Activator.CreateInstance(type, constructorArgs);
            return method.Invoke(target, methodArgs);
        }
    }
}
