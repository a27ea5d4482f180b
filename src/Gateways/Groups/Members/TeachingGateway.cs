/*
 * Reads teaching group memberships from the 'Members_Teaching' report and turns each row into a
 * Teaching member, pairing the group id with the student id. Rows missing either column are
 * skipped silently, and every other row is kept, including duplicates.
 */
using System;
using System.Collections.Generic;

using FrogExtractorLibrary.Data.Invalids;
using FrogExtractorLibrary.Helpers;
using FrogExtractorLibrary.Settings;

namespace SIMSExtractorLibAdvance.Gateways.Groups.Members
{
    public class TeachingGateway : FrogExtractorLibrary.Gateways.Groups.Members.TeachingGateway
    {
        #region fields
        /// <summary>
        /// Lazily created shared instance returned by Instance.
        /// </summary>
        private static TeachingGateway instance;
        #endregion

        #region controller
        private Controller controller;
        #endregion

        #region constructor
        private TeachingGateway(Controller controller) : base()
        {
            this.controller = controller;
        }
        #endregion

        #region instance
        /// <summary>
        /// Only the first call's controller is stored; later calls reuse the instance.
        /// </summary>
        public static TeachingGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new TeachingGateway(controller);
            }
            return instance;
        }
        #endregion

        #region _Has
        protected override Boolean _Has()
        {
            return true;
        }
        #endregion

        #region _Extract
        protected override List<FrogExtractorLibrary.Data.Groups.Members.Teaching> _Extract(FrogExtractorLibrary.Settings.School school)
        {
            var results = new List<FrogExtractorLibrary.Data.Groups.Members.Teaching>();

            FrogExtractorLibrary.Data.Groups.Members.Teaching member = new FrogExtractorLibrary.Data.Groups.Members.Teaching();

            var client = ClientFactory.Instance.Build(school);

            foreach (var row in client.RunReport(school, "Members_Teaching"))
            {
                // A row needs both GroupId and StudentId; otherwise it is passed over without a
                // warning and the loop continues.
                if ((row.ContainsKey("GroupId")) && (row.ContainsKey("StudentId")))
                {
                    member = new FrogExtractorLibrary.Data.Groups.Members.Teaching();

                    member.GroupId = row["GroupId"];
                    // UserId takes the report's StudentId column.
                    member.UserId = row["StudentId"];

                    // No de-duplication is done, so repeated rows give repeated members.
                    results.Add(member);
                }
            }

            return results;
        }
        #endregion
    }
}
