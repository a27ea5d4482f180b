/*
 * Collects lesson attendance marks for a date range. For every teaching group ID the client
 * returns, it fetches an extended lesson-attendance XML document and turns each
 * LessonAttendanceExtended node into a Lesson record. One XmlDocument is reused: each LoadXml
 * replaces the previous group's content, so a group's nodes are all read before the next group is
 * loaded. _ExtractLatest asks for the last 14 days counted from the current moment, not from
 * midnight.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FrogExtractorLibrary.Data.Attendance;
using SIMS.Processes;
using System.Xml;

using ThirdPartyProcesses;
using FrogExtractorLibrary.Settings;

namespace SIMSExtractorLibAdvance.Gateways.Attendance
{
    public class LessonsGateway : FrogExtractorLibrary.Gateways.Attendance.LessonsGateway
    {
        private static LessonsGateway instance;
        private Controller controller;

        private LessonsGateway(Controller controller) : base()
        {
            this.controller = controller;
        }

        public static LessonsGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new LessonsGateway(controller);
            }

            return instance;
        }

        protected override bool _HasByDates()
        {
            return true;
        }

        protected override bool _HasLatest()
        {
            return true;
        }

        protected override List<FrogExtractorLibrary.Data.Attendance.Lesson> _ExtractByDates(School school
            , DateTime from, DateTime to)
        {
            List<FrogExtractorLibrary.Data.Attendance.Lesson> records = new List<FrogExtractorLibrary.Data.Attendance.Lesson>();
            FrogExtractorLibrary.Data.Attendance.Lesson record = null;

            Client client = ClientFactory.Instance.Build(school);

            TPAttendanceRead att_read = new TPAttendanceRead();

            XmlDocument doc = new XmlDocument();

            foreach (int g in client.GroupsTeachingIds(school))
            {   
                // Loading replaces the earlier group's XML; records already added to the list are
                // unaffected.
                doc.LoadXml(att_read.
                    GetXmlLessonAttendancesExtended(0, g, from, to));
                
                foreach (XmlNode node in doc.SelectNodes("//LessonAttendanceExtended"))
                {
                    record = new FrogExtractorLibrary.Data.Attendance.Lesson();

                    record.StudentId = node["PersonID"].InnerText;
                    // An empty mark is stored as '-'. Otherwise Char.Parse needs exactly one
                    // character, and a longer mark such as "AB" throws FormatException.
                    if (string.IsNullOrEmpty(node["AttendanceMark"].InnerText))
                    {
                        record.Mark = '-';
                    }
                    else
                    {
                        record.Mark = Char.Parse(node["AttendanceMark"].InnerText);
                    }
                    record.TimetableInstanceId = node["EventInstanceID"].InnerText;
                    // The Id joins the instance ID and student ID with '#', e.g. "812#1034", so
                    // one student in one lesson instance always gets the same Id.
                    record.Id = record.TimetableInstanceId + "#" + record.StudentId;

                    records.Add(record);
                }
            }

            return records;
        }

        protected override List<FrogExtractorLibrary.Data.Attendance.Lesson> _ExtractLatest(School school)
        {
            return _ExtractByDates(school, DateTime.Now.AddDays(-14), DateTime.Now);
        }        
    }
}
