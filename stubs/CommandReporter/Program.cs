// Stand-in for the school system's command-line report runner (CommandReporter.exe): writes the
// report's table from the stand-in database to standard output as DataSet XML with its schema.
using System;
using System.Data;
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

            string report = arguments["REPORT"];
            if (!File.Exists(Path.Combine(folder, report + ".tsv")))
            {
                Console.WriteLine("Unknown report " + report);
                return 1;
            }

            // This stub only checks that the parameter file is readable XML; the real reporter
            // applies its parameters when it runs the report.
            if (arguments["PARAMFILE"].Length > 0)
            {
                try
                {
                    XDocument.Load(arguments["PARAMFILE"]);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Cannot read parameter file " + arguments["PARAMFILE"] + ": " + ex.Message);
                    return 1;
                }
            }

            DataSet dataset = new DataSet();
            dataset.Tables.Add(Table.Read(folder, report));
            using (Stream output = Console.OpenStandardOutput())
                dataset.WriteXml(output, XmlWriteMode.WriteSchema);
            return 0;
        }
    }
}
