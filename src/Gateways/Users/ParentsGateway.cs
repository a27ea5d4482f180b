/*
 * Maps the rows of four parent reports onto Parent objects for one school. Each _Extract override
 * picks a report name and a status and hands both to ParseParents. ParseParents fetches the rows
 * through ClientFactory, fills one Parent per row, and keeps only the first Parent it accepts for
 * each Id. The _Has overrides all return true, and Relationships returns the relationships gateway
 * built from the same controller. One instance is shared through the static Instance method, so
 * the controller passed on the first call is the one every later call uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SIMSExtractorLibAdvance.Gateways.Users
{
    public class ParentsGateway:FrogExtractorLibrary.Gateways.Users.ParentsGateway
    {
        /// <summary>
        /// Shared instance, set by the first Instance call and not replaced after that.
        /// </summary>
        private static ParentsGateway instance;

        private SIMSExtractorLibAdvance.Controller controller;
        private ParentsGateway(SIMSExtractorLibAdvance.Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// Create an instance of the ParentsGateway object
        /// </summary>
        /// <returns>Instance of Parents Gateway</returns>
        public static ParentsGateway Instance(SIMSExtractorLibAdvance.Controller controller)
        {
            // The controller argument is used only when no instance exists yet. Later calls return
            // the first instance unchanged, even if they pass a different controller.
            if (instance == null)
            {
                instance = new ParentsGateway(controller);
            }
            return instance;
        }


        public override FrogExtractorLibrary.Gateways.Users.Relationships.ParentsGateway Relationships()
        {
            // The relationships gateway gets this gateway's controller, so both work through the
            // same controller.
            return SIMSExtractorLibAdvance.Gateways.Users.Relationships.ParentsGateway.Instance(this.controller);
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

        protected override List<FrogExtractorLibrary.Data.Users.Parent> _ExtractParents(FrogExtractorLibrary.Settings.School school)
        {
            return ParseParents(school, "Users_Parents", FrogExtractorLibrary.Data.Users.ParentStatus.Active);
        }

        protected override List<FrogExtractorLibrary.Data.Users.Parent> _ExtractPreAdminParents(FrogExtractorLibrary.Settings.School school)
        {
            // Pre-admission contacts are the only parent rows given the PreReg status. Active,
            // dual-registered and guest rows all get Active.
            return ParseParents(school, "Users_PreAdminParents_Contact", FrogExtractorLibrary.Data.Users.ParentStatus.PreReg);
        }

        protected override List<FrogExtractorLibrary.Data.Users.Parent> _ExtractDualRegParents(FrogExtractorLibrary.Settings.School school)
        {
            return ParseParents(school, "Users_DualRegParents", FrogExtractorLibrary.Data.Users.ParentStatus.Active);
        }

        protected override List<FrogExtractorLibrary.Data.Users.Parent> _ExtractGuestParents(FrogExtractorLibrary.Settings.School school)
        {
            return ParseParents(school, "Users_GuestParents", FrogExtractorLibrary.Data.Users.ParentStatus.Active);
        }

        /// <summary>
        /// Runs one report and turns each row, a column-name-to-value dictionary, into a Parent.
        /// Rows without an Id column are skipped. When two rows share an Id, the first row that
        /// passes the username check is kept and later ones are dropped. The result holds one
        /// Parent per Id, taken from the Dictionary's Values, whose order the Dictionary does not
        /// promise.
        /// </summary>
        private List<FrogExtractorLibrary.Data.Users.Parent> ParseParents(FrogExtractorLibrary.Settings.School school, string report, FrogExtractorLibrary.Data.Users.ParentStatus status)
        {
            Dictionary<string, FrogExtractorLibrary.Data.Users.Parent> unique_parents = new Dictionary<string, FrogExtractorLibrary.Data.Users.Parent>();

            FrogExtractorLibrary.Data.Users.Parent curr_parent = new FrogExtractorLibrary.Data.Users.Parent();
            var parent_list = ClientFactory.Instance.Build(school).RunReport(school, report);
            bool use_username = false;
            // Boolean.TryParse accepts only "true" or "false", in any case. Any other text leaves
            // use_username false, so the username check stays off unless the setting reads true.
            Boolean.TryParse(school.CustomSettings["require_username"], out use_username);

            foreach( Dictionary<string, string> parent in parent_list)
            {
                curr_parent = new FrogExtractorLibrary.Data.Users.Parent();
                if( parent.ContainsKey("Id"))
                {
                    curr_parent.Id = parent["Id"];
                    // Every Parent from one call gets the same status, the one chosen by the
                    // calling _Extract method.
                    curr_parent.Status = status;
                    if (parent.ContainsKey("Title"))
                    {
                        curr_parent.Title = parent["Title"];
                    }
                    if (parent.ContainsKey("Forename"))
                    {
                        // The single Forename column fills both the legal and the chosen forename.
                        // Surname below does the same for both surnames.
                        curr_parent.LegalForename = curr_parent.ChosenForename = parent["Forename"];
                    }
                    if (parent.ContainsKey("Surname"))
                    {
                        curr_parent.LegalSurname = curr_parent.ChosenSurname = parent["Surname"];
                    }
                    if (parent.ContainsKey("Username"))
                    {
                        curr_parent.Username = parent["Username"];
                    }
                    // With the setting on, a row whose Username column is missing or empty is
                    // logged by legal name and left out before any later column is read. The log
                    // shows blank names if the Forename or Surname column is absent.
                    if (use_username && string.IsNullOrEmpty(curr_parent.Username))
                    {
                        this.controller.Logs().LogWarn(school, "Parent: " + curr_parent.LegalForename + " " + curr_parent.LegalSurname + " ignored due to empty username");
                        continue;
                    }

                    // Gender is read without a key check, so every row that has an Id must also
                    // carry a Gender column. Matching is case-insensitive: "M" or "Male" gives
                    // Male, "f" or "FEMALE" gives Female, and any other text, including an empty
                    // string, gives Unknown.
                    switch (parent["Gender"].ToLower())
                    {
                        case "male":
                        case "m":
                            curr_parent.Gender = FrogExtractorLibrary.Data.Users.Gender.Male;
                            break;
                        case "female":
                        case "f":
                            curr_parent.Gender = FrogExtractorLibrary.Data.Users.Gender.Female;
                            break;
                        default:
                            curr_parent.Gender = FrogExtractorLibrary.Data.Users.Gender.Unknown;
                            break;
                    }

                    if (parent.ContainsKey("WorkEmail"))
                    {
                        curr_parent.WorkEmail = parent["WorkEmail"];
                    }
                    if (parent.ContainsKey("HomeEmail"))
                    {
                        curr_parent.HomeEmail = parent["HomeEmail"];
                    }
                    // PrimaryEmail, when the row has it, fills only one gap: the work email if that
                    // is empty, otherwise the home email. If both are empty, only WorkEmail is filled.
                    if (string.IsNullOrEmpty(curr_parent.WorkEmail) && parent.ContainsKey("PrimaryEmail"))
                    {
                        curr_parent.WorkEmail = parent["PrimaryEmail"];
                    }
                    else if (string.IsNullOrEmpty(curr_parent.HomeEmail) && parent.ContainsKey("PrimaryEmail"))
                    {
                        curr_parent.HomeEmail = parent["PrimaryEmail"];
                    }

                    if (parent.ContainsKey("MobileNumber"))
                    {
                        // The MobileNumber column goes to HomeMobile, and MainHomeTelephone goes
                        // to HomeTel.
                        curr_parent.HomeMobile = parent["MobileNumber"];
                    }
                    if (parent.ContainsKey("MainHomeTelephone"))
                    {
                        curr_parent.HomeTel = parent["MainHomeTelephone"];
                    }
                    // Same pattern as email, with the mobile first.
                    if (string.IsNullOrEmpty(curr_parent.HomeMobile) && parent.ContainsKey("PrimaryTelephone"))
                    {
                        curr_parent.HomeMobile = parent["PrimaryTelephone"];
                    }
                    else if (string.IsNullOrEmpty(curr_parent.HomeTel) && parent.ContainsKey("PrimaryTelephone"))
                    {
                        curr_parent.HomeTel = parent["PrimaryTelephone"];
                    }

                    if (parent.ContainsKey("AddressID"))
                    {
                        curr_parent.AddressId = parent["AddressID"];
                    }
                    // A repeated Id keeps the earlier Parent. For example, two rows with Id "5"
                    // but different Titles give one Parent that has the first row's Title.
                    if (!unique_parents.ContainsKey(curr_parent.Id))
                    {
                        unique_parents.Add(curr_parent.Id, curr_parent);
                    }
                }

            }

            return unique_parents.Values.ToList();
        }

    }
}
