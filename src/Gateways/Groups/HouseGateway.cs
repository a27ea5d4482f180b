/*
 * Reads the school's house groups from the "Groups_Houses" report and turns them into House
 * objects, one per distinct ID. A single shared object is handed out by Instance. _Has reports
 * that houses are available, and _Extract fetches the rows through the school's client and builds
 * the list. Each row is a string-keyed dictionary.
 */
using FrogExtractorLibrary;
using FrogExtractorLibrary.Data.Groups;
using FrogExtractorLibrary.Loggers;
using FrogExtractorLibrary.Settings;
using System.Collections.Generic;
using System.Linq;

namespace SIMSExtractorLibAdvance.Gateways.Groups
{
    public class HouseGateway : FrogExtractorLibrary.Gateways.Groups.HouseGateway
    {
        private static HouseGateway instance;
        private Controller controller;

        private HouseGateway(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// Only the first call creates the object and stores its controller; every later call
        /// returns that same object and its controller argument goes unused.
        /// </summary>
        public static HouseGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new HouseGateway(controller);
            }
            return instance;
        }

        protected override bool _Has()
        {
            return true;
        }

        protected override List<House> _Extract(School school)
        {
            Dictionary<string, House> groups = new Dictionary<string, House>();

            House group = new House();

            foreach (Dictionary<string, string> record in ClientFactory.Instance.Build(school).RunReport(school, "Groups_Houses"))
            {
                group = new House();

                // Rows without an ID column are skipped entirely. Name and Code are copied only
                // when their columns exist and otherwise stay at their defaults.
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
                    }

                    // The first row seen for an ID wins, so a later row with the same ID but a
                    // different Name or Code is dropped.
                    if (!groups.ContainsKey(group.Id))
                    {
                        groups.Add(group.Id, group);
                    }
                }
            }

            // An empty report gives an empty list.
            return groups.Values.ToList();
        }
    }
}
