/*
 * Gives access to the three behaviour sub-gateways through one shared instance. Each accessor
 * returns the sub-gateway's own shared instance, built with the controller stored here.
 */
using FrogExtractorLibrary.Data.Behaviours;

namespace SIMSExtractorLibAdvance.Gateways
{
    public class BehaviourGateway : FrogExtractorLibrary.Gateways.BehaviourGateway
    {
        private static BehaviourGateway instance;
        private Controller controller;

        private BehaviourGateway(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// Creates the instance on the first call only; a controller passed on a later call is not
        /// used.
        /// </summary>
        public static BehaviourGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new BehaviourGateway(controller);
            }
            return instance;
        }
        public override FrogExtractorLibrary.Gateways.Behaviour.DetentionsGateway Detentions()
        {
            return Behaviour.DetentionsGateway.Instance(controller);
        }

        public override FrogExtractorLibrary.Gateways.Behaviour.NegativeGateway Negative()
        {
            return Behaviour.NegativeGateway.Instance(controller);
        }

        public override FrogExtractorLibrary.Gateways.Behaviour.PositiveGateway Positive()
        {
            return Behaviour.PositiveGateway.Instance(controller);
        }
    }
}
