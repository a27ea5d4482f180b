// The host's part, and no more: builds a school from the arguments, tests the connection, and
// runs every job the plug-in's gateways offer, printing each record.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using FrogExtractorLibrary.Gateways;
using FrogExtractorLibrary.Settings;

namespace SIMSExtractorExample
{
    internal static class Program
    {
        /// <summary>
        /// The one School object that every gateway call receives: it is filled first from the
        /// plug-in's default custom settings and then from the arguments, before any job runs.
        /// </summary>
        private static readonly School school = new School();
        /// <summary>
        /// Collects the name of each job whose availability check returned false, so that all of
        /// them are printed together on one line near the end of Main.
        /// </summary>
        private static readonly List<string> notOffered = new List<string>();
        /// <summary>
        /// Set only by a "from=" argument. Dated uses the by-dates path only when both from and to
        /// are set, but the per-student document job uses each of them on its own.
        /// </summary>
        private static DateTime? from;
        private static DateTime? to;
        /// <summary>
        /// Counts the jobs that threw. Main returns 2 when this is non-zero, which separates a
        /// partial run from a failed connection, which returns 1.
        /// </summary>
        private static int failures;

        /// <summary>
        /// Arguments are key=value: the plug-in's settings (server, database, username, password,
        /// group_code, install_reports, require_username), the school's extract_with_no_status,
        /// contextual_data and email, and from and to for the dated jobs, which otherwise take
        /// the latest.
        /// </summary>
        private static int Main(string[] args)
        {
            SIMSExtractorLibAdvance.Controller controller = SIMSExtractorLibAdvance.Controller.Instance;
            Console.WriteLine(controller.Name() + " " + controller.VersionMajor() + "." + controller.VersionMinor() + "." + controller.VersionBuild() + " " + controller.ReleaseStatus());

            // The defaults are loaded before the arguments are read, so an argument with the same
            // key replaces its default, and every setting that is not given keeps its default.
            foreach (Custom setting in controller.CustomSettings())
                school.CustomSettings[setting.Key] = setting.DefaultValue;
            foreach (string argument in args)
            {
                // A limit of 2 keeps any later '=' in the value, so "password=a=b" gives the key
                // "password" and the value "a=b". An argument with no '=' gives an empty value.
                string[] pair = argument.Split(new[] { '=' }, 2);
                string value = pair.Length > 1 ? pair[1] : string.Empty;
                // Keys are matched by exact, case-sensitive text. Any key not listed here,
                // including a misspelled one such as "From", goes into CustomSettings unchanged.
                switch (pair[0])
                {
                    case "from":
                        // The date is parsed with the invariant culture, so "2024-03-01" reads the
                        // same on any machine. Text that does not parse throws here, outside any
                        // try, and ends the program before it connects.
                        from = DateTime.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "to":
                        to = DateTime.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "extract_with_no_status":
                        // bool.Parse accepts "true" or "false" in any letter case. An empty value,
                        // as from "email" with no '=', throws.
                        school.Settings.Documents.ExtractWithNoStatus = bool.Parse(value);
                        break;
                    case "contextual_data":
                        school.Settings.Basic.Users.Students.ContextualData = bool.Parse(value);
                        break;
                    case "email":
                        school.Settings.Basic.Users.Students.Email = bool.Parse(value);
                        break;
                    default:
                        // A repeated key keeps its last value.
                        school.CustomSettings[pair[0]] = value;
                        break;
                }
            }

            // Pre-configuration is given the completed school before the connection test, and
            // every job below runs only after that test succeeds.
            controller.PreConfiguration(school);
            if (!controller.ConnectionTest(school))
            {
                // This returns 1 before any job runs, so nothing is extracted and nothing is added
                // to notOffered.
                Console.WriteLine("Connection failed: " + controller.connectionError.Message);
                return 1;
            }
            Console.WriteLine("Connected to " + school.CustomSettings["database"] + " on " + school.CustomSettings["server"] + " as " + school.CustomSettings["username"]);

            controller.SIMSVersionCheck(null);
            // InstallationPath already ends with a directory separator, so the file name can be
            // appended directly. If the file does not exist, the read on the next line throws
            // outside any try.
            string config = controller.InstallationPath() + "configuration.exe.config";
            Console.WriteLine("Version check wrote " + config + ":");
            Console.Write(File.ReadAllText(config));

            // This overload calls the gateway's Has and, only if it returns true, its Extract with
            // the shared school.
            Extract("Addresses", controller.Addresses());
            Extract("Admin.AcademicYears", controller.Admin().AcademicYears());

            AssessmentGateway assessment = controller.Assessment();
            Extract("Assessment.Aspects", assessment.Aspects());
            // A job of this kind is only reported as offered or not offered. No records are
            // fetched.
            Offers("Assessment.Documents", assessment.Documents().Has());
            Offers("Assessment.Groups", assessment.Groups().Has());
            Dated("Assessment.Results", assessment.Results());
            Extract("Assessment.Resultsets", assessment.Resultsets());

            var codes = controller.Attendance().Codes();
            // The lambda defers the call, so ExtractRegistration runs only when HasRegistration
            // returned true.
            Extract("Attendance.Codes.Registration", codes.HasRegistration(), () => codes.ExtractRegistration(school));
            Extract("Attendance.Codes.Lesson", codes.HasLesson(), () => codes.ExtractLesson(school));
            Dated("Attendance.Lessons", controller.Attendance().Lessons());
            Dated("Attendance.Registrations", controller.Attendance().Registrations());
            Offers("Attendance.Registrations.Summary", controller.Attendance().Registrations().HasSummary());

            Offers("Behaviour.Detentions", controller.Behaviour().Detentions().Has());
            Dated("Behaviour.Negative", controller.Behaviour().Negative());
            Dated("Behaviour.Positive", controller.Behaviour().Positive());

            DocumentsGateway documents = controller.Documents();
            Offers("Documents", documents.Has());
            // The category ids are kept for the per-student document jobs. If the categories job
            // is not offered or throws, this list is empty and is still passed on.
            List<string> categories = Extract("Documents.Categories", documents.Categories()).Select(category => category.Id).ToList();

            Extract("ExamTimetables", controller.ExamTimetables());

            GradesetsGateway gradesets = controller.Gradesets();
            // The gradesets gateway is itself a list gateway, so it is extracted directly as well
            // as through its Grades and History children.
            Extract("Gradesets", gradesets);
            Extract("Gradesets.Grades", gradesets.Grades());
            Extract("Gradesets.History", gradesets.History());

            GroupsGateway groups = controller.Groups();
            Extract("Groups.House", groups.House());
            Extract("Groups.Other", groups.Other());
            Extract("Groups.Registration", groups.Registration());
            Extract("Groups.Teaching", groups.Teaching());
            Extract("Groups.Year", groups.Year());
            Extract("Groups.Members.House", groups.Members().House());
            Extract("Groups.Members.Other", groups.Members().Other());
            Extract("Groups.Members.Registration", groups.Members().Registration());
            Extract("Groups.Members.Teaching", groups.Members().Teaching());
            Extract("Groups.Members.Year", groups.Members().Year());

            Extract("Rooms", controller.Rooms());
            SubjectsGateway subjects = controller.Subjects();
            Extract("Subjects.Active", subjects.HasActive(), () => subjects.ExtractActive(school));
            Extract("Subjects.Full", subjects.HasFull(), () => subjects.ExtractFull(school));

            TimetablesGateway timetables = controller.Timetables();
            Extract("Timetables.Days", timetables.Days());
            Extract("Timetables.Instances", timetables.Instances());
            Extract("Timetables.Lessons", timetables.Lessons());
            Extract("Timetables.Periods", timetables.Periods());

            var parents = controller.Users().Parents();
            Extract("Users.Parents", parents.Has(), () => parents.ExtractParents(school));
            Extract("Users.Parents.PreAdmin", parents.HasPreAdmin(), () => parents.ExtractPreAdminParents(school));
            Extract("Users.Parents.DualReg", parents.HasDualReg(), () => parents.ExtractDualRegParents(school));
            Extract("Users.Parents.Guest", parents.HasGuest(), () => parents.ExtractGuestParents(school));
            var relationships = parents.Relationships();
            Extract("Users.Parents.Relationships", relationships);
            Extract("Users.Parents.Relationships.PreAdmin", relationships.HasPreAdmin(), () => relationships.ExtractPreAdmin(school));
            Extract("Users.Parents.Relationships.DualReg", relationships.HasDualReg(), () => relationships.ExtractDualReg(school));
            Extract("Users.Parents.Relationships.Guest", relationships.HasGuest(), () => relationships.ExtractGuest(school));

            var staff = controller.Users().Staff();
            Extract("Users.Staff.Teaching", staff.HasTeaching(), () => staff.ExtractTeaching(school));
            Extract("Users.Staff.PreAdminTeaching", staff.HasPreAdminTeaching(), () => staff.ExtractPreAdminTeaching(school));
            Extract("Users.Staff.NonTeaching", staff.HasNonTeaching(), () => staff.ExtractNonTeaching(school));
            Extract("Users.Staff.PreAdminNonTeaching", staff.HasPreAdminNonTeaching(), () => staff.ExtractPreAdminNonTeaching(school));
            Extract("Users.Staff.SupplyTeachers", staff.HasSupplyTeachers(), () => staff.ExtractSupplyTeachers(school));
            Offers("Users.Staff.Photos", staff.Photos().Has());

            var students = controller.Users().Students();
            // The active students returned here drive the per-student document jobs below. If this
            // job is not offered or fails, the list is empty and no per-student job runs.
            var active = Extract("Users.Students.Active", students.HasActive(), () => students.ExtractActive(school));
            Extract("Users.Students.DualReg", students.HasDualReg(), () => students.ExtractDualReg(school));
            Extract("Users.Students.Guest", students.HasGuest(), () => students.ExtractGuest(school));
            Extract("Users.Students.Leavers", students.HasLeavers(), () => students.ExtractLeavers(school));
            Extract("Users.Students.Pre", students.HasPre(), () => students.ExtractPre(school));
            Offers("Users.Students.Photos", students.Photos().Has());

            // Each student is a separate job named by the student's id, so an exception for one
            // student is counted and reported while the loop goes on to the others.
            if (documents.HasByStudents())
            {
                foreach (var student in active)
                    Extract("Documents.ByStudent " + student.Id, true, () =>
                    {
                        // Each missing bound falls back on its own: with no "from", the window
                        // starts 14 days before now; with no "to", it ends now. For example,
                        // "from=2024-01-01" alone gives 2024-01-01 up to the current time.
                        // DateTime.Now is read again for each student.
                        var found = documents.ExtractDocumentsByStudent(school, student.Id, from ?? DateTime.Now.AddDays(-14), to ?? DateTime.Now, categories);
                        foreach (var document in found)
                            Console.WriteLine("  " + (documents.SaveDocumentLocally(document) ? "saved " : "could not save ") + document.LocalFilename);
                        return found;
                    });
            }
            else
                notOffered.Add("Documents.ByStudents");

            // When every job was offered, this prints "Not offered: " with nothing after it.
            Console.WriteLine("Not offered: " + string.Join(", ", notOffered));
            // Post-configuration and the log-out come after every job, including the per-student
            // jobs.
            controller.PostConfiguration(school);
            SIMSExtractorLibAdvance.ClientFactory.Instance.Build(school).LogOutOfSIMS();
            // The exit codes are 0 when no job threw, 1 when the connection test failed (returned
            // earlier), and 2 when at least one job threw.
            return failures == 0 ? 0 : 2;
        }

        private static List<T> Extract<T>(string name, ListGateway<T> gateway)
        {
            return Extract(name, gateway.Has(), () => gateway.Extract(school));
        }

        /// <summary>
        /// By dates when from and to are given, else the latest.
        /// </summary>
        private static void Dated<T>(string name, DatedGateway<T> gateway)
        {
            // Both bounds are needed for the by-dates path. If only one is given, the job falls
            // back to the latest records and that bound is ignored. The " by dates" or " latest"
            // suffix in the printed name shows which path ran.
            if (from.HasValue && to.HasValue)
                Extract(name + " by dates", gateway.HasByDates(), () => gateway.ExtractByDates(school, from.Value, to.Value));
            else
                Extract(name + " latest", gateway.HasLatest(), () => gateway.ExtractLatest(school));
        }

        /// <summary>
        /// A gateway that only says whether it offers anything.
        /// </summary>
        private static void Offers(string name, bool has)
        {
            // An availability-only job that is not offered is listed in notOffered in the same way
            // as an extractable one.
            if (has)
                Console.WriteLine(name + ": offered");
            else
                notOffered.Add(name);
        }

        /// <summary>
        /// Prints the name and then one line per record with its field values, and gives the
        /// records; a job that throws is reported, gives none, and the rest go on.
        /// </summary>
        private static List<T> Extract<T>(string name, bool has, Func<List<T>> extract)
        {
            // Starting from an empty list means that a job that is not offered, or whose extract
            // call throws, gives an empty list. If the exception comes instead while printing, the
            // records already extracted are still returned even though the job is counted as a
            // failure.
            List<T> records = new List<T>();
            if (!has)
            {
                notOffered.Add(name);
                return records;
            }

            Console.WriteLine(name + ":");
            try
            {
                records = extract();
                foreach (T record in records)
                    Console.WriteLine("  " + string.Join(", ", record.GetType().GetProperties().Select(property => property.Name + "=" + Text(property.GetValue(record)))));
            }
            catch (Exception ex)
            {
                failures++;
                Console.WriteLine("  failed: " + ex.Message);
            }
            return records;
        }

        /// <summary>
        /// Turns one property value into text for a record line. A boxed nullable date that has a
        /// value is caught by the DateTime test, while a null value of any type becomes an empty
        /// string through Convert.ToString.
        /// </summary>
        private static string Text(object value)
        {
            if (value is DateTime)
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
            // Strings are excluded because a string is itself enumerable and would otherwise print
            // as its characters, for example "[a,b,c]".
            if (value is IEnumerable && !(value is string))
                return "[" + string.Join(",", ((IEnumerable)value).Cast<object>()) + "]";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
