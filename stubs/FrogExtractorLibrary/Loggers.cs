// Stand-in for the host extractor library (FrogExtractorLibrary): its log.
using System;
using FrogExtractorLibrary.Settings;

namespace FrogExtractorLibrary.Loggers
{
    /// <summary>
    /// Writes each message to standard error with its level and the school's Guid.
    /// </summary>
    public class Logger
    {
        public void LogError(School school, string message)
        {
            Write("ERROR", school, message);
        }

        public void LogWarn(School school, string message)
        {
            Write("WARN", school, message);
        }

        public void LogInfo(School school, string message)
        {
            Write("INFO", school, message);
        }

        public void LogUsername(School school, string message)
        {
            Write("USERNAME", school, message);
        }

        private void Write(string level, School school, string message)
        {
            Console.Error.WriteLine(level + " [" + school.Guid + "] " + message);
        }
    }
}
