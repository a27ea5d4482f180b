// Stand-in for the school system's command-line report importer (CommandReportImporter.exe):
// stores a report definition that is readable XML in the stand-in database, for a user of it.
using System;
using System.IO;
using System.Xml.Linq;

namespace SIMS
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var arguments = Arguments.Parse(args);
            string folder = Arguments.SignIn(arguments);
            if (folder == null)
                return 1;

            // The system's paths are written with backslashes.
            string definition = arguments["REPORT"].Replace('\\', Path.DirectorySeparatorChar);
            try
            {
                XDocument.Load(definition).Save(Path.Combine(folder, Path.GetFileName(definition)));
            }
            catch (Exception ex)
            {
                Console.WriteLine("Cannot read report definition " + arguments["REPORT"] + ": " + ex.Message);
                return 1;
            }

            Console.WriteLine("Successfully Imported");
            return 0;
        }
    }
}
