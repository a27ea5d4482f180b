/*
 * Reads timetable days from "Timetables_Days". It keeps only those whose date range covers the
 * moment of the run, or whose end date parses to DateTime.MinValue. Each day's ID joins ModelId
 * and Name with "#", the same form PeriodsGateway builds for a period's DayId, which lets the two
 * link up. Dates go through the controller's ParseDate. The first row for each composite ID wins.
 */
using FrogExtractorLibrary;
using FrogExtractorLibrary.Data.Timetables;
using FrogExtractorLibrary.Loggers;
using FrogExtractorLibrary.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SIMSExtractorLibAdvance.Gateways.Timetables
{
    public class DaysGateway : FrogExtractorLibrary.Gateways.Timetables.DaysGateway
    {
        private static DaysGateway instance;
        private Controller controller;

        private DaysGateway(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// The first call's controller is kept and later used for ParseDate; later calls ignore
        /// their argument.
        /// </summary>
        public static DaysGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new DaysGateway(controller);
            }
            return instance;
        }

        protected override bool _Has()
        {
            return true;
        }

        protected override List<Day> _Extract(School school)
        {
            Dictionary<string, Day> days = new Dictionary<string, Day>();

            Day day = new Day();

            foreach (Dictionary<string, string> record in ClientFactory.Instance.Build(school).RunReport(school, "Timetables_Days"))
            {
                day = new Day();

                // Rows missing any of these four columns are skipped; the Id column read for Order
                // is not among them.
                if (record.ContainsKey("ModelId") && record.ContainsKey("StartDate") && record.ContainsKey("EndDate") && record.ContainsKey("Name"))
                {
                    // Both dates are compared with DateTime.Now below, so the same report can give
                    // different days depending on when the extract runs.
                    DateTime startDate = controller.ParseDate(record["StartDate"]);
                    DateTime endDate = controller.ParseDate(record["EndDate"]);

                    //Only concerned with days in within the acedemic year
                    if ((DateTime.Now >= startDate && DateTime.Now <= endDate) || endDate == DateTime.MinValue)
                    {
                        // ModelId "3" and Name "Monday" give ID "3#Monday", so the same day name
                        // in another model stays distinct.
                        day.Id = record["ModelId"] + "#" + record["Name"];
                        day.Name = record["Name"];
                        // Order comes from the numeric Id column; a non-numeric value makes
                        // int.Parse throw FormatException.
                        day.Order = int.Parse(record["Id"]);
                        day.ModelId = record["ModelId"];
                    }
                    else
                    {
                        // Days outside the range are skipped before the duplicate check is
                        // reached.
                        continue;
                    }

                    if (!days.ContainsKey(day.Id))
                    {
                        days.Add(day.Id, day);
                    }
                }
            }

            return days.Values.ToList();
        }

    }
}
