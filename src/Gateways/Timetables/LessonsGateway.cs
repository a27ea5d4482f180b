/*
 * Reads timetable lessons from "Timetables_Lessons", one Lesson per distinct Id, linking a class,
 * a period and a room. A lesson taught by several staff arrives as several rows with the same Id.
 * The first row fixes the class, period and room. Each later row can only add its staff ID to the
 * teacher list, and only if it is not already there.
 */
using FrogExtractorLibrary;
using FrogExtractorLibrary.Data.Timetables;
using FrogExtractorLibrary.Loggers;
using FrogExtractorLibrary.Settings;
using System.Collections.Generic;
using System.Linq;

namespace SIMSExtractorLibAdvance.Gateways.Timetables
{
    public class LessonsGateway : FrogExtractorLibrary.Gateways.Timetables.LessonsGateway
    {
        private static LessonsGateway instance;
        private Controller controller;

        private LessonsGateway(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// The first call's controller is kept; later calls return the same object and ignore their
        /// argument.
        /// </summary>
        public static LessonsGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new LessonsGateway(controller);
            }
            return instance;
        }

        protected override bool _Has()
        {
            return true;
        }

        protected override List<Lesson> _Extract(School school)
        {
            Dictionary<string, Lesson> lessons = new Dictionary<string, Lesson>();

            Lesson lesson = new Lesson();

            foreach (Dictionary<string, string> record in ClientFactory.Instance.Build(school).RunReport(school, "Timetables_Lessons"))
            {
                lesson = new Lesson();

                // Columns are read without ContainsKey checks, so each row must carry Id, ClassId,
                // PeriodId, RoomId and StaffId or the indexer throws KeyNotFoundException.
                lesson.Id = record["Id"];
                lesson.GroupId = record["ClassId"];
                lesson.PeriodId = record["PeriodId"];
                lesson.RoomId = record["RoomId"];

                // An empty StaffId leaves this row's teacher list empty, so a repeated row of that
                // kind adds nothing.
                if (!string.IsNullOrEmpty(record["StaffId"]))
                {
                    lesson.TeacherIds.Add(record["StaffId"]);
                }

                if (!lessons.ContainsKey(lesson.Id))
                {
                    lessons.Add(lesson.Id, lesson);
                }
                else if (lesson.TeacherIds.Count == 1)
                {
                    // Rows L1/T1, L1/T2, L1/T1 leave L1 with teachers [T1, T2]. The scan below
                    // compares this row's single teacher with those already stored.
                    bool exists = false;

                    foreach (string id in lessons[lesson.Id].TeacherIds)
                    {
                        if (id == lesson.TeacherIds[0])
                        {
                            exists = true;
                        }
                    }

                    if (!exists)
                    {
                        lessons[lesson.Id].TeacherIds.Add(lesson.TeacherIds[0]);
                    }
                }
            }

            return lessons.Values.ToList();
        }
    }
}
