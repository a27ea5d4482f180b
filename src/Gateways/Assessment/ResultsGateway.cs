/*
 * Extracts assessment results for a date range. It writes the range into a parameter XML file
 * under the controller's installation path, saves it, installs and runs the "Assessment_Results"
 * report, and maps each row to a Result. Only results whose date falls within the requested range
 * are kept. _ExtractLatest sends a recent window through the same path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using FrogExtractorLibrary.Data.Assessment;
using SIMS.Processes;
using SIMS.Entities;
using FrogExtractorLibrary.Settings;

using ThirdPartyProcesses;

namespace SIMSExtractorLibAdvance.Gateways.Assessment
{
    public class ResultsGateway : FrogExtractorLibrary.Gateways.Assessment.ResultsGateway
    {
        private static ResultsGateway instance;
        private Controller controller;

        private ResultsGateway(Controller controller)
            : base()
        {
            this.controller = controller;
        }

        public static ResultsGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new ResultsGateway(controller);
            }

            return instance;
        }

        protected override bool _HasByDates()
        {
            return true;
        }

        protected override bool _HasLatest()
        {
            return true;
        }

        protected override List<Result> _ExtractByDates(School school
            , DateTime from, DateTime to)
        {
            // Only the first Start and First End elements are changed; everything else in the file
            // is written back as loaded.
            XDocument xdoc = XDocument.Load(this.controller.InstallationPath() 
                + "\\Reports\\PARAMS_Assessment_Results.xml");

            // The report's range covers whole days, e.g. to = 2nd gives End 2nd T23:59:59.
            xdoc.Descendants("Start").First().SetValue(from.ToString("yyyy-MM-dd")+"T00:00:00");
            xdoc.Descendants("End").First().SetValue(to.ToString("yyyy-MM-dd")+"T23:59:59");

            // The save goes to the same path that was loaded, so the edited range stays in the
            // file after this call.
            xdoc.Save(this.controller.InstallationPath() 
                + "\\Reports\\PARAMS_Assessment_Results.xml");

            List<Result> records = new List<Result>();
            Result record = null;

            Client client = ClientFactory.Instance.Build(school);

            client.InstallReport("Assessment_Results");

            List<Dictionary<string, string>> data = client.RunReport(
                school, "Assessment_Results", true);

            foreach (Dictionary<string, string> row in data)
            {
                record = new Result();
                record.Id = row["Id"];
                record.AspectId = row["AspectId"];
                record.StudentId = row["StudentId"];
                record.GradeId = row["GradeId"];
                record.ResultSetId = row["ResultSetId"];
                record.Label = row["Label"];
                record.Value = row["Value"];
                record.Description = row["Description"];
                // A missing Date column leaves record.Date at its default, and unreadable text
                // becomes DateTime.MinValue.
                if (row.ContainsKey("Date"))
                {
                    DateTime resultDate = DateTime.MinValue;
                    DateTime.TryParse(row["Date"], out resultDate);
                    record.Date = resultDate;
                }

                // The report is asked for whole days, so rows are checked again against the exact
                // instants; for example, with from at 10:00 on a day, a result at 09:00 that day
                // is dropped. A MinValue date is dropped unless from is also MinValue.
                if (!(record.Date < from) && !(record.Date > to))
                    records.Add(record);
            }

            return records;
        }

        protected override List<Result> _ExtractLatest(School school)
        {
            // The latest window is the last 14 days, from midnight, up to the current moment.
            return _ExtractByDates(school, DateTime.Today.AddDays(-14), DateTime.Now);
        }        
    }
}
