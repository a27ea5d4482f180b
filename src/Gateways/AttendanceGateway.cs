/*
 * Gives access to the three attendance sub-gateways through one shared instance. Each accessor
 * returns the sub-gateway's own shared instance, built with the controller stored here.
 */
using FrogExtractorLibrary.Data.Attendance;

namespace SIMSExtractorLibAdvance.Gateways
{
    public class AttendanceGateway : FrogExtractorLibrary.Gateways.AttendanceGateway
    {
        private static AttendanceGateway instance;
        private Controller controller;

        private AttendanceGateway(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// Creates the instance on the first call only; a controller passed on a later call is not
        /// used.
        /// </summary>
        public static AttendanceGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new AttendanceGateway(controller);
            }

            return instance;
        }

        public override FrogExtractorLibrary.Gateways.Attendance.CodesGateway Codes()
        {
            return Attendance.CodesGateway.Instance(controller);
        }

        public override FrogExtractorLibrary.Gateways.Attendance.LessonsGateway Lessons()
        {
            return Attendance.LessonsGateway.Instance(controller);
        }

        public override FrogExtractorLibrary.Gateways.Attendance.RegistrationsGateway Registrations()
        {
            return Attendance.RegistrationsGateway.Instance(controller);
        }
    }
}
