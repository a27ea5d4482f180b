/*
 * Provides this data source's controller as a lazily created singleton. Its constructor finds the
 * installation folder from SIMS.ini and registers an assembly resolver so strong-named library
 * assemblies load from that folder. SIMSVersionCheck writes a configuration file that redirects
 * those assemblies to the installed version. The class also reports its identity and version,
 * declares the custom settings that Client reads by key, tests connections through ClientFactory,
 * and hands out gateway objects bound to itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using FrogExtractorLibrary.Gateways;
using FrogExtractorLibrary.Settings;

namespace SIMSExtractorLibAdvance
{
    public class Controller : FrogExtractorLibrary.Controller
    {
        private static Controller instance;
        /// <summary>
        /// Read once in the constructor and used by the resolver to build paths; the value is not
        /// trimmed.
        /// </summary>
        private string sims_installation_folder = String.Empty;

        /// <summary>
        /// The folder is read before the resolver is registered because the resolver builds its
        /// paths from it; the handler is added when the singleton is first created through
        /// Instance.
        /// </summary>
        private Controller()
        {
            sims_installation_folder = ReadSIMSIni(Environment.GetEnvironmentVariable("SystemRoot") + "\\SIMS.ini");
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }

        public static Controller Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Controller();
                }
                return instance;
            }
        }

        /// <summary>
        /// Handles only requests whose display name contains the public key token also written into
        /// the binding redirects. The simple name is the text before the first comma, so "Cache,
        /// Version=..., PublicKeyToken=..." loads Cache.dll from the installation folder; returning
        /// null leaves other names to the runtime's normal resolution.
        /// </summary>
        public Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (args.Name.Contains("21f532fe36bf9cd6"))
            {
                int indexOfCommaInTheName = args.Name.IndexOf(',');
                string assemblyName = args.Name.Substring(0, indexOfCommaInTheName);
                return Assembly.LoadFrom(sims_installation_folder + "\\" + assemblyName + ".dll");
            }

            return null;
        }

        public override bool PostConfiguration(School school)
        {
            return true;
        }

        public override bool PreConfiguration(School school)
        {
            return true;
        }

        /// <summary>
        /// Any exception from building the client or logging in is stored in connectionError and
        /// reported as false. The field is cleared first so an earlier error does not survive a
        /// success, and a session opened on success stays open on the cached client.
        /// </summary>
        public override bool ConnectionTest(School school)
        {
            bool connection_working = false;
            connectionError = null;

            Client client = null;
            try
            {
                ClientFactory clientFactory = ClientFactory.Instance;
                client = clientFactory.Build(school);
                client.LogInToSIMS();
                connection_working = true;
            }
            catch (Exception ex)
            {
                connectionError = ex;
            }

            return connection_working;
        }

        public override string OAuthPublicKey()
        {
            return "YOUR_OAUTH_PUBLIC_KEY";
        }

        public override string OAuthSecretKey()
        {
            return "YOUR_OAUTH_SECRET_KEY";
        }

        /// <summary>
        /// Builds one dependentAssembly element: an identity with the shared token and neutral
        /// culture, a redirect from old_version to new_version, and a codeBase for new_version
        /// pointing at name.dll in the installation folder.
        /// </summary>
        private string WriteDependentAssembly(string sims_installation_path, string old_version, string new_version, string name)
        {
            return "<dependentAssembly>"
                 + "<assemblyIdentity name=\"" + name + "\" publicKeyToken=\"21f532fe36bf9cd6\" culture=\"neutral\" />"
                 + "<bindingRedirect oldVersion=\"" + old_version + "\" newVersion=\"" + new_version + "\" />"
                 + "<codeBase version=\"" + new_version + "\" href=\"file:\\\\" + sims_installation_path + "\\" + name + ".dll\" />"
               + "</dependentAssembly>";
        }

        /// <summary>
        /// StreamWriter truncates any existing configuration.exe.config in the installation path,
        /// so the file is rewritten whole: publisher policy is turned off and a redirect is written
        /// for each listed library.
        /// </summary>
        public void SIMSVersionCheck(FileInfo file)
        {
            // read sims.ini to try and find the dlls
            string sims_installation_folder = ReadSIMSIni(Environment.GetEnvironmentVariable("SystemRoot") + "\\SIMS.ini");

            // get target configuration.exe.config file
            System.IO.FileInfo targetFilename = new System.IO.FileInfo(InstallationPath() + "\\configuration.exe.config");

            // work out version number of cache.dll
            FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(sims_installation_folder + @"\cache.dll");
            using (TextWriter configWriter = new StreamWriter(targetFilename.FullName))
            {
                // Only major, minor and build are kept and the revision is forced to 0, matching
                // how current_version is built below.
                string cacheVersionNumber = myFileVersionInfo.FileMajorPart + "." + myFileVersionInfo.FileMinorPart + "." + myFileVersionInfo.FileBuildPart + ".0";

                string current_version = "";
                // Taken from this assembly's own reference named Cache; if no such reference
                // exists it stays empty and every oldVersion attribute is written empty.
                foreach (AssemblyName assembly in Assembly.GetExecutingAssembly().GetReferencedAssemblies())
                {
                    if (assembly.Name == "Cache")
                    {
                        current_version = assembly.Version.Major.ToString() + "." + assembly.Version.Minor.ToString() + "." + assembly.Version.Build.ToString() + ".0";
                    }
                }

                configWriter.WriteLine(@"<?xml version=""1.0""?><configuration><runtime><assemblyBinding xmlns=""urn:schemas-microsoft-com:asm.v1""><dependentAssembly><publisherPolicy apply=""no""/></dependentAssembly>");

                // Every listed library is redirected with the same old and new versions, both
                // taken from Cache; names are written as given, spaces included, into both the
                // identity and the .dll file name.
                List<string> libraries = new List<string>(new string[] { "AbstractProcesses", "AgencyEntities", "AgencyProcesses", "BaseInterfaces", "Cache", "CalendarProcesses",
                    "CoreUI", "CoreUI_Entities", "CourseManagerEntities", "CourseManagerProcess", "ClientInternetCommunicationProcess", "DocManagementEntities", "DocManagementProcesses",
                    "EmployeeEntities", "EmployeeProcesses", "GroupEntities", "GroupProcesses", "LessonMonitorEntities", "LessonMonitorProcesses", "LoginEntities", "LoginProcesses",
                    "LookupEntities", "LookupProcesses", "PastoralContext", "PersonEntities", "PersonProcesses", "Student Entities", "Student Processes", "ThirdPartyCommunications",
                    "ThirdPartyEntities", "ThirdPartyGenericWeblinkProvider", "ThirdPartyProcesses", "ThirdPartyUserManagementProcesses" });

                foreach (string library in libraries)
                    configWriter.WriteLine(WriteDependentAssembly(sims_installation_folder, current_version, cacheVersionNumber, library));

                // Closes the binding section and declares .NET Framework 4.0 as the supported
                // runtime.
                configWriter.WriteLine(@"</assemblyBinding></runtime><startup><supportedRuntime version=""v4.0"" sku="".NETFramework,Version=v4.0""/></startup></configuration>");
            }
        }

        /// <summary>
        /// Returns the value of the last simsdotnetdirectory line, untrimmed, or an empty string if
        /// there is none; unlike Client's version it does not go on to read connect.ini.
        /// </summary>
        public string ReadSIMSIni(string directory)
        {
            string sims_installation_folder = string.Empty;

            using (TextReader sims_ini_file = new StreamReader(directory))
            {
                string line = string.Empty;
                while ((line = sims_ini_file.ReadLine()) != null)
                {
                    string[] line_split = line.Split('=');
                    switch (line_split[0].ToLower())
                    {
                        case "simsdotnetdirectory":
                            sims_installation_folder = line_split[1];
                            break;
                    }
                }
            }

            return sims_installation_folder;
        }

        public override string Name()
        {
            return "SIMS";
        }

        public override int VersionMajor()
        {
            return 3;
        }

        public override int VersionMinor()
        {
            return 9;
        }

        public override int VersionBuild()
        {
            return 14;
        }

        public override FrogExtractorLibrary.ReleaseStatus ReleaseStatus()
        {
            return FrogExtractorLibrary.ReleaseStatus.Beta;
        }

        public override FrogExtractorLibrary.Data.School SchoolInfo(School school)
        {
            return new FrogExtractorLibrary.Data.School();
        }

        /// <summary>
        /// Each gateway accessor passes this controller to the matching gateway type's Instance
        /// method.
        /// </summary>
        public override AddressGateway Addresses()
        {
            return SIMSExtractorLibAdvance.Gateways.AddressGateway.Instance(this);
        }

        public override AdminGateway Admin()
        {
            return SIMSExtractorLibAdvance.Gateways.AdminGateway.Instance(this);
        }

        public override AssessmentGateway Assessment()
        {
            return SIMSExtractorLibAdvance.Gateways.AssessmentGateway.Instance(this);
        }

        public override AttendanceGateway Attendance()
        {
            return SIMSExtractorLibAdvance.Gateways.AttendanceGateway.Instance(this);
        }

        public override BehaviourGateway Behaviour()
        {
            return SIMSExtractorLibAdvance.Gateways.BehaviourGateway.Instance(this);
        }

        public override UsersGateway Users()
        {
            return SIMSExtractorLibAdvance.Gateways.UsersGateway.Instance(this);
        }

        public override GroupsGateway Groups()
        {
            return SIMSExtractorLibAdvance.Gateways.GroupsGateway.Instance(this);
        }

        public override SubjectsGateway Subjects()
        {
            return SIMSExtractorLibAdvance.Gateways.SubjectsGateway.Instance(this);
        }

        public override RoomsGateway Rooms()
        {
            return SIMSExtractorLibAdvance.Gateways.RoomsGateway.Instance(this);
        }

        public override TimetablesGateway Timetables()
        {
            return SIMSExtractorLibAdvance.Gateways.TimetablesGateway.Instance(this);
        }

        public override GradesetsGateway Gradesets()
        {
            return SIMSExtractorLibAdvance.Gateways.GradesetsGateway.Instance(this);
        }

        public override DocumentsGateway Documents()
        {
            return SIMSExtractorLibAdvance.Gateways.DocumentsGateway.Instance(this);
        }

        public override ExamTimetableGateway ExamTimetables()
        {
            return SIMSExtractorLibAdvance.Gateways.ExamTimetableGateway.Instance(this);
        }

        /// <summary>
        /// These keys are the strings Client looks up in school.CustomSettings, so they must stay
        /// in step with it; the password is marked StoreEncrypted.
        /// </summary>
        public override List<FrogExtractorLibrary.Settings.Custom> CustomSettings()
        {
            List<FrogExtractorLibrary.Settings.Custom> customSettings = new List<FrogExtractorLibrary.Settings.Custom>();

            FrogExtractorLibrary.Settings.Custom custom_setting = new FrogExtractorLibrary.Settings.Custom("server");
            custom_setting.Description = string.Empty;
            custom_setting.Name = "Server";
            customSettings.Add(custom_setting);

            custom_setting = new FrogExtractorLibrary.Settings.Custom("database");
            custom_setting.Description = string.Empty;
            custom_setting.Name = "Database";
            customSettings.Add(custom_setting);

            custom_setting = new FrogExtractorLibrary.Settings.Custom("username");
            custom_setting.Description = string.Empty;
            custom_setting.Name = "Username";
            customSettings.Add(custom_setting);

            custom_setting = new FrogExtractorLibrary.Settings.Custom("password");
            custom_setting.Description = string.Empty;
            custom_setting.Name = "Password";
            custom_setting.StoreEncrypted = true;
            customSettings.Add(custom_setting);

            custom_setting = new FrogExtractorLibrary.Settings.Custom("group_code");
            custom_setting.Description = "Adds the subject code to teaching group names";
            custom_setting.Name = "Group Code";
            custom_setting.DataType = typeof(bool);
            customSettings.Add(custom_setting);

            custom_setting = new FrogExtractorLibrary.Settings.Custom("install_reports");
            custom_setting.Description = "Install the reports when an extract is run";
            custom_setting.Name = "Install Reports";
            custom_setting.DataType = typeof(bool);
            // Stored as text, which bool.TryParse in Client reads.
            custom_setting.DefaultValue = "true";
            customSettings.Add(custom_setting);

            custom_setting = new FrogExtractorLibrary.Settings.Custom("require_username");
            custom_setting.Description = "If set to true then if the username field is empty, the user won't be exported";
            custom_setting.Name = "Require Username";
            custom_setting.DataType = typeof(bool);
            customSettings.Add(custom_setting);

            return customSettings;
        }


        /// <summary>
        /// TryParse uses the current culture and sets the result to DateTime.MinValue on failure,
        /// so empty or malformed text yields MinValue, which Periods treats as an open end date.
        /// </summary>
        public DateTime ParseDate(string date_string)
        {
            DateTime return_date = DateTime.MinValue;
            DateTime.TryParse(date_string, out return_date);

            return return_date;
        }
    }
}
