/*
 * Turns the rows of several staff reports into Staff objects for one school. Each _Extract
 * override passes a report name and a status to ParseTeachers. ParseTeachers fetches the rows
 * through ClientFactory and has ParseTeacher build one Staff per row, leaving out rows that
 * ParseTeacher rejects with null. Unlike the parent and student gateways, this list keeps every
 * accepted row, so a repeated ID gives repeated Staff entries. A single instance is kept in a
 * static field and holds the controller given on the first Instance call.
 */
using System;
using System.Collections.Generic;

using FrogExtractorLibrary.Data.Users;

namespace SIMSExtractorLibAdvance.Gateways.Users
{
    public class StaffGateway: FrogExtractorLibrary.Gateways.Users.StaffGateway
    {
        private static StaffGateway instance;

        private SIMSExtractorLibAdvance.Controller controller;
        private StaffGateway(SIMSExtractorLibAdvance.Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// Create an instance of the StaffGateway object
        /// </summary>
        /// <returns>Instance of Staff Gateway</returns>
        public static StaffGateway Instance(SIMSExtractorLibAdvance.Controller controller)
        {
            // Only the first call's controller is kept. Later calls return the same instance
            // whatever controller they pass.
            if (instance == null)
            {
                instance = new StaffGateway(controller);
            }
            return instance;
        }

        public override FrogExtractorLibrary.Gateways.Users.Photos.StaffGateway Photos()
        {
            return SIMSExtractorLibAdvance.Gateways.Users.Photos.StaffGateway.Instance(this.controller);
        }

        protected override bool _HasTeaching()
        {
            return true;
        }
        protected override bool _HasPreAdminTeaching()
        {
            return true;
        }
        protected override bool _HasNonTeaching()
        {
            return true;
        }

        protected override bool _HasPreAdminNonTeaching()
        {
            return true;
        }

        protected override bool _HasSupplyTeachers()
        {
            // Supply teachers are the only staff kind reported as not available; the other four
            // _Has overrides return true.
            return false;
        }

        protected override List<Staff> _ExtractTeaching(FrogExtractorLibrary.Settings.School school)
        {
            return ParseTeachers(school, "Users_Teachers", StaffStatus.Active);
        }

        protected override List<Staff> _ExtractPreAdminTeaching(FrogExtractorLibrary.Settings.School school)
        {
            // The two pre-admission reports give PreReg, and the other reports give Active.
            return ParseTeachers(school, "Users_PreAdminTeachers", StaffStatus.PreReg);
        }

        protected override List<Staff> _ExtractNonTeaching(FrogExtractorLibrary.Settings.School school)
        {
            return ParseTeachers(school, "Users_NonTeaching", StaffStatus.Active);
        }

        protected override List<Staff> _ExtractPreAdminNonTeaching(FrogExtractorLibrary.Settings.School school)
        {
            return ParseTeachers(school, "Users_PreAdminNonTeaching", StaffStatus.PreReg);
        }

        protected override List<Staff> _ExtractSupplyTeachers(FrogExtractorLibrary.Settings.School school)
        {
            return ParseTeachers(school, "Users_Supply", StaffStatus.Active);
        }

        public List<Staff> ParseTeachers(FrogExtractorLibrary.Settings.School school, string report_name, FrogExtractorLibrary.Data.Users.StaffStatus status)
        {
            bool use_username = false;
            // Any text other than "true" or "false", in any case, leaves use_username false, which
            // turns the username check off.
            Boolean.TryParse(school.CustomSettings["require_username"], out use_username);
            
            
            List<Staff> teachers = new List<Staff>();
            Staff curr_teacher = new Staff();
            var staff_data = ClientFactory.Instance.Build(school).RunReport(school, report_name);
            foreach (Dictionary<string, string> teacher in staff_data)
            {
                // ParseTeacher returns null for a row with no ID column or a row rejected for a
                // missing username, and those rows are not added.
                curr_teacher = ParseTeacher(teacher, status, use_username, school);
                if (curr_teacher != null) { teachers.Add(curr_teacher); }
            }
            return teachers;
        }

        /// <summary>
        /// Builds a Staff from one row keyed by column name, or returns null. The key column here
        /// is "ID" in capitals. Every other column is copied only if present, so an absent column
        /// leaves that Staff property at its default. Status, Id, names and Username are set before
        /// the username check, and dates, gender and codes only after it.
        /// </summary>
        private Staff ParseTeacher(Dictionary<string, string> report_row, FrogExtractorLibrary.Data.Users.StaffStatus status, bool require_username, FrogExtractorLibrary.Settings.School school)
        {
            Staff teacher = null;
            if (report_row.ContainsKey("ID"))
            {
                teacher = new Staff();
                teacher.Status = status;
                teacher.Id = report_row["ID"];
                if (report_row.ContainsKey("ChosenForename")) { teacher.ChosenForename = report_row["ChosenForename"]; }
                if (report_row.ContainsKey("LegalForename")) { teacher.LegalForename = report_row["LegalForename"]; }
                if (report_row.ContainsKey("MiddleName")) { teacher.MiddleName = report_row["MiddleName"]; }
                if (report_row.ContainsKey("ChosenSurname")) { teacher.ChosenSurname = report_row["ChosenSurname"]; }
                if (report_row.ContainsKey("LegalSurname")) { teacher.LegalSurname = report_row["LegalSurname"]; }
                if (report_row.ContainsKey("Username")) { teacher.Username = report_row["Username"]; }
                // The warning uses the legal names read just above, so a row without them logs
                // blank names.
                if (require_username && string.IsNullOrEmpty(teacher.Username))
                {
                    this.controller.Logs().LogWarn(school, "Staff: " + teacher.LegalForename + " " + teacher.LegalSurname + " ignored due to empty username");
                    return null;
                }
                if (report_row.ContainsKey("DOB"))
                {
                    DateTime dob = DateTime.MinValue;
                    // DateTime.TryParse sets its out value to DateTime.MinValue when the text
                    // cannot be parsed. An empty or malformed DOB is therefore stored as MinValue
                    // rather than left unset, and StartDate below behaves the same way.
                    DateTime.TryParse(report_row["DOB"], out dob);
                    teacher.DateOfBirth = dob;
                }
                if (report_row.ContainsKey("StartDate"))
                {
                    DateTime start = DateTime.MinValue;
                    DateTime.TryParse(report_row["StartDate"], out start);
                    teacher.StartDate = start;
                }
                // Gender is converted only when the column exists, so a row without it keeps the
                // Staff default.
                if (report_row.ContainsKey("Gender")) { teacher.Gender = GenderFactory(report_row["Gender"]); }
                // The TeacherNumber column fills the TeachingNumber property.
                if (report_row.ContainsKey("TeacherNumber")) { teacher.TeachingNumber = report_row["TeacherNumber"]; }
                if (report_row.ContainsKey("StaffCode")) { teacher.StaffCode = report_row["StaffCode"]; }
                if (report_row.ContainsKey("Title")) { teacher.Title = report_row["Title"]; }
                if (report_row.ContainsKey("EmailPrimary")) { teacher.EmailPrimary = report_row["EmailPrimary"]; }
            }

            return teacher;
        }

        /// <summary>
        /// Matching is case-insensitive: "M" and "male" give Male, "F" and "Female" give Female,
        /// and anything else, such as "Unknown" or an empty string, gives Unknown.
        /// </summary>
        public Gender GenderFactory(string input)
        {
            switch (input.ToLower())
            {
                case "male":
                case "m":
                    return Gender.Male;
                case "female":
                case "f":
                    return Gender.Female;
                default:
                    return Gender.Unknown;
            }
        }

    }
}
