/*
 * Builds assessment aspects for a school from the "Assessment_Aspects" report, making one Aspect
 * per returned row. Every column is read by indexer, so a row missing any expected column throws
 * KeyNotFoundException and ends the whole extraction. The numeric limits, the three key-stage
 * flags and the aspect type arrive as text and are converted by int.TryParse, ParseKeyStage and a
 * switch. The instance is shared and is created on the first Instance call.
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
    public class AspectsGateway : FrogExtractorLibrary.Gateways.Assessment.AspectsGateway
    {
        private static AspectsGateway instance;
        private Controller controller;

        private AspectsGateway(Controller controller) : base()
        {
            this.controller = controller;
        }

        public static AspectsGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new AspectsGateway(controller);
            }

            return instance;
        }

        protected override bool _Has()
        {
            return true;
        }

        protected override List<Aspect> _Extract(School school)
        {
            List<Aspect> records = new List<Aspect>();
            Aspect record = null;

            Client client = ClientFactory.Instance.Build(school);

            List<Dictionary<string, string>> data = client.RunReport(
                school, "Assessment_Aspects");

            foreach (Dictionary<string, string> row in data)
            {
                record = new Aspect();

                record.Id = row["Id"];
                record.GradesetId = row["GradeSetId"];
                record.Name = row["Name"];
                record.Description = row["Description"];
                // TryParse sets the out value to 0 on failure, so "10" gives 10 while empty or
                // non-integer text such as "ten" gives 0.
                int intHolder = 0;
                int.TryParse(row["MaxValue"], out intHolder);
                record.MaxValue = intHolder;
                intHolder = 0;
                int.TryParse(row["MinValue"], out intHolder);
                record.MinValue = intHolder;
                intHolder = 0;
                int.TryParse(row["MinValue"], out intHolder);
                record.MinValue = intHolder;
                record.KeyStage1 = ParseKeyStage(row["KeyStage1"]);
                record.KeyStage2 = ParseKeyStage(row["KeyStage2"]);
                record.KeyStage3 = ParseKeyStage(row["KeyStage3"]);
                // The type text is lowercased before matching, so "Grade" and "GRADE" both map to
                // the grade type; any other text, such as "text", falls to the unknown type.
                switch (row["AspectType"].ToLower())
                {
                    case ("age") :
                        record.AspectType = AspecType.Aspect_AGE;
                        break;
                    case ("grade") :
                        record.AspectType = AspecType.Aspect_GRADE;
                        break;
                    case ("comment") :
                        record.AspectType = AspecType.Aspect_COMMENT;
                        break;
                    case ("marks-integer"):
                        record.AspectType = AspecType.Aspect_MARK_INTEGER;
                        break;
                    case ("marks-double"):
                        record.AspectType = AspecType.Aspect_MARK_DOUBLE;
                        break;
                    default:
                        record.AspectType = AspecType.Aspect_UNKNOWN;
                        break;
                }

                records.Add(record);
            }


            return records;
        }

        /// <summary>
        /// Only "t" in either case counts as true; values such as "true", "y", "1" or an empty
        /// string all give false.
        /// </summary>
        private bool ParseKeyStage(string key_stage)
        {
            if (key_stage.ToLower() == "t")
                return true;
            else
                return false;
        }     
    }
}
