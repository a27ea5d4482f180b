/*
 * Reads result sets for a school from the "Assessment_ResultSets" report and turns each row into a
 * Resultset. Id, Name and KeyStage are read by indexer, so a row lacking any of them throws and
 * stops the extraction, while StartDate and EndDate are optional. The gateway is a shared instance
 * created on the first Instance call.
 */
using System;
using System.Collections.Generic;

using FrogExtractorLibrary.Data.Assessment;
using SIMS.Processes;
using SIMS.Entities;
using FrogExtractorLibrary.Settings;

using ThirdPartyProcesses;

namespace SIMSExtractorLibAdvance.Gateways.Assessment
{
    public class ResultsetsGateway : FrogExtractorLibrary.Gateways.Assessment.ResultsetsGateway
    {
        private static ResultsetsGateway instance;
        private Controller controller;

        private ResultsetsGateway(Controller controller) : base()
        {
            this.controller = controller;
        }

        public static ResultsetsGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new ResultsetsGateway(controller);
            }

            return instance;
        }

        protected override bool _Has()
        {
            return true;
        }

        protected override List<Resultset> _Extract(School school)
        {
            List<Resultset> records = new List<Resultset>();
            Resultset record = null;

            Client client = ClientFactory.Instance.Build(school);

            List<Dictionary<string, string>> data = client.RunReport(
                school, "Assessment_ResultSets");

            foreach (Dictionary<string, string> row in data)
            {
                record = new Resultset();
                record.Id = row["Id"];
                record.Name = row["Name"];
                // KeyStage is copied as raw text, with no conversion.
                record.KeyStage = row["KeyStage"];
                // An absent date column leaves the property at its default; text that is present
                // but unparseable yields DateTime.MinValue, because TryParse writes that value on
                // failure.
                if (row.ContainsKey("StartDate"))
                {
                    DateTime resultDate = DateTime.MinValue;
                    DateTime.TryParse(row["StartDate"], out resultDate);
                    record.StartDate = resultDate;
                }
                if (row.ContainsKey("EndDate"))
                {
                    DateTime resultDate = DateTime.MinValue;
                    DateTime.TryParse(row["EndDate"], out resultDate);
                    record.EndDate = resultDate;
                }

                records.Add(record);
            }

            return records;
        }        
    }
}
