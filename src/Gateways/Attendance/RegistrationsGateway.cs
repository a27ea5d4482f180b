/*
 * Collects morning and afternoon registration marks for a date range. For every registration group
 * ID from the client, it loads an extended session-attendance XML document into one reused
 * XmlDocument and maps each SessionAttendanceExtended node to a Registration. _HasSummary returns
 * false, so only by-date and latest extraction are offered; latest covers the last 14 days up to
 * now.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FrogExtractorLibrary.Data.Attendance;
using SIMS.Processes;
using SIMS.Entities;
using System.Xml;

using ThirdPartyProcesses;
using FrogExtractorLibrary.Settings;

namespace SIMSExtractorLibAdvance.Gateways.Attendance
{
    public class RegistrationsGateway : FrogExtractorLibrary.Gateways.Attendance.RegistrationsGateway
    {
        private static RegistrationsGateway instance;
        private Controller controller;

        private RegistrationsGateway(Controller controller) : base()
        {
            this.controller = controller;
        }

        public static RegistrationsGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new RegistrationsGateway(controller);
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

        protected override bool _HasSummary()
        {
            return false;
        }

        protected override List<FrogExtractorLibrary.Data.Attendance.Registration> _ExtractByDates(School school
            , DateTime from, DateTime to)
        {
            List<FrogExtractorLibrary.Data.Attendance.Registration> records = new List<FrogExtractorLibrary.Data.Attendance.Registration>();
            FrogExtractorLibrary.Data.Attendance.Registration record = null;

            Client client = ClientFactory.Instance.Build(school);

            TPAttendanceRead att_read = new TPAttendanceRead();

            XmlDocument doc = new XmlDocument();

            foreach (int g in client.GroupsRegIds(school))
            {
                doc.LoadXml(att_read.
                    GetXmlSessionAttendancesExtended(0, g, from, to));
                
                foreach (XmlNode node in doc.SelectNodes("//SessionAttendanceExtended"))
                {
                    record = new FrogExtractorLibrary.Data.Attendance.Registration();

                    // DateTime.Parse throws on unreadable text, which ends the extraction instead
                    // of substituting MinValue.
                    record.Date = DateTime.Parse(node["AttendanceDate"].InnerText);
                    record.StudentId = node["PersonID"].InnerText;
                    // An empty mark becomes '-'; any other mark must be a single character or
                    // Char.Parse throws FormatException.
                    if (string.IsNullOrEmpty(node["AttendanceMark"].InnerText))
                    {
                        record.Mark = '-';
                    }
                    else
                    {
                        record.Mark = Char.Parse(node["AttendanceMark"].InnerText);
                    }
                    // Only the exact names "AM" and "PM" set AMPM; any other session name leaves
                    // it at its default, though that name still goes into Id.
                    if (node["SessionName"].InnerText == "AM")
                        record.AMPM = AMPM.ATTENDANCE_AM;
                    else if (node["SessionName"].InnerText == "PM")
                        record.AMPM = AMPM.ATTENDANCE_PM;
                    // The Id is the date at midnight formatted in the current culture, then the
                    // session name and the student ID, joined by '#', e.g. "<date>
                    // 00:00:00#AM#1034". The same Id can therefore differ between machines with
                    // different cultures.
                    record.Id = record.Date.Value.Date.ToString() + "#" + node["SessionName"].InnerText + "#" + record.StudentId;

                    records.Add(record);
                }
            }
            


            return records;
        }

        protected override List<FrogExtractorLibrary.Data.Attendance.Registration> _ExtractLatest(School school)
        {
            // Unlike the results window, this starts 14 days before the current time of day, not
            // at midnight.
            return _ExtractByDates(school, DateTime.Now.AddDays(-14), DateTime.Now);
        }
    }
}
