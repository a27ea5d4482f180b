/*
 * Reads year group memberships from the 'Members_Years' report and turns each row into a Year
 * member, pairing a group id with a student id. Rows without both columns are skipped silently,
 * and reading continues to the end of the report.
 */
using System;
using System.Collections.Generic;

using FrogExtractorLibrary.Data.Invalids;
using FrogExtractorLibrary.Helpers;
using FrogExtractorLibrary.Settings;

namespace SIMSExtractorLibAdvance.Gateways.Groups.Members
{
    public class YearGateway : FrogExtractorLibrary.Gateways.Groups.Members.YearGateway
    {
        #region fields
        /// <summary>
        /// Lazily created shared instance returned by Instance.
        /// </summary>
        private static YearGateway instance;
        #endregion

        #region controller
        private Controller controller;
        #endregion

        #region constructor
        private YearGateway(Controller controller) : base()
        {
            this.controller = controller;
        }
        #endregion

        #region instance
        /// <summary>
        /// Only the first call's controller is stored; later calls reuse the instance.
        /// </summary>
        public static YearGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new YearGateway(controller);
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
        protected override List<FrogExtractorLibrary.Data.Groups.Members.Year> _Extract(FrogExtractorLibrary.Settings.School school)
        {
            var results = new List<FrogExtractorLibrary.Data.Groups.Members.Year>();

            FrogExtractorLibrary.Data.Groups.Members.Year member = new FrogExtractorLibrary.Data.Groups.Members.Year();

            var client = ClientFactory.Instance.Build(school);

            foreach (var row in client.RunReport(school, "Members_Years"))
            {
                // A row needs both GroupId and StudentId; otherwise it adds nothing and logs
                // nothing.
                if ((row.ContainsKey("GroupId")) && (row.ContainsKey("StudentId")))
                {
                    member = new FrogExtractorLibrary.Data.Groups.Members.Year();

                    member.GroupId = row["GroupId"];
                    // UserId takes the report's StudentId column.
                    member.UserId = row["StudentId"];

                    // Rows are added as read, with no de-duplication.
                    results.Add(member);
                }
            }

            return results;
        }
        #endregion
    }
}
