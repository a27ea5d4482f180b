/*
 * Pulls positive behaviour (achievement) records from SIMS for a date range and produces one
 * record per student linked to each achievement. _ExtractByDates fetches a group-to-subject map
 * through the client and runs the achievement browse twice with different filter arguments. It
 * merges both parsed lists by Id, keeping the first record for any repeated key. _ExtractLatest
 * reuses this for the last 14 days. Unlike the negative path, every student link is kept whatever
 * its role, and a failure loading an achievement's detail is not caught.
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
    public class PositiveGateway : FrogExtractorLibrary.Gateways.Behaviour.PositiveGateway
    {
        #region fields
        /// <summary>
        /// Lazily created shared instance returned by Instance.
        /// </summary>
        private static PositiveGateway instance;
        #endregion

        #region controller
        private Controller controller;
        #endregion

        #region constructor
        private PositiveGateway(Controller controller) : base()
        {
            this.controller = controller;
        }
        #endregion

        #region instance
        /// <summary>
        /// Later calls return the existing instance and ignore the controller they pass.
        /// </summary>
        public static PositiveGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new PositiveGateway(controller);
            }
            return instance;
        }
        #endregion

        #region _HasByDates
        protected override Boolean _HasByDates()
        {
            return true;
        }
        #endregion

        #region _HasLatest
        protected override Boolean _HasLatest()
        {
            return true;
        }
        #endregion

        #region _ExtractByDates
        protected override List<FrogExtractorLibrary.Data.Behaviours.Positive> _ExtractByDates(FrogExtractorLibrary.Settings.School school, DateTime from, DateTime to)
        {
            var client = ClientFactory.Instance.Build(school);

            // Merges both passes by Id; when the two passes share a key, the record from the first
            // pass is the one kept.
            var behaviours = new Dictionary<String, FrogExtractorLibrary.Data.Behaviours.Positive>();
            // Maps class group base ids to subject ids, used by ParseBehaviour to fill SubjectId.
            var subject_ids = client.GroupsSubjectIds(school);

            AchievementBrowse achievementbrowser = new AchievementBrowse();

            achievementbrowser.Populate(0, 0, from, to);
            var first_behaviours = ParseBehaviour(achievementbrowser, subject_ids);
            foreach (var behaviour in first_behaviours)
            {
                if (!behaviours.ContainsKey(behaviour.Id))
                {
                    behaviours.Add(behaviour.Id, behaviour);
                }
            }

            // Second pass with the longer argument list; only records whose Id is not already
            // present are added.
            achievementbrowser.Populate(0, 0, from, to, null, null, null, null, -1, -1);
            var second_behaviours = ParseBehaviour(achievementbrowser, subject_ids);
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
        protected override List<FrogExtractorLibrary.Data.Behaviours.Positive> _ExtractLatest(FrogExtractorLibrary.Settings.School school)
        {
            // The window runs from 14 days before the current local time up to now.
            return _ExtractByDates(school, DateTime.Now.AddDays(-14), DateTime.Now);
        }
        #endregion

        #region ParseBehaviour
        /// <summary>
        /// Converts the browser's current achievement summaries into records keyed by achievement
        /// id and student id.
        /// </summary>
        private List<FrogExtractorLibrary.Data.Behaviours.Positive> ParseBehaviour(AchievementBrowse browser,
            Dictionary<int, int> subject_ids)
        {
            var behaviours = new Dictionary<String, FrogExtractorLibrary.Data.Behaviours.Positive>();

            AchievementSummarys achievementSummarys = browser.AchievementSummarys;
            // Reused for every achievement; each Populate call loads the next one before its
            // fields are copied.
            AchievementDetail achievementdetail = new AchievementDetail();
            FrogExtractorLibrary.Data.Behaviours.Positive behaviour = new FrogExtractorLibrary.Data.Behaviours.Positive();

            foreach (AchievementSummary achievement_summary in achievementSummarys.Value)
            {
                // Not wrapped in a try, so a single achievement whose detail fails to load ends
                // the whole extraction with that exception.
                achievementdetail.Populate(achievement_summary);
                foreach (BehaviourStudentLink student_link in achievementdetail.PositiveBehaviour.StudentLinks.Value)
                {
                    behaviour = new FrogExtractorLibrary.Data.Behaviours.Positive();

                    // Example: achievement 55 with students 7 and 9 gives the Ids '55#7' and
                    // '55#9'.
                    behaviour.Id = achievementdetail.PositiveBehaviour.ID + "#" + student_link.StudentSummary.ID;
                    behaviour.StudentIds.Add(student_link.StudentSummary.ID.ToString());

                    if (achievementdetail.PositiveBehaviour.BehaviourType != null)
                    {
                        behaviour.BehaviourTypes.Add(achievementdetail.PositiveBehaviour.BehaviourType.ToString());
                    }

                    if (achievementdetail.PositiveBehaviour.ActivityType != null)
                    {
                        behaviour.Activity = achievementdetail.PositiveBehaviour.ActivityType.ToString();
                    }

                    if (achievementdetail.PositiveBehaviour.Description != null)
                    {
                        behaviour.Description = achievementdetail.PositiveBehaviour.Description;
                    }

                    // The award and its date are set together, and only when the student link has
                    // an outcome.
                    if (student_link.Outcome != null)
                    {
                        behaviour.Award = student_link.Outcome.Description;
                        behaviour.DateOfAward = student_link.OutcomeDate;
                    }

                    // Same teacher rule as the negative path: use staff links with a non-zero
                    // PersonID when any exist; otherwise fall back to one non-zero ActionedBy or
                    // RecordedBy.
                    if (achievementdetail.PositiveBehaviour.StaffLinks.Count > 0)
                    {
                        foreach (BehaviourStaffLink staff_link in achievementdetail.PositiveBehaviour.StaffLinks)
                        {
                            if (staff_link.PersonSummary.PersonID != 0)
                            {
                                behaviour.TeacherIds.Add(staff_link.PersonSummary.PersonID.ToString());
                            }
                        }
                    }
                    else
                    {
                        if ((student_link.ActionedBy != null) && (student_link.ActionedBy.ID != 0))
                        {
                            behaviour.TeacherIds.Add(student_link.ActionedBy.ID.ToString());
                        }
                        else if ((achievementdetail.PositiveBehaviour.RecordedBy != null) && (achievementdetail.PositiveBehaviour.RecordedBy.ID != 0))
                        {
                            behaviour.TeacherIds.Add(achievementdetail.PositiveBehaviour.RecordedBy.ID.ToString());
                        }
                    }

                    // SubjectId is filled only when the class group's base id is a key in the
                    // subject map.
                    if (achievementdetail.PositiveBehaviour.ClassGroup != null)
                    {
                        behaviour.GroupId = achievementdetail.PositiveBehaviour.ClassGroup.BaseGroupID.ToString();

                        if (subject_ids.ContainsKey(achievementdetail.PositiveBehaviour.ClassGroup.BaseGroupID))
                        {
                            behaviour.SubjectId = subject_ids[achievementdetail.PositiveBehaviour.ClassGroup.BaseGroupID].ToString();
                        }
                    }

                    behaviour.Points = student_link.EventPoints;
                    behaviour.Date = achievementdetail.PositiveBehaviour.EventDate;

                    // A repeated Id within one pass would make Dictionary.Add throw.
                    behaviours.Add(behaviour.Id, behaviour);
                }
            }

            return behaviours.Values.ToList();
        }
        #endregion
    }
}
