/*
 * Hands out the six group-related sub-gateways through one shared instance. Each accessor returns
 * that sub-gateway's own shared instance, created with the controller this gateway stored. A
 * sub-gateway keeps whichever controller first reached it.
 */
using FrogExtractorLibrary.Data;
using FrogExtractorLibrary.Gateways;
using SIMSExtractorLibAdvance;
using FrogExtractorLibrary.Gateways.Groups;
using FrogExtractorLibrary.Data.Groups;

namespace SIMSExtractorLibAdvance.Gateways
{
    public class GroupsGateway : FrogExtractorLibrary.Gateways.GroupsGateway
    {
        private static GroupsGateway instance;
        private Controller controller;

        private GroupsGateway(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// Lazily creates the single instance on the first call; controllers passed on later calls
        /// are ignored.
        /// </summary>
        public static GroupsGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new GroupsGateway(controller);
            }

            return instance;
        }

        public override HouseGateway House()
        {
            // Every accessor passes the stored controller, but a sub-gateway that already exists
            // keeps its first one.
            return Groups.HouseGateway.Instance(controller);
        }

        public override MembersGateway Members()
        {
            return Groups.MembersGateway.Instance(controller);
        }

        public override OtherGateway Other()
        {
            return Groups.OtherGateway.Instance(controller);
        }

        public override RegistrationGateway Registration()
        {
            return Groups.RegistrationGateway.Instance(controller);
        }

        public override TeachingGateway Teaching()
        {
            return Groups.TeachingGateway.Instance(controller);
        }

        public override YearGateway Year()
        {
            return Groups.YearGateway.Instance(controller);
        }
    }
}
