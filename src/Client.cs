/*
 * Wraps one school's connection to an external student-information installation. On construction
 * it reads SIMS.ini under the Windows SystemRoot to find the installation directory, then reads
 * that directory's connect.ini to fill in any empty server and database settings. LogInToSIMS and
 * LogOutOfSIMS open and close a session through the library's Login process; the signature field
 * marks whether a session is open. RunReport launches the installation's command-line reporter
 * with the school's credentials and parses its XML output into a list of column-to-text
 * dictionaries. The remaining methods turn named reports into id lists or period records, and
 * every process launch uses the installation path found at construction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using SIMS.Entities;
using SIMS.Processes;

namespace SIMSExtractorLibAdvance
{
    public class Client
    {
        /// <summary>
        /// Settings whose CustomSettings supply server, database, username and password;
        /// ReadConnectIni may write server and database into this same object, so every holder of
        /// it sees the change.
        /// </summary>
        private FrogExtractorLibrary.Settings.School school;
        /// <summary>
        /// Session handle and the signature it was initialised with; signature 0 means no session
        /// is open, which LogOutOfSIMS checks before calling Logout.
        /// </summary>
        private SIMS.Processes.Login login_process;
        private int signature;
        /// <summary>
        /// Taken from SIMS.ini and stays empty if no simsdotnetdirectory line exists; both the
        /// reporter and the importer executables are launched from this directory.
        /// </summary>
        private string sims_installation_path = string.Empty;
        
        /// <summary>
        /// The ini files are read here, so a missing SIMS.ini or connect.ini makes construction
        /// throw from StreamReader instead of failing at login.
        /// </summary>
        public Client(FrogExtractorLibrary.Settings.School school)
        {
            this.school = school;

            ReadSIMSIni(Environment.GetEnvironmentVariable("SystemRoot") + @"\SIMS.ini");
        }

        /// <summary>
        /// Scans key=value lines with case-insensitive keys, which match only when there are no
        /// spaces around them; only the text between the first and second '=' is taken as the
        /// value. Each simsdotnetdirectory line both sets the installation path and reads
        /// connect.ini from that directory.
        /// </summary>
        private void ReadSIMSIni(string directory)
        {
            using (TextReader sims_ini_file = new StreamReader(directory))
            {
                string line = string.Empty;
                while ((line = sims_ini_file.ReadLine()) != null)
                {
                    string[] line_split = line.Split('=');
                    switch (line_split[0].ToLower())
                    {
                        case "simsdotnetdirectory":
                            sims_installation_path = line_split[1].Trim();
                            ReadConnectIni(sims_installation_path);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Fills the server and database settings only where they are still empty, so values the
        /// user configured win over the file.
        /// </summary>
        public void ReadConnectIni(string directory)
        {
            using (TextReader sims_ini_file = new StreamReader(directory + @"\connect.ini"))
            {
                string line = string.Empty;
                while ((line = sims_ini_file.ReadLine()) != null)
                {
                    string[] line_split = line.Split('=');
                    switch (line_split[0].ToLower())
                    {
                        // A redirect line reads connect.ini from the named directory, following
                        // chains recursively, and then returns. Lines before the redirect have
                        // already been applied, and lines after it are skipped.
                        case "redirect":
                            ReadConnectIni(line_split[1].Trim());
                            return;
                        case "servername":
                            if (!string.IsNullOrEmpty(school.CustomSettings["server"]))
                                break;

                            school.CustomSettings["server"] = line_split[1].Trim();
                            break;
                        case "databasename":
                            if (string.IsNullOrEmpty(school.CustomSettings["database"]))
                                school.CustomSettings["database"] = line_split[1].Trim();

                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Needs server, database, username and password settings. GetDatabaseSignature must run
        /// first because its signature is passed to Init. Cache is set statically, so the new
        /// DatabaseMode and the third-party login flag affect the whole process, not just this
        /// client.
        /// </summary>
        public void LogInToSIMS()
        {
            login_process = new Login(school.CustomSettings["server"], school.CustomSettings["database"]);
            signature = login_process.GetDatabaseSignature(school.CustomSettings["username"], school.CustomSettings["password"], "TPA1", true);
            login_process.Init(signature, school.CustomSettings["username"], school.CustomSettings["password"]);
            DatabaseMode mode = new DatabaseMode(false);
            Cache.CurrentDatabase.DatabaseMode = mode;
            DocumentServers docProc = new DocumentServers();
            Cache.ThirdPartyLogin = true;
        }

        /// <summary>
        /// Does nothing when no session is open, so a second call, or a call before logging in, has
        /// no effect; clearing both fields lets a later LogInToSIMS start fresh.
        /// </summary>
        public void LogOutOfSIMS()
        {
            if (signature != 0)
            {
                login_process.Logout();

                login_process = null;
                signature = 0;
            }
        }

        /// <summary>
        /// Runs the report without a parameter file.
        /// </summary>
        public List<Dictionary<string, string>> RunReport(FrogExtractorLibrary.Settings.School school, string report_name)
        {
            return RunReport(school, report_name, false);
        }

        /// <summary>
        /// Only the first table of the parsed DataSet is used: each row becomes a dictionary from
        /// column name to the cell's ToString text, so database nulls become empty strings.
        /// install_reports is read from the school argument, while the connection arguments come
        /// from the school this client was built with.
        /// </summary>
        public List<Dictionary<string, string>> RunReport(FrogExtractorLibrary.Settings.School school, string report_name, bool paramFile)
        {
            bool install_reports = false;
            // TryParse leaves the flag false for missing, empty or non-boolean text, so the report
            // is installed only when the setting parses as true.
            bool.TryParse(school.CustomSettings["install_reports"], out install_reports);

            if (install_reports)
                InstallReport(report_name);

            Process reporter = new Process();
            reporter.StartInfo.CreateNoWindow = true;
            reporter.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            reporter.StartInfo.UseShellExecute = false;
            reporter.StartInfo.RedirectStandardOutput = true;
            reporter.StartInfo.StandardOutputEncoding = System.Text.Encoding.UTF8;
            // Each setting value goes through QuoteArgument so a password containing spaces or
            // quotes stays one argument; the report name gets a fixed prefix and is quoted without
            // escaping.
            reporter.StartInfo.Arguments = @"/SERVERNAME:" + QuoteArgument(this.school.CustomSettings["server"]) + " /DATABASENAME:" + QuoteArgument(this.school.CustomSettings["database"]) +
            " /USER:" + QuoteArgument(this.school.CustomSettings["username"]) + " /PASSWORD:" + QuoteArgument(this.school.CustomSettings["password"]) + " /REPORT:\"FROG_" + report_name + "\" /QUIET";

            // The parameter file is looked up in the Reports folder of the installation path as
            // PARAMS_ plus the report name plus .xml.
            if (paramFile)
                reporter.StartInfo.Arguments += " /PARAMFILE:\"" + Controller.Instance.InstallationPath() + @"\Reports\PARAMS_" + report_name + ".xml\"";

            reporter.StartInfo.FileName = sims_installation_path + @"\CommandReporter.exe";
            reporter.Start();
            StreamReader results = reporter.StandardOutput;

            DataSet dataset = new DataSet();
            // ReadXml consumes the output before WaitForExit, so the child can finish writing
            // without blocking on a full pipe; ReadSchema needs the reporter to emit its schema
            // along with the data.
            dataset.ReadXml(results, XmlReadMode.ReadSchema);
            reporter.WaitForExit();
            results.Close();
            results = null;
            reporter.Close();
            reporter = null;

            List<Dictionary<string, string>> dict_list = new List<Dictionary<string, string>>();
            // If converting one row fails, the error is logged and printed and that row is
            // skipped, while later rows are still processed; with columns Id and Name, a row 12,
            // Maths becomes {Id: 12, Name: Maths}.
            foreach (DataRow row in dataset.Tables[0].Rows)
            {
                try
                {
                    Dictionary<string, string> dict = new Dictionary<string, string>();

                    for (int i = 0; i < dataset.Tables[0].Columns.Count; i++)
                    {
                        dict.Add(dataset.Tables[0].Columns[i].ColumnName, row[i].ToString());
                    }

                    dict_list.Add(dict);

                }
                catch (Exception ex)
                {

                    Controller.Instance.Logs().LogError(school, "Error running " + report_name + " report: " + ex.Message);
                    Console.WriteLine(ex.Message);

                }
            }
            
            dataset = null;
            GC.Collect();
            
            return (dict_list);
        }

        /// <summary>
        /// Runs the importer with the same quoted credentials and the report definition file from
        /// the Reports folder of the installation path, reading all output before waiting for exit.
        /// The result comes only from text in that output; any unrecognised output is logged in
        /// full and returns false.
        /// </summary>
        public bool InstallReport(string report_name)
        {
            string output = string.Empty;

            ProcessStartInfo report_installer = new ProcessStartInfo();
            report_installer.FileName = sims_installation_path + "/CommandReportImporter.exe";

            report_installer.Arguments = 
                @"/SERVERNAME:" + QuoteArgument(school.CustomSettings["server"]) + 
                " /DATABASENAME:" + QuoteArgument(school.CustomSettings["database"]) +
                " /USER:" + QuoteArgument(school.CustomSettings["username"]) + 
                " /PASSWORD:" + QuoteArgument(school.CustomSettings["password"]) + 
                " /REPORT:\"" + Controller.Instance.InstallationPath() + @"Reports\FROG_" + report_name + ".RptDef\"" +
                " /QUIET";

            report_installer.CreateNoWindow = true;
            report_installer.WindowStyle = ProcessWindowStyle.Hidden;
            report_installer.UseShellExecute = false;
            report_installer.RedirectStandardOutput = true;

            Process report_installer_process = new Process { StartInfo = report_installer };
            report_installer_process.Start();
            output = report_installer_process.StandardOutput.ReadToEnd();
            report_installer_process.WaitForExit();
            report_installer_process.Close();

            // Error markers are checked before the success marker, so output containing both
            // counts as failure; these two errors return false without logging.
            if (output.Contains("Password Error"))
                return false;
            if (output.Contains("not a valid SIMS User"))
                return false;
            if (output.Contains("Successfully Imported"))
                return true;

            Controller.Instance.Logs().LogError(school, "Error installing " + report_name + " report. Output: ");
            Controller.Instance.Logs().LogError(school, output);
            return false;
        }

        /// <summary>
        /// Wraps a value in double quotes for a Windows command line so it parses back as one
        /// argument; null becomes an empty quoted argument. Backslashes are counted and held back
        /// until the next character is known, because only a run of backslashes before a quote has
        /// special meaning.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (value == null)
                value = string.Empty;

            StringBuilder quoted = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char character in value)
            {
                if (character == '\\')
                {
                    backslashes++;
                    continue;
                }

                // A run of n backslashes before a quote becomes 2n+1, so every backslash and the
                // quote itself stay literal; for example, a, backslash, quote, b is written as a,
                // three backslashes, quote, b inside the outer quotes.
                if (character == '"')
                    quoted.Append('\\', backslashes * 2 + 1);
                else
                    quoted.Append('\\', backslashes);

                backslashes = 0;
                quoted.Append(character);
            }
            // Trailing backslashes are doubled because the closing quote follows them: C:\dir\
            // becomes "C:\dir\\", so the final quote is not escaped.
            quoted.Append('\\', backslashes * 2);
            quoted.Append('"');
            return quoted.ToString();
        }

        /// <summary>
        /// Every row needs an integer Id column; int.Parse throws on empty or non-numeric text, and
        /// because that is outside RunReport's per-row catch, the whole call fails.
        /// </summary>
        public List<int> StudentIds(FrogExtractorLibrary.Settings.School school)
        {
            List<int> personIds = new List<int>();
            foreach (Dictionary<string, string> row in RunReport(school, "Users_Students_Ids"))
            {
                personIds.Add(int.Parse(row["Id"]));
            }
            return personIds;
        }

        /// <summary>
        /// Follows the same Id parsing rule as StudentIds, for a different report.
        /// </summary>
        public List<int> GroupsRegIds(FrogExtractorLibrary.Settings.School school)
        {
            List<int> personIds = new List<int>();
            foreach (Dictionary<string, string> row in RunReport(school, "Groups_Regs_Ids"))
            {
                personIds.Add(int.Parse(row["Id"]));
            }
            return personIds;
        }

        /// <summary>
        /// Follows the same Id parsing rule as StudentIds, for a different report.
        /// </summary>
        public List<int> GroupsTeachingIds(FrogExtractorLibrary.Settings.School school)
        {
            List<int> personIds = new List<int>();
            foreach (Dictionary<string, string> row in RunReport(school, "Groups_Teaching_Ids"))
            {
                personIds.Add(int.Parse(row["Id"]));
            }
            return personIds;
        }

        /// <summary>
        /// Maps each group Id to its SubjectId; Dictionary.Add throws ArgumentException if the
        /// report returns the same Id twice.
        /// </summary>
        public Dictionary<int, int> GroupsSubjectIds(FrogExtractorLibrary.Settings.School school)
        {
            Dictionary<int, int> personIds = new Dictionary<int, int>();
            foreach (Dictionary<string, string> row in RunReport(school, "Groups_Teaching_Subjects"))
            {
                personIds.Add(int.Parse(row["Id"]), int.Parse(row["SubjectId"]));
            }
            return personIds;
        }
        
        /// <summary>
        /// Returns the Id of each period that Periods keeps, in the same order.
        /// </summary>
        public List<string> PeriodIds(FrogExtractorLibrary.Settings.School school)
        {
            List<string> periodIds = new List<string>();
            List<FrogExtractorLibrary.Data.Timetables.Period> periods = Periods(school);
            foreach (FrogExtractorLibrary.Data.Timetables.Period period in periods)
            {
                periodIds.Add(period.Id);
            }
            return periodIds;
        }

        /// <summary>
        /// Keeps rows that have ModelId, StartDate, EndDate, Name and Id columns and are current,
        /// and keeps only the first row for each Id. A row is current when now lies between
        /// StartDate and EndDate inclusive, or when EndDate is DateTime.MinValue, which ParseDate
        /// returns for unparseable text; because &amp;&amp; binds tighter than ||, such a row is
        /// kept whatever StartDate holds.
        /// </summary>
        public List<FrogExtractorLibrary.Data.Timetables.Period> Periods(FrogExtractorLibrary.Settings.School school)
        {
            Dictionary<string, FrogExtractorLibrary.Data.Timetables.Period> periods = new Dictionary<string, FrogExtractorLibrary.Data.Timetables.Period>();
            FrogExtractorLibrary.Data.Timetables.Period period = new FrogExtractorLibrary.Data.Timetables.Period();
            foreach (Dictionary<string, string> row in RunReport(school, "Timetables_Periods"))
            {
                if (row.ContainsKey("ModelId") && row.ContainsKey("StartDate") && row.ContainsKey("EndDate") && row.ContainsKey("Name") && row.ContainsKey("Id"))
                {
                    period = new FrogExtractorLibrary.Data.Timetables.Period();
                    DateTime start_date = Controller.Instance.ParseDate(row["StartDate"]);
                    DateTime end_date = Controller.Instance.ParseDate(row["EndDate"]);

                    if (DateTime.Now >= start_date && DateTime.Now <= end_date || end_date == DateTime.MinValue)
                    {
                        period.Id = row["Id"];
                        period.Name = row["Name"];
                        // Order is the numeric Id, so a non-integer Id throws here; DayId joins
                        // ModelId and DayName with '#', so ModelId 4 and DayName Mon give 4#Mon.
                        period.Order = int.Parse(row["Id"]);
                        period.DayId = row["ModelId"] + "#" + row["DayName"];
                        if (!periods.ContainsKey(period.Id))
                            periods.Add(period.Id, period);
                    }
                }
            }
            return periods.Values.ToList();
        }
    }
}
