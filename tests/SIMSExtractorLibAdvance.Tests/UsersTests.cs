/*
 * Exercises the user jobs on tables each test writes: how student, staff and parent rows map to
 * fields, which repeated ids are collapsed, how gender, relationship type and contact columns are
 * read, and which fields depend on the school's settings. Student tests add traveller and
 * free-meal tables whose date ranges decide those flags. Several tests change a setting between
 * two extractions of the same tables and compare the results. Others capture standard error to see
 * which users are dropped and at what log level.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FrogExtractorLibrary.Data.Users;
using Xunit;
using static SIMSExtractorLibAdvance.Tests.ReportJobTests;

namespace SIMSExtractorLibAdvance.Tests
{
    /// <summary>
    /// The students, staff, parents and relationships jobs, and the rules they rest on.
    /// </summary>
    public class UsersTests
    {
        private static readonly Controller controller = Installation.Controller;

        /// <summary>
        /// Column headers shared by the student reports; Student below fills one row in exactly
        /// this order, so the two must change together.
        /// </summary>
        private const string StudentColumns = "Id\tChosenForename\tLegalForename\tMiddleName\tChosenSurname\tLegalSurname\tUsername\tDOB\tDOA\tLeavingDate\tADNO\tUPN\tULN\tYear\tYearID\tCurrentYear\tGender"
            + "\tEthnicityCode\tEthnicity\tNationality\tFirstLanguage\tEAL\tServiceChildren\tPupilPremium\tGifted\tInCare\tSENStatusCode\tEmailPrimary";
        private const string StaffColumns = "ID\tChosenForename\tLegalForename\tMiddleName\tChosenSurname\tLegalSurname\tUsername\tDOB\tStartDate\tGender\tTeacherNumber\tStaffCode\tTitle\tEmailPrimary";
        private const string ParentColumns = "Id\tTitle\tForename\tSurname\tUsername\tGender\tWorkEmail\tHomeEmail\tPrimaryEmail\tMobileNumber\tMainHomeTelephone\tPrimaryTelephone\tAddressID";
        private const string RelationshipColumns = "ID\tStudentID\tParentID\tRelationship\tParentalResponsibility\tPriority\tCourtOrder";

        /// <summary>
        /// Besides the named report, this writes traveller and free-meal tables. Student 501 is
        /// current in both, and 502's entries ended yesterday. 503's traveller entry starts
        /// tomorrow, and 504 has a traveller row with no dates.
        /// </summary>
        private static TestDatabase Students(string report, params string[] rows)
        {
            return new TestDatabase()
                .Table(report, new[] { StudentColumns }.Concat(rows).ToArray())
                .Table("FROG_Users_Students_Travellers", "ID\tStartDate\tEndDate", "501\t" + Day(-10) + "\t", "502\t" + Day(-10) + "\t" + Day(-1), "503\t" + Day(1) + "\t", "504\t\t")
                .Table("FROG_Users_Students_FSM", "ID\tStartDate\tEndDate", "501\t" + Day(-10) + "\t" + Day(10), "502\t" + Day(-10) + "\t" + Day(-1));
        }

        /// <summary>
        /// Only id, username and SEN code vary; the id also feeds admission number, UPN and ULN, so
        /// row 501 gets A501, UPN501 and ULN501.
        /// </summary>
        private static string Student(string id, string username, string sen)
        {
            return id + "\tSam\tSamuel\tJ\tSmith\tSmyth\t" + username + "\t2012-04-01\t2023-09-01\t\tA" + id + "\tUPN" + id + "\tULN" + id
                + "\tYear 8\tx\tYear 8\tm\tWBRI\tWhite British\tBritish\tEnglish\tY\t0\tyes\tT\tfalse\t" + sen + "\tsam@example.org";
        }

        [Theory]
        [InlineData("Users_Students_Active")]
        [InlineData("Users_Students_Dual")]
        [InlineData("Users_Students_Guest")]
        [InlineData("Users_Students_Pre")]
        public void StudentsJobs(string report)
        {
            // Two rows share id 501; only the first, with username ssmith, is kept.
            var db = Students("FROG_" + report, Student("501", "ssmith", "K"), Student("501", "repeat", "K"));
            var students = controller.Users().Students();

            var student = Assert.Single(report == "Users_Students_Active" ? students.ExtractActive(db.School) : report == "Users_Students_Dual" ? students.ExtractDualReg(db.School)
                : report == "Users_Students_Guest" ? students.ExtractGuest(db.School) : students.ExtractPre(db.School));

            // The fallbacks show here. An empty leaving date gives 0001-01-01, and the non-numeric
            // YearID x gives 0. The year number 8 is read from Year 8, and m gives Male.
            Assert.Equal("501|Sam|Samuel|J|Smith|Smyth|ssmith|2012-04-01|2023-09-01|0001-01-01|A501|UPN501|ULN501|Year 8|0|8|Male", string.Join("|", student.Id,
                student.ChosenForename, student.LegalForename, student.MiddleName, student.ChosenSurname, student.LegalSurname, student.Username, student.DateOfBirth.ToString("yyyy-MM-dd"),
                student.DateOfAdmission.ToString("yyyy-MM-dd"), student.DateOfLeaving.ToString("yyyy-MM-dd"), student.AdmissionNumber, student.UPN, student.ULN,
                student.CurrentYear, student.CurrentYearId, student.CurrentYearNumber, student.Gender));
            // The guest job passes today at midnight to its report as the Date parameter.
            if (report == "Users_Students_Guest")
                Assert.Equal(Day(0) + "T00:00:00", XDocument.Load(Path.Combine(Installation.Folder, "Reports", "PARAMS_Users_Students_Guest.xml")).Descendants("Date").Single().Value);
        }

        [Fact]
        public void ContextualDataAndEmailOnlyWhenTheSchoolTurnsThemOn()
        {
            // Student 504's lowercase n still counts as SEN in the result, so the N check is
            // case-sensitive.
            var db = Students("FROG_Users_Students_Active", Student("501", "a", "K"), Student("502", "b", "N"), Student("503", "c", ""), Student("504", "d", "n"));

            // Extract once with the defaults, then turn both settings on and extract the same
            // tables again, so the two lists differ only by the settings.
            var off = controller.Users().Students().ExtractActive(db.School);
            db.School.Settings.Basic.Users.Students.ContextualData = true;
            db.School.Settings.Basic.Users.Students.Email = true;
            var on = controller.Users().Students().ExtractActive(db.School);

            // With the settings off, contextual fields and email stay null and every flag is
            // false, even where the row's values say otherwise.
            Assert.All(off, s => Assert.Null(s.EthnicityCode ?? s.EmailPrimary));
            Assert.All(off, s => Assert.False(s.IsTraveller || s.FSM || s.SEN || s.EAL));
            // Traced from the row: Y gives EAL true, 0 gives ServiceChildren false, yes and T give
            // PupilPremium and GiftedAndTalented true, and false gives InCare false.
            Assert.Equal("WBRI|White British|British|English|True|False|True|True|False|sam@example.org", string.Join("|", on[0].EthnicityCode, on[0].Ethnicity,
                on[0].Nationality, on[0].FirstLanguage, on[0].EAL, on[0].ServiceChildren, on[0].PupilPremium, on[0].GiftedAndTalented, on[0].InCare, on[0].EmailPrimary));
            // Travellers and free school meals count only while current; SEN is false only for "N" or empty.
            Assert.Equal(new[] { "501|True|True|True", "502|False|False|False", "503|False|False|False", "504|False|False|True" },
                on.Select(s => string.Join("|", s.Id, s.IsTraveller, s.FSM, s.SEN)));
        }

        [Fact]
        public void UsernameRuleDropsUsersWithoutAUsername()
        {
            // Student 502, the one staff row and the one parent row all have empty usernames.
            var db = Students("FROG_Users_Students_Active", Student("501", "ssmith", "K"), Student("502", "", "K"))
                .Table("FROG_Users_Teachers", StaffColumns, "901\tAnn\tAnne\t\tLee\tLee\t\t1980-01-01\t2010-09-01\tF\tT1\tAL\tMs\tann@example.org")
                .Table("FROG_Users_Parents", ParentColumns, "301\tMr\tTom\tSmith\t\tMale\tw@x\th@x\tp@x\t07700\t0113\t0114\t7");
            var users = controller.Users();

            // With require_username at its null default, the empty-username student is still
            // returned.
            Assert.Equal(2, users.Students().ExtractActive(db.School).Count);
            db.School.CustomSettings["require_username"] = "true";
            string log = Installation.Log(() =>
            {
                Assert.Equal("501", Assert.Single(users.Students().ExtractActive(db.School)).Id);
                Assert.Empty(users.Staff().ExtractTeaching(db.School));
                Assert.Empty(users.Parents().ExtractParents(db.School));
            });

            // Students are logged at the USERNAME level while staff and parents log WARN. Each
            // line carries the school's Guid and the dropped user's legal or plain forename and
            // surname.
            Assert.Contains("USERNAME [" + db.School.Guid + "] Student: Samuel Smyth ignored due to empty username", log);
            Assert.Contains("WARN [" + db.School.Guid + "] Staff: Anne Lee ignored due to empty username", log);
            Assert.Contains("WARN [" + db.School.Guid + "] Parent: Tom Smith ignored due to empty username", log);
        }

        [Theory]
        [InlineData("Users_Teachers", StaffStatus.Active)]
        [InlineData("Users_PreAdminTeachers", StaffStatus.PreReg)]
        [InlineData("Users_NonTeaching", StaffStatus.Active)]
        [InlineData("Users_PreAdminNonTeaching", StaffStatus.PreReg)]
        public void StaffJobs(string report, StaffStatus status)
        {
            // Two identical rows, used to show that the staff jobs keep both.
            var db = new TestDatabase().Table("FROG_" + report, StaffColumns,
                "901\tAnn\tAnne\tB\tLee\tLeigh\talee\t1980-01-01\t2010-09-01\tF\tT1\tAL\tMs\tann@example.org",
                "901\tAnn\tAnne\tB\tLee\tLeigh\talee\t1980-01-01\t2010-09-01\tF\tT1\tAL\tMs\tann@example.org");
            var staff = controller.Users().Staff();

            var extracted = report == "Users_Teachers" ? staff.ExtractTeaching(db.School) : report == "Users_PreAdminTeachers" ? staff.ExtractPreAdminTeaching(db.School)
                : report == "Users_NonTeaching" ? staff.ExtractNonTeaching(db.School) : staff.ExtractPreAdminNonTeaching(db.School);

            // Staff with the same ID are not collapsed.
            Assert.Equal(2, extracted.Count);
            var member = extracted[0];
            // Status comes from the job, not the row: the preadmission jobs give PreReg and the
            // others Active. F gives Female, and TeacherNumber feeds TeachingNumber.
            Assert.Equal(status + "|901|Ann|Anne|B|Lee|Leigh|alee|1980-01-01|2010-09-01|Female|T1|AL|Ms|ann@example.org", string.Join("|", member.Status, member.Id,
                member.ChosenForename, member.LegalForename, member.MiddleName, member.ChosenSurname, member.LegalSurname, member.Username, member.DateOfBirth.ToString("yyyy-MM-dd"),
                member.StartDate.ToString("yyyy-MM-dd"), member.Gender, member.TeachingNumber, member.StaffCode, member.Title, member.EmailPrimary));
        }

        [Theory]
        [InlineData("Users_Parents", ParentStatus.Active)]
        [InlineData("Users_PreAdminParents_Contact", ParentStatus.PreReg)]
        [InlineData("Users_DualRegParents", ParentStatus.Active)]
        [InlineData("Users_GuestParents", ParentStatus.Active)]
        public void ParentsJobs(string report, ParentStatus status)
        {
            // Two rows share id 301; only the first is kept, unlike in the staff jobs.
            var db = new TestDatabase().Table("FROG_" + report, ParentColumns,
                "301\tMr\tTom\tSmith\ttsmith\tMale\tw@x\th@x\tp@x\t07700\t0113\t0114\t7", "301\tMr\tRepeat\tSmith\ttsmith\tMale\tw@x\th@x\tp@x\t07700\t0113\t0114\t7");
            var parents = controller.Users().Parents();

            var parent = Assert.Single(report == "Users_Parents" ? parents.ExtractParents(db.School) : report == "Users_PreAdminParents_Contact" ? parents.ExtractPreAdminParents(db.School)
                : report == "Users_DualRegParents" ? parents.ExtractDualRegParents(db.School) : parents.ExtractGuestParents(db.School));

            // The single Forename and Surname columns fill both legal and chosen names. When work,
            // home and mobile values are present, the primary email and telephone columns are not
            // used.
            Assert.Equal(status + "|301|Mr|Tom|Tom|Smith|Smith|tsmith|Male|w@x|h@x|07700|0113|7", string.Join("|", parent.Status, parent.Id, parent.Title, parent.LegalForename,
                parent.ChosenForename, parent.LegalSurname, parent.ChosenSurname, parent.Username, parent.Gender, parent.WorkEmail, parent.HomeEmail, parent.HomeMobile, parent.HomeTel, parent.AddressId));
        }

        [Fact]
        public void ParentContactFallbacksAndGender()
        {
            // Each parent leaves a different contact column empty to show which column fills the
            // gap.
            var db = new TestDatabase().Table("FROG_Users_Parents", ParentColumns,
                "301\tMr\tTom\tSmith\tt\tm\t\th@x\tp@x\t\t0113\t0114\t7",
                "302\tMrs\tAnn\tSmith\ta\tFEMALE\tw@x\t\tp@x\t07700\t\t0114\t7",
                "303\tMx\tSam\tSmith\ts\tother\tw@x\th@x\tp@x\t07700\t0113\t0114\t7");

            var parents = controller.Users().Parents().ExtractParents(db.School);

            // Parent 301's empty work email takes the primary email, and its empty mobile takes
            // the primary telephone. Parent 302's empty home email takes the primary email, and
            // its empty home telephone takes the primary telephone. m gives Male, FEMALE gives
            // Female and other gives Unknown.
            Assert.Equal(new[] { "Male|p@x|h@x|0114|0113", "Female|w@x|p@x|07700|0114", "Unknown|w@x|h@x|07700|0113" },
                parents.Select(p => string.Join("|", p.Gender, p.WorkEmail, p.HomeEmail, p.HomeMobile, p.HomeTel)));

            // A report without the primary email and telephone columns leaves those gaps empty.
            db.Table("FROG_Users_Parents", "Id\tGender\tWorkEmail\tMobileNumber", "304\tm\t\t");
            // Rewriting the table replaces the earlier file, so this extraction sees only parent
            // 304.
            Assert.Equal("304||", string.Join("|", controller.Users().Parents().ExtractParents(db.School).Select(p => p.Id + "|" + p.WorkEmail + "|" + p.HomeMobile)));
        }

        [Fact]
        public void StaffGender()
        {
            var db = new TestDatabase().Table("FROG_Users_Teachers", StaffColumns, "901\t\t\t\t\t\t\t\t\tmale", "902\t\t\t\t\t\t\t\t\tf", "903\t\t\t\t\t\t\t\t\tX");

            // Only the tenth column, Gender, is filled; male and f both map, so full words and
            // single letters are accepted, and X gives Unknown.
            Assert.Equal(new[] { Gender.Male, Gender.Female, Gender.Unknown }, controller.Users().Staff().ExtractTeaching(db.School).Select(s => s.Gender).ToArray());
        }

        [Theory]
        [InlineData("Users_Parents_Rels")]
        [InlineData("Users_PreAdminParents_Rels_Contact")]
        [InlineData("Users_DualRegParents_Rels")]
        [InlineData("Users_GuestParents_Rels")]
        public void RelationshipsJobs(string report)
        {
            // Both rows have id 401 and only the first is kept. Its T values and priority 1 make
            // responsibility, emergency contact and court order all true.
            var db = new TestDatabase().Table("FROG_" + report, RelationshipColumns, "401\t501\t301\tMother\tT\t1\tT", "401\t502\t301\tFather\tT\t2\t");
            var relationships = controller.Users().Parents().Relationships();

            var link = Assert.Single(report == "Users_Parents_Rels" ? relationships.Extract(db.School) : report == "Users_PreAdminParents_Rels_Contact" ? relationships.ExtractPreAdmin(db.School)
                : report == "Users_DualRegParents_Rels" ? relationships.ExtractDualReg(db.School) : relationships.ExtractGuest(db.School));

            Assert.Equal("401|501|301|Mother|True|True|True", string.Join("|", link.Id, link.ChildId, link.ParentId, link.RelationshipType,
                link.ParentalResponsibililty, link.IsEmergencyContact, link.HasCourtOrder));
        }

        [Fact]
        public void RelationshipRules()
        {
            // With no ID column, each id is built from parent and student. The rows vary the case
            // of type names, the priority text and the spelling of responsibility.
            var db = new TestDatabase().Table("FROG_Users_Parents_Rels", "StudentID\tParentID\tRelationship\tParentalResponsibility\tPriority\tCourtOrder",
                "501\t301\tfather\ttrue\t01\tt",
                "501\t302\tStep Mother\tf\t1\tT",
                "502\t303\tSTEP FATHER\tT\t\t",
                "503\t304\tFoster Father\tt\t1\tT",
                "504\t305\tFoster Mother\tTRUE\t \tT",
                "505\t306\tGrandparent\tT\t\t",
                "506\t307\tGuardian\tT\t\t",
                "507\t308\tstep mother\tT\t\t");

            // Traced per row: 302 has responsibility f and is dropped, while true, T, t and TRUE
            // keep their rows. Only 304's priority 1 makes an emergency contact; 01 and a blank do
            // not. Court order is true for T but false for 301's lowercase t. Type names match
            // regardless of case and spaces, and Guardian becomes Other.
            var links = controller.Users().Parents().Relationships().Extract(db.School);

            // Without responsibility a link is dropped; without an ID it is parent#student.
            Assert.Equal(new[] { "301#501|Father|False|False", "303#502|StepFather|False|False", "304#503|FosterFather|True|True", "305#504|FosterMother|False|True",
                "306#505|Grandparent|False|False", "307#506|Other|False|False", "308#507|StepMother|False|False" },
                links.Select(l => string.Join("|", l.Id, l.RelationshipType, l.IsEmergencyContact, l.HasCourtOrder)));
        }

        [Fact]
        public void RelationshipWithoutResponsibilityColumnIsKept()
        {
            // With no responsibility column at all, the link is kept and marked as having
            // responsibility, unlike a row whose value is f.
            var db = new TestDatabase().Table("FROG_Users_Parents_Rels", "StudentID\tParentID\tRelationship", "501\t301\tStep Father");

            var link = Assert.Single(controller.Users().Parents().Relationships().Extract(db.School));

            Assert.Equal("301#501|StepFather|True", string.Join("|", link.Id, link.RelationshipType, link.ParentalResponsibililty));
        }
    }
}
