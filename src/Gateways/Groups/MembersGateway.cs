/*
 * Gives the base members gateway access to this namespace's membership gateways for houses, other
 * groups, registration groups, teaching groups and years. Each accessor returns the shared
 * instance of the matching class and passes along the controller this gateway was first created
 * with. If one of those member gateways was already created elsewhere, it keeps its own earlier
 * controller instead.
 */
using FrogExtractorLibrary;
using FrogExtractorLibrary.Gateways.Groups.Members;
using FrogExtractorLibrary.Loggers;
using FrogExtractorLibrary.Settings;
using SIMSExtractorLibAdvance.Gateways.Groups.Members;

namespace SIMSExtractorLibAdvance.Gateways.Groups
{
    public class MembersGateway : FrogExtractorLibrary.Gateways.Groups.MembersGateway
    {
        private static MembersGateway instance;
        private Controller controller;

        private MembersGateway(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// Only the first call creates the object; its controller is the one every accessor below
        /// passes on.
        /// </summary>
        public static MembersGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new MembersGateway(controller);
            }
            return instance;
        }

        /// <summary>
        /// The declared return type is the base library's class, but callers get this namespace's
        /// subclass through it.
        /// </summary>
        public override FrogExtractorLibrary.Gateways.Groups.Members.HouseGateway House()
        {
            return SIMSExtractorLibAdvance.Gateways.Groups.Members.HouseGateway.Instance(controller);
        }

        public override FrogExtractorLibrary.Gateways.Groups.Members.OtherGateway Other()
        {
            return SIMSExtractorLibAdvance.Gateways.Groups.Members.OtherGateway.Instance(controller);
        }

        public override FrogExtractorLibrary.Gateways.Groups.Members.RegistrationGateway Registration()
        {
            return SIMSExtractorLibAdvance.Gateways.Groups.Members.RegistrationGateway.Instance(controller);
        }

        public override FrogExtractorLibrary.Gateways.Groups.Members.TeachingGateway Teaching()
        {
            return SIMSExtractorLibAdvance.Gateways.Groups.Members.TeachingGateway.Instance(controller);
        }

        public override FrogExtractorLibrary.Gateways.Groups.Members.YearGateway Year()
        {
            return SIMSExtractorLibAdvance.Gateways.Groups.Members.YearGateway.Instance(controller);
        }
    }
}
