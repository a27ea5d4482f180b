/*
 * Lists timetable event instances for the current academic year, keeping only those whose event is
 * one of the school's periods. The controller supplies the academic year's dates and the client
 * supplies the set of period IDs. A TPCalendar process returns the year's calendar event instances
 * as an XML string, which is loaded and scanned by CalendarEventInstance node. Each kept node
 * becomes an Instance with its ID, period, start and end.
 */
using FrogExtractorLibrary;
using FrogExtractorLibrary.Data.Timetables;
using FrogExtractorLibrary.Loggers;
using FrogExtractorLibrary.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using SIMS.Processes;
using System.Xml;

namespace SIMSExtractorLibAdvance.Gateways.Timetables
{
    public class InstanceGateway : FrogExtractorLibrary.Gateways.Timetables.InstanceGateway
    {
        private static InstanceGateway instance;
        private Controller controller;

        private InstanceGateway(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// The first call's controller is kept and later used to find the academic year; later
        /// calls ignore their argument.
        /// </summary>
        public static InstanceGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new InstanceGateway(controller);
            }
            return instance;
        }

        protected override bool _Has()
        {
            return true;
        }

        protected override List<Instance> _Extract(School school)
        {
            Client sims = ClientFactory.Instance.Build(school);

            Dictionary<string, Instance> instances = new Dictionary<string, Instance>();

            // This local hides the static singleton field of the same name inside the method.
            Instance instance = null;
            var periodIds = sims.PeriodIds(school);
            var ay = controller.Admin().AcademicYears().Current(school);
            var calProc = new SIMS.Processes.TPCalendar();
            var cal = calProc.GetXmlEventInstances(ay.StartDate, ay.EndDate);
            var doc = new XmlDocument();
            doc.LoadXml(cal);
            var ns = doc.SelectNodes("//CalendarEventInstance");
            foreach (XmlNode n in ns)
            {
                instance = new Instance();

                // Each node needs EventInstanceID, EventId, EventStartDate and EventEndDate
                // children; a missing one makes the indexer return null and the InnerText access
                // throw.
                instance.Id = n["EventInstanceID"].InnerText;
                instance.PeriodId = n["EventId"].InnerText;
                // EventId is matched against the period IDs. Events that are not periods are
                // skipped before their dates are parsed.
                if (!periodIds.Contains(instance.PeriodId))
                {
                    continue;
                }
                // DateTime.Parse reads these dates with the current culture's format rules.
                instance.Start = DateTime.Parse(n["EventStartDate"].InnerText);
                instance.End = DateTime.Parse(n["EventEndDate"].InnerText);
                // Add requires each EventInstanceID to be unique; a repeated one throws
                // ArgumentException.
                instances.Add(instance.Id, instance);
            }

            return instances.Values.ToList();
        }
    }
}
