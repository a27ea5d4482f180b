/*
 * Checks the shared controller as a host sees it: the identity and custom settings it reports, the
 * assembly-resolve handler that loads school-system libraries from the installation folder, and
 * the version check that writes binding redirects into the configuration program's config file.
 * Every test gets the same controller through Installation, and tests run one at a time, so a
 * handler or file written in one test is still there in the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xunit;

namespace SIMSExtractorLibAdvance.Tests
{
    public class ControllerTests
    {
        [Fact]
        public void HostReadsThePluginsIdentityAndSettings()
        {
            FrogExtractorLibrary.Controller controller = Installation.Controller;
            var settings = controller.CustomSettings();

            // The name and the three version parts are joined with a space and dots, so a change
            // to any one of the four fails this single assertion.
            Assert.Equal("SIMS 3.9.14", controller.Name() + " " + controller.VersionMajor() + "." + controller.VersionMinor() + "." + controller.VersionBuild());
            Assert.Equal(FrogExtractorLibrary.ReleaseStatus.Beta, controller.ReleaseStatus());
            // Keys, display names, types, encryption flags and defaults are all compared in order,
            // so reordering the settings list breaks these assertions and the settings[4] index
            // below.
            Assert.Equal(new[] { "server", "database", "username", "password", "group_code", "install_reports", "require_username" }, settings.Select(s => s.Key));
            Assert.Equal(new[] { "Server", "Database", "Username", "Password", "Group Code", "Install Reports", "Require Username" }, settings.Select(s => s.Name));
            Assert.Equal(new[] { "group_code", "install_reports", "require_username" }, settings.Where(s => s.DataType == typeof(bool)).Select(s => s.Key));
            Assert.Equal(new[] { "password" }, settings.Where(s => s.StoreEncrypted).Select(s => s.Key));
            // Only the sixth setting, install_reports, defaults to "true"; the other six default
            // to null.
            Assert.Equal(new[] { null, null, null, null, null, "true", null }, settings.Select(s => s.DefaultValue));
            // Index 4 is group_code, per the key order asserted above.
            Assert.Equal("Adds the subject code to teaching group names", settings[4].Description);
        }

        [Fact]
        public void SchoolSystemLibrariesLoadFromTheInstallationFolder()
        {
            Controller controller = Installation.Controller;
            string cache = typeof(SIMS.Entities.Cache).Assembly.Location;

            // The same simple name is resolved when the public key token matches and gives null
            // when the token is null, so the handler matches on the token as well as the name.
            Assert.Equal(cache, controller.CurrentDomain_AssemblyResolve(null, new ResolveEventArgs("Cache, Version=7.0.0.0, Culture=neutral, PublicKeyToken=21f532fe36bf9cd6")).Location);
            Assert.Null(controller.CurrentDomain_AssemblyResolve(null, new ResolveEventArgs("Cache, Version=7.0.0.0, Culture=neutral, PublicKeyToken=null")));
            // The handler is registered, so the runtime asks it for such a name.
            Assert.Equal(cache, Assembly.Load("Cache, Version=7.0.0.0, Culture=neutral, PublicKeyToken=21f532fe36bf9cd6").Location);
        }

        [Fact]
        public void VersionCheckWritesRedirectsToTheInstalledVersion()
        {
            Controller controller = Installation.Controller;

            controller.SIMSVersionCheck(null);

            // A redirect counts only if its dependentAssembly has exactly three children, read
            // below as elements 0, 1 and 2: identity, binding redirect and code base.
            var redirects = XDocument.Load(Path.Combine(Installation.Folder, "configuration.exe.config")).Descendants()
                .Where(e => e.Name.LocalName == "dependentAssembly" && e.Elements().Count() == 3).ToList();
            Assert.Equal(33, redirects.Count);
            var cache = redirects.Single(r => (string)r.Elements().First().Attribute("name") == "Cache").Elements().ToList();
            Assert.Equal("21f532fe36bf9cd6", (string)cache[0].Attribute("publicKeyToken"));
            // The old and new versions are joined so one assertion checks both; each is expected
            // to be 1.0.0.0.
            Assert.Equal("1.0.0.0 to 1.0.0.0", (string)cache[1].Attribute("oldVersion") + " to " + (string)cache[1].Attribute("newVersion"));
            // The expected code base is the installation folder joined by plain string
            // concatenation, with a file:\\ prefix and a backslash before the file name.
            Assert.Equal("file:\\\\" + Installation.Folder + "\\Cache.dll", (string)cache[2].Attribute("href"));
        }
    }
}
