/*
 * Exposes one shared detentions gateway for the SIMS extractor. Its availability check returns
 * false, and it overrides nothing else from the base gateway.
 */
using System;

using FrogExtractorLibrary.Data.Invalids;
using FrogExtractorLibrary.Helpers;
using FrogExtractorLibrary.Settings;

using PersonEntities;
using AttendanceEntities;
using SIMS;
using SIMS.Entities;
using SIMS.Processes;

namespace SIMSExtractorLibAdvance.Gateways.Behaviour
{
    public class DetentionsGateway : FrogExtractorLibrary.Gateways.Behaviour.DetentionsGateway
    {
        #region fields
        /// <summary>
        /// Shared instance that Instance creates lazily; it stays null until the first call.
        /// </summary>
        private static DetentionsGateway instance;
        #endregion

        #region controller
        private Controller controller;
        #endregion

        #region constructor
        private DetentionsGateway(Controller controller) : base()
        {
            this.controller = controller;
        }
        #endregion

        #region instance
        /// <summary>
        /// Returns the one shared gateway. The controller argument is used only on the first call,
        /// and later calls get the existing instance whatever controller they pass.
        /// </summary>
        public static DetentionsGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new DetentionsGateway(controller);
            }
            return instance;
        }
        #endregion

        #region _Has
        /// <summary>
        /// Returns false here, while the sibling gateways in this document return true from their
        /// checks.
        /// </summary>
        protected override Boolean _Has()
        {
            return false;
        }
        #endregion
    }
}
