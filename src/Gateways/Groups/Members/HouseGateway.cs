/*
 * Turns each row of the "Members_Houses" report into a House membership linking a student to a
 * house group. Instance hands out one shared object, and _Has reports support. _Extract reads the
 * rows through the school's client. Rows lacking either GroupId or StudentId are skipped. The rest
 * are kept in report order with no de-duplication, so a repeated pair yields two entries.
 */
using FrogExtractorLibrary.Gateways.Groups.Members;
using FrogExtractorLibrary.Loggers;
using FrogExtractorLibrary.Settings;
using FrogExtractorLibrary;
using System.Collections.Generic;

namespace SIMSExtractorLibAdvance.Gateways.Groups.Members
{
    public class HouseGateway : FrogExtractorLibrary.Gateways.Groups.Members.HouseGateway
    {
        private static HouseGateway instance;
        private Controller controller;

        private HouseGateway(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// The first call's controller is kept; later calls return the same object regardless of
        /// the argument.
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

        protected override List<FrogExtractorLibrary.Data.Groups.Members.House> _Extract(School school)
        {
            List<FrogExtractorLibrary.Data.Groups.Members.House> members = new List<FrogExtractorLibrary.Data.Groups.Members.House>();

            FrogExtractorLibrary.Data.Groups.Members.House member = new FrogExtractorLibrary.Data.Groups.Members.House();

            foreach (Dictionary<string, string> record in ClientFactory.Instance.Build(school).RunReport(school, "Members_Houses"))
            {
                if (record.ContainsKey("GroupId") && record.ContainsKey("StudentId"))
                {
                    member = new FrogExtractorLibrary.Data.Groups.Members.House();

                    member.GroupId = record["GroupId"];
                    // The StudentId column fills UserId, so every member produced here is a
                    // student.
                    member.UserId = record["StudentId"];

                    members.Add(member);
                }
            }

            return members;
        }
    }
}
