/*
 * Lists document categories. It loads the SIMS document management cache and copies each document
 * type's id, code and description into a Category, in the order the cache returns them.
 */
using System.Collections.Generic;

using FrogExtractorLibrary.Data.Documents;
using FrogExtractorLibrary.Settings;

using SIMS.Entities;
using SIMS.Processes;

namespace SIMSExtractorLibAdvance.Gateways.Documents
{
    public class CategoriesGateway : FrogExtractorLibrary.Gateways.Documents.CategoriesGateway
    {
        #region fields
        /// <summary>
        /// Shared instance made on the first Instance call.
        /// </summary>
        private static CategoriesGateway instance;
        #endregion

        #region controller
        private Controller controller;
        #endregion

        #region constructor
        private CategoriesGateway(Controller controller) : base()
        {
            this.controller = controller;
        }
        #endregion

        #region instance
        /// <summary>
        /// The controller from the first call is the one stored; later calls reuse the same
        /// instance.
        /// </summary>
        public static CategoriesGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new CategoriesGateway(controller);
            }
            return instance;
        }
        #endregion

        #region _Has
        protected override bool _Has()
        {
            return true;
        }
        #endregion

        #region _Extract
        protected override List<FrogExtractorLibrary.Data.Documents.Category> _Extract(School school)
        {
            var results = new List<FrogExtractorLibrary.Data.Documents.Category>();

            // Must run before the loop, because it fills the cache whose DocumentTypes are read
            // below.
            SIMS.Processes.DocManagementCache.Populate();

            FrogExtractorLibrary.Data.Documents.Category category = null;

            foreach (DocumentType documenttype in SIMS.Entities.DocManagementCache.DocumentTypes)
            {
                category = new FrogExtractorLibrary.Data.Documents.Category();

                // Id is the numeric ID written as text, and Name takes the document type's
                // Description.
                category.Id = documenttype.ID.ToString();
                category.Code = documenttype.Code;
                category.Name = documenttype.Description;

                results.Add(category);
            }

            return results;
        }
        #endregion
    }
}
