using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Xunit;
using static SIMSExtractorLibAdvance.Tests.ReportJobTests;

namespace SIMSExtractorLibAdvance.Tests
{
    /// <summary>
    /// The jobs that call the school system's API, signed in through the connection test, and the
    /// branches they rest on.
    /// </summary>
    public class ApiJobTests
    {
        /// <summary>
        /// The one Controller shared by every test here; connectionError, read below, is whatever
        /// its latest ConnectionTest left.
        /// </summary>
        private static readonly Controller controller = Installation.Controller;

        private const string CodeColumns = "ID\tCode\tDescription\tStatisticalDescription\tActive";
        private const string IncidentColumns = "ID\tEventDate\tEventTime\tLocation\tDescription\tStatus\tActivityType\tEventInstanceID\tClassGroupID\tBehaviourType\tBullyingMode\tRecordedByID";
        private const string AchievementColumns = "ID\tEventDate\tDescription\tActivityType\tBehaviourType\tClassGroupID\tRecordedByID";
        private const string StudentLinkColumns = "EventID\tStudentID\tRole\tOutcome\tOutcomeDate\tPoints\tActionedByID";
        private const string DocumentColumns = "ID\tPersonID\tDocumentTypeID\tStatus\tAttachmentName\tLocalFilename\tLastModificationDate\tSummary";

        [Fact]
        public void ConnectionTestSignsInOrKeepsTheError()
        {
            var db = new TestDatabase().Table("DocumentTypes", "ID\tCode\tDescription");
            var missing = new TestDatabase();
            missing.School.CustomSettings["database"] = Path.Combine(missing.Folder, "none");
            var wrong = new TestDatabase();
            // A password that differs from the Users row gets past the constructor and fails in
            // GetDatabaseSignature, whose message names the user.
            wrong.School.CustomSettings["password"] = "wrong";

            Assert.False(controller.ConnectionTest(missing.School));
            Assert.Contains("No database at", controller.connectionError.Message);
            Assert.False(controller.ConnectionTest(wrong.School));
            Assert.Equal("Wrong password for tester", controller.connectionError.Message);
            // A successful test must clear the error kept from the failed ones before it.
            Assert.True(controller.ConnectionTest(db.School));
            Assert.Null(controller.connectionError);
            // Once signed in, the categories job reads the empty DocumentTypes table and gives no
            // rows.
            Assert.Empty(controller.Documents().Categories().Extract(db.School));
            ClientFactory.Instance.Build(db.School).LogOutOfSIMS();
            Assert.Throws<InvalidOperationException>(() => controller.Documents().Categories().Extract(db.School));
        }

        [Fact]
        public void AttendanceCodes()
        {
            var db = new TestDatabase()
                .Table("SessionCodes", CodeColumns, "1\t/\tPresent AM\tPresent\ttrue", "2\tI\tIllness\tAuthorised absence\tfalse", "2\tI\tRepeat\t\ttrue")
                .Table("LessonCodes", CodeColumns, "11\tL\tLate\tPresent\ttrue", "12\tO\tUnexplained\tUnauthorised Absence\tfalse", "11\tL\tRepeat\t\ttrue")
                .SignIn();
            // The statistical description "Authorised absence" comes back as AuthorisedAbsence, so
            // the job maps that text onto a fixed meaning rather than passing it through.
            var codes = controller.Attendance().Codes();

            // Registration codes are kept whether active or not, lesson codes only when active; a
            // repeated id is kept once.
            Assert.Equal(new[] { "1|/|Present AM|Present|False", "2|I|Illness|AuthorisedAbsence|False" },
                codes.ExtractRegistration(db.School).Select(c => string.Join("|", c.Id, c.Mark, c.Description, c.StatisticalCodeMeaning, c.IsLesson)));
            // Lesson code 11 is active and 12 is not, and the repeat of 11 is dropped, so one code
            // remains; IsLesson tells the two lists apart.
            Assert.Equal("11|L|Late|Present|True", string.Join("|", codes.ExtractLesson(db.School).Select(c => string.Join("|", c.Id, c.Mark, c.Description, c.StatisticalCodeMeaning, c.IsLesson))));
        }

        [Fact]
        public void LessonAttendance()
        {
            var db = new TestDatabase()
                .Table("FROG_Groups_Teaching_Ids", "Id", "71", "72")
                .Table("LessonAttendances", "GroupID\tAttendanceDate\tPersonID\tAttendanceMark\tEventInstanceID",
                    "71\t" + Day(-1) + "\t501\t/\t3001", "72\t" + Day(-2) + "\t502\t\t3002", "71\t" + Day(-20) + "\t501\tL\t3000", "73\t" + Day(-1) + "\t503\t/\t3003")
                .SignIn();
            var lessons = controller.Attendance().Lessons();

            // Ids join EventInstanceID and PersonID with '#', as in 3001#501; the second row's
            // empty mark comes out as "-".
            Assert.Equal(new[] { "3001#501|501|/|3001", "3002#502|502|-|3002" }, lessons.ExtractLatest(db.School).Select(l => string.Join("|", l.Id, l.StudentId, l.Mark, l.TimetableInstanceId)));
            Assert.Equal("3000#501", Assert.Single(lessons.ExtractByDates(db.School, DateTime.Today.AddDays(-25), DateTime.Today.AddDays(-15))).Id);
        }

        [Fact]
        public void RegistrationAttendance()
        {
            var db = new TestDatabase()
                .Table("FROG_Groups_Regs_Ids", "Id", "61")
                .Table("SessionAttendances", "GroupID\tAttendanceDate\tPersonID\tAttendanceMark\tSessionName",
                    "61\t" + Day(-1) + "\t501\t/\tAM", "61\t" + Day(-1) + "\t501\t\tPM", "61\t" + Day(-30) + "\t501\tI\tAM", "62\t" + Day(-1) + "\t502\t/\tAM")
                .SignIn();
            var registrations = controller.Attendance().Registrations();

            // Session names AM and PM become ATTENDANCE_AM and ATTENDANCE_PM, and the PM row's
            // empty mark becomes "-".
            Assert.Equal(new[] { "501|/|ATTENDANCE_AM", "501|-|ATTENDANCE_PM" }, registrations.ExtractLatest(db.School).Select(r => string.Join("|", r.StudentId, r.Mark, r.AMPM)));
            var registration = Assert.Single(registrations.ExtractByDates(db.School, DateTime.Today.AddDays(-31), DateTime.Today.AddDays(-29)));
            // A registration Id joins the attendance date, formatted by DateTime's default
            // ToString in the current culture, the session name and the person, each separated by
            // '#'.
            Assert.Equal(DateTime.Today.AddDays(-30) + "#AM#501|I", registration.Id + "|" + registration.Mark);
        }

        [Fact]
        public void TimetableInstancesOfCurrentPeriods()
        {
            // Only instance 3001 should survive: 3002 points at event 999, which is no period, and
            // 3000 starts 200 days back, outside the academic year around today.
            var db = new TestDatabase()
                .Table("FROG_Timetables_Periods", "Id\tModelId\tStartDate\tEndDate\tName\tDayName", "201\t3\t" + Day(-100) + "\t" + Day(100) + "\tP1\tMonday")
                .Table("FROG_Admin_AcademicYears", "ID\tDescription\tStartDate\tEndDate", "2\tLast\t" + Day(-500) + "\t" + Day(-101), "3\tThis\t" + Day(-100) + "\t" + Day(100))
                .Table("EventInstances", "EventInstanceID\tEventId\tEventStartDate\tEventEndDate",
                    "3001\t201\t" + Day(-1) + " 09:00\t" + Day(-1) + " 10:00", "3002\t999\t" + Day(-1) + " 09:00\t" + Day(-1) + " 10:00", "3000\t201\t" + Day(-200) + " 09:00\t" + Day(-200) + " 10:00")
                .SignIn();

            var instance = Assert.Single(controller.Timetables().Instances().Extract(db.School));

            // PeriodId is the instance's EventId, and Start and End keep the time of day from the
            // " 09:00" and " 10:00" suffixes.
            Assert.Equal("3001|201|" + Day(-1) + " 09:00|" + Day(-1) + " 10:00", string.Join("|", instance.Id, instance.PeriodId, instance.Start.ToString("yyyy-MM-dd HH:mm"), instance.End.ToString("yyyy-MM-dd HH:mm")));
        }

        /// <summary>
        /// One fixture serves all the behaviour tests. Incident 512 fills every column, 513 has
        /// only group 72, which the subject map lacks, 514 has no group, and 511 lies 30 days back
        /// for the date-range queries; achievements 300, 301, 302 and 299 repeat that pattern.
        /// Student links give 512 one perpetrator and three other roles, and vary ActionedByID
        /// between an ID, 0 and empty; each staff table pairs teacher 901 with ID 0.
        /// </summary>
        private static TestDatabase Behaviour()
        {
            return new TestDatabase()
                .Table("FROG_Groups_Teaching_Subjects", "Id\tSubjectId", "71\t81")
                .Table("BehaviourIncidents", IncidentColumns,
                    "512\t" + Day(-2) + "\t10:15\tScience 1\tDisruption\tResolved\tLesson\t3001\t71\tDisruption\tVerbal\t903",
                    "513\t" + Day(-3) + "\t\t\t\t\t\t\t72\t\t\t903",
                    "514\t" + Day(-4) + "\t\t\t\t\t\t\t\t\t\t903",
                    "511\t" + Day(-30) + "\t\t\t\t\t\t\t\t\t\t903")
                .Table("BehaviourStudentLinks", StudentLinkColumns,
                    "512\t501\tPerpetrator\tDetention\t\t3\t902", "512\t502\tTarget\t\t\t0\t", "512\t503\tWitness\t\t\t0\t", "512\t504\tBystander\t\t\t0\t",
                    "513\t501\t\t\t\t1\t902", "514\t501\t\t\t\t1\t0", "511\t501\t\t\t\t1\t")
                .Table("BehaviourStaffLinks", "EventID\tPersonID", "512\t901", "512\t0")
                .Table("Achievements", AchievementColumns,
                    "300\t" + Day(-2) + "\tGreat work\tHomework\tEffort\t71\t903",
                    "301\t" + Day(-3) + "\t\t\t\t72\t903",
                    "302\t" + Day(-4) + "\t\t\t\t\t903",
                    "299\t" + Day(-30) + "\t\t\t\t\t903")
                .Table("AchievementStudentLinks", StudentLinkColumns,
                    "300\t501\t\tCertificate\t" + Day(-1) + "\t5\t902", "300\t502\t\t\t\t2\t", "301\t501\t\t\t\t1\t902", "302\t501\t\t\t\t1\t0", "299\t501\t\t\t\t1\t")
                .Table("AchievementStaffLinks", "EventID\tPersonID", "300\t901", "300\t0")
                .SignIn();
        }

        [Fact]
        public void NegativeBehaviour()
        {
            var db = Behaviour();
            var negative = controller.Behaviour().Negative();

            // Ids join event and student as event#student, so incident 512 appears once, for its
            // perpetrator 501.
            var incident = negative.ExtractLatest(db.School).Single(b => b.Id == "512#501");

            // Outcome and points come from the student link, the rest from the incident row.
            // BehaviourType and BullyingMode are listed together as behaviour types, and subject
            // 81 comes from group 71 through the subject map.
            Assert.Equal("501|10:15|Disruption|Detention|Resolved|3|Lesson|901|" + Day(-2) + "|3001|71|81|Disruption,Verbal", string.Join("|", string.Join(",", incident.StudentIds),
                incident.Time, incident.Description, incident.Outcome, incident.Status, incident.Points, incident.Activity, string.Join(",", incident.TeacherIds),
                incident.Date.ToString("yyyy-MM-dd"), incident.TimetableInstanceId, incident.GroupId, incident.SubjectId, string.Join(",", incident.BehaviourTypes)));
            Assert.Equal("Science 1", incident.Location);
            // Incident 511, 30 days back, is reached only by the date range around it.
            Assert.Equal("511#501", Assert.Single(negative.ExtractByDates(db.School, DateTime.Today.AddDays(-31), DateTime.Today.AddDays(-29))).Id);
        }

        [Fact]
        public void PositiveBehaviour()
        {
            var db = Behaviour();
            var positive = controller.Behaviour().Positive();

            // ToDictionary throws on a repeated Id, so this also checks that each achievement and
            // student pair comes once.
            var achievements = positive.ExtractLatest(db.School).ToDictionary(b => b.Id);

            var achievement = achievements["300#501"];
            // Award, DateOfAward and Points come from the student link's Outcome, OutcomeDate and
            // Points; type, activity and description come from the achievement row.
            Assert.Equal("501|Effort|Homework|Great work|Certificate|" + Day(-1) + "|901|71|81|5|" + Day(-2), string.Join("|", string.Join(",", achievement.StudentIds),
                string.Join(",", achievement.BehaviourTypes), achievement.Activity, achievement.Description, achievement.Award, achievement.DateOfAward.ToString("yyyy-MM-dd"),
                string.Join(",", achievement.TeacherIds), achievement.GroupId, achievement.SubjectId, achievement.Points, achievement.Date.ToString("yyyy-MM-dd")));
            // Student 502's link has an empty outcome, so its Award stays null rather than an
            // empty string.
            Assert.Null(achievements["300#502"].Award);
            Assert.Equal("299#501", Assert.Single(positive.ExtractByDates(db.School, DateTime.Today.AddDays(-31), DateTime.Today.AddDays(-29))).Id);
        }

        [Fact]
        public void BehaviourStudentsTeachersAndSubjects()
        {
            var db = Behaviour();

            var negative = controller.Behaviour().Negative().ExtractLatest(db.School);
            var positive = controller.Behaviour().Positive().ExtractLatest(db.School);

            // Targets, witnesses and bystanders are left out of incidents; both browse passes give
            // each incident once. Teachers come from staff links (ID 0 skipped), else from who
            // actioned it, else from who recorded it; a group outside the subject map has no
            // subject.
            Assert.Equal(new[] { "512#501|901|71|81", "513#501|902|72|", "514#501|903||" },
                negative.OrderBy(b => b.Id).Select(b => string.Join("|", b.Id, string.Join(",", b.TeacherIds), b.GroupId, b.SubjectId)));
            // Achievement 300 has two linked students and gives an item for each, both carrying
            // 300's teacher, group and subject.
            Assert.Equal(new[] { "300#501|901|71|81", "300#502|901|71|81", "301#501|902|72|", "302#501|903||" },
                positive.OrderBy(b => b.Id).Select(b => string.Join("|", b.Id, string.Join(",", b.TeacherIds), b.GroupId, b.SubjectId)));
        }

        /// <summary>
        /// Document 1 should pass every filter: type 5, status "Public" in mixed case, in range,
        /// with an attachment on disk. Document 2 has type 6, 3 is 60 days old, 4 has no attachment
        /// name, 5 is Private, 6 has no status, and 7 belongs to student 502.
        /// </summary>
        private static TestDatabase Documents()
        {
            var db = new TestDatabase()
                .Table("DocumentTypes", "ID\tCode\tDescription", "5\tREP\tReports", "6\tMED\tMedical")
                .Table("Documents", DocumentColumns,
                    "1\t501\t5\tPublic\treport.txt\treport-1.txt\t" + Day(-2) + "\tEnd of term report",
                    "2\t501\t6\tPUBLIC\tmedical.txt\t\t" + Day(-2) + "\tMedical note",
                    "3\t501\t5\tPUBLIC\told.txt\t\t" + Day(-60) + "\tOld report",
                    "4\t501\t5\tPUBLIC\t\t\t" + Day(-2) + "\tNo attachment",
                    "5\t501\t5\tPrivate\tprivate.txt\t\t" + Day(-2) + "\tPrivate note",
                    "6\t501\t5\t\tletter.txt\tletter-6.txt\t" + Day(-2) + "\tLetter",
                    "7\t502\t5\tPUBLIC\tother.txt\t\t" + Day(-2) + "\tOther student")
                .SignIn();
            // Only report.txt is written under Attachments, the folder DownloadFile copies from,
            // so only document 1's download can succeed.
            Directory.CreateDirectory(Path.Combine(db.Folder, "Attachments"));
            File.WriteAllText(Path.Combine(db.Folder, "Attachments", "report.txt"), "Well done.");
            return db;
        }

        [Fact]
        public void DocumentsByStudent()
        {
            var db = Documents();
            var documents = controller.Documents();

            // Of student 501's type 5 documents from the last seven days, only document 1 is
            // returned.
            var document = Assert.Single(documents.ExtractDocumentsByStudent(db.School, "501", DateTime.Today.AddDays(-7), DateTime.Today, new List<string> { "5" }));

            // Category is the DocumentTypeID, RemoteFilename the AttachmentName, and LocalFilename
            // the stored local name.
            Assert.Equal("1|5|End of term report|501|" + Day(-2) + "|report-1.txt|report.txt", string.Join("|", document.Id, document.Category, document.Description,
                document.UserId, document.LastModified.ToString("yyyy-MM-dd"), document.LocalFilename, document.RemoteFilename));
            // Saving copies the attachment into the installation's Documents folder under the
            // local name.
            Assert.True(documents.SaveDocumentLocally(document));
            Assert.Equal("Well done.", File.ReadAllText(Path.Combine(Installation.Folder, "Documents", "report-1.txt")));
            // A remote name with no file behind it makes DownloadFile return false, and the save
            // passes that on.
            document.RemoteFilename = "missing.txt";
            Assert.False(documents.SaveDocumentLocally(document));
        }

        [Fact]
        public void DocumentFilters()
        {
            var db = Documents();
            var documents = controller.Documents();
            var reports = new List<string> { "5" };

            // Documents 2, 3 and 7 never reach the log, so type, date and student are filtered
            // before each remaining document is logged with its refusal.
            string log = Installation.Log(() => documents.ExtractDocumentsByStudent(db.School, "501", DateTime.Today.AddDays(-7), DateTime.Today, reports));
            // With ExtractWithNoStatus on, document 6, whose status is empty, is kept beside
            // document 1, while the Private document 5 is still refused.
            db.School.Settings.Documents.ExtractWithNoStatus = true;
            var withNoStatus = documents.ExtractDocumentsByStudent(db.School, "501", DateTime.Today.AddDays(-7), DateTime.Today, reports);

            // Each log line is cut after its "] " so only the message is compared.
            Assert.Equal(new[] { "Document Found: End of term report", "Document Found: No attachment", "ERROR: Document Attachment Name is null", "Document Found: Private note",
                "ERROR: Document is not Public", "Document Found: Letter", "ERROR: Document is not Public and documents with no status cannot be extracted" },
                log.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(line => line.Substring(line.IndexOf("] ") + 2)));
            Assert.Equal(new[] { "1|report-1.txt", "6|letter-6.txt" }, withNoStatus.Select(d => d.Id + "|" + d.LocalFilename));
        }

        [Fact]
        public void DocumentCategories()
        {
            var db = Documents();

            // Categories come from DocumentTypes in table order, as ID, Code and Description.
            Assert.Equal(new[] { "5|REP|Reports", "6|MED|Medical" }, controller.Documents().Categories().Extract(db.School).Select(c => string.Join("|", c.Id, c.Code, c.Name)));
        }

        [Fact]
        public void ExamTimetablesGiveTheirEmptyList()
        {
            var db = new TestDatabase().SignIn();

            Assert.True(controller.ExamTimetables().Has());
            Assert.Empty(controller.ExamTimetables().Extract(db.School));
        }
    }
}
