using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SIMSExtractorLibAdvance.Tests
{
    /// <summary>
    /// The school system's installation folder is the folder the tests run from, which the build
    /// gives Cache.dll, the two report programs and connect.ini. A SystemRoot folder of the tests'
    /// own holds the SIMS.ini that names it.
    /// </summary>
    internal static class Installation
    {
        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
        public static readonly string Temporary = Path.Combine(Path.GetTempPath(), "SIMSExtractorLibAdvance.Tests");

        static Installation()
        {
            string systemRoot = Path.Combine(Temporary, "SystemRoot");
            Directory.CreateDirectory(systemRoot);
            File.WriteAllText(Path.Combine(systemRoot, "SIMS.ini"), "[Setup]\nSIMSDotNetDirectory=" + Folder + "\n");
            Environment.SetEnvironmentVariable("SystemRoot", systemRoot);
        }

        /// <summary>
        /// What the action writes to standard error, where the host's log writes.
        /// </summary>
        public static string Log(Action action)
        {
            TextWriter error = Console.Error;
            StringWriter log = new StringWriter();
            Console.SetError(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetError(error);
            }
            return log.ToString();
        }

        /// <summary>
        /// The plug-in's controller, as the host gets it.
        /// </summary>
        public static Controller Controller
        {
            get { return Controller.Instance; }
        }
    }
}
