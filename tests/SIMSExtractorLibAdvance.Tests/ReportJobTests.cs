/*
 * Runs each report-based job end to end on a table the test writes, then checks how rows become
 * data objects. It covers which columns feed which fields, how blank or unparsable values fall
 * back to defaults, and how each job treats repeated ids. Theories cover jobs that share a row
 * shape by choosing the job from the report name. A few tests also read the parameters file a job
 * writes into the installation's Reports folder to see the dates it passes to its report.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace SIMSExtractorLibAdvance.Tests
{
    /// <summary>
    /// One test a report-based job: Controller, gateway, Client and the stand-in report runner, on
    /// rows the test writes.
    /// </summary>
    public class ReportJobTests
    {
        /// <summary>
        /// Shared through Installation, so every test in the class drives the same controller
        /// instance.
        /// </summary>
        private static readonly Controller controller = Installation.Controller;

        /// <summary>
        /// A date relative to today, as the reports write dates.
        /// </summary>
        internal static string Day(int days)
        {
            // Formatted as yyyy-MM-dd so generated dates parse like the literal ones; Day(0) is
            // today, Day(-3) three days ago.
            return DateTime.Today.AddDays(days).ToString("yyyy-MM-dd");
        }

        [Fact]
        public void Addresses()
        {
            // The second row has an empty ID and is dropped, which is why Single sees only the
            // first.
            var db = new TestDatabase().Table("FROG_Addresses",
                "ID\tHouseName\tHouseNumber\tStreet\tDistrict\tTown\tCounty\tCountry\tPostcode",
                "7\tRose Cottage\t12\tHigh Street\tNorth\tLeeds\tWest Yorkshire\tEngland\tLS1 1AA",
                "\tNo Id\t1\t\t\t\t\t\t");

            var address = Assert.Single(controller.Addresses().Extract(db.School));

            Assert.Equal("7|Rose Cottage|12|High Street|North|Leeds|West Yorkshire|England|LS1 1AA", string.Join("|", address.Id, address.HouseName,
                address.HouseNumber, address.Street, address.District, address.Town, address.County, address.Country, address.PostCode));
        }

        [Fact]
        public void AcademicYears()
        {
            var db = new TestDatabase().Table("FROG_Admin_AcademicYears", "ID\tDescription\tStartDate\tEndDate", "3\t2026/2027\t2026-09-01\t2027-07-31");

            var year = Assert.Single(controller.Admin().AcademicYears().Extract(db.School));

            Assert.Equal("3|2026/2027|2026-09-01|2027-07-31", string.Join("|", year.Id, year.Name, year.StartDate.ToString("yyyy-MM-dd"), year.EndDate.ToString("yyyy-MM-dd")));
        }

        [Fact]
        public void AssessmentAspects()
        {
            // The second row shows the fallbacks. A blank gradeset id stays empty, and a blank or
            // non-numeric min or max becomes 0. Key-stage flags read t or T as true and anything
            // else, blank included, as false. The unknown type poem gives Aspect_UNKNOWN, while
            // Grade gives Aspect_GRADE.
            var db = new TestDatabase().Table("FROG_Assessment_Aspects",
                "Id\tGradeSetId\tName\tDescription\tMaxValue\tMinValue\tKeyStage1\tKeyStage2\tKeyStage3\tAspectType",
                "11\t4\tReading\tReading level\t9\t1\tT\tf\t\tGrade",
                "12\t\tNotes\tTeacher notes\t\tx\tt\tt\tt\tpoem");

            var aspects = controller.Assessment().Aspects().Extract(db.School);

            Assert.Equal(new[] { "11|4|Reading|Reading level|9|1|True|False|False|Aspect_GRADE", "12||Notes|Teacher notes|0|0|True|True|True|Aspect_UNKNOWN" },
                aspects.Select(a => string.Join("|", a.Id, a.GradesetId, a.Name, a.Description, a.MaxValue, a.MinValue, a.KeyStage1, a.KeyStage2, a.KeyStage3, a.AspectType)));
        }

        [Fact]
        public void AssessmentResultsets()
        {
            // An end date that cannot be parsed becomes DateTime.MinValue, 0001-01-01, instead of
            // failing the row.
            var db = new TestDatabase().Table("FROG_Assessment_ResultSets", "Id\tName\tKeyStage\tStartDate\tEndDate", "5\tAutumn\tKS3\t2026-09-01\tnot a date");

            var resultset = Assert.Single(controller.Assessment().Resultsets().Extract(db.School));

            Assert.Equal("5|Autumn|KS3|2026-09-01|0001-01-01", string.Join("|", resultset.Id, resultset.Name, resultset.KeyStage,
                resultset.StartDate.ToString("yyyy-MM-dd"), resultset.EndDate.ToString("yyyy-MM-dd")));
        }

        /// <summary>
        /// Three results in one result set: one dated three days ago, one thirty days ago, and one
        /// with no date.
        /// </summary>
        private static TestDatabase Results()
        {
            return new TestDatabase().Table("FROG_Assessment_Results",
                "Id\tAspectId\tStudentId\tGradeId\tResultSetId\tLabel\tValue\tDescription\tDate",
                "1\t11\t501\t3\t5\tB\t6\tGood\t" + Day(-3),
                "2\t11\t502\t4\t5\tC\t5\tFair\t" + Day(-30),
                "3\t11\t503\t4\t5\tC\t5\tFair\t");
        }

        [Fact]
        public void AssessmentResultsByDates()
        {
            var db = Results();

            // The window runs from forty to twenty days ago, so only result 2, thirty days old,
            // falls inside; result 1 is too recent and result 3 has no date.
            var results = controller.Assessment().Results().ExtractByDates(db.School, DateTime.Today.AddDays(-40), DateTime.Today.AddDays(-20));

            var result = Assert.Single(results);
            Assert.Equal("2|11|502|4|5|C|5|Fair", string.Join("|", result.Id, result.AspectId, result.StudentId, result.GradeId, result.ResultSetId, result.Label, result.Value, result.Description));
            // The job writes the window into the report's parameters file, with the end moved to
            // the last second of its day so results dated on the end day itself fall inside.
            var parameters = XDocument.Load(Path.Combine(Installation.Folder, "Reports", "PARAMS_Assessment_Results.xml"));
            Assert.Equal(Day(-40) + "T00:00:00", parameters.Descendants("Start").First().Value);
            Assert.Equal(Day(-20) + "T23:59:59", parameters.Descendants("End").First().Value);
        }

        [Fact]
        public void AssessmentResultsLatest()
        {
            var db = Results();

            // Only result 1, three days old, comes back; the thirty-day-old and undated rows do
            // not.
            Assert.Equal("1", Assert.Single(controller.Assessment().Results().ExtractLatest(db.School)).Id);
            // The results report is always imported before it runs.
            Assert.True(File.Exists(Path.Combine(db.Folder, "FROG_Assessment_Results.RptDef")));
        }

        [Fact]
        public void Gradesets()
        {
            var db = new TestDatabase().Table("FROG_Gradesets", "Id\tName\tDescription", "4\tLevels\tNational levels");

            var gradeset = Assert.Single(controller.Gradesets().Extract(db.School));

            Assert.Equal("4|Levels|National levels", string.Join("|", gradeset.Id, gradeset.Name, gradeset.Description));
        }

        [Fact]
        public void GradesetGrades()
        {
            // The non-numeric value "-" becomes 0, and 8.5 is printed with the invariant culture
            // so the expected text does not depend on the machine's decimal separator.
            var db = new TestDatabase().Table("FROG_GradeSets_Grades", "Id\tHistoryId\tLabel\tDescription\tOrder\tValue", "31\t21\tA*\tTop\t1\t8.5", "32\t21\tU\tUngraded\t9\t-");

            var grades = controller.Gradesets().Grades().Extract(db.School);

            Assert.Equal(new[] { "31|21|A*|Top|1|8.5", "32|21|U|Ungraded|9|0" },
                grades.Select(g => string.Join("|", g.Id, g.GradesetHistoryId, g.Label, g.Description, g.Order, g.Value.ToString(System.Globalization.CultureInfo.InvariantCulture))));
        }

        [Fact]
        public void GradesetHistory()
        {
            // An empty end date gives DateTime.MinValue for To.
            var db = new TestDatabase().Table("FROG_Gradesets_History", "Id\tGradeSetId\tStartDate\tEndDate", "21\t4\t2020-09-01\t");

            var history = Assert.Single(controller.Gradesets().History().Extract(db.School));

            Assert.Equal("21|4|2020-09-01|0001-01-01", string.Join("|", history.Id, history.GradesetId, history.From.ToString("yyyy-MM-dd"), history.To.ToString("yyyy-MM-dd")));
        }

        [Theory]
        [InlineData("Groups_Houses")]
        [InlineData("Groups_Others")]
        [InlineData("Groups_Regs")]
        public void Groups(string report)
        {
            var db = new TestDatabase().Table("FROG_" + report, "ID\tName\tCode", "61\tGreen Group\tGRN");
            var groups = controller.Groups();

            // The house and registration lists are cast to Group so all three branches of the
            // conditional share one element type.
            FrogExtractorLibrary.Data.Groups.Group group = Assert.Single(report == "Groups_Houses" ? groups.House().Extract(db.School).Cast<FrogExtractorLibrary.Data.Groups.Group>()
                : report == "Groups_Others" ? groups.Other().Extract(db.School) : groups.Registration().Extract(db.School).Cast<FrogExtractorLibrary.Data.Groups.Group>());

            Assert.Equal("61|Green Group|GRN", string.Join("|", group.Id, group.Name, group.Code));
        }

        [Fact]
        public void TeachingGroups()
        {
            // Group 71's two rows, with teachers 901 and 902, merge into one group. Supervisors
            // 902 and 903 are added without repeating 902, giving 901,902,903.
            var db = new TestDatabase()
                .Table("FROG_Groups_Teaching", "ID\tGroupName\tSubjectCode\tGroupCode\tSubjectID\tTeacherID", "71\t10A/Ma\tMA\t10AMA\t81\t901", "71\t10A/Ma\tMA\t10AMA\t81\t902")
                .Table("FROG_Groups_Teaching_Supervisors", "GroupId\tTeacherId", "71\t902", "71\t903");
            // With group_code on, the subject code is appended to the name, so 10A/Ma becomes
            // 10A/Ma - MA.
            db.School.CustomSettings["group_code"] = "true";

            var group = Assert.Single(controller.Groups().Teaching().Extract(db.School));

            Assert.Equal("71|10A/Ma - MA|10AMA|81|901,902,903", string.Join("|", group.Id, group.Name, group.Code, group.SubjectId, string.Join(",", group.TeacherIds)));
        }

        [Fact]
        public void YearGroups()
        {
            // The year number comes from the code, Year 10 giving 10, not from the name Year Ten.
            var db = new TestDatabase().Table("FROG_Groups_Years", "ID\tName\tCode", "41\tYear Ten\tYear 10");

            var year = Assert.Single(controller.Groups().Year().Extract(db.School));

            Assert.Equal("41|Year Ten|Year 10|10", string.Join("|", year.Id, year.Name, year.Code, year.Year));
        }

        [Theory]
        [InlineData("Members_Houses")]
        [InlineData("Members_Others")]
        [InlineData("Members_Regs")]
        [InlineData("Members_Teaching")]
        [InlineData("Members_Years")]
        public void GroupMembers(string report)
        {
            // One table shape serves all five member jobs, each reading its own report name. The
            // rows include an exact repeat and one with an empty group id.
            var db = new TestDatabase().Table("FROG_" + report, "GroupId\tStudentId", "61\t501", "61\t501", "\t502");
            var members = controller.Groups().Members();

            // The casts give all five branches one common element type, Member.
            var extracted = report == "Members_Houses" ? members.House().Extract(db.School).Cast<FrogExtractorLibrary.Data.Groups.Members.Member>()
                : report == "Members_Others" ? members.Other().Extract(db.School)
                : report == "Members_Regs" ? members.Registration().Extract(db.School)
                : report == "Members_Teaching" ? members.Teaching().Extract(db.School).Cast<FrogExtractorLibrary.Data.Groups.Members.Member>()
                : members.Year().Extract(db.School);

            // Every row with both columns is a member, repeats included.
            Assert.Equal(new[] { "61|501", "61|501", "|502" }, extracted.Select(m => m.GroupId + "|" + m.UserId));
        }

        [Fact]
        public void Rooms()
        {
            // The repeated id 91 keeps only its first row, and the description is filled from the
            // name.
            var db = new TestDatabase().Table("FROG_Rooms", "Id\tCode\tName", "91\tS1\tScience 1", "91\tS1b\tRepeat");

            var room = Assert.Single(controller.Rooms().Extract(db.School));

            Assert.Equal("91|S1|Science 1|Science 1", string.Join("|", room.Id, room.Code, room.Name, room.Description));
        }

        [Theory]
        [InlineData("Subjects_Active")]
        [InlineData("Subjects_Full")]
        public void Subjects(string report)
        {
            var db = new TestDatabase().Table("FROG_" + report, "Id\tCode\tName", "81\tMA\tMathematics");
            var subjects = controller.Subjects();

            var subject = Assert.Single(report == "Subjects_Active" ? subjects.ExtractActive(db.School) : subjects.ExtractFull(db.School));

            Assert.Equal("81|MA|Mathematics", string.Join("|", subject.Id, subject.Code, subject.Name));
        }

        [Fact]
        public void TimetableDays()
        {
            // Monday's range spans today and is kept, while Tuesday ended yesterday and is
            // dropped. The kept day's id is model#name, and its order is the row's Id, 1.
            var db = new TestDatabase().Table("FROG_Timetables_Days", "Id\tModelId\tStartDate\tEndDate\tName",
                "1\t3\t" + Day(-100) + "\t" + Day(100) + "\tMonday", "2\t3\t" + Day(-100) + "\t" + Day(-1) + "\tTuesday");

            var day = Assert.Single(controller.Timetables().Days().Extract(db.School));

            Assert.Equal("3#Monday|Monday|1|3", string.Join("|", day.Id, day.Name, day.Order, day.ModelId));
        }

        [Fact]
        public void TimetableLessons()
        {
            // Lesson 1001's rows merge into one lesson with teachers 901 and 902 in first-seen
            // order, the repeated 901 added once. Lesson 1002 has an empty staff id and ends up
            // with no teachers.
            var db = new TestDatabase().Table("FROG_Timetables_Lessons", "Id\tClassId\tPeriodId\tRoomId\tStaffId",
                "1001\t71\t201\t91\t901", "1001\t71\t201\t91\t902", "1001\t71\t201\t91\t901", "1002\t72\t202\t91\t");

            var lessons = controller.Timetables().Lessons().Extract(db.School);

            Assert.Equal(new[] { "1001|71|201|91|901,902", "1002|72|202|91|" },
                lessons.Select(l => string.Join("|", l.Id, l.GroupId, l.PeriodId, l.RoomId, string.Join(",", l.TeacherIds))));
        }

        [Fact]
        public void TimetablePeriods()
        {
            // Period 2 ended yesterday and is dropped. The kept period takes its order from its
            // Id, 201, and its day id from model and day name, 3#Monday, the same form the days
            // job gives.
            var db = new TestDatabase().Table("FROG_Timetables_Periods", "Id\tModelId\tStartDate\tEndDate\tName\tDayName",
                "201\t3\t" + Day(-100) + "\t" + Day(100) + "\tPeriod 1\tMonday", "202\t3\t" + Day(-100) + "\t" + Day(-1) + "\tPeriod 2\tMonday");

            var period = Assert.Single(controller.Timetables().Periods().Extract(db.School));

            Assert.Equal("201|Period 1|201|3#Monday", string.Join("|", period.Id, period.Name, period.Order, period.DayId));
        }
    }
}
