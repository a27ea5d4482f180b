/*
 * Provides a shared assessment-documents gateway whose single override, _Has, reports documents as
 * available. Instance builds the object on first use and returns it afterwards, keeping the
 * controller from the first call.
 */
using FrogExtractorLibrary.Data.Assessment;
using SIMS.Processes;
using SIMS.Entities;
using FrogExtractorLibrary.Settings;


namespace SIMSExtractorLibAdvance.Gateways.Assessment
{
    public class DocumentsGateway : FrogExtractorLibrary.Gateways.Assessment.DocumentsGateway
    {
        private static DocumentsGateway instance;
        private Controller controller;

        private DocumentsGateway(Controller controller) : base()
        {
            this.controller = controller;
        }

        public static DocumentsGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new DocumentsGateway(controller);
            }

            return instance;
        }

        protected override bool _Has()
        {
            return true;
        }
    }
}
