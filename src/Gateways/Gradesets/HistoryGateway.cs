/*
 * Reads grade set history periods from the 'Gradesets_History' report, turning each row into a
 * History with its id, grade set id, start date and end date. Dates that fail to parse become
 * DateTime.MinValue. The first row without an Id ends reading after a warning.
 */
using System;
using System.Collections.Generic;

using FrogExtractorLibrary.Data.Invalids;
using FrogExtractorLibrary.Helpers;
using FrogExtractorLibrary.Settings;

namespace SIMSExtractorLibAdvance.Gateways.Gradesets
{
    public class HistoryGateway : FrogExtractorLibrary.Gateways.Gradesets.HistoryGateway
    {
        #region fields
        /// <summary>
        /// Lazily created shared instance returned by Instance.
        /// </summary>
        private static HistoryGateway instance;
        #endregion

        #region controller
        private Controller controller;
        #endregion

        #region constructor
        private HistoryGateway(Controller controller) : base()
        {
            this.controller = controller;
        }
        #endregion

        #region instance
        /// <summary>
        /// Only the first call's controller is stored; later calls get the same instance.
        /// </summary>
        public static HistoryGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new HistoryGateway(controller);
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
        protected override List<FrogExtractorLibrary.Data.Gradesets.History> _Extract(FrogExtractorLibrary.Settings.School school)
        {
            var results = new List<FrogExtractorLibrary.Data.Gradesets.History>();

            FrogExtractorLibrary.Data.Gradesets.History history = null;

            var client = ClientFactory.Instance.Build(school);

            foreach (var row in client.RunReport(school, "Gradesets_History"))
            {
                // Only Id is checked; GradeSetId, StartDate and EndDate are read without a check.
                if (row.ContainsKey("Id"))
                {
                    history = new FrogExtractorLibrary.Data.Gradesets.History();

                    history.Id = row["Id"];
                    history.GradesetId = row["GradeSetId"];

                    DateTime from = DateTime.MinValue;
                    // TryParse sets from to DateTime.MinValue on failure, so an empty or
                    // unparseable StartDate gives MinValue; parsing uses the current culture.
                    DateTime.TryParse(row["StartDate"], out from);
                    history.From = from;

                    DateTime to = DateTime.MinValue;
                    // The same rule applies to EndDate: a row with no end date gets To =
                    // DateTime.MinValue.
                    DateTime.TryParse(row["EndDate"], out to);
                    history.To = to;

                    results.Add(history);
                }
                else
                {
                    Controller.Instance.Logs().LogWarn(school, "Gradeset History not available");
                    // Rows after the first one without Id are not read, but the rows already added
                    // are still returned.
                    break;
                }
            }

            return results;
        }
        #endregion
    }
}
