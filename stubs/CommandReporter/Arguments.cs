// Part of the stand-ins for the school system's command-line programs (CommandReporter.exe and
// CommandReportImporter.exe, which each compile this file): their arguments and sign-in.
using System;
using System.Collections.Generic;
using System.IO;

namespace SIMS
{
    internal static class Arguments
    {
        /// <summary>
        /// Each "/NAME:value" argument by its upper-case name; a missing one reads as empty.
        /// </summary>
        public static Dictionary<string, string> Parse(string[] args)
        {
            Dictionary<string, string> arguments = new Dictionary<string, string>();
            foreach (string name in new[] { "SERVERNAME", "DATABASENAME", "USER", "PASSWORD", "REPORT", "PARAMFILE" })
                arguments[name] = string.Empty;
            foreach (string argument in args)
            {
                int colon = argument.IndexOf(':');
                if (argument.StartsWith("/") && colon > 0)
                    arguments[argument.Substring(1, colon - 1).ToUpperInvariant()] = argument.Substring(colon + 1);
            }
            return arguments;
        }

        /// <summary>
        /// The database folder named by /DATABASENAME when /USER and /PASSWORD sign in to it;
        /// otherwise writes why not and gives null.
        /// </summary>
        public static string SignIn(Dictionary<string, string> arguments)
        {
            string folder = Table.Folder(arguments["DATABASENAME"]);
            if (!File.Exists(Path.Combine(folder, "Users.tsv")))
            {
                Console.WriteLine("No database at " + folder);
                return null;
            }

            string password = Table.Password(folder, arguments["USER"]);
            if (password == null)
                Console.WriteLine(arguments["USER"] + " is not a valid SIMS User");
            else if (password != arguments["PASSWORD"])
                Console.WriteLine("Password Error");
            else
                return folder;
            return null;
        }
    }
}
