/*
 * Exposes the admin academic-years gateway through one shared instance. AcademicYears returns the
 * shared Admin.AcademicYear instance, created with the controller stored here.
 */
using FrogExtractorLibrary.Data;
using FrogExtractorLibrary.Data.Admin;
using FrogExtractorLibrary.Gateways;
using SIMSExtractorLibAdvance;
using FrogExtractorLibrary.Gateways.Admin;
using SIMSExtractorLibAdvance.Gateways.Admin;

namespace SIMSExtractorLibAdvance.Gateways
{
    internal class AdminGateway : FrogExtractorLibrary.Gateways.AdminGateway
    {
        private static AdminGateway instance;
        private Controller controller;

        private AdminGateway(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// Builds the instance on the first call; later callers get the same object whatever
        /// controller they pass.
        /// </summary>
        public static AdminGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new AdminGateway(controller);
            }
            return instance;
        }

        public override AcademicYearsGateway AcademicYears()
        {
            return Admin.AcademicYear.Instance(controller);
        }
    }
}
