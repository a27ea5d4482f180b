/*
 * Reads grades from the 'GradeSets_Grades' report for a school and maps each row, looked up by
 * column name, onto a Grade. Reading stops with a warning at the first row that has no Id column,
 * and the rows read before it are still returned.
 */
using System;
using System.Collections.Generic;

using FrogExtractorLibrary.Data.Invalids;
using FrogExtractorLibrary.Helpers;
using FrogExtractorLibrary.Settings;

namespace SIMSExtractorLibAdvance.Gateways.Gradesets
{
    public class GradesGateway : FrogExtractorLibrary.Gateways.Gradesets.GradesGateway
    {
        #region fields
        /// <summary>
        /// Lazily created shared instance returned by Instance.
        /// </summary>
        private static GradesGateway instance;
        #endregion

        #region controller
        private Controller controller;
        #endregion

        #region constructor
        private GradesGateway(Controller controller) : base()
        {
            this.controller = controller;
        }
        #endregion

        #region instance
        /// <summary>
        /// Later calls return the first instance and ignore the controller they pass.
        /// </summary>
        public static GradesGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new GradesGateway(controller);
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
        protected override List<FrogExtractorLibrary.Data.Gradesets.Grade> _Extract(FrogExtractorLibrary.Settings.School school)
        {
            var results = new List<FrogExtractorLibrary.Data.Gradesets.Grade>();

            FrogExtractorLibrary.Data.Gradesets.Grade grade = null;

            var client = ClientFactory.Instance.Build(school);

            foreach (var row in client.RunReport(school, "GradeSets_Grades"))
            {
                // Only Id is checked; the other columns are read without a check.
                if (row.ContainsKey("Id"))
                {
                    grade = new FrogExtractorLibrary.Data.Gradesets.Grade();

                    grade.Id = row["Id"];
                    grade.GradesetHistoryId = row["HistoryId"];
                    grade.Label = row["Label"];
                    grade.Description = row["Description"];
                    // Order must be an integer: Int32.Parse throws on text such as '' or '1.5',
                    // which ends the extraction.
                    grade.Order = Int32.Parse(row["Order"]);

                    Double value = 0F;
                    // TryParse leaves 0 when Value is empty or not a number in the current
                    // culture, so '2.5' gives 2.5 and '' gives 0.
                    Double.TryParse(row["Value"], out value);
                    grade.Value = value;

                    results.Add(grade);
                }
                else
                {
                    Controller.Instance.Logs().LogWarn(school, "Gradeset Grade Ids not available");
                    // Stops at the first row without Id, so later rows are not read even if they
                    // have one.
                    break;
                }
            }

            return results;
        }
        #endregion
    }
}
