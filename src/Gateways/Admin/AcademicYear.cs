/*
 * Reads academic years for a school by running the "Admin_AcademicYears" report through a client
 * built for that school, then maps each returned row's columns onto an academic-year record. The
 * gateway is shared: Instance creates it on the first call with the controller given then, and
 * every later call returns that same object and ignores its argument. _Has reports that extraction
 * is supported, so the base gateway can call _Extract.
 */
using System;
using System.Collections.Generic;

using FrogExtractorLibrary.Data.Admin;
using FrogExtractorLibrary.Settings;

using ThirdPartyProcesses;

namespace SIMSExtractorLibAdvance.Gateways.Admin
{
    public class AcademicYear : FrogExtractorLibrary.Gateways.Admin.AcademicYearsGateway
    {
        private static AcademicYear instance;
        private Controller controller;

        private AcademicYear(Controller controller) : base()
        {
            this.controller = controller;
        }

        /// <summary>
        /// Lazily creates the single instance; the controller passed on the first call is the one
        /// the instance keeps.
        /// </summary>
        public static AcademicYear Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new AcademicYear(controller);
            }

            return instance;
        }

        protected override List<FrogExtractorLibrary.Data.Admin.AcademicYear> _Extract(School school)
        {
            List<FrogExtractorLibrary.Data.Admin.AcademicYear> records = new List<FrogExtractorLibrary.Data.Admin.AcademicYear>();
            FrogExtractorLibrary.Data.Admin.AcademicYear record = new FrogExtractorLibrary.Data.Admin.AcademicYear();

            Client client = ClientFactory.Instance.Build(school);

            List<Dictionary<string, string>> data = client.RunReport(
                school, "Admin_AcademicYears");

            foreach (Dictionary<string, string> row in data)
            {
                // A fresh record per row, so each list entry is a distinct object.
                record = new FrogExtractorLibrary.Data.Admin.AcademicYear();
                // Rows without an ID column are skipped entirely, while Description, StartDate and
                // EndDate are optional and leave their properties unset when absent.
                if (row.ContainsKey("ID"))
                {
                    record.Id = row["ID"];
                    if (row.ContainsKey("Description"))
                    {
                        record.Name = row["Description"];
                    }
                    if (row.ContainsKey("StartDate"))
                    {
                        DateTime startDate = DateTime.MinValue;
                        // If parsing fails, TryParse writes DateTime.MinValue to the out value, so
                        // unreadable text becomes MinValue instead of throwing.
                        DateTime.TryParse(row["StartDate"], out startDate);
                        record.StartDate = startDate;
                    }
                    if (row.ContainsKey("EndDate"))
                    {
                        DateTime endDate = DateTime.MinValue;
                        DateTime.TryParse(row["EndDate"], out endDate);
                        record.EndDate = endDate;
                    }

                    records.Add(record);
                }
            }

            return records;
        }

        protected override bool _Has()
        {
            return true;
        }
    }
}
