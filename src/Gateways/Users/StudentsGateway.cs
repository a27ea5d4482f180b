/*
 * Builds Student objects for one school from several student reports and adds contextual flags
 * drawn from further reports. Each _Extract override passes a report name and a param_file flag to
 * ParseStudents. ParseStudents first reloads the traveller and free-school-meal ID lists, then
 * runs the main report and has ParseStudent build one Student per row, keeping the first Student
 * for each Id. ParseStudent reads those two lists, so they must be filled before any row is
 * parsed. The guest extract first rewrites the Date values in a parameter XML file under the
 * installation path, and the remaining factory methods map report text to library enums.
 */
using FrogExtractorLibrary.Data.Users;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace SIMSExtractorLibAdvance.Gateways.Users
{
    public class StudentsGateway : FrogExtractorLibrary.Gateways.Users.StudentsGateway
    {
        private static StudentsGateway instance;

        private SIMSExtractorLibAdvance.Controller controller;
        /// <summary>
        /// Holds the IDs of students whose traveller record covers the current moment. The list is
        /// rebuilt on each ParseStudents call and read by ParseStudent. The SEN and FSM lists below
        /// are filled the same way by their own Parse methods.
        /// </summary>
        private List<string> student_travellers = new List<string>();
        private List<string> student_sen = new List<string>();
        private List<string> student_fsm = new List<string>();

        /// <summary>
        /// Create an instance of the StudentsGateway object
        /// </summary>
        private StudentsGateway(SIMSExtractorLibAdvance.Controller controller)
        {
            this.controller = controller;

            // These flags are inherited from the base gateway, and all eight are switched on for
            // the single instance.
            this.include_eal = true;
            this.include_freeschoolmeals = true;
            this.include_incare = true;
            this.include_isgifted = true;
            this.include_istraveller = true;
            this.include_pupilpremium = true;
            this.include_sen = true;
            this.include_servicechildren = true;
        }

        public static StudentsGateway Instance(SIMSExtractorLibAdvance.Controller controller)
        {
            // The controller argument is used only when no instance exists yet. Later calls get
            // the first instance back.
            if (instance == null)
            {
                instance = new StudentsGateway(controller);
            }
            return instance;
        }

        public override FrogExtractorLibrary.Gateways.Users.Photos.StudentsGateway Photos()
        {
            return SIMSExtractorLibAdvance.Gateways.Users.Photos.StudentsGateway.Instance(this.controller);
        }

        protected override bool _HasActive()
        {
            return true;
        }
        protected override bool _HasDualReg()
        {
            return true;
        }
        protected override bool _HasGuest()
        {
            return true;
        }
        protected override bool _HasLeavers()
        {
            // Leavers are the only student kind that returns false among the five _Has overrides.
            return false;
        }
        protected override bool _HasPre()
        {
            return true;
        }

        protected override List<Student> _ExtractActive(FrogExtractorLibrary.Settings.School school)
        {
            return ParseStudents(school, "Users_Students_Active", false);
        }
        protected override List<Student> _ExtractDualReg(FrogExtractorLibrary.Settings.School school)
        {
            return ParseStudents(school, "Users_Students_Dual", false);
        }
        protected override List<Student> _ExtractGuest(FrogExtractorLibrary.Settings.School school)
        {
            // Each element named Date, at any depth in the parameter file, is set to today's local
            // date at midnight: the "yyyy-MM-dd" text followed by "T00:00:00". The file is saved
            // back in place before ParseStudents runs the guest report with param_file set to
            // true. The other extracts pass false.
            XDocument xmlDoc = XDocument.Load(controller.InstallationPath() + "\\Reports\\PARAMS_Users_Students_Guest.xml");
            IEnumerable<XElement> elements = xmlDoc.Descendants("Date");//find element with given childname
            foreach (XElement element in elements)
            {
                //set value of element
                element.SetValue(DateTime.Now.ToString("yyyy-MM-dd") + "T00:00:00");
            }
            xmlDoc.Save(controller.InstallationPath() + "\\Reports\\PARAMS_Users_Students_Guest.xml");

            return ParseStudents(school, "Users_Students_Guest", true);
        }
        protected override List<Student> _ExtractLeavers(FrogExtractorLibrary.Settings.School school)
        {
            return ParseStudents(school, "Users_Students_Leavers", false);
        }
        protected override List<Student> _ExtractPre(FrogExtractorLibrary.Settings.School school)
        {
            return ParseStudents(school, "Users_Students_Pre", false);
        }

        /// <summary>
        /// Rebuilds student_travellers from the traveller report. A row counts when its start date
        /// parsed and is before now and its end date is after now, and each ID is added only once.
        /// Every row must carry StartDate, EndDate and ID columns, because they are indexed
        /// directly.
        /// </summary>
        private void ParseTravellerDetails(FrogExtractorLibrary.Settings.School school)
        {
            student_travellers = new List<string>();
            List<Dictionary<string, string>> data_list = ClientFactory.Instance.Build(school).RunReport(school, "Users_Students_Travellers", false);
            foreach (Dictionary<string, string> data in data_list)
            {
                DateTime start = DateTime.MinValue;
                DateTime.TryParse(data["StartDate"], out start);
                DateTime end = DateTime.MaxValue;
                DateTime.TryParse(data["EndDate"], out end);
                // When EndDate is empty or cannot be parsed, TryParse overwrites the initial
                // MaxValue with MinValue, so this line turns it back into an open end. For
                // example, a past start with a blank end gives end = MaxValue and the ID is added.
                // A blank start gives start = MinValue, and the row is rejected by start >
                // MinValue.
                if (end == DateTime.MinValue) { end = DateTime.MaxValue; }

                if (end > DateTime.Now && start < DateTime.Now && start > DateTime.MinValue && !student_travellers.Contains(data["ID"]))
                {
                    student_travellers.Add(data["ID"]);
                }
            }
        }

        /// <summary>
        /// Applies the same date-window rule as the traveller method, filling student_sen from the
        /// SEN report.
        /// </summary>
        private void ParseSENDetails(FrogExtractorLibrary.Settings.School school)
        {
            student_sen = new List<string>();
            List<Dictionary<string, string>> data_list = ClientFactory.Instance.Build(school).RunReport(school, "Users_Students_SEN", false);
            foreach (Dictionary<string, string> data in data_list)
            {
                DateTime start = DateTime.MinValue;
                DateTime.TryParse(data["StartDate"], out start);
                DateTime end = DateTime.MaxValue;
                DateTime.TryParse(data["EndDate"], out end);
                if (end == DateTime.MinValue) { end = DateTime.MaxValue; }

                if (end > DateTime.Now && start < DateTime.Now && start > DateTime.MinValue && !student_sen.Contains(data["ID"]))
                {
                    student_sen.Add(data["ID"]);
                }
            }
        }

        /// <summary>
        /// Applies the same date-window rule, filling student_fsm. ParseStudent marks FSM true only
        /// for IDs found in this list.
        /// </summary>
        private void ParseFSMDetails(FrogExtractorLibrary.Settings.School school)
        {
            student_fsm = new List<string>();
            List<Dictionary<string, string>> data_list = ClientFactory.Instance.Build(school).RunReport(school, "Users_Students_FSM", false);
            foreach (Dictionary<string, string> data in data_list)
            {
                DateTime start = DateTime.MinValue;
                DateTime.TryParse(data["StartDate"], out start);
                DateTime end = DateTime.MaxValue;
                DateTime.TryParse(data["EndDate"], out end);
                if (end == DateTime.MinValue) { end = DateTime.MaxValue; }

                if (end > DateTime.Now && start < DateTime.Now && start > DateTime.MinValue && !student_fsm.Contains(data["ID"]))
                {
                    student_fsm.Add(data["ID"]);
                }
            }
        }

        /// <summary>
        /// Rows that give null, meaning no Id or a missing required username, are skipped. A
        /// repeated Id keeps the first Student built for it.
        /// </summary>
        public List<Student> ParseStudents(FrogExtractorLibrary.Settings.School school, string report, bool param_file)
        {

            bool use_username = false;
            Boolean.TryParse(school.CustomSettings["require_username"], out use_username);

            // Both lists are rebuilt here, before the main report, because ParseStudent checks
            // each student's Id against them. These two reports run on every call, even when
            // contextual data is off.
            ParseTravellerDetails(school);
            ParseFSMDetails(school);

            Dictionary<string, Student> unique_data = new Dictionary<string, Student>();

            Student curr_student = new Student();
            var students_data = ClientFactory.Instance.Build(school).RunReport(school, report, param_file);
            foreach (Dictionary<string, string> student in students_data)
            {
                curr_student = ParseStudent(student, use_username, school);
                if (curr_student != null && !unique_data.ContainsKey(curr_student.Id)) { unique_data.Add(curr_student.Id, curr_student); }
            }

            return unique_data.Values.ToList();
        }

        /// <summary>
        /// Builds one Student from a report row, or returns null when there is no Id column or a
        /// required username is missing. Unlike the optional columns, the five name columns are
        /// indexed directly. Each row with an Id must therefore carry ChosenForename,
        /// LegalForename, MiddleName, ChosenSurname and LegalSurname.
        /// </summary>
        public Student ParseStudent(Dictionary<string, string> report_row, bool require_username, FrogExtractorLibrary.Settings.School school)
        {
            Student student = null;
            if (report_row.ContainsKey("Id"))
            {
                student = new Student();
                student.Id = report_row["Id"];
                student.ChosenForename = report_row["ChosenForename"];
                student.LegalForename = report_row["LegalForename"];
                student.MiddleName = report_row["MiddleName"];
                student.ChosenSurname = report_row["ChosenSurname"];
                student.LegalSurname = report_row["LegalSurname"];
                if (report_row.ContainsKey("Username")) { student.Username = report_row["Username"]; }
                if (require_username && string.IsNullOrEmpty(student.Username))
                {
                    // Rejected students are logged with LogUsername, whereas the staff and parent
                    // gateways use LogWarn.
                    this.controller.Logs().LogUsername(school, "Student: " + student.LegalForename + " " + student.LegalSurname + " ignored due to empty username");
                    return null;
                }

                if (report_row.ContainsKey("DOB"))
                {
                    DateTime dob = DateTime.MinValue;
                    // An empty or malformed DOB, DOA or LeavingDate is stored as
                    // DateTime.MinValue, since TryParse sets that value on failure.
                    DateTime.TryParse(report_row["DOB"], out dob);
                    student.DateOfBirth = dob;
                }
                if (report_row.ContainsKey("DOA"))
                {
                    DateTime doa = DateTime.MinValue;
                    DateTime.TryParse(report_row["DOA"], out doa);
                    student.DateOfAdmission = doa;
                }

                if (report_row.ContainsKey("LeavingDate"))
                {
                    DateTime lda = DateTime.MinValue;
                    DateTime.TryParse(report_row["LeavingDate"], out lda);
                    student.DateOfLeaving = lda;
                }

                if (report_row.ContainsKey("ADNO")) { student.AdmissionNumber = report_row["ADNO"]; }
                if (report_row.ContainsKey("UPN")) { student.UPN = report_row["UPN"]; }
                if (report_row.ContainsKey("ULN")) { student.ULN = report_row["ULN"]; }

                if (report_row.ContainsKey("Year")) { student.CurrentYear = report_row["Year"]; }
                if (report_row.ContainsKey("YearID"))
                {
                    int year_id = 0;
                    // The YearID text passes through int parsing and back to a string, so "07" is
                    // stored as "7" and any non-numeric text as "0".
                    int.TryParse(report_row["YearID"], out year_id);
                    student.CurrentYearId = year_id.ToString();
                }
                if (report_row.ContainsKey("CurrentYear"))
                {
                    // Takes the first run of digits in the text, so "Year 10" gives 10. Text with
                    // no digit gives an empty match, which fails TryParse and leaves 0.
                    string cyear_s = Regex.Match(report_row["CurrentYear"], @"\d+").Value;
                    int cyear_i = 0;
                    int.TryParse(cyear_s, out cyear_i);
                    student.CurrentYearNumber = cyear_i;
                }

                if (report_row.ContainsKey("Gender")) { student.Gender = GenderFactory(report_row["Gender"]); }

                // With ContextualData off, none of these fields are set here, and the traveller,
                // SEN and FSM flags keep their Student defaults.
                if (school.Settings.Basic.Users.Students.ContextualData)
                {
                    if (report_row.ContainsKey("EthnicityCode")) { student.EthnicityCode = report_row["EthnicityCode"]; }
                    if (report_row.ContainsKey("Ethnicity")) { student.Ethnicity = report_row["Ethnicity"]; }
                    if (report_row.ContainsKey("Nationality")) { student.Nationality = report_row["Nationality"]; }
                    if (report_row.ContainsKey("FirstLanguage")) { student.FirstLanguage = report_row["FirstLanguage"]; }


                    // ParseBool counts only t, 1, true, y and yes, in any case, as true.
                    if (report_row.ContainsKey("EAL")) { student.EAL = ParseBool(report_row["EAL"]); }
                    if (report_row.ContainsKey("ServiceChildren")) { student.ServiceChildren = ParseBool(report_row["ServiceChildren"]); }
                    if (report_row.ContainsKey("PupilPremium")) { student.PupilPremium = ParseBool(report_row["PupilPremium"]); }
                    if (report_row.ContainsKey("Gifted")) { student.GiftedAndTalented = ParseBool(report_row["Gifted"]); }
                    if (report_row.ContainsKey("InCare")) { student.InCare = ParseBool(report_row["InCare"]); }

                    // The traveller and FSM flags come from the period lists built before parsing,
                    // not from columns of this row.
                    if (student_travellers.Contains(student.Id))
                    {
                        student.IsTraveller = true;
                    }
                    else
                    {
                        student.IsTraveller = false;
                    }

                    //Using SENStatusCode, if its N or empty SEN = false, otherwise true
                    if (report_row.ContainsKey("SENStatusCode"))
                    {
                        // The test is exact and case-sensitive, so a lower-case "n" or a single
                        // space gives SEN true.
                        if ((report_row["SENStatusCode"] == "N") || (report_row["SENStatusCode"] == ""))
                        {
                            student.SEN = false;
                        }
                        else
                        {
                            student.SEN = true;
                        }
                    }
                    else
                    {
                        student.SEN = false;
                    }

                    if (student_fsm.Contains(student.Id))
                    {
                        student.FSM = true;
                    }
                    else
                    {
                        student.FSM = false;
                    }
                }

                // EmailPrimary is copied only when the school's Email setting is on, whether or
                // not ContextualData is on.
                if (school.Settings.Basic.Users.Students.Email)
                {
                    if (report_row.ContainsKey("EmailPrimary")) { student.EmailPrimary = report_row["EmailPrimary"]; }
                }
            }

            return student;
        }

        /// <summary>
        /// Matching is case-insensitive. Every value outside the first group, including unlisted
        /// text such as "2", reaches the shared default branch and returns false.
        /// </summary>
        private bool ParseBool(string text)
        {
            switch (text.ToLower())
            {
                case "t":
                case "1":
                case "true":
                case "y":
                case "yes":
                    return true;

                case "f":
                case "0":
                case "false":
                case "n":
                case "no":
                default:
                    return false;
            }
        }

        /// <summary>
        /// Matching is case-insensitive: "M" and "male" give Male, "F" and "female" give Female,
        /// and any other text gives Unknown.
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

        /// <summary>
        /// Runs case-insensitive substring tests in a fixed order. Text containing "bus" wins even
        /// if it also contains "car" or "walk", so both "Minibus" and "Car or bus" give BusMinibus.
        /// Text matching none of the three gives None.
        /// </summary>
        public ModeOfTravel TravelModeFactory(string input)
        {
            input = input.ToLower();

            if (input.Contains("bus"))
            {
                return ModeOfTravel.BusMinibus;
            }
            else if (input.Contains("car"))
            {
                return ModeOfTravel.CarTaxi;
            }
            else if (input.Contains("walk"))
            {
                return ModeOfTravel.Walking;
            }
            else
            {
                return ModeOfTravel.None;
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive: only "N" and "Y" map to a status, while "y", "Yes"
        /// or an empty string give None.
        /// </summary>
        public BoarderStatus BoarderFactory(string input)
        {
            switch (input)
            {
                case "N":
                    return BoarderStatus.NonBoarder;
                case "Y":
                    return BoarderStatus.Boarder;
                default:
                    return BoarderStatus.None;
            }
        }

        /// <summary>
        /// Only these two exact strings give AsylumSeekerOrRefugee. Any other text, including the
        /// same words in a different case, gives NoAsylumStatus.
        /// </summary>
        public AsylumStatus AsylumStatusFactory(string input)
        {
            if (input == "Asylum Seeker" || input == "Refugee")
            {
                   return AsylumStatus.AsylumSeekerOrRefugee;
            }
            else
            {
                return AsylumStatus.NoAsylumStatus;
            }
        }

        /// <summary>
        /// Looks up the code exactly and case-sensitively, with several codes sharing a mode. "OTH"
        /// gives Other, and an unlisted or lower-case code gives None.
        /// </summary>
        public ModeOfTravel TravelFactory(string input)
        {
            switch (input)
            {
                case "TRN":
                case "MTL":
                    return ModeOfTravel.Train;
                case "LUL":
                    return ModeOfTravel.LondonUnderground;
                case "DSB":
                case "PSB":
                case "BNK":
                    return ModeOfTravel.BusMinibus;
                case "CAR":
                case "CRS":
                case "TXI":
                    return ModeOfTravel.CarTaxi;
                case "WLK":
                    return ModeOfTravel.Walking;
                case "CYC":
                    return ModeOfTravel.Cycle;
                case "OTH":
                    return ModeOfTravel.Other;

                default:
                    return ModeOfTravel.None;
            }
        }
    }
}
