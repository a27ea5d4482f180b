using System.Linq;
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

            Assert.Equal("SIMS 3.9.14", controller.Name() + " " + controller.VersionMajor() + "." + controller.VersionMinor() + "." + controller.VersionBuild());
            Assert.Equal(FrogExtractorLibrary.ReleaseStatus.Beta, controller.ReleaseStatus());
            Assert.Equal(new[] { "server", "database", "username", "password", "group_code", "install_reports", "require_username" }, settings.Select(s => s.Key));
            Assert.Equal(new[] { "Server", "Database", "Username", "Password", "Group Code", "Install Reports", "Require Username" }, settings.Select(s => s.Name));
            Assert.Equal(new[] { "group_code", "install_reports", "require_username" }, settings.Where(s => s.DataType == typeof(bool)).Select(s => s.Key));
            Assert.Equal(new[] { "password" }, settings.Where(s => s.StoreEncrypted).Select(s => s.Key));
            Assert.Equal(new[] { null, null, null, null, null, "true", null }, settings.Select(s => s.DefaultValue));
            Assert.Equal("Adds the subject code to teaching group names", settings[4].Description);
        }
    }
}
