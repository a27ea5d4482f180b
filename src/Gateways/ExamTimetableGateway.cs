using FrogExtractorLibrary.Data;
using FrogExtractorLibrary.Gateways;
using SIMSExtractorLibAdvance;
using System.Collections.Generic;
using ThirdPartyCommands;
using System.Xml;
using SIMS.Processes;
using FrogExtractorLibrary.Settings;

namespace SIMSExtractorLibAdvance.Gateways
{
    /// <summary>
    /// Exam timetable extract for the school.
    /// </summary>
    public class ExamTimetableGateway : FrogExtractorLibrary.Gateways.ExamTimetableGateway
    {
        private static ExamTimetableGateway instance;
        private Controller controller;

        private ExamTimetableGateway(Controller controller)
        {
            this.controller = controller;
        }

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

        /// <summary>
        /// Always returns an empty list; the exam seasons read and the command results are not
        /// added to it.
        /// </summary>
        protected override List<ExamTimetable> _Extract(School school)
        {
            List<ExamTimetable> results = new List<ExamTimetable>();

            TPExamsRead Exams = new TPExamsRead();

            List<TPExamSeasonDetails> exams = Exams.GetXmlExamSeasons();

            XmlDocument doc = new XmlDocument();
            string _xml1 = "<root><group group_id=\"9135\" /></root>";

            ExamsBrowseCandidateTimetabledComponentsCommand find_comps = new ExamsBrowseCandidateTimetabledComponentsCommand("SIMS\\MSSQLE", "GASIMS", false, "exampleuser", "<password>", 30);
            find_comps.ExecuteCommand(51, 'G', _xml1);

            XmlDocument doc1 = new XmlDocument();
            string _xml = "<root><candidate person_id=\"7801\" /><candidate person_id=\"7776\" /><candidate person_id=\"8018\" /><candidate person_id=\"8020\" /></root>";

            ExamsBrowseCandidateTimetabledComponentsCommand find_comps1 = new ExamsBrowseCandidateTimetabledComponentsCommand("SIMS\\MSSQLE", "GASIMS", false, "exampleuser", "<password>", 30);
            find_comps1.ExecuteCommand(53, 'C', _xml);

            return results;
        }
    }
}
