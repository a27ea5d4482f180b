/*
 * Reads the school's "other" groups from the "Groups_Others" report and turns them into Other
 * objects, one per distinct ID. Instance hands out a single shared object. _Has reports
 * availability, and _Extract fetches the rows through the school's client. Rows without an ID are
 * skipped, and Name and Code are copied only when present.
 */
using FrogExtractorLibrary;
using FrogExtractorLibrary.Data.Groups;
using FrogExtractorLibrary.Loggers;
using FrogExtractorLibrary.Settings;
using System.Collections.Generic;
using System.Linq;

namespace SIMSExtractorLibAdvance.Gateways.Groups
{
    public class OtherGateway : FrogExtractorLibrary.Gateways.Groups.OtherGateway
    {
        private static OtherGateway instance;
        private Controller controller;

        private OtherGateway(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// The first call's controller is kept; later calls return the same object and ignore their
        /// argument.
        /// </summary>
        public static OtherGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new OtherGateway(controller);
            }
            return instance;
        }

        protected override bool _Has()
        {
            return true;
        }

        protected override List<Other> _Extract(School school)
        {
            Dictionary<string, Other> groups = new Dictionary<string, Other>();

            Other group = new Other();

            foreach (Dictionary<string, string> record in ClientFactory.Instance.Build(school).RunReport(school, "Groups_Others"))
            {
                group = new Other();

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

                    // The first row for an ID wins, so later rows with that ID cannot change its
                    // Name or Code.
                    if (!groups.ContainsKey(group.Id))
                    {
                        groups.Add(group.Id, group);
                    }
                }
            }

            // An empty report, or one whose rows all lack ID, gives an empty list.
            return groups.Values.ToList();
        }
    }
}
