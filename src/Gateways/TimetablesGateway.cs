/*
 * Hands out the four timetable sub-gateways from one shared instance. Each accessor returns that
 * sub-gateway's own shared instance, created with the controller stored here, so each one keeps
 * the first controller that reached it.
 */
using FrogExtractorLibrary.Gateways;
using SIMSExtractorLibAdvance;
using FrogExtractorLibrary.Data.Timetables;

namespace SIMSExtractorLibAdvance.Gateways
{
    public class TimetablesGateway : FrogExtractorLibrary.Gateways.TimetablesGateway
    {
        private static TimetablesGateway instance;
        private Controller controller;

        private TimetablesGateway(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// Creates the instance on the first call only; later controllers are ignored.
        /// </summary>
        public static TimetablesGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new TimetablesGateway(controller);
            }
            return instance;
        }

        public override FrogExtractorLibrary.Gateways.Timetables.DaysGateway Days()
        {
            return Timetables.DaysGateway.Instance(controller);
        }

        public override FrogExtractorLibrary.Gateways.Timetables.InstanceGateway Instances()
        {
            return Timetables.InstanceGateway.Instance(controller);
        }

        public override FrogExtractorLibrary.Gateways.Timetables.LessonsGateway Lessons()
        {
            return Timetables.LessonsGateway.Instance(controller);
        }

        public override FrogExtractorLibrary.Gateways.Timetables.PeriodsGateway Periods()
        {
            return Timetables.PeriodsGateway.Instance(controller);
        }
    }
}
