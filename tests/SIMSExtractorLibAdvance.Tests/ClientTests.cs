/*
 * Checks how a Client built by ClientFactory installs report definitions, runs the report programs
 * and reads connect.ini, each against a fresh TestDatabase folder. An install writes a FROG_
 * report definition file into the database folder, and the tests look for that file to see whether
 * an install ran.
 */
using System;
using System.IO;
using Xunit;

namespace SIMSExtractorLibAdvance.Tests
{
    /// <summary>
    /// The Client's work with the installation folder and the two report programs.
    /// </summary>
    public class ClientTests
    {
        private static readonly Controller controller = Installation.Controller;

        [Fact]
        public void InstallReportTellsEachOutcome()
        {
            var db = new TestDatabase();
            Client client = ClientFactory.Instance.Build(db.School);

            Assert.True(client.InstallReport("Rooms"));
            Assert.True(File.Exists(Path.Combine(db.Folder, "FROG_Rooms.RptDef")));
            // An unknown report fails, and the program's output is logged under the school's Guid.
            string log = Installation.Log(() => Assert.False(client.InstallReport("NoSuchReport")));
            Assert.Contains("ERROR [" + db.School.Guid + "] Error installing NoSuchReport report. Output: ", log);
            Assert.Contains("Cannot read report definition", log);

            // With a wrong password, and then an unknown user, the install fails without writing
            // anything to the log.
            db.School.CustomSettings["password"] = "wrong";
            Assert.Equal("", Installation.Log(() => Assert.False(client.InstallReport("Rooms"))));
            db.School.CustomSettings["username"] = "nobody";
            Assert.Equal("", Installation.Log(() => Assert.False(client.InstallReport("Rooms"))));
        }

        [Fact]
        public void InstallReportsSettingImportsBeforeEachRun()
        {
            var db = new TestDatabase().Table("FROG_Rooms", "Id\tCode\tName").Table("FROG_Subjects_Full", "Id\tCode\tName");

            controller.Rooms().Extract(db.School);
            // Turning install_reports on makes the next job install its report first, so only the
            // subjects run leaves a definition file.
            db.School.CustomSettings["install_reports"] = "True";
            controller.Subjects().ExtractFull(db.School);

            Assert.False(File.Exists(Path.Combine(db.Folder, "FROG_Rooms.RptDef")));
            Assert.True(File.Exists(Path.Combine(db.Folder, "FROG_Subjects_Full.RptDef")));
        }

        [Fact]
        public void ReportRunnerRefusesUnknownReportsAndWrongPasswords()
        {
            var db = new TestDatabase().Table("FROG_Rooms", "Id\tCode\tName", "91\tS1\tScience 1");

            // There is no FROG_Subjects_Full table, so that run must throw; with a wrong password
            // even the rooms report, whose table exists, throws.
            Assert.ThrowsAny<Exception>(() => controller.Subjects().ExtractFull(db.School));
            db.School.CustomSettings["password"] = "wrong";
            Assert.ThrowsAny<Exception>(() => controller.Rooms().Extract(db.School));
        }

        [Fact]
        public void CredentialsWithSpacesQuotesAndBackslashesReachTheReportRunner()
        {
            // The credentials in the Users row and in the settings hold spaces, quotes and
            // backslashes; getting the single room back shows the report program signed in with
            // them intact.
            var db = new TestDatabase().Table("Users", "Username\tPassword", "a \"tester\"\tpass \\\"word\\").Table("FROG_Rooms", "Id\tCode\tName", "91\tS1\tScience 1");
            db.School.CustomSettings["username"] = "a \"tester\"";
            db.School.CustomSettings["password"] = "pass \\\"word\\";

            Assert.Single(controller.Rooms().Extract(db.School));
        }

        [Fact]
        public void ConnectIniFillsOnlyEmptySettingsAndFollowsRedirects()
        {
            var db = new TestDatabase();
            db.School.CustomSettings["database"] = "";
            // With the database setting emptied, building the Client fills it, and the server too,
            // giving localhost and SampleDatabase.
            Client client = ClientFactory.Instance.Build(db.School);
            Assert.Equal("localhost|SampleDatabase", db.School.CustomSettings["server"] + "|" + db.School.CustomSettings["database"]);

            string redirected = Path.Combine(db.Folder, "redirected");
            Directory.CreateDirectory(redirected);
            // The folder's connect.ini redirects to another folder, whose values are used instead
            // of the servername line here.
            File.WriteAllText(Path.Combine(db.Folder, "connect.ini"), "redirect=" + redirected + "\nservername=ignored\n");
            File.WriteAllText(Path.Combine(redirected, "connect.ini"), "servername=other\ndatabasename=Other\n");
            db.School.CustomSettings["server"] = "";
            client.ReadConnectIni(db.Folder);

            // Only the emptied server setting is filled from the redirected file; database keeps
            // SampleDatabase even though the file gives Other.
            Assert.Equal("other|SampleDatabase", db.School.CustomSettings["server"] + "|" + db.School.CustomSettings["database"]);
        }
    }
}
