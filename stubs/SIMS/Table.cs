// Part of the stand-ins for the school system (Cache.dll, CommandReporter.exe and
// CommandReportImporter.exe, which each compile this file): reads the stand-in database, a folder
// of tab-separated tables.
using System.Data;
using System.IO;
using System.Linq;

namespace SIMS
{
    internal static class Table
    {
        /// <summary>
        /// The database folder: an absolute path, or a name taken relative to this program's own
        /// folder.
        /// </summary>
        public static string Folder(string database)
        {
            return Path.Combine(Path.GetDirectoryName(typeof(Table).Assembly.Location), database ?? string.Empty);
        }

        /// <summary>
        /// The table in the file name + ".tsv": its first line names the columns, each further
        /// line is a row, and every value is text.
        /// </summary>
        public static DataTable Read(string folder, string name)
        {
            string[] lines = File.ReadAllLines(Path.Combine(folder, name + ".tsv"));
            DataTable table = new DataTable(name);
            foreach (string column in lines[0].Split('\t'))
                table.Columns.Add(column);
            foreach (string line in lines.Skip(1).Where(line => line.Length > 0))
                table.Rows.Add(line.Split('\t'));
            return table;
        }

        /// <summary>
        /// The user's password from the Users table, or null for a user it does not hold.
        /// </summary>
        public static string Password(string folder, string user)
        {
            return Read(folder, "Users").Rows.Cast<DataRow>()
                .Where(row => row["Username"] as string == user)
                .Select(row => row["Password"] as string)
                .FirstOrDefault();
        }
    }
}
