/*
 * Reads registration groups from the "Groups_Regs" report into Registration objects, one per
 * distinct ID. Instance hands out a single shared object. _Has reports availability, and _Extract
 * pulls the rows through the school's client. A row must have an ID column to be used. Its Name
 * and Code are taken only when those columns exist.
 */
using FrogExtractorLibrary;
using FrogExtractorLibrary.Data.Groups;
using FrogExtractorLibrary.Loggers;
using FrogExtractorLibrary.Settings;
using System.Collections.Generic;
using System.Linq;

namespace SIMSExtractorLibAdvance.Gateways.Groups
{
    public class RegistrationGateway : FrogExtractorLibrary.Gateways.Groups.RegistrationGateway
    {
        private static RegistrationGateway instance;
        private Controller controller;

        private RegistrationGateway(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// The first call's controller is kept; later calls return the same object and ignore their
        /// argument.
        /// </summary>
        public static RegistrationGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new RegistrationGateway(controller);
            }
            return instance;
        }

        protected override bool _Has()
        {
            return true;
        }

        protected override List<Registration> _Extract(School school)
        {
            Dictionary<string, Registration> groups = new Dictionary<string, Registration>();

            Registration group = new Registration();

            foreach (Dictionary<string, string> record in ClientFactory.Instance.Build(school).RunReport(school, "Groups_Regs"))
            {
                group = new Registration();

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

                    // Duplicate IDs keep the first row; for example, two rows with ID "R1" but
                    // names "A" and "B" leave the group named "A".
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
