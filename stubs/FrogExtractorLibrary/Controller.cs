// Stand-in for the host extractor library (FrogExtractorLibrary): the plug-in's base controller.
using System;
using System.Collections.Generic;
using System.IO;
using FrogExtractorLibrary.Gateways;
using FrogExtractorLibrary.Loggers;
using School = FrogExtractorLibrary.Settings.School;

namespace FrogExtractorLibrary
{
    public enum ReleaseStatus
    {
        Beta
    }

    /// <summary>
    /// What the host asks of a plug-in: its identity, its settings, a connection test and the
    /// gateways that extract one school's data.
    /// </summary>
    public abstract class Controller
    {
        /// <summary>
        /// The error of the last failed connection test, for the host to show.
        /// </summary>
        public Exception connectionError;

        private readonly Logger logger = new Logger();

        public abstract bool PreConfiguration(School school);
        public abstract bool PostConfiguration(School school);
        public abstract bool ConnectionTest(School school);
        public abstract string OAuthPublicKey();
        public abstract string OAuthSecretKey();
        public abstract string Name();
        public abstract int VersionMajor();
        public abstract int VersionMinor();
        public abstract int VersionBuild();
        public abstract ReleaseStatus ReleaseStatus();
        public abstract Data.School SchoolInfo(School school);
        public abstract List<Settings.Custom> CustomSettings();

        public abstract AddressGateway Addresses();
        public abstract AdminGateway Admin();
        public abstract AssessmentGateway Assessment();
        public abstract AttendanceGateway Attendance();
        public abstract BehaviourGateway Behaviour();
        public abstract UsersGateway Users();
        public abstract GroupsGateway Groups();
        public abstract SubjectsGateway Subjects();
        public abstract RoomsGateway Rooms();
        public abstract TimetablesGateway Timetables();
        public abstract GradesetsGateway Gradesets();
        public abstract DocumentsGateway Documents();
        public abstract ExamTimetableGateway ExamTimetables();

        /// <summary>
        /// The folder the plug-in runs from, ending with a separator.
        /// </summary>
        public string InstallationPath()
        {
            return Path.GetDirectoryName(GetType().Assembly.Location) + Path.DirectorySeparatorChar;
        }

        public Logger Logs()
        {
            return logger;
        }
    }
}
