/*
 * Supplies student documents from SIMS for extraction and saves their attachments to disk. Bulk
 * extraction is reported as unavailable through _Has and throws if called, while per-student
 * extraction is enabled. _ExtractDocumentsByStudent parses the id and hands off to
 * StudentDocuments, which loads the student's linked documents, filters them by category,
 * modification date and status, and maps the ones that pass with Build. SaveDocumentLocally then
 * downloads an attachment using the RemoteFilename and LocalFilename that Build set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FrogExtractorLibrary.Data;
using SIMSExtractorLibAdvance;
using FrogExtractorLibrary.Settings;
using SIMS.Processes;
using SIMS.Entities;
using Document = FrogExtractorLibrary.Data.Document;

namespace SIMSExtractorLibAdvance.Gateways
{
    public class DocumentsGateway : FrogExtractorLibrary.Gateways.DocumentsGateway
    {
        private static DocumentsGateway instance;
        private Controller controller;

        private DocumentsGateway(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// Creates the instance on the first call only; a controller passed later is ignored.
        /// </summary>
        public static DocumentsGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new DocumentsGateway(controller);
            }

            return instance;
        }

        public override FrogExtractorLibrary.Gateways.Documents.CategoriesGateway Categories()
        {
            return Documents.CategoriesGateway.Instance(controller);
        }

        protected override bool _Has()
        {
            return false;
        }

        /// <summary>
        /// Throws NotSupportedException on every call, which matches _Has returning false.
        /// </summary>
        protected override List<Document> _ExtractDocuments(School school, DateTime from_date, DateTime to_date, List<object> categories, List<object> year_groups)
        {
            throw new NotSupportedException();
        }

        protected override bool _HasByStudents()
        {
            return true;
        }

        protected override List<Document> _ExtractDocumentsByStudent(School school, string student_id, DateTime date_from, DateTime date_to, List<String> categories)
        {
            List<Document> results = new List<Document>();
            
            // Int32.Parse throws for a null, non-numeric or out-of-range id, so the per-student
            // extraction fails instead of returning an empty list.
            results.AddRange(this.StudentDocuments(school, Int32.Parse(student_id), categories, date_from, date_to));

            return results;
        }

        private List<Document> StudentDocuments(School school, int student_id, List<String> categories, DateTime date_from, DateTime date_to)
        {
            List<Document> results = new List<Document>();

            IIDEntity entity = new SIMS.Entities.Person(student_id);

            EditStudentInformation proc = new EditStudentInformation();
            // The student is loaded as of the current time. Its ID keys the person document entity
            // whose Documents are scanned below.
            proc.Load(entity, DateTime.Now);

            IDocumentLinkedEntity doc_entity = new DocumentLinkedEntity(proc.Student.ID, "PERSON");
            DocumentLinkedEntitys entities = new DocumentLinkedEntitys();
            entities.MainEntity = new DocumentLinkedEntity(doc_entity.ID, doc_entity.EntityType.CodeAttribute.Value);
            entities.SubEntity = new DocumentLinkedEntity(doc_entity.ID, "PERSON");

            ManageEntityDocuments Docs = new ManageEntityDocuments(doc_entity);
            foreach (SIMS.Entities.Document sims_document in doc_entity.Documents)
            {
                // The document type ID is compared as a decimal string, so categories must hold
                // values such as "7"; a null categories list throws.
                if (categories.Contains(sims_document.DocumentType.ID.ToString()))
                {
                    // Both date bounds are inclusive, so a document last modified exactly at
                    // date_to is kept.
                    if (sims_document.LastModificationDate >= date_from && sims_document.LastModificationDate <= date_to)
                    {
                        Controller.Instance.Logs().LogInfo(school, "Document Found: " + sims_document.Summary);

                        // These checks run in order, and the first one that matches logs and skips
                        // the document. They test for a null attachment name, then an empty
                        // attachment name, then a status code other than PUBLIC in any letter
                        // case, then no status while the school's ExtractWithNoStatus setting is
                        // off. A document with status code "public" therefore passes.
                        if (sims_document.AttachmentName == null)
                        {
                            Controller.Instance.Logs().LogInfo(school, "ERROR: Document Attachment Name is null");
                        }
                        else if (sims_document.AttachmentName.Length == 0)
                        {
                            Controller.Instance.Logs().LogInfo(school, "ERROR: Document Attachment Name is empty");
                        }
                        else if (sims_document.DocumentStatus != null && sims_document.DocumentStatus.Code.ToString().ToUpper() != "PUBLIC")
                        {
                            Controller.Instance.Logs().LogInfo(school, "ERROR: Document is not Public");
                        }
                        else if (sims_document.DocumentStatus == null && !school.Settings.Documents.ExtractWithNoStatus)
                        {
                            Controller.Instance.Logs().LogInfo(school, "ERROR: Document is not Public and documents with no status cannot be extracted");
                        }
                        else
                        {
                            FrogExtractorLibrary.Data.Document result = this.Build(sims_document);
                            // UserId is rebuilt from the parsed integer, so an incoming id of
                            // "0042" is stored as "42".
                            result.UserId = student_id.ToString();
                            results.Add(result);
                        }
                    }
                }
            }

            return results;
        }

        private Document Build(SIMS.Entities.Document sims_document)
        {
            Document result = new Document();

            result.Id = sims_document.ID.ToString();
            result.LastModified = sims_document.LastModificationDate;
            result.Category = sims_document.DocumentType.ID.ToString();
            result.LocalFilename = sims_document.LocalFilename;
            result.RemoteFilename = sims_document.AttachmentName;
            result.Description = sims_document.Summary;

            // Only an exactly empty local filename falls back to the attachment name; a null one
            // stays null. Build is reached only after AttachmentName has been checked as
            // non-empty, so the fallback always yields a name.
            if (result.LocalFilename == String.Empty) result.LocalFilename = result.RemoteFilename;

            return result;
        }

        public override bool SaveDocumentLocally(Document document)
        {
            // The path is joined by plain concatenation, so InstallationPath must end with a
            // backslash. The method returns whatever DownloadFile reports.
            String location = Controller.Instance.InstallationPath() + @"Documents\" + document.LocalFilename;
            return new DocumentServers().DownloadFile(document.RemoteFilename, location, false);
        }
    }
}
