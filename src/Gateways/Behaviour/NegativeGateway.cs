/*
 * Pulls negative behaviour incidents from SIMS for a date range and turns each one into a record
 * per involved student. _ExtractByDates builds a client to get a map from group ids to subject
 * ids. It then runs the incident browse twice with different filter arguments and hands each
 * result set to ParseBehaviour, merging both lists by record Id so a record found in both passes
 * appears once. _ExtractLatest reuses that path for a two-week window ending now. ParseBehaviour
 * loads each incident's detail, skips students linked as targets, witnesses or bystanders, and
 * copies incident and student-link fields onto the record.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FrogExtractorLibrary.Data.Invalids;
using FrogExtractorLibrary.Exceptions;
using FrogExtractorLibrary.Helpers;
using FrogExtractorLibrary.Mappings;
using FrogExtractorLibrary.Settings;

using PersonEntities;
using AttendanceEntities;
using SIMS;
using SIMS.Entities;
using SIMS.Processes;

namespace SIMSExtractorLibAdvance.Gateways.Behaviour
{
    public class NegativeGateway : FrogExtractorLibrary.Gateways.Behaviour.NegativeGateway
    {
        #region fields
        /// <summary>
        /// Lazily created shared instance returned by Instance.
        /// </summary>
        private static NegativeGateway instance;
        #endregion

        #region controller
        /// <summary>
        /// Holds the controller given at first construction; the warning log in ParseBehaviour goes
        /// through Controller.Instance instead.
        /// </summary>
        private Controller controller;
        #endregion

        #region constructor
        private NegativeGateway(Controller controller) : base()
        {
            this.controller = controller;
        }
        #endregion

        #region instance
        /// <summary>
        /// Only the first call's controller is kept; later calls return the existing instance.
        /// </summary>
        public static NegativeGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new NegativeGateway(controller);
            }
            return instance;
        }
        #endregion

        #region _HasByDates
        /// <summary>
        /// Declares that extraction by an explicit date range is supported, which _ExtractByDates
        /// implements.
        /// </summary>
        protected override Boolean _HasByDates()
        {
            return true;
        }
        #endregion

        #region _HasLatest
        /// <summary>
        /// Declares that latest extraction is supported, which _ExtractLatest implements as a fixed
        /// 14-day window.
        /// </summary>
        protected override Boolean _HasLatest()
        {
            return true;
        }
        #endregion

        #region _ExtractByDates
        protected override List<FrogExtractorLibrary.Data.Behaviours.Negative> _ExtractByDates(FrogExtractorLibrary.Settings.School school, DateTime from, DateTime to)
        {
            // The client is used here only to fetch the group-to-subject map that ParseBehaviour
            // uses to fill SubjectId.
            var client = ClientFactory.Instance.Build(school);

            // Keyed by record Id (incident id, '#', student id) so the two browse passes merge;
            // when both passes return the same key, the record from the first pass is the one
            // kept.
            var behaviours = new Dictionary<String, FrogExtractorLibrary.Data.Behaviours.Negative>();
            var subject_ids = client.GroupsSubjectIds(school);

            BehaviourIncidentBrowse behaviourbrowser = new BehaviourIncidentBrowse();

            // Each Populate is followed at once by ParseBehaviour, which reads the summaries
            // currently held by this reused browser object.
            behaviourbrowser.Populate(0, 0, 0, 0, from, to);
            var first_behaviours = ParseBehaviour(school, behaviourbrowser, subject_ids);
            foreach (var behaviour in first_behaviours)
            {
                if (!behaviours.ContainsKey(behaviour.Id))
                {
                    behaviours.Add(behaviour.Id, behaviour);
                }
            }

            // Second pass over the same range with the longer argument list; its records are added
            // only when their Id is not already present.
            behaviourbrowser.Populate(0, 0, 0, 0, from, to, null, null, null, null, 0, -1, 0);
            var second_behaviours = ParseBehaviour(school, behaviourbrowser, subject_ids);
            foreach (var behaviour in second_behaviours)
            {
                if (!behaviours.ContainsKey(behaviour.Id))
                {
                    behaviours.Add(behaviour.Id, behaviour);
                }
            }

            return behaviours.Values.ToList();
        }
        #endregion

        #region _ExtractLatest
        protected override List<FrogExtractorLibrary.Data.Behaviours.Negative> _ExtractLatest(FrogExtractorLibrary.Settings.School school)
        {
            // Covers the 14 days up to the current local time. For example, a run at noon on the
            // 15th of a month asks for noon on the 1st through noon on the 15th.
            return _ExtractByDates(school, DateTime.Now.AddDays(-14), DateTime.Now);
        }
        #endregion

        #region ParseBehaviour
        /// <summary>
        /// Turns the browser's current incident summaries into negative records, one per student
        /// link with a kept role, each keyed by incident id and student id.
        /// </summary>
        private List<FrogExtractorLibrary.Data.Behaviours.Negative> ParseBehaviour(FrogExtractorLibrary.Settings.School school,
            BehaviourIncidentBrowse browser,
            Dictionary<int, int> subject_ids)
        {
            var behaviours = new Dictionary<String, FrogExtractorLibrary.Data.Behaviours.Negative>();

            BehaviourIncidentSummarys incidentSummarys = browser.BehaviourIncidentSummarys;
            // One detail object is reused for every incident; each Populate call loads the next
            // incident into it before its fields are copied out.
            BehaviourIncidentDetail behaviourdetail = new BehaviourIncidentDetail();
            FrogExtractorLibrary.Data.Behaviours.Negative behaviour = new FrogExtractorLibrary.Data.Behaviours.Negative();

            foreach (BehaviourIncidentSummary behaviour_incident in incidentSummarys.Value)
            {
                // An incident whose detail fails to load is logged as a warning and skipped, so
                // the remaining incidents are still read; exceptions after this point are not
                // caught.
                try
                {
                    behaviourdetail.Populate(behaviour_incident);
                }
                catch (Exception e)
                {
                    Controller.Instance.Logs().LogWarn(school, e.Message);
                    continue;
                }

                foreach (BehaviourStudentLink student_link in behaviourdetail.NegativeBehaviour.StudentLinks.Value)
                {
                    // A link with no role keeps the empty string, which passes the filter below,
                    // so that student still gets a record.
                    String role = String.Empty;
                    if (student_link.Role != null)
                    {
                        role = student_link.Role.Description;
                    }

                    // Students recorded as Target, Witness or Bystander are left out; every other
                    // role, including no role, produces a record.
                    if ((role != "Target") && (role != "Witness") && (role != "Bystander"))
                    {
                        behaviour = new FrogExtractorLibrary.Data.Behaviours.Negative();

                        // Example: incident 812 with student 37 gives Id '812#37', so one incident
                        // yields a separate record for each student.
                        behaviour.Id = behaviourdetail.NegativeBehaviour.ID + "#" + student_link.StudentSummary.ID;
                        behaviour.StudentIds.Add(student_link.StudentSummary.ID.ToString());

                        if (behaviourdetail.NegativeBehaviour.LocationSubjectAttribute.Value != null)
                        {
                            behaviour.Location = behaviourdetail.NegativeBehaviour.LocationSubjectAttribute.Value.ToString();
                        }

                        if (behaviourdetail.NegativeBehaviour.EventTime != null)
                        {
                            behaviour.Time = behaviourdetail.NegativeBehaviour.EventTime.ToString();
                        }

                        if (behaviourdetail.NegativeBehaviour.Description != null)
                        {
                            behaviour.Description = behaviourdetail.NegativeBehaviour.Description;
                        }

                        // Outcome comes from the student link, not the incident, so students on
                        // the same incident can have different outcomes.
                        if (student_link.OutcomeAttribute.Value != null)
                        {
                            behaviour.Outcome = student_link.OutcomeAttribute.Value.Description;
                        }

                        if (behaviourdetail.NegativeBehaviour.Status != null)
                        {
                            behaviour.Status = behaviourdetail.NegativeBehaviour.Status.ToString();
                        }

                        // Points also come from the student link, not the incident.
                        behaviour.Points = student_link.EventPoints;

                        if (behaviourdetail.NegativeBehaviour.ActivityTypeAttribute.Value != null)
                        {
                            behaviour.Activity = behaviourdetail.NegativeBehaviour.ActivityTypeAttribute.Value.Description;
                        }

                        // Teachers come from the incident's staff links whenever any exist,
                        // skipping PersonID 0. If links exist but all are 0, TeacherIds stays
                        // empty and the fallbacks below are not tried.
                        if (behaviourdetail.NegativeBehaviour.StaffLinks.Count > 0)
                        {
                            foreach (BehaviourStaffLink staff_link in behaviourdetail.NegativeBehaviour.StaffLinks)
                            {
                                if (staff_link.PersonSummary.PersonID != 0)
                                {
                                    behaviour.TeacherIds.Add(staff_link.PersonSummary.PersonID.ToString());
                                }
                            }
                        }
                        else
                        {
                            // With no staff links, at most one teacher is added: the student
                            // link's ActionedBy if set and non-zero, else the incident's
                            // RecordedBy if set and non-zero, else none.
                            if ((student_link.ActionedBy != null) && (student_link.ActionedBy.ID != 0))
                            {
                                behaviour.TeacherIds.Add(student_link.ActionedBy.ID.ToString());
                            }
                            else if ((behaviourdetail.NegativeBehaviour.RecordedBy != null) && (behaviourdetail.NegativeBehaviour.RecordedBy.ID != 0))
                            {
                                behaviour.TeacherIds.Add(behaviourdetail.NegativeBehaviour.RecordedBy.ID.ToString());
                            }
                        }

                        behaviour.Date = behaviourdetail.NegativeBehaviour.EventDate;

                        if (behaviourdetail.NegativeBehaviour.EventInstance != null)
                        {
                            behaviour.TimetableInstanceId = behaviourdetail.NegativeBehaviour.EventInstance.ID.ToString();
                        }

                        // GroupId is set whenever a class group is present. SubjectId is set only
                        // when that group's base id is a key in the subject map, and otherwise
                        // stays unset.
                        if (behaviourdetail.NegativeBehaviour.ClassGroup != null)
                        {
                            behaviour.GroupId = behaviourdetail.NegativeBehaviour.ClassGroup.BaseGroupID.ToString();

                            if (subject_ids.ContainsKey(behaviourdetail.NegativeBehaviour.ClassGroup.BaseGroupID))
                            {
                                behaviour.SubjectId = subject_ids[behaviourdetail.NegativeBehaviour.ClassGroup.BaseGroupID].ToString();
                            }
                        }

                        // BehaviourTypes can end up with zero, one or two entries: the behaviour
                        // type and the bullying mode, each added only when present.
                        if (behaviourdetail.NegativeBehaviour.BehaviourType != null)
                        {
                            behaviour.BehaviourTypes.Add(behaviourdetail.NegativeBehaviour.BehaviourType.ToString());
                        }

                        if (behaviourdetail.NegativeBehaviour.BullyingMode != null)
                        {
                            behaviour.BehaviourTypes.Add(behaviourdetail.NegativeBehaviour.BullyingMode.ToString());
                        }

                        // Dictionary.Add needs each Id to be unique within one pass, so the same
                        // student linked twice to one incident with kept roles would throw here.
                        behaviours.Add(behaviour.Id, behaviour);
                    }
                }
            }

            return behaviours.Values.ToList();
        }
        #endregion
    }
}
