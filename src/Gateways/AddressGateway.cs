/*
 * Reads address records for a school from the "Addresses" report and turns each usable row into an
 * Address. One shared instance is handed out through Instance, and _Extract gets the report rows
 * from the client that ClientFactory builds for the school. Each row arrives as a dictionary of
 * column name to value. _Has reports that address extraction is available.
 */
using System;
using System.Collections.Generic;
using FrogExtractorLibrary.Data;
using FrogExtractorLibrary.Gateways;
using SIMSExtractorLibAdvance;
using FrogExtractorLibrary.Settings;

namespace SIMSExtractorLibAdvance.Gateways
{
    internal class AddressGateway : FrogExtractorLibrary.Gateways.AddressGateway
    {
        private static AddressGateway instance;
        private Controller controller;

        private AddressGateway(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// Creates the single instance on the first call only; a controller passed on any later
        /// call is ignored, and the first one is kept.
        /// </summary>
        public static AddressGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new AddressGateway(controller);
            }
            return instance;
        }

        protected override bool _Has()
        {
            return true;
        }

        protected override List<Address> _Extract(School school)
        {
            List<Address> results = new List<Address>();

            Address address = new Address();

            List<Dictionary<String, String>> rows = ClientFactory.Instance.Build(school).RunReport(school, "Addresses");

            foreach (Dictionary<String, String> d in rows)
            {
                // A new Address per row keeps each list entry a separate object; reusing one
                // object would leave every entry showing the last row.
                address = new Address();

                // Rows without an ID column, or with an empty ID, are dropped. The other columns
                // are optional, and a missing one leaves that property at its default, so a row
                // holding only ID "12" and Town yields an address with just those two set.
                if (d.ContainsKey("ID") && !String.IsNullOrEmpty(d["ID"]))
                {
                    address.Id = d["ID"];
                    if (d.ContainsKey("HouseName")) address.HouseName = d["HouseName"];
                    if (d.ContainsKey("HouseNumber")) address.HouseNumber = d["HouseNumber"];
                    if (d.ContainsKey("Street")) address.Street = d["Street"];
                    if (d.ContainsKey("District")) address.District = d["District"];
                    if (d.ContainsKey("Town")) address.Town = d["Town"];
                    if (d.ContainsKey("County")) address.County = d["County"];
                    if (d.ContainsKey("Country")) address.Country = d["Country"];
                    if (d.ContainsKey("Postcode")) address.PostCode = d["Postcode"];

                    results.Add(address);
                }

            }

            return results;
        }
    }
}
