/*
 * Lists a school's grade sets from the "Gradesets" report and exposes the Grades and History
 * sub-gateways. Each sub-gateway is a shared instance built with the controller this gateway
 * holds.
 */
using FrogExtractorLibrary.Data;
using FrogExtractorLibrary.Gateways;
using SIMSExtractorLibAdvance;
using System;
using System.Collections.Generic;
using FrogExtractorLibrary.Settings;
using EntityProcesses = SIMS.Processes;
using Entities = SIMS.Entities;

namespace SIMSExtractorLibAdvance.Gateways
{
    public class GradesetsGateway : FrogExtractorLibrary.Gateways.GradesetsGateway
    {
        private static GradesetsGateway instance;
        private Controller controller;

        private GradesetsGateway(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// Creates the instance on the first call only; a controller passed on later calls is
        /// ignored.
        /// </summary>
        public static GradesetsGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new GradesetsGateway(controller);
            }

            return instance;
        }

        public override FrogExtractorLibrary.Gateways.Gradesets.GradesGateway Grades()
        {
            return Gradesets.GradesGateway.Instance(controller);
        }

        public override FrogExtractorLibrary.Gateways.Gradesets.HistoryGateway History()
        {
            return Gradesets.HistoryGateway.Instance(controller);
        }

        protected override bool _Has()
        {
            return true;
        }

        protected override List<Gradeset> _Extract(School school)
        {
            List<Gradeset> results = new List<Gradeset>();
            Gradeset gradeset = null;

            List<Dictionary<String, String>> rows = ClientFactory.Instance.Build(school).RunReport(school, "Gradesets");

            foreach (Dictionary<String, String> d in rows)
            {
                // The first row without an Id column logs one warning and stops the loop, and
                // grade sets already read are still returned. Rows with Id, with Id, without, then
                // with Id give two results.
                if (d.ContainsKey("Id") == true)
                {
                    gradeset = new Gradeset();
                    gradeset.Id = d["Id"];
                    // Name and Description are read without a presence check, so a row that has an
                    // Id but lacks either column throws KeyNotFoundException.
                    gradeset.Name = d["Name"];
                    gradeset.Description = d["Description"];
                    results.Add(gradeset);
                }
                else
                {
                    Controller.Instance.Logs().LogWarn(school, "Gradeset Ids not available");
                    break;
                }
            }

            return results;
        }
    }
}
