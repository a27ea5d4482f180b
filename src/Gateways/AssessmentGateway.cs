/*
 * Hands out the five assessment sub-gateways from one shared instance. Each accessor returns that
 * sub-gateway's own shared instance, created with the controller this gateway holds. A sub-gateway
 * therefore keeps whichever controller first reached it.
 */
using FrogExtractorLibrary.Data.Assessment;

namespace SIMSExtractorLibAdvance.Gateways
{
    public class AssessmentGateway : FrogExtractorLibrary.Gateways.AssessmentGateway
    {
        private static AssessmentGateway instance;
        private Controller controller;

        private AssessmentGateway(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// Lazily creates the single instance on the first call; controllers passed on later calls
        /// are ignored.
        /// </summary>
        public static AssessmentGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new AssessmentGateway(controller);
            }

            return instance;
        }

        public override FrogExtractorLibrary.Gateways.Assessment.AspectsGateway Aspects()
        {
            // Every accessor passes the stored controller, but the sub-gateway only uses it if
            // this is its first creation.
            return Assessment.AspectsGateway.Instance(controller);
        }

        public override FrogExtractorLibrary.Gateways.Assessment.DocumentsGateway Documents()
        {
            return Assessment.DocumentsGateway.Instance(controller);
        }

        public override FrogExtractorLibrary.Gateways.Assessment.GroupsGateway Groups()
        {
            return Assessment.GroupsGateway.Instance(controller);
        }

        public override FrogExtractorLibrary.Gateways.Assessment.ResultsGateway Results()
        {
            return Assessment.ResultsGateway.Instance(controller);
        }

        public override FrogExtractorLibrary.Gateways.Assessment.ResultsetsGateway Resultsets()
        {
            return Assessment.ResultsetsGateway.Instance(controller);
        }
    }
}
