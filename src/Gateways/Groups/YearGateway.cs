/*
 * Reads year groups from the "Groups_Years" report into Year objects, one per distinct ID. The
 * group's Code also feeds ParseYearFromString to set its Year value. Instance hands out one shared
 * object, and _Has reports availability. _Extract pulls the rows through the school's client. Rows
 * without an ID are skipped.
 */
using FrogExtractorLibrary;
using FrogExtractorLibrary.Data.Groups;
using FrogExtractorLibrary.Loggers;
using FrogExtractorLibrary.Settings;
using System.Collections.Generic;
using System.Linq;

namespace SIMSExtractorLibAdvance.Gateways.Groups
{
    public class YearGateway : FrogExtractorLibrary.Gateways.Groups.YearGateway
    {
        private static YearGateway instance;
        private Controller controller;

        private YearGateway(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// The first call's controller is kept; later calls return the same object and ignore their
        /// argument.
        /// </summary>
        public static YearGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new YearGateway(controller);
            }
            return instance;
        }

        protected override bool _Has()
        {
            return true;
        }

        protected override List<Year> _Extract(School school)
        {
            Dictionary<string, Year> groups = new Dictionary<string, Year>();

            Year group = new Year();

            foreach (Dictionary<string, string> record in ClientFactory.Instance.Build(school).RunReport(school, "Groups_Years"))
            {
                group = new Year();

                if (record.ContainsKey("ID"))
                {
                    group.Id = record["ID"];

                    if (record.ContainsKey("Name"))
                    {
                        group.Name = record["Name"];
                    }

                    if (record.ContainsKey("Code"))
                    {
                        group.Code = record["Code"];
                        // Year is set only when a Code column exists; rows without one leave Year
                        // at its default.
                        group.Year = ParseYearFromString(group.Code);
                    }

                    // The first row for each ID wins, including its Code and derived Year.
                    if (!groups.ContainsKey(group.Id))
                    {
                        groups.Add(group.Id, group);
                    }
                }
            }

            return groups.Values.ToList();
        }
    }
}
