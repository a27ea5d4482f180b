// Stand-in for the host extractor library (FrogExtractorLibrary): the records the gateways return.
using System;
using System.Collections.Generic;

namespace FrogExtractorLibrary.Data
{
    public class Address
    {
        public string Id { get; set; }
        public string HouseName { get; set; }
        public string HouseNumber { get; set; }
        public string Street { get; set; }
        public string District { get; set; }
        public string Town { get; set; }
        public string County { get; set; }
        public string Country { get; set; }
        public string PostCode { get; set; }
    }

    public class Document
    {
        public string Id { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
        public string UserId { get; set; }
        public DateTime LastModified { get; set; }
        public string LocalFilename { get; set; }
        public string RemoteFilename { get; set; }
    }

    public class Gradeset
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class Room
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class Subject
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public class ExamTimetable
    {
    }

    public class School
    {
    }
}

namespace FrogExtractorLibrary.Data.Admin
{
    public class AcademicYear
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}

namespace FrogExtractorLibrary.Data.Assessment
{
    public enum AspecType
    {
        Aspect_UNKNOWN, Aspect_AGE, Aspect_GRADE, Aspect_COMMENT, Aspect_MARK_INTEGER, Aspect_MARK_DOUBLE
    }

    public class Aspect
    {
        public string Id { get; set; }
        public string GradesetId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int MaxValue { get; set; }
        public int MinValue { get; set; }
        public bool KeyStage1 { get; set; }
        public bool KeyStage2 { get; set; }
        public bool KeyStage3 { get; set; }
        public AspecType AspectType { get; set; }
    }

    public class Result
    {
        public string Id { get; set; }
        public string AspectId { get; set; }
        public string StudentId { get; set; }
        public string GradeId { get; set; }
        public string ResultSetId { get; set; }
        public string Label { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public DateTime Date { get; set; }
    }

    public class Resultset
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string KeyStage { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}

namespace FrogExtractorLibrary.Data.Attendance
{
    /// <summary>
    /// The statistical category an attendance code counts in.
    /// </summary>
    public enum StatisticalMeaning
    {
        Unknown, Present, ApprovedEducationalActivity, AuthorisedAbsence, UnauthorisedAbsence, AttendanceNotRequired
    }

    public enum AMPM
    {
        ATTENDANCE_AM, ATTENDANCE_PM
    }

    public class Code
    {
        public string Id { get; set; }
        public string Mark { get; set; }
        public string Description { get; set; }
        public StatisticalMeaning StatisticalCodeMeaning { get; set; }
        public bool IsLesson { get; set; }
    }

    public class Lesson
    {
        public string Id { get; set; }
        public string StudentId { get; set; }
        public char Mark { get; set; }
        public string TimetableInstanceId { get; set; }
    }

    public class Registration
    {
        public string Id { get; set; }
        public DateTime? Date { get; set; }
        public string StudentId { get; set; }
        public char Mark { get; set; }
        public AMPM? AMPM { get; set; }
    }
}

namespace FrogExtractorLibrary.Data.Behaviours
{
    public class Negative
    {
        public string Id { get; set; }
        public List<string> StudentIds { get; } = new List<string>();
        public List<string> TeacherIds { get; } = new List<string>();
        public List<string> BehaviourTypes { get; } = new List<string>();
        public string Location { get; set; }
        public string Time { get; set; }
        public string Description { get; set; }
        public string Outcome { get; set; }
        public string Status { get; set; }
        public string Activity { get; set; }
        public string TimetableInstanceId { get; set; }
        public string GroupId { get; set; }
        public string SubjectId { get; set; }
        public int Points { get; set; }
        public DateTime Date { get; set; }
    }

    public class Positive
    {
        public string Id { get; set; }
        public List<string> StudentIds { get; } = new List<string>();
        public List<string> TeacherIds { get; } = new List<string>();
        public List<string> BehaviourTypes { get; } = new List<string>();
        public string Activity { get; set; }
        public string Description { get; set; }
        public string Award { get; set; }
        public DateTime DateOfAward { get; set; }
        public string GroupId { get; set; }
        public string SubjectId { get; set; }
        public int Points { get; set; }
        public DateTime Date { get; set; }
    }
}

namespace FrogExtractorLibrary.Data.Documents
{
    public class Category
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }
}

namespace FrogExtractorLibrary.Data.Gradesets
{
    public class Grade
    {
        public string Id { get; set; }
        public string GradesetHistoryId { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }
        public int Order { get; set; }
        public double Value { get; set; }
    }

    public class History
    {
        public string Id { get; set; }
        public string GradesetId { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }
    }
}

namespace FrogExtractorLibrary.Data.Groups
{
    public class Group
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
    }

    public class House : Group { }
    public class Other : Group { }
    public class Registration : Group { }

    public class Teaching : Group
    {
        public string SubjectId { get; set; }
        public List<string> TeacherIds { get; } = new List<string>();
    }

    public class YearGroup : Group
    {
        public int Year { get; set; }
    }

    public class Year : YearGroup { }
}

namespace FrogExtractorLibrary.Data.Groups.Members
{
    public class Member
    {
        public string GroupId { get; set; }
        public string UserId { get; set; }
    }

    public class House : Member { }
    public class Other : Member { }
    public class Registration : Member { }
    public class Teaching : Member { }
    public class Year : Member { }
}

namespace FrogExtractorLibrary.Data.Timetables
{
    public class Day
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int Order { get; set; }
        public string ModelId { get; set; }
    }

    public class Instance
    {
        public string Id { get; set; }
        public string PeriodId { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }

    public class Lesson
    {
        public string Id { get; set; }
        public string GroupId { get; set; }
        public string PeriodId { get; set; }
        public string RoomId { get; set; }
        public List<string> TeacherIds { get; } = new List<string>();
    }

    public class Period
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int Order { get; set; }
        public string DayId { get; set; }
    }
}

namespace FrogExtractorLibrary.Data.Users
{
    public enum Gender { Unknown, Male, Female }
    public enum ParentStatus { Active, PreReg }
    public enum StaffStatus { Active, PreReg }
    public enum ModeOfTravel { None, BusMinibus, CarTaxi, Walking, Train, LondonUnderground, Cycle, Other }
    public enum BoarderStatus { None, NonBoarder, Boarder }
    public enum AsylumStatus { NoAsylumStatus, AsylumSeekerOrRefugee }

    public class Parent
    {
        public string Id { get; set; }
        public ParentStatus Status { get; set; }
        public string Title { get; set; }
        public string LegalForename { get; set; }
        public string ChosenForename { get; set; }
        public string LegalSurname { get; set; }
        public string ChosenSurname { get; set; }
        public string Username { get; set; }
        public Gender Gender { get; set; }
        public string WorkEmail { get; set; }
        public string HomeEmail { get; set; }
        public string HomeMobile { get; set; }
        public string HomeTel { get; set; }
        public string AddressId { get; set; }
    }

    public class Staff
    {
        public string Id { get; set; }
        public StaffStatus Status { get; set; }
        public string Title { get; set; }
        public string ChosenForename { get; set; }
        public string LegalForename { get; set; }
        public string MiddleName { get; set; }
        public string ChosenSurname { get; set; }
        public string LegalSurname { get; set; }
        public string Username { get; set; }
        public DateTime DateOfBirth { get; set; }
        public DateTime StartDate { get; set; }
        public Gender Gender { get; set; }
        public string TeachingNumber { get; set; }
        public string StaffCode { get; set; }
        public string EmailPrimary { get; set; }
    }

    public class Student
    {
        public string Id { get; set; }
        public string ChosenForename { get; set; }
        public string LegalForename { get; set; }
        public string MiddleName { get; set; }
        public string ChosenSurname { get; set; }
        public string LegalSurname { get; set; }
        public string Username { get; set; }
        public DateTime DateOfBirth { get; set; }
        public DateTime DateOfAdmission { get; set; }
        public DateTime DateOfLeaving { get; set; }
        public string AdmissionNumber { get; set; }
        public string UPN { get; set; }
        public string ULN { get; set; }
        public string CurrentYear { get; set; }
        public string CurrentYearId { get; set; }
        public int CurrentYearNumber { get; set; }
        public Gender Gender { get; set; }
        public string EthnicityCode { get; set; }
        public string Ethnicity { get; set; }
        public string Nationality { get; set; }
        public string FirstLanguage { get; set; }
        public bool EAL { get; set; }
        public bool ServiceChildren { get; set; }
        public bool PupilPremium { get; set; }
        public bool GiftedAndTalented { get; set; }
        public bool InCare { get; set; }
        public bool IsTraveller { get; set; }
        public bool SEN { get; set; }
        public bool FSM { get; set; }
        public string EmailPrimary { get; set; }
    }
}

namespace FrogExtractorLibrary.Data.Users.Relationships
{
    public enum RelationshipType { Other, Father, StepFather, FosterFather, Mother, StepMother, FosterMother, Grandparent }

    public class Parents
    {
        public string Id { get; set; }
        public string ChildId { get; set; }
        public string ParentId { get; set; }
        public RelationshipType RelationshipType { get; set; }
        public bool ParentalResponsibililty { get; set; }
        public bool IsEmergencyContact { get; set; }
        public bool HasCourtOrder { get; set; }
    }
}
