/*
 * Provides a shared assessment-groups gateway whose single override, _Has, returns false, so
 * groups are reported as not available. Instance creates the object on first call and afterwards
 * returns it unchanged, ignoring later controller arguments.
 */
using FrogExtractorLibrary.Data.Assessment;
using SIMS.Processes;
using SIMS.Entities;
using FrogExtractorLibrary.Settings;

namespace SIMSExtractorLibAdvance.Gateways.Assessment
{
    public class GroupsGateway : FrogExtractorLibrary.Gateways.Assessment.GroupsGateway
    {
        private static GroupsGateway instance;
        private Controller controller;

        private GroupsGateway(Controller controller) : base()
        {
            this.controller = controller;
        }

        public static GroupsGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new GroupsGateway(controller);
            }

            return instance;
        }

        protected override bool _Has()
        {
            return false;
        }
    }
}
