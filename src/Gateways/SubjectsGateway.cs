/*
 * Extracts a school's subjects in two forms, active and full, and reports both as available. Each
 * extractor runs its own report, "Subjects_Active" or "Subjects_Full", and passes that report name
 * to ParseSubjects, which maps the rows the same way in both cases.
 */
using FrogExtractorLibrary.Data;
using FrogExtractorLibrary.Gateways;
using SIMSExtractorLibAdvance;
using System;
using System.Collections.Generic;
using FrogExtractorLibrary.Settings;

namespace SIMSExtractorLibAdvance.Gateways
{
    public class SubjectsGateway : FrogExtractorLibrary.Gateways.SubjectsGateway
    {
        private static SubjectsGateway instance;
        private Controller controller;

        private SubjectsGateway(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// Creates the instance on the first call only; a controller passed later is ignored.
        /// </summary>
        public static SubjectsGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new SubjectsGateway(controller);
            }
            return instance;
        }

        protected override bool _HasActive()
        {
            return true;
        }

        protected override bool _HasFull()
        {
            return true;
        }

        protected override List<Subject> _ExtractActive(School school)
        {
            return this.ParseSubjects(school, "Subjects_Active");
        }

        protected override List<Subject> _ExtractFull(School school)
        {
            return this.ParseSubjects(school, "Subjects_Full"); 
        }

        private List<Subject> ParseSubjects(School school, String report_name)
        {
            List<Subject> results = new List<Subject>();

            Subject subject = new Subject();

            // Every row becomes a subject, including repeats of the same Id; a report with no rows
            // gives an empty list.
            List<Dictionary<string, string>> rows = ClientFactory.Instance.Build(school).RunReport(school, report_name);

            foreach (Dictionary<string, string> d in rows)
            {
                subject = new Subject();

                // Id, Code and Name are required columns. A row missing any of them throws
                // KeyNotFoundException, and no subjects are returned.
                subject.Id = d["Id"];
                subject.Code = d["Code"];
                subject.Name = d["Name"];
                results.Add(subject);
            }

            return results;
        }
    }
}
