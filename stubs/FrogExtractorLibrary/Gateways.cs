// Stand-in for the host extractor library (FrogExtractorLibrary): the gateway base classes. Each
// public Has*/Extract* is the host's side and calls the plug-in's protected _Has*/_Extract*.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using FrogExtractorLibrary.Data;
using School = FrogExtractorLibrary.Settings.School;

namespace FrogExtractorLibrary.Gateways
{
    /// <summary>
    /// A gateway that only says whether it offers anything.
    /// </summary>
    public abstract class Gateway
    {
        public bool Has()
        {
            return _Has();
        }

        protected abstract bool _Has();
    }

    /// <summary>
    /// A gateway that offers one list of records for a school.
    /// </summary>
    public abstract class ListGateway<T> : Gateway
    {
        public List<T> Extract(School school)
        {
            return _Extract(school);
        }

        protected abstract List<T> _Extract(School school);
    }

    /// <summary>
    /// A gateway that offers records between two dates, or the latest ones.
    /// </summary>
    public abstract class DatedGateway<T>
    {
        public bool HasByDates()
        {
            return _HasByDates();
        }

        public bool HasLatest()
        {
            return _HasLatest();
        }

        public List<T> ExtractByDates(School school, DateTime from, DateTime to)
        {
            return _ExtractByDates(school, from, to);
        }

        public List<T> ExtractLatest(School school)
        {
            return _ExtractLatest(school);
        }

        protected abstract bool _HasByDates();
        protected abstract bool _HasLatest();
        protected abstract List<T> _ExtractByDates(School school, DateTime from, DateTime to);
        protected abstract List<T> _ExtractLatest(School school);
    }

    public abstract class AddressGateway : ListGateway<Address> { }
    public abstract class ExamTimetableGateway : ListGateway<ExamTimetable> { }
    public abstract class RoomsGateway : ListGateway<Room> { }

    public abstract class AdminGateway
    {
        public abstract Admin.AcademicYearsGateway AcademicYears();
    }

    public abstract class AssessmentGateway
    {
        public abstract Assessment.AspectsGateway Aspects();
        public abstract Assessment.DocumentsGateway Documents();
        public abstract Assessment.GroupsGateway Groups();
        public abstract Assessment.ResultsGateway Results();
        public abstract Assessment.ResultsetsGateway Resultsets();
    }

    public abstract class AttendanceGateway
    {
        public abstract Attendance.CodesGateway Codes();
        public abstract Attendance.LessonsGateway Lessons();
        public abstract Attendance.RegistrationsGateway Registrations();
    }

    public abstract class BehaviourGateway
    {
        public abstract Behaviour.DetentionsGateway Detentions();
        public abstract Behaviour.NegativeGateway Negative();
        public abstract Behaviour.PositiveGateway Positive();
    }

    public abstract class DocumentsGateway : Gateway
    {
        public abstract Documents.CategoriesGateway Categories();

        public List<Document> ExtractDocuments(School school, DateTime from_date, DateTime to_date, List<object> categories, List<object> year_groups)
        {
            return _ExtractDocuments(school, from_date, to_date, categories, year_groups);
        }

        public bool HasByStudents()
        {
            return _HasByStudents();
        }

        public List<Document> ExtractDocumentsByStudent(School school, string student_id, DateTime date_from, DateTime date_to, List<string> categories)
        {
            return _ExtractDocumentsByStudent(school, student_id, date_from, date_to, categories);
        }

        public abstract bool SaveDocumentLocally(Document document);

        protected abstract List<Document> _ExtractDocuments(School school, DateTime from_date, DateTime to_date, List<object> categories, List<object> year_groups);
        protected abstract bool _HasByStudents();
        protected abstract List<Document> _ExtractDocumentsByStudent(School school, string student_id, DateTime date_from, DateTime date_to, List<string> categories);
    }

    public abstract class GradesetsGateway : ListGateway<Gradeset>
    {
        public abstract Gradesets.GradesGateway Grades();
        public abstract Gradesets.HistoryGateway History();
    }

    public abstract class GroupsGateway
    {
        public abstract Groups.HouseGateway House();
        public abstract Groups.MembersGateway Members();
        public abstract Groups.OtherGateway Other();
        public abstract Groups.RegistrationGateway Registration();
        public abstract Groups.TeachingGateway Teaching();
        public abstract Groups.YearGateway Year();
    }

    public abstract class SubjectsGateway
    {
        public bool HasActive()
        {
            return _HasActive();
        }

        public bool HasFull()
        {
            return _HasFull();
        }

        public List<Subject> ExtractActive(School school)
        {
            return _ExtractActive(school);
        }

        public List<Subject> ExtractFull(School school)
        {
            return _ExtractFull(school);
        }

        protected abstract bool _HasActive();
        protected abstract bool _HasFull();
        protected abstract List<Subject> _ExtractActive(School school);
        protected abstract List<Subject> _ExtractFull(School school);
    }

    public abstract class TimetablesGateway
    {
        public abstract Timetables.DaysGateway Days();
        public abstract Timetables.InstanceGateway Instances();
        public abstract Timetables.LessonsGateway Lessons();
        public abstract Timetables.PeriodsGateway Periods();
    }

    public abstract class UsersGateway
    {
        public abstract Users.ParentsGateway Parents();
        public abstract Users.StaffGateway Staff();
        public abstract Users.StudentsGateway Students();
    }
}

namespace FrogExtractorLibrary.Gateways.Admin
{
    public abstract class AcademicYearsGateway : ListGateway<Data.Admin.AcademicYear>
    {
        /// <summary>
        /// The extracted academic year whose dates hold today, or null when none does.
        /// </summary>
        public Data.Admin.AcademicYear Current(School school)
        {
            DateTime now = DateTime.Now;
            return _Extract(school).FirstOrDefault(year => year.StartDate <= now && now <= year.EndDate);
        }
    }
}

namespace FrogExtractorLibrary.Gateways.Assessment
{
    public abstract class AspectsGateway : ListGateway<Data.Assessment.Aspect> { }
    public abstract class DocumentsGateway : Gateway { }
    public abstract class GroupsGateway : Gateway { }
    public abstract class ResultsGateway : DatedGateway<Data.Assessment.Result> { }
    public abstract class ResultsetsGateway : ListGateway<Data.Assessment.Resultset> { }
}

namespace FrogExtractorLibrary.Gateways.Attendance
{
    using FrogExtractorLibrary.Data.Attendance;

    public abstract class CodesGateway
    {
        public bool HasRegistration()
        {
            return _HasRegistration();
        }

        public bool HasLesson()
        {
            return _HasLesson();
        }

        public List<Code> ExtractRegistration(School school)
        {
            return _ExtractRegistration(school);
        }

        public List<Code> ExtractLesson(School school)
        {
            return _ExtractLesson(school);
        }

        protected abstract bool _HasRegistration();
        protected abstract bool _HasLesson();
        protected abstract List<Code> _ExtractRegistration(School school);
        protected abstract List<Code> _ExtractLesson(School school);

        /// <summary>
        /// Maps a code's statistical description, such as "Authorised absence", to its meaning;
        /// case and spaces do not matter.
        /// </summary>
        protected static StatisticalMeaning ParseStatisticalMeaning(string description)
        {
            switch ((description ?? string.Empty).Replace(" ", string.Empty).ToLower())
            {
                case "present":
                    return StatisticalMeaning.Present;
                case "approvededucationalactivity":
                    return StatisticalMeaning.ApprovedEducationalActivity;
                case "authorisedabsence":
                    return StatisticalMeaning.AuthorisedAbsence;
                case "unauthorisedabsence":
                    return StatisticalMeaning.UnauthorisedAbsence;
                case "attendancenotrequired":
                    return StatisticalMeaning.AttendanceNotRequired;
                default:
                    return StatisticalMeaning.Unknown;
            }
        }
    }

    public abstract class LessonsGateway : DatedGateway<Lesson> { }

    public abstract class RegistrationsGateway : DatedGateway<Registration>
    {
        public bool HasSummary()
        {
            return _HasSummary();
        }

        protected abstract bool _HasSummary();
    }
}

namespace FrogExtractorLibrary.Gateways.Behaviour
{
    public abstract class DetentionsGateway : Gateway { }
    public abstract class NegativeGateway : DatedGateway<Data.Behaviours.Negative> { }
    public abstract class PositiveGateway : DatedGateway<Data.Behaviours.Positive> { }
}

namespace FrogExtractorLibrary.Gateways.Documents
{
    public abstract class CategoriesGateway : ListGateway<Data.Documents.Category> { }
}

namespace FrogExtractorLibrary.Gateways.Gradesets
{
    public abstract class GradesGateway : ListGateway<Data.Gradesets.Grade> { }
    public abstract class HistoryGateway : ListGateway<Data.Gradesets.History> { }
}

namespace FrogExtractorLibrary.Gateways.Groups
{
    public abstract class HouseGateway : ListGateway<Data.Groups.House> { }
    public abstract class OtherGateway : ListGateway<Data.Groups.Other> { }
    public abstract class RegistrationGateway : ListGateway<Data.Groups.Registration> { }
    public abstract class TeachingGateway : ListGateway<Data.Groups.Teaching> { }

    public abstract class YearGateway : ListGateway<Data.Groups.Year>
    {
        /// <summary>
        /// The first number in a year-group code: "Year 10" gives 10, "Y7" gives 7, and a code
        /// without digits gives 0.
        /// </summary>
        protected int ParseYearFromString(string code)
        {
            int year = 0;
            int.TryParse(Regex.Match(code ?? string.Empty, @"\d+").Value, out year);
            return year;
        }
    }

    public abstract class MembersGateway
    {
        public abstract Members.HouseGateway House();
        public abstract Members.OtherGateway Other();
        public abstract Members.RegistrationGateway Registration();
        public abstract Members.TeachingGateway Teaching();
        public abstract Members.YearGateway Year();
    }
}

namespace FrogExtractorLibrary.Gateways.Groups.Members
{
    public abstract class HouseGateway : ListGateway<Data.Groups.Members.House> { }
    public abstract class OtherGateway : ListGateway<Data.Groups.Members.Other> { }
    public abstract class RegistrationGateway : ListGateway<Data.Groups.Members.Registration> { }
    public abstract class TeachingGateway : ListGateway<Data.Groups.Members.Teaching> { }
    public abstract class YearGateway : ListGateway<Data.Groups.Members.Year> { }
}

namespace FrogExtractorLibrary.Gateways.Timetables
{
    public abstract class DaysGateway : ListGateway<Data.Timetables.Day> { }
    public abstract class InstanceGateway : ListGateway<Data.Timetables.Instance> { }
    public abstract class LessonsGateway : ListGateway<Data.Timetables.Lesson> { }
    public abstract class PeriodsGateway : ListGateway<Data.Timetables.Period> { }
}

namespace FrogExtractorLibrary.Gateways.Users
{
    using FrogExtractorLibrary.Data.Users;

    public abstract class ParentsGateway : Gateway
    {
        public abstract Relationships.ParentsGateway Relationships();

        public bool HasPreAdmin()
        {
            return _HasPreAdmin();
        }

        public bool HasDualReg()
        {
            return _HasDualReg();
        }

        public bool HasGuest()
        {
            return _HasGuest();
        }

        public List<Parent> ExtractParents(School school)
        {
            return _ExtractParents(school);
        }

        public List<Parent> ExtractPreAdminParents(School school)
        {
            return _ExtractPreAdminParents(school);
        }

        public List<Parent> ExtractDualRegParents(School school)
        {
            return _ExtractDualRegParents(school);
        }

        public List<Parent> ExtractGuestParents(School school)
        {
            return _ExtractGuestParents(school);
        }

        protected abstract bool _HasPreAdmin();
        protected abstract bool _HasDualReg();
        protected abstract bool _HasGuest();
        protected abstract List<Parent> _ExtractParents(School school);
        protected abstract List<Parent> _ExtractPreAdminParents(School school);
        protected abstract List<Parent> _ExtractDualRegParents(School school);
        protected abstract List<Parent> _ExtractGuestParents(School school);
    }

    public abstract class StaffGateway
    {
        public abstract Photos.StaffGateway Photos();

        public bool HasTeaching()
        {
            return _HasTeaching();
        }

        public bool HasPreAdminTeaching()
        {
            return _HasPreAdminTeaching();
        }

        public bool HasNonTeaching()
        {
            return _HasNonTeaching();
        }

        public bool HasPreAdminNonTeaching()
        {
            return _HasPreAdminNonTeaching();
        }

        public bool HasSupplyTeachers()
        {
            return _HasSupplyTeachers();
        }

        public List<Staff> ExtractTeaching(School school)
        {
            return _ExtractTeaching(school);
        }

        public List<Staff> ExtractPreAdminTeaching(School school)
        {
            return _ExtractPreAdminTeaching(school);
        }

        public List<Staff> ExtractNonTeaching(School school)
        {
            return _ExtractNonTeaching(school);
        }

        public List<Staff> ExtractPreAdminNonTeaching(School school)
        {
            return _ExtractPreAdminNonTeaching(school);
        }

        public List<Staff> ExtractSupplyTeachers(School school)
        {
            return _ExtractSupplyTeachers(school);
        }

        protected abstract bool _HasTeaching();
        protected abstract bool _HasPreAdminTeaching();
        protected abstract bool _HasNonTeaching();
        protected abstract bool _HasPreAdminNonTeaching();
        protected abstract bool _HasSupplyTeachers();
        protected abstract List<Staff> _ExtractTeaching(School school);
        protected abstract List<Staff> _ExtractPreAdminTeaching(School school);
        protected abstract List<Staff> _ExtractNonTeaching(School school);
        protected abstract List<Staff> _ExtractPreAdminNonTeaching(School school);
        protected abstract List<Staff> _ExtractSupplyTeachers(School school);
    }

    public abstract class StudentsGateway
    {
        // Which optional student fields the plug-in fills.
        protected bool include_eal;
        protected bool include_freeschoolmeals;
        protected bool include_incare;
        protected bool include_isgifted;
        protected bool include_istraveller;
        protected bool include_pupilpremium;
        protected bool include_sen;
        protected bool include_servicechildren;

        public abstract Photos.StudentsGateway Photos();

        public bool HasActive()
        {
            return _HasActive();
        }

        public bool HasDualReg()
        {
            return _HasDualReg();
        }

        public bool HasGuest()
        {
            return _HasGuest();
        }

        public bool HasLeavers()
        {
            return _HasLeavers();
        }

        public bool HasPre()
        {
            return _HasPre();
        }

        public List<Student> ExtractActive(School school)
        {
            return _ExtractActive(school);
        }

        public List<Student> ExtractDualReg(School school)
        {
            return _ExtractDualReg(school);
        }

        public List<Student> ExtractGuest(School school)
        {
            return _ExtractGuest(school);
        }

        public List<Student> ExtractLeavers(School school)
        {
            return _ExtractLeavers(school);
        }

        public List<Student> ExtractPre(School school)
        {
            return _ExtractPre(school);
        }

        protected abstract bool _HasActive();
        protected abstract bool _HasDualReg();
        protected abstract bool _HasGuest();
        protected abstract bool _HasLeavers();
        protected abstract bool _HasPre();
        protected abstract List<Student> _ExtractActive(School school);
        protected abstract List<Student> _ExtractDualReg(School school);
        protected abstract List<Student> _ExtractGuest(School school);
        protected abstract List<Student> _ExtractLeavers(School school);
        protected abstract List<Student> _ExtractPre(School school);
    }
}

namespace FrogExtractorLibrary.Gateways.Users.Photos
{
    public abstract class StaffGateway : Gateway
    {
        protected StaffGateway(Controller controller) { }
    }

    public abstract class StudentsGateway : Gateway
    {
        protected StudentsGateway(Controller controller) { }
    }
}

namespace FrogExtractorLibrary.Gateways.Users.Relationships
{
    using FrogExtractorLibrary.Data.Users.Relationships;

    public abstract class ParentsGateway : ListGateway<Parents>
    {
        public bool HasPreAdmin()
        {
            return _HasPreAdmin();
        }

        public bool HasDualReg()
        {
            return _HasDualReg();
        }

        public bool HasGuest()
        {
            return _HasGuest();
        }

        public List<Parents> ExtractPreAdmin(School school)
        {
            return _ExtractPreAdmin(school);
        }

        public List<Parents> ExtractDualReg(School school)
        {
            return _ExtractDualReg(school);
        }

        public List<Parents> ExtractGuest(School school)
        {
            return _ExtractGuest(school);
        }

        protected abstract bool _HasPreAdmin();
        protected abstract bool _HasDualReg();
        protected abstract bool _HasGuest();
        protected abstract List<Parents> _ExtractPreAdmin(School school);
        protected abstract List<Parents> _ExtractDualReg(School school);
        protected abstract List<Parents> _ExtractGuest(School school);
    }
}
