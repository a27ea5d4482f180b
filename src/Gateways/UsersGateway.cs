/*
 * Gives access to the parent, staff and student sub-gateways through one shared instance. Each
 * accessor returns that sub-gateway's shared instance, built with the controller stored here.
 */
using FrogExtractorLibrary.Data;
using FrogExtractorLibrary.Data.Users;
using FrogExtractorLibrary.Gateways;
using FrogExtractorLibrary.Interfaces;
using SIMSExtractorLibAdvance;
using FrogExtractorLibrary.Gateways.Users;

namespace SIMSExtractorLibAdvance.Gateways
{
    public class UsersGateway : FrogExtractorLibrary.Gateways.UsersGateway
    {
        private static UsersGateway instance;
        private Controller controller;

        private UsersGateway(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// Lazily creates the single instance on the first call; controllers passed on later calls
        /// are ignored, so the first one stays in use.
        /// </summary>
        public static UsersGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new UsersGateway(controller);
            }
            return instance;
        }

        public override ParentsGateway Parents()
        {
            return Users.ParentsGateway.Instance(controller);
        }

        public override StaffGateway Staff()
        {
            return Users.StaffGateway.Instance(controller);
        }

        public override StudentsGateway Students()
        {
            return Users.StudentsGateway.Instance(controller);
        }

    }
}
