// Stand-in for the school system's command-line report importer (CommandReportImporter.exe):
// accepts a report definition that is readable XML, for a user of the stand-in database.
using System;
using System.Xml.Linq;

namespace SIMS
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var arguments = Arguments.Parse(args);
            if (Arguments.SignIn(arguments) == null)
                return 1;

            try
            {
                XDocument.Load(arguments["REPORT"]);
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
