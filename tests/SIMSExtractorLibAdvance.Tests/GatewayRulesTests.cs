/*
 * Pins what the group, timetable and gradeset jobs do with awkward rows: which repeated ids
 * survive, how names and teacher lists are built, which dated rows are kept, and how a missing id
 * column is reported. Each test writes its own tables into a fresh TestDatabase and runs one
 * controller job on its school. Dates come from the Day helper of ReportJobTests, so they stay
 * relative to today.
 */
using System;
using System.Linq;
using Xunit;
using static SIMSExtractorLibAdvance.Tests.ReportJobTests;

namespace SIMSExtractorLibAdvance.Tests
{
    /// <summary>
    /// The rules the report-based group, timetable and grade set jobs rest on.
    /// </summary>
    public class GatewayRulesTests
    {
        private static readonly Controller controller = Installation.Controller;

        [Fact]
        public void GroupsKeepTheFirstRowForEachId()
        {
            // Id 61 appears twice; only the first row, Green, is kept and Repeat is discarded, and
            // first-seen order is preserved.
            var db = new TestDatabase().Table("FROG_Groups_Houses", "ID\tName\tCode", "61\tGreen\tGRN", "62\tBlue\tBLU", "61\tRepeat\tREP");

            Assert.Equal(new[] { "61|Green", "62|Blue" }, controller.Groups().House().Extract(db.School).Select(g => g.Id + "|" + g.Name));
        }

        [Fact]
        public void TeachingGroupNamesAndTeachers()
        {
            // Supervisor 905 is appended after group 72's own teacher 904, giving 904,905.
            var db = new TestDatabase()
                .Table("FROG_Groups_Teaching", "ID\tGroupName\tSubjectCode\tGroupCode\tSubjectID\tTeacherID", "71\t10A/Ma\tMA\t10AMA\t81\t901", "72\t10B/En\tEN\t10BEN\t82\t904")
                .Table("FROG_Groups_Teaching_Supervisors", "GroupId\tTeacherId", "72\t905", "79\t906");

            // Without group_code the name stays plain, and supervisors of groups not in the report
            // are left out.
            Assert.Equal(new[] { "71|10A/Ma|901", "72|10B/En|904,905" },
                controller.Groups().Teaching().Extract(db.School).Select(g => g.Id + "|" + g.Name + "|" + string.Join(",", g.TeacherIds)));

            // A school whose settings lack group_code altogether gets plain names too.
            db.School.CustomSettings.Remove("group_code");
            // Removing the key differs from leaving it at its null default, which the first
            // assertion already covers.
            Assert.Equal("10A/Ma", controller.Groups().Teaching().Extract(db.School).First().Name);
        }

        [Fact]
        public void YearNumberComesFromTheCode()
        {
            var db = new TestDatabase().Table("FROG_Groups_Years", "ID\tName\tCode", "41\tYear Seven\tY7", "42\tReception\tRec");

            // Y7 gives 7, while Rec gives 0 instead of failing the row.
            Assert.Equal(new[] { 7, 0 }, controller.Groups().Year().Extract(db.School).Select(y => y.Year).ToArray());
        }

        [Fact]
        public void TimetablesKeepWhatIsCurrentOrOpenEnded()
        {
            // Days are keyed by model and name. Monday's first row spans today and is kept.
            // Tuesday starts tomorrow with an end date and is dropped. Wednesday starts tomorrow
            // but has no end, so it is kept. The blank-dated second Monday row collapses into
            // 3#Monday.
            var db = new TestDatabase()
                .Table("FROG_Timetables_Days", "Id\tModelId\tStartDate\tEndDate\tName",
                    "1\t3\t" + Day(-10) + "\t" + Day(10) + "\tMonday", "2\t3\t" + Day(1) + "\t" + Day(10) + "\tTuesday", "3\t3\t" + Day(1) + "\t\tWednesday", "1\t3\t\t\tMonday")
                .Table("FROG_Timetables_Periods", "Id\tModelId\tStartDate\tEndDate\tName\tDayName",
                    "201\t3\t" + Day(-10) + "\t" + Day(10) + "\tP1\tMonday", "202\t3\t" + Day(1) + "\t" + Day(10) + "\tP2\tMonday", "203\t3\t\tnever\tP3\tWednesday", "201\t3\t\t\tAgain\tMonday");

            Assert.Equal(new[] { "3#Monday", "3#Wednesday" }, controller.Timetables().Days().Extract(db.School).Select(d => d.Id));
            // Period 202 starts tomorrow and is dropped. Period 203, with an empty start and the
            // unparsable end "never", is kept. The repeat of 201 is dropped.
            Assert.Equal(new[] { "201|P1", "203|P3" }, controller.Timetables().Periods().Extract(db.School).Select(p => p.Id + "|" + p.Name));
        }

        [Fact]
        public void PeriodsWithoutIdsNameTheUserInTheError()
        {
            // The period report has no Id column, so extraction throws instead of returning rows.
            var db = new TestDatabase().Table("FROG_Timetables_Periods", "ModelId\tStartDate\tEndDate\tName\tDayName", "3\t\t\tP1\tMonday");

            var error = Assert.Throws<Exception>(() => controller.Timetables().Periods().Extract(db.School));

            // The message ends with the school's username setting, tester, set by TestDatabase.
            Assert.Equal("No Id in report. Possible cause may be missing permission in SIMS for user tester", error.Message);
        }

        [Fact]
        public void GradesetReportsWithoutIdsGiveNothingAndWarn()
        {
            // None of the three tables has an Id column, so each job returns an empty list and
            // writes one line to standard error instead of throwing as the periods job does.
            var db = new TestDatabase()
                .Table("FROG_Gradesets", "Name\tDescription", "Levels\tNational levels")
                .Table("FROG_GradeSets_Grades", "Label", "A")
                .Table("FROG_Gradesets_History", "StartDate", "2020-09-01");
            var gradesets = controller.Gradesets();

            // Log replaces standard error only while the action runs, so all three extractions
            // must happen inside it.
            string log = Installation.Log(() =>
            {
                Assert.Empty(gradesets.Extract(db.School));
                Assert.Empty(gradesets.Grades().Extract(db.School));
                Assert.Empty(gradesets.History().Extract(db.School));
            });

            // Each line is cut after the first "] " to drop the prefix ending in the bracketed
            // school id. Empty entries from the trailing newline are removed.
            Assert.Equal(new[] { "Gradeset Ids not available", "Gradeset Grade Ids not available", "Gradeset History not available" },
                log.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(line => line.Substring(line.IndexOf("] ") + 2)));
        }

        [Fact]
        public void WhatThePluginDoesNotOfferAnswersFalse()
        {
            // Each flag is answered without a school; of those checked, only documents by student
            // and assessment documents answer true.
            var users = controller.Users();

            Assert.False(users.Students().HasLeavers());
            Assert.False(users.Staff().HasSupplyTeachers());
            Assert.False(users.Students().Photos().Has() || users.Staff().Photos().Has());
            Assert.False(controller.Assessment().Groups().Has());
            Assert.False(controller.Behaviour().Detentions().Has());
            Assert.False(controller.Attendance().Registrations().HasSummary());
            Assert.False(controller.Documents().Has());
            Assert.True(controller.Documents().HasByStudents() && controller.Assessment().Documents().Has());
        }
    }
}
