/*
 * A staff photo gateway that reports no staff photos: _Has returns false, and the one shared
 * instance hands its controller to the base class.
 */
using FrogExtractorLibrary.Extractors.Users.Photos;
using FrogExtractorLibrary.Settings;
using FrogExtractorLibrary.Loggers;
using SIMS.Processes;

namespace SIMSExtractorLibAdvance.Gateways.Users.Photos
{
    public class StaffGateway : FrogExtractorLibrary.Gateways.Users.Photos.StaffGateway
    {
        private static StaffGateway instance;

        private StaffGateway(Controller controller) : base(controller) { }

        /// <summary>
        /// The first call's controller goes to the base constructor; later calls return the same
        /// object.
        /// </summary>
        public static StaffGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new StaffGateway(controller);
            }
            return instance;
        }

        protected override bool _Has()
        {
            return false;
        }
    }
}
