/*
 * A student photo gateway that reports no student photos: _Has returns false, and the single
 * shared instance passes its controller to the base class.
 */
using FrogExtractorLibrary.Settings;

namespace SIMSExtractorLibAdvance.Gateways.Users.Photos
{
    public class StudentsGateway : FrogExtractorLibrary.Gateways.Users.Photos.StudentsGateway
    {
        private static StudentsGateway instance;

        private StudentsGateway(Controller controller) : base(controller) { }

        public static StudentsGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new StudentsGateway(controller);
            }
            return instance;
        }

        protected override bool _Has()
        {
            return false;
        }
    }
}
