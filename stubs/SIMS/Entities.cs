// Stand-in for the school system's .NET API (Cache.dll): the entities the plug-in reads, filled
// from the stand-in database.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using AttendanceEntities;
using PersonEntities;

namespace SIMS.Entities
{
    /// <summary>
    /// The session: the database signed in to, which every API call reads.
    /// </summary>
    public static class Cache
    {
        private static Database current;

        public static Database CurrentDatabase
        {
            get
            {
                if (current == null)
                    throw new InvalidOperationException("Not signed in to a database");
                return current;
            }
            internal set
            {
                current = value;
            }
        }

        public static bool ThirdPartyLogin { get; set; }
    }

    public class Database
    {
        internal Database(string folder)
        {
            Folder = folder;
        }

        internal string Folder { get; }

        public DatabaseMode DatabaseMode { get; set; }

        internal IEnumerable<DataRow> Rows(string table)
        {
            return Table.Read(Folder, table).Rows.Cast<DataRow>();
        }

        /// <summary>
        /// A cell's text; an empty cell, or a column the table lacks, is a missing value and gives
        /// null.
        /// </summary>
        internal static string Value(DataRow row, string column)
        {
            string value = row.Table.Columns.Contains(column) ? row[column] as string : null;
            return string.IsNullOrEmpty(value) ? null : value;
        }

        internal static int Number(DataRow row, string column)
        {
            string value = Value(row, column);
            return value == null ? 0 : int.Parse(value, CultureInfo.InvariantCulture);
        }

        internal static DateTime Date(DataRow row, string column)
        {
            return DateTime.Parse(Value(row, column), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Whether the day of a date lies from the first day to the last, both included.
        /// </summary>
        internal static bool Within(DateTime date, DateTime from, DateTime to)
        {
            return date.Date >= from.Date && date.Date <= to.Date;
        }
    }

    public class DatabaseMode
    {
        public DatabaseMode(bool mode) { }
    }

    public class EntityAttribute<T>
    {
        public EntityAttribute(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }

    /// <summary>
    /// A value from one of the system's lookup lists.
    /// </summary>
    public class Lookup
    {
        public string Description { get; set; }

        internal static Lookup Of(string description)
        {
            return description == null ? null : new Lookup { Description = description };
        }

        public override string ToString()
        {
            return Description;
        }
    }

    public interface IIDEntity
    {
        int ID { get; }
    }

    public class Person : IIDEntity
    {
        public Person(int id)
        {
            ID = id;
        }

        public int ID { get; }

        internal static Person Of(DataRow row, string column)
        {
            return Database.Value(row, column) == null ? null : new Person(Database.Number(row, column));
        }
    }

    public class SessionCode
    {
        public int ID { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string StatisticalDescription { get; set; }
        public bool Active { get; set; }
    }

    public class DocumentType
    {
        public int ID { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
    }

    public class DocumentStatus
    {
        public string Code { get; set; }
    }

    public class Document
    {
        public int ID { get; set; }
        public DocumentType DocumentType { get; set; }
        public DocumentStatus DocumentStatus { get; set; }
        public string Summary { get; set; }
        public string AttachmentName { get; set; }
        public string LocalFilename { get; set; }
        public DateTime LastModificationDate { get; set; }
    }

    public static class DocManagementCache
    {
        public static List<DocumentType> DocumentTypes { get; internal set; } = new List<DocumentType>();
    }

    public class EntityType
    {
        public EntityAttribute<string> CodeAttribute { get; set; }
    }

    public interface IDocumentLinkedEntity
    {
        int ID { get; }
        EntityType EntityType { get; }
        List<Document> Documents { get; }
    }

    public class DocumentLinkedEntity : IDocumentLinkedEntity
    {
        public DocumentLinkedEntity(int id, string entityType)
        {
            ID = id;
            EntityType = new EntityType { CodeAttribute = new EntityAttribute<string>(entityType) };
        }

        public int ID { get; }
        public EntityType EntityType { get; }
        public List<Document> Documents { get; } = new List<Document>();
    }

    public class DocumentLinkedEntitys
    {
        public DocumentLinkedEntity MainEntity { get; set; }
        public DocumentLinkedEntity SubEntity { get; set; }
    }

    public class ClassGroup
    {
        public int BaseGroupID { get; set; }
    }

    public class BehaviourStudentLink
    {
        public Person StudentSummary { get; set; }
        public int EventPoints { get; set; }
        public Person ActionedBy { get; set; }
        public Lookup Role { get; set; }
        public Lookup Outcome { get; set; }
        public EntityAttribute<Lookup> OutcomeAttribute { get; set; }
        public DateTime OutcomeDate { get; set; }
    }

    public class BehaviourStaffLink
    {
        public PersonSummary PersonSummary { get; set; }
    }

    /// <summary>
    /// What a behaviour incident and an achievement share: its row, its students and its staff.
    /// </summary>
    public abstract class BehaviourEvent
    {
        public int ID { get; set; }
        public DateTime EventDate { get; set; }
        public string Description { get; set; }
        public string BehaviourType { get; set; }
        public Person RecordedBy { get; set; }
        public ClassGroup ClassGroup { get; set; }
        public EntityAttribute<List<BehaviourStudentLink>> StudentLinks { get; set; }
        public List<BehaviourStaffLink> StaffLinks { get; set; }

        /// <summary>
        /// The IDs of the table's events whose EventDate falls within the dates.
        /// </summary>
        internal static IEnumerable<int> Dated(string table, DateTime from, DateTime to)
        {
            return Cache.CurrentDatabase.Rows(table)
                .Where(row => Database.Within(Database.Date(row, "EventDate"), from, to))
                .Select(row => Database.Number(row, "ID"));
        }

        /// <summary>
        /// The table's event with that ID.
        /// </summary>
        internal static DataRow Find(string table, int id)
        {
            DataRow row = Cache.CurrentDatabase.Rows(table).FirstOrDefault(candidate => Database.Number(candidate, "ID") == id);
            if (row == null)
                throw new ArgumentException("No event " + id + " in " + table);
            return row;
        }

        /// <summary>
        /// Fills the shared members from the event's row and from its rows in the two link tables,
        /// whose EventID column holds the event's ID.
        /// </summary>
        internal void Load(DataRow row, string studentLinks, string staffLinks)
        {
            ID = Database.Number(row, "ID");
            EventDate = Database.Date(row, "EventDate");
            Description = Database.Value(row, "Description");
            BehaviourType = Database.Value(row, "BehaviourType");
            RecordedBy = Person.Of(row, "RecordedByID");
            if (Database.Value(row, "ClassGroupID") != null)
                ClassGroup = new ClassGroup { BaseGroupID = Database.Number(row, "ClassGroupID") };

            Database database = Cache.CurrentDatabase;
            StudentLinks = new EntityAttribute<List<BehaviourStudentLink>>(database.Rows(studentLinks)
                .Where(link => Database.Number(link, "EventID") == ID)
                .Select(link => new BehaviourStudentLink
                {
                    StudentSummary = Person.Of(link, "StudentID"),
                    EventPoints = Database.Number(link, "Points"),
                    ActionedBy = Person.Of(link, "ActionedByID"),
                    Role = Lookup.Of(Database.Value(link, "Role")),
                    Outcome = Lookup.Of(Database.Value(link, "Outcome")),
                    OutcomeAttribute = new EntityAttribute<Lookup>(Lookup.Of(Database.Value(link, "Outcome"))),
                    OutcomeDate = Database.Value(link, "OutcomeDate") == null ? DateTime.MinValue : Database.Date(link, "OutcomeDate")
                }).ToList());
            StaffLinks = database.Rows(staffLinks)
                .Where(link => Database.Number(link, "EventID") == ID)
                .Select(link => new BehaviourStaffLink { PersonSummary = new PersonSummary { PersonID = Database.Number(link, "PersonID") } })
                .ToList();
        }
    }

    public class NegativeBehaviour : BehaviourEvent
    {
        public string EventTime { get; set; }
        public string Status { get; set; }
        public string BullyingMode { get; set; }
        public EntityAttribute<string> LocationSubjectAttribute { get; set; }
        public EntityAttribute<Lookup> ActivityTypeAttribute { get; set; }
        public EventInstance EventInstance { get; set; }
    }

    public class PositiveBehaviour : BehaviourEvent
    {
        public string ActivityType { get; set; }
    }

    public class BehaviourIncidentSummary
    {
        public int ID { get; set; }
    }

    public class BehaviourIncidentSummarys
    {
        public List<BehaviourIncidentSummary> Value { get; set; }
    }

    public class AchievementSummary
    {
        public int ID { get; set; }
    }

    public class AchievementSummarys
    {
        public List<AchievementSummary> Value { get; set; }
    }
}

namespace PersonEntities
{
    public class PersonSummary
    {
        public int PersonID { get; set; }
    }
}

namespace AttendanceEntities
{
    public class EventInstance
    {
        public int ID { get; set; }
    }
}

namespace SIMS.Exceptions
{
    /// <summary>
    /// A sign-in that the database refuses.
    /// </summary>
    public class LoginException : Exception
    {
        public LoginException(string message) : base(message) { }
    }
}
