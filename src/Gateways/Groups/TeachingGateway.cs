/*
 * Builds teaching groups from the "Groups_Teaching" report, then adds supervising teachers from
 * "Groups_Teaching_Supervisors". One client serves both reports. The supervisor pass has to follow
 * the first loop because it only updates groups already in the dictionary. Several rows may share
 * an ID, one per teacher. The first such row sets the name, code and subject, and later rows only
 * add teacher IDs not yet listed. The school's group_code setting decides whether the subject code
 * is appended to the name.
 */
using FrogExtractorLibrary;
using FrogExtractorLibrary.Data.Groups;
using FrogExtractorLibrary.Loggers;
using FrogExtractorLibrary.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SIMSExtractorLibAdvance.Gateways.Groups
{
    public class TeachingGateway : FrogExtractorLibrary.Gateways.Groups.TeachingGateway
    {
        private static TeachingGateway instance;
        private Controller controller;

        private TeachingGateway(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// The first call's controller is kept; later calls return the same object and ignore their
        /// argument.
        /// </summary>
        public static TeachingGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new TeachingGateway(controller);
            }
            return instance;
        }

        protected override bool _Has()
        {
            return true;
        }

        protected override List<Teaching> _Extract(School school)
        {
            Dictionary<string, Teaching> groups = new Dictionary<string, Teaching>();

            Teaching group = new Teaching();
            // Built once here and reused for both reports below.
            Client sims = ClientFactory.Instance.Build(school);

            // In case we come across the same group twice
            foreach (Dictionary<string, string> record in sims.RunReport(school, "Groups_Teaching"))
            {
                group = new Teaching();

                if (record.ContainsKey("ID"))
                {
                    group.Id = record["ID"];

                    if (record.ContainsKey("GroupName"))
                    {
                        group.Name = record["GroupName"];

                        bool includeCode = false;
                        // A missing group_code key, or a value that does not parse, leaves
                        // includeCode false, so the name stays plain.
                        string groupCode;
                        school.CustomSettings.TryGetValue("group_code", out groupCode);
                        bool.TryParse(groupCode, out includeCode);
                        // If group_code parses as true and the row has SubjectCode "EN", a
                        // GroupName of "7X1" becomes "7X1 - EN". Without SubjectCode the plain
                        // name stays. bool.TryParse ignores case, so "True" also works.
                        if (includeCode && record.ContainsKey("SubjectCode"))
                        {
                            group.Name = record["GroupName"] + " - " + record["SubjectCode"];
                        }

                    }

                    if (record.ContainsKey("GroupCode"))
                    {
                        group.Code = record["GroupCode"];
                    }

                    if (record.ContainsKey("SubjectID"))
                    {
                        group.SubjectId = record["SubjectID"];
                    }

                    // The row's teacher goes on the new object, which is only kept if this is the
                    // first row for its ID.
                    if (record.ContainsKey("TeacherID"))
                    {
                        group.TeacherIds.Add(record["TeacherID"]);
                    }

                    if (!groups.ContainsKey(group.Id))
                    {
                        groups.Add(group.Id, group);
                    }
                    else if (record.ContainsKey("TeacherID"))
                    {
                        // For a repeated ID only the TeacherID is used; that row's name, code and
                        // subject are ignored. Rows G1/T1, G1/T2, G1/T1 leave G1 with teachers
                        // [T1, T2].
                        if (!groups[group.Id].TeacherIds.Contains(record["TeacherID"]))
                        {
                            groups[group.Id].TeacherIds.Add(record["TeacherID"]);
                        }
                    }
                }
            }

            var supervisors = sims.RunReport(school, "Groups_Teaching_Supervisors");
            string groupId; string teacherId;
            groupId = string.Empty; teacherId = string.Empty;

            foreach (Dictionary<string, string> sup in supervisors)
            {
                // Supervisor rows missing either column are skipped. Rows naming a group absent
                // from the teaching report are dropped, and a teacher already on the group is not
                // added twice.
                if (sup.ContainsKey("GroupId") && sup.ContainsKey("TeacherId"))
                {
                    groupId = sup["GroupId"];
                    teacherId = sup["TeacherId"];
                    if (groups.ContainsKey(groupId) && !groups[groupId].TeacherIds.Contains(teacherId))
                    {
                        groups[groupId].TeacherIds.Add(teacherId);
                    }
                }
            }
            return groups.Values.ToList();
        }
    }
}
