/*
 * Reads timetable periods from "Timetables_Periods". It keeps those whose date range covers the
 * moment of the run, or whose end date parses to DateTime.MinValue. Each period's DayId joins
 * ModelId and DayName with "#", matching the day IDs DaysGateway builds, so periods attach to
 * days. A row without an Id column stops the whole extract with an exception that names the
 * configured username.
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
    public class PeriodsGateway : FrogExtractorLibrary.Gateways.Timetables.PeriodsGateway
    {
        private static PeriodsGateway instance;
        private Controller controller;

        private PeriodsGateway(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// The first call's controller is kept and later used for ParseDate; later calls ignore
        /// their argument.
        /// </summary>
        public static PeriodsGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new PeriodsGateway(controller);
            }
            return instance;
        }

        protected override bool _Has()
        {
            return true;
        }

        protected override List<Period> _Extract(School school)
        {
            Client sims = ClientFactory.Instance.Build(school);

            Dictionary<string, Period> periods = new Dictionary<string, Period>();

            Period period = new Period();

            foreach (Dictionary<string, string> record in sims.RunReport(school, "Timetables_Periods"))
            {
                if (record.ContainsKey("Id"))
                {
                    period = new Period();
                    DateTime startDate = controller.ParseDate(record["StartDate"]);
                    // Both dates are compared with DateTime.Now, so results depend on when the
                    // extract runs.
                    DateTime endDate = controller.ParseDate(record["EndDate"]);
                    //Only concerned with periods in within the acedemic year
                    if ((DateTime.Now >= startDate && DateTime.Now <= endDate) || endDate == DateTime.MinValue)
                    {
                        period.Id = record["Id"];
                        period.Name = record["Name"];
                        // Order is the numeric Id, so Id "12" gives Order 12; a non-numeric Id
                        // makes int.Parse throw FormatException.
                        period.Order = int.Parse(record["Id"]);
                        // ModelId "3" and DayName "Monday" give DayId "3#Monday", the same ID
                        // DaysGateway gives that day.
                        period.DayId = record["ModelId"] + "#" + record["DayName"]; // Not DayNumber as that may change

                        if (!periods.ContainsKey(period.Id))
                        {
                            periods.Add(period.Id, period);
                        }
                    }
                }
                else
                {
                    // Thrown at the first row lacking Id, so no periods are returned even if
                    // earlier rows were fine. The lookup of "username" itself throws if that
                    // setting is absent.
                    throw new Exception("No Id in report. Possible cause may be missing permission in SIMS for user " + school.CustomSettings["username"]);
                }
            }

            return periods.Values.ToList();
        }
    }
}
