using System;

namespace Torritix.SupportAssist.Client.Logger
{
    /// <summary>
    /// Hands out the loggers, which write each message as one line on standard error
    /// </summary>
    public static class LogManager
    {
        /// <summary>
        /// Method to get the logger of a type
        /// </summary>
        /// <param name="type">Type whose name each line carries</param>
        /// <returns></returns>
        public static ILogger GetLogger(Type type)
        {
            return new TypeLogger(type.FullName);
        }

        /// <summary>
        /// Logger that writes the time, the level and the type's name before each message
        /// </summary>
        private sealed class TypeLogger : ILogger
        {
            private readonly string _typeName;

            public TypeLogger(string typeName)
            {
                _typeName = typeName;
            }

            public void Info(string message) => Write("INFO", message);

            public void Error(string message) => Write("ERROR", message);

            private void Write(string level, string message)
            {
                Console.Error.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {_typeName}: {message}");
            }
        }
    }
}
