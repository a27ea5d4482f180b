using System;
using System.IO;
using FrogExtractorLibrary.Settings;

namespace SIMSExtractorLibAdvance.Tests
{
    /// <summary>
    /// A stand-in database folder of the test's own, with one user, and a new school whose
    /// settings hold every key at its default and sign in to that folder.
    /// </summary>
    internal class TestDatabase
    {
        public readonly string Folder = Path.Combine(Installation.Temporary, Guid.NewGuid().ToString("N"));
        public readonly School School = new School();

        public TestDatabase()
        {
            Directory.CreateDirectory(Folder);
            Table("Users", "Username\tPassword", "tester\tsecret");
            foreach (Custom setting in Installation.Controller.CustomSettings())
                School.CustomSettings[setting.Key] = setting.DefaultValue;
            School.CustomSettings["database"] = Folder;
            School.CustomSettings["username"] = "tester";
            School.CustomSettings["password"] = "secret";
            School.CustomSettings["install_reports"] = "false";
        }

        /// <summary>
        /// Signs the school in as the host does, through the connection test, which makes this
        /// the database the school system's API reads.
        /// </summary>
        public TestDatabase SignIn()
        {
            Xunit.Assert.True(Installation.Controller.ConnectionTest(School));
            return this;
        }

        /// <summary>
        /// Writes a table: its column names, tab-separated, then its rows.
        /// </summary>
        public TestDatabase Table(string name, params string[] lines)
        {
            File.WriteAllLines(Path.Combine(Folder, name + ".tsv"), lines);
            return this;
        }
    }
}
