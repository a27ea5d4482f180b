/*
 * Turns each row of the "Members_Others" report into an Other membership linking a student to a
 * group. Instance hands out one shared object, and _Has reports support. _Extract reads the rows
 * through the school's client. Rows lacking either GroupId or StudentId are skipped. The rest are
 * kept in report order with no de-duplication, so a repeated pair gives two entries.
 */
using FrogExtractorLibrary.Gateways.Groups.Members;
using FrogExtractorLibrary.Loggers;
using FrogExtractorLibrary.Settings;
using FrogExtractorLibrary;
using System.Collections.Generic;

namespace SIMSExtractorLibAdvance.Gateways.Groups.Members
{
    public class OtherGateway : FrogExtractorLibrary.Gateways.Groups.Members.OtherGateway
    {
        private static OtherGateway instance;
        private Controller controller;

        private OtherGateway(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// The first call's controller is kept; later calls return the same object regardless of
        /// the argument.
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

        protected override List<FrogExtractorLibrary.Data.Groups.Members.Other> _Extract(School school)
        {
            List<FrogExtractorLibrary.Data.Groups.Members.Other> members = new List<FrogExtractorLibrary.Data.Groups.Members.Other>();

            FrogExtractorLibrary.Data.Groups.Members.Other member = new FrogExtractorLibrary.Data.Groups.Members.Other();

            foreach (Dictionary<string, string> record in ClientFactory.Instance.Build(school).RunReport(school, "Members_Others"))
            {
                if (record.ContainsKey("GroupId") && record.ContainsKey("StudentId"))
                {
                    member = new FrogExtractorLibrary.Data.Groups.Members.Other();

                    member.GroupId = record["GroupId"];
                    // StudentId fills UserId, so only students appear as members here.
                    member.UserId = record["StudentId"];

                    members.Add(member);
                }
            }

            return members;
        }
    }
}
