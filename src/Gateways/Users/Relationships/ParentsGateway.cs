/*
 * Builds parent–child relationships for four groups of pupils, each from its own report: on-roll,
 * pre-admission, dual-registered and guest. All four availability checks return true. Each extract
 * variant passes its report name to ParseRels, which handles the rows the same way. A usable row
 * needs StudentID, ParentID and Relationship. Rows marked as lacking parental responsibility are
 * dropped, and the relationship text maps to a RelationshipType. Priority and court-order flags
 * are read too, and the first row for each ID is kept.
 */
using FrogExtractorLibrary;
using FrogExtractorLibrary.Data.Users.Relationships;
using FrogExtractorLibrary.Loggers;
using FrogExtractorLibrary.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SIMSExtractorLibAdvance.Gateways.Users.Relationships
{
    public class ParentsGateway : FrogExtractorLibrary.Gateways.Users.Relationships.ParentsGateway
    {
        private static ParentsGateway instance;
        private Controller controller;

        private ParentsGateway(Controller controller)
        {
            this.controller = controller;
        }
        /// <summary>
        /// The first call's controller is kept; later calls return the same object and ignore their
        /// argument.
        /// </summary>
        public static ParentsGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new ParentsGateway(controller);
            }
            return instance;
        }

        protected override bool _Has()
        {
            return true;
        }

        protected override bool _HasPreAdmin()
        {
            return true;
        }

        protected override bool _HasDualReg()
        {
            return true;
        }

        protected override bool _HasGuest()
        {
            return true;
        }

        protected override List<Parents> _Extract(School school)
        {
            return ParseRels(school, "Users_Parents_Rels");
        }

        protected override List<Parents> _ExtractPreAdmin(School school)
        {
            return ParseRels(school, "Users_PreAdminParents_Rels_Contact");
        }

        protected override List<Parents> _ExtractDualReg(School school)
        {
            return ParseRels(school, "Users_DualRegParents_Rels");
        }

        protected override List<Parents> _ExtractGuest(School school)
        {
            return ParseRels(school, "Users_GuestParents_Rels");
        }

        /// <summary>
        /// Shared by all four extract methods; the report name is the only input that differs
        /// between them.
        /// </summary>
        private List<Parents> ParseRels(School school, string report)
        {
            Dictionary<string, Parents> parents = new Dictionary<string, Parents>();

            Parents parent = new Parents();

            foreach (Dictionary<string, string> record in ClientFactory.Instance.Build(school).RunReport(school, report))
            {
                parent = new Parents();

                // Rows missing any of the three required columns are skipped without error.
                if (record.ContainsKey("StudentID") && record.ContainsKey("ParentID") && record.ContainsKey("Relationship"))
                {

                    //Parental Responsibility
                    if (record.ContainsKey("ParentalResponsibility"))
                    {
                        // Only "true" or "t" in any case count as responsibility; values such as
                        // "yes", "1" or empty cause the row to be skipped. Rows with no
                        // ParentalResponsibility column are kept and still flagged as responsible
                        // further down.
                        bool parentalresponsibility = false;

                        if (record["ParentalResponsibility"].ToLower() == "true" || record["ParentalResponsibility"].ToLower() == "t")
                        {
                            parentalresponsibility = true;
                        }
                        //If no responsibility, don't add
                        if (!parentalresponsibility)
                        {
                            continue;
                        }
                    }

                    // Without an ID column the key joins ParentID and StudentID with "#", for
                    // example "P5#S9", so one parent linked to two children gives two entries.
                    if (record.ContainsKey("ID"))
                    {
                        parent.Id = record["ID"];
                    }
                    else
                    {
                        parent.Id = record["ParentID"] + "#" + record["StudentID"];
                    }

                    parent.ChildId = record["StudentID"];
                    parent.ParentId = record["ParentID"];

                    // Matching is on the lowercased text, so "Step Mother" maps to StepMother.
                    // "Stepmother" without the space, or "Aunt", falls to Other.
                    switch (record["Relationship"].ToLower())
                    {
                        case "father":
                            parent.RelationshipType = RelationshipType.Father;
                            break;
                        case "step father":
                            parent.RelationshipType = RelationshipType.StepFather;
                            break;
                        case "foster father":
                            parent.RelationshipType = RelationshipType.FosterFather;
                            break;
                        case "mother":
                            parent.RelationshipType = RelationshipType.Mother;
                            break;
                        case "step mother":
                            parent.RelationshipType = RelationshipType.StepMother;
                            break;
                        case "foster mother":
                            parent.RelationshipType = RelationshipType.FosterMother;
                            break;
                        case "grandparent":
                            parent.RelationshipType = RelationshipType.Grandparent;
                            break;
                        default:
                            parent.RelationshipType = RelationshipType.Other;
                            break;
                    }

                    // Always set Parental Responsibilitilty
                    parent.ParentalResponsibililty = true;

                    // Only a Priority of exactly "1" marks an emergency contact; any other value
                    // leaves the flag at its default.
                    if (record.ContainsKey("Priority") && record["Priority"] == "1")
                    {
                        parent.IsEmergencyContact = true;
                    }
                    
                    // CourtOrder is compared case-sensitively with "T", unlike the lowercased
                    // responsibility check, so "t" or "True" leaves HasCourtOrder unset.
                    if (record.ContainsKey("CourtOrder") && record["CourtOrder"] == "T")
                    {
                        parent.HasCourtOrder = true;
                    }

                    // A repeated ID keeps its first row, so later rows cannot change its
                    // relationship type or flags.
                    if (!parents.ContainsKey(parent.Id))
                    {
                        parents.Add(parent.Id, parent);
                    }

                }
            }

            // An empty report, or one whose rows are all skipped, gives an empty list.
            return parents.Values.ToList();
        }
    }
}
