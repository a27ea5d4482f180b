/*
 * Declares exam timetables as available. On extraction it reads the exam seasons and runs two
 * timetabled-component browse commands from the third-party commands library, one for a group and
 * one for a list of candidates, each described in XML. None of these results is copied into the
 * returned list, so _Extract returns an empty list.
 */
using FrogExtractorLibrary.Data;
using FrogExtractorLibrary.Gateways;
using SIMSExtractorLibAdvance;
using System.Collections.Generic;
using ThirdPartyCommands;
using SIMS.Processes;
using FrogExtractorLibrary.Settings;

namespace SIMSExtractorLibAdvance.Gateways
{
    public class ExamTimetableGateway : FrogExtractorLibrary.Gateways.ExamTimetableGateway
    {
        private static ExamTimetableGateway instance;
        private Controller controller;

        private ExamTimetableGateway(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// Creates the instance on the first call only; later controllers are ignored.
        /// </summary>
        public static ExamTimetableGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new ExamTimetableGateway(controller);
            }
            return instance;
        }

        protected override bool _Has()
        {
            return true;
        }

        protected override List<ExamTimetable> _Extract(School school)
        {
            List<ExamTimetable> results = new List<ExamTimetable>();

            TPExamsRead exams_read = new TPExamsRead();

            List<TPExamSeasonDetails> exams = exams_read.GetXmlExamSeasons();

            string group_xml = "<root><group group_id=\"9135\" /></root>";

            ExamsBrowseCandidateTimetabledComponentsCommand find_group_comps = new ExamsBrowseCandidateTimetabledComponentsCommand("SIMS\\MSSQLE", "GASIMS", false, "exampleuser", "<password>", 30);
            // Each command object is built and executed on its own. The XML passed to
            // ExecuteCommand lists the group or person ids to browse inside a root element.
            find_group_comps.ExecuteCommand(51, 'G', group_xml);

            string candidate_xml = "<root><candidate person_id=\"7801\" /><candidate person_id=\"7776\" /><candidate person_id=\"8018\" /><candidate person_id=\"8020\" /></root>";

            ExamsBrowseCandidateTimetabledComponentsCommand find_candidate_comps = new ExamsBrowseCandidateTimetabledComponentsCommand("SIMS\\MSSQLE", "GASIMS", false, "exampleuser", "<password>", 30);
            find_candidate_comps.ExecuteCommand(53, 'C', candidate_xml);

            return results;
        }
    }
}
