// Stand-in for the school system's .NET API (Cache.dll): the processes the plug-in calls, working
// on the stand-in database.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SIMS.Entities;
using SIMS.Exceptions;

namespace SIMS.Processes
{
    /// <summary>
    /// Signs in to a database: a folder named by the database setting, whose Users table holds
    /// each user's password. The server is not used.
    /// </summary>
    public class Login
    {
        private readonly string folder;
        private int signature;

        public Login(string server, string database)
        {
            folder = Table.Folder(database);
            if (!File.Exists(Path.Combine(folder, "Users.tsv")))
                throw new LoginException("No database at " + folder);
        }

        public int GetDatabaseSignature(string user, string password, string application, bool thirdParty)
        {
            string expected = Table.Password(folder, user);
            if (expected == null)
                throw new LoginException(user + " is not a user of this database");
            if (expected != password)
                throw new LoginException("Wrong password for " + user);

            signature = (folder + user).GetHashCode() | 1;
            return signature;
        }

        public void Init(int signature, string user, string password)
        {
            if (signature == 0 || signature != this.signature)
                throw new LoginException("No signature for " + user);
            Cache.CurrentDatabase = new Database(folder);
        }

        public void Logout()
        {
            signature = 0;
            Cache.CurrentDatabase = null;
        }
    }

    /// <summary>
    /// Builds the XML the third-party reads return: one element per row, holding the named
    /// columns as child elements.
    /// </summary>
    internal static class Xml
    {
        public static string Of(string root, string element, IEnumerable<DataRow> rows, params string[] columns)
        {
            return new XElement(root, rows.Select(row => new XElement(element,
                columns.Select(column => new XElement(column, row[column]))))).ToString();
        }
    }

    public class TPCalendar
    {
        /// <summary>
        /// The EventInstances rows whose EventStartDate falls within the dates.
        /// </summary>
        public string GetXmlEventInstances(DateTime start, DateTime end)
        {
            return Xml.Of("CalendarEventInstances", "CalendarEventInstance",
                Cache.CurrentDatabase.Rows("EventInstances").Where(row => Database.Within(Database.Date(row, "EventStartDate"), start, end)),
                "EventInstanceID", "EventId", "EventStartDate", "EventEndDate");
        }
    }

    public static class DocManagementCache
    {
        public static void Populate()
        {
            SIMS.Entities.DocManagementCache.DocumentTypes = Cache.CurrentDatabase.Rows("DocumentTypes")
                .Select(row => new DocumentType
                {
                    ID = Database.Number(row, "ID"),
                    Code = Database.Value(row, "Code"),
                    Description = Database.Value(row, "Description")
                }).ToList();
        }
    }

    public class EditStudentInformation
    {
        public Person Student { get; private set; }

        public void Load(IIDEntity entity, DateTime date)
        {
            Student = new Person(entity.ID);
        }
    }

    /// <summary>
    /// Loads the entity's documents: the Documents rows whose PersonID is the entity's ID.
    /// </summary>
    public class ManageEntityDocuments
    {
        public ManageEntityDocuments(IDocumentLinkedEntity entity)
        {
            entity.Documents.AddRange(Cache.CurrentDatabase.Rows("Documents")
                .Where(row => Database.Number(row, "PersonID") == entity.ID)
                .Select(row => new SIMS.Entities.Document
                {
                    ID = Database.Number(row, "ID"),
                    DocumentType = new DocumentType { ID = Database.Number(row, "DocumentTypeID") },
                    DocumentStatus = Database.Value(row, "Status") == null ? null : new DocumentStatus { Code = Database.Value(row, "Status") },
                    Summary = Database.Value(row, "Summary"),
                    AttachmentName = Database.Value(row, "AttachmentName"),
                    LocalFilename = Database.Value(row, "LocalFilename"),
                    LastModificationDate = Database.Date(row, "LastModificationDate")
                }));
        }
    }

    public class DocumentServers
    {
        /// <summary>
        /// Copies the attachment of that name from the database's Attachments folder to the local
        /// path, creating its folder; false when there is no such attachment.
        /// </summary>
        public bool DownloadFile(string remote, string local, bool overwrite)
        {
            string source = Path.Combine(Cache.CurrentDatabase.Folder, "Attachments", remote ?? string.Empty);
            if (!File.Exists(source))
                return false;

            // The system's paths are written with backslashes.
            string target = local.Replace('\\', Path.DirectorySeparatorChar);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(source, target, true);
            return true;
        }
    }

    /// <summary>
    /// Finds the behaviour incidents dated within the dates; the other arguments are accepted and
    /// not used.
    /// </summary>
    public class BehaviourIncidentBrowse
    {
        public BehaviourIncidentSummarys BehaviourIncidentSummarys { get; private set; }

        public void Populate(int filter1, int filter2, int filter3, int filter4, DateTime from, DateTime to,
            object filter7 = null, object filter8 = null, object filter9 = null, object filter10 = null, int filter11 = 0, int filter12 = 0, int filter13 = 0)
        {
            BehaviourIncidentSummarys = new BehaviourIncidentSummarys
            {
                Value = BehaviourEvent.Dated("BehaviourIncidents", from, to).Select(id => new BehaviourIncidentSummary { ID = id }).ToList()
            };
        }
    }

    public class BehaviourIncidentDetail
    {
        public NegativeBehaviour NegativeBehaviour { get; private set; }

        public void Populate(BehaviourIncidentSummary summary)
        {
            DataRow row = BehaviourEvent.Find("BehaviourIncidents", summary.ID);

            NegativeBehaviour = new NegativeBehaviour
            {
                EventTime = Database.Value(row, "EventTime"),
                Status = Database.Value(row, "Status"),
                BullyingMode = Database.Value(row, "BullyingMode"),
                LocationSubjectAttribute = new EntityAttribute<string>(Database.Value(row, "Location")),
                ActivityTypeAttribute = new EntityAttribute<Lookup>(Lookup.Of(Database.Value(row, "ActivityType"))),
                EventInstance = Database.Value(row, "EventInstanceID") == null ? null : new AttendanceEntities.EventInstance { ID = Database.Number(row, "EventInstanceID") }
            };
            NegativeBehaviour.Load(row, "BehaviourStudentLinks", "BehaviourStaffLinks");
        }
    }

    /// <summary>
    /// Finds the achievements dated within the dates; the other arguments are accepted and not
    /// used.
    /// </summary>
    public class AchievementBrowse
    {
        public AchievementSummarys AchievementSummarys { get; private set; }

        public void Populate(int filter1, int filter2, DateTime from, DateTime to,
            object filter5 = null, object filter6 = null, object filter7 = null, object filter8 = null, int filter9 = 0, int filter10 = 0)
        {
            AchievementSummarys = new AchievementSummarys
            {
                Value = BehaviourEvent.Dated("Achievements", from, to).Select(id => new AchievementSummary { ID = id }).ToList()
            };
        }
    }

    public class AchievementDetail
    {
        public PositiveBehaviour PositiveBehaviour { get; private set; }

        public void Populate(AchievementSummary summary)
        {
            DataRow row = BehaviourEvent.Find("Achievements", summary.ID);

            PositiveBehaviour = new PositiveBehaviour { ActivityType = Database.Value(row, "ActivityType") };
            PositiveBehaviour.Load(row, "AchievementStudentLinks", "AchievementStaffLinks");
        }
    }
}

namespace ThirdPartyProcesses
{
    public class AttendanceCacheProcess
    {
        public List<SessionCode> GetAllSessionCodes()
        {
            return Codes("SessionCodes");
        }

        public List<SessionCode> GetAllLessonCodes()
        {
            return Codes("LessonCodes");
        }

        private static List<SessionCode> Codes(string table)
        {
            return Cache.CurrentDatabase.Rows(table).Select(row => new SessionCode
            {
                ID = Database.Number(row, "ID"),
                Code = Database.Value(row, "Code"),
                Description = Database.Value(row, "Description"),
                StatisticalDescription = Database.Value(row, "StatisticalDescription"),
                Active = Database.Value(row, "Active") == "true"
            }).ToList();
        }
    }

    public class TPAttendanceRead
    {
        /// <summary>
        /// The group's LessonAttendances rows whose AttendanceDate falls within the dates.
        /// </summary>
        public string GetXmlLessonAttendancesExtended(int filter, int groupId, DateTime from, DateTime to)
        {
            return SIMS.Processes.Xml.Of("LessonAttendancesExtended", "LessonAttendanceExtended", Marks("LessonAttendances", groupId, from, to),
                "PersonID", "AttendanceMark", "EventInstanceID");
        }

        /// <summary>
        /// The group's SessionAttendances rows whose AttendanceDate falls within the dates.
        /// </summary>
        public string GetXmlSessionAttendancesExtended(int filter, int groupId, DateTime from, DateTime to)
        {
            return SIMS.Processes.Xml.Of("SessionAttendancesExtended", "SessionAttendanceExtended", Marks("SessionAttendances", groupId, from, to),
                "AttendanceDate", "PersonID", "AttendanceMark", "SessionName");
        }

        private static IEnumerable<DataRow> Marks(string table, int groupId, DateTime from, DateTime to)
        {
            return Cache.CurrentDatabase.Rows(table).Where(row =>
                Database.Number(row, "GroupID") == groupId && Database.Within(Database.Date(row, "AttendanceDate"), from, to));
        }
    }
}

namespace ThirdPartyCommands
{
    public class TPExamSeasonDetails
    {
    }

    /// <summary>
    /// Plain stand-in: the stand-in database holds no exam seasons.
    /// </summary>
    public class TPExamsRead
    {
        public List<TPExamSeasonDetails> GetXmlExamSeasons()
        {
            return new List<TPExamSeasonDetails>();
        }
    }

    /// <summary>
    /// Plain stand-in for a command run on the exams server: it contacts no server and does nothing.
    /// </summary>
    public class ExamsBrowseCandidateTimetabledComponentsCommand
    {
        public ExamsBrowseCandidateTimetabledComponentsCommand(string server, string database, bool trusted, string user, string password, int timeout) { }

        public void ExecuteCommand(int command, char kind, string xml) { }
    }
}
