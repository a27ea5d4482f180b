/*
 * Supplies attendance codes in two sets, registration (session) codes and lesson codes, both taken
 * from an attendance cache process instead of a report, so the school argument does not affect the
 * result. Each set is gathered into a dictionary keyed by code ID, which drops repeated IDs and
 * keeps the first code seen. Lesson extraction also skips inactive codes, while registration
 * extraction takes every code. IsLesson marks which set a code came from.
 */
using System.Collections.Generic;
using System.Linq;

using FrogExtractorLibrary.Data.Attendance;
using SIMS.Entities;
using FrogExtractorLibrary.Settings;
using SIMS.Exceptions;
using SIMS.Processes;

using ThirdPartyProcesses;

namespace SIMSExtractorLibAdvance.Gateways.Attendance
{
    public class CodesGateway : FrogExtractorLibrary.Gateways.Attendance.CodesGateway
    {
        private static CodesGateway instance;
        private Controller controller;

        private CodesGateway(Controller controller) : base()
        {
            this.controller = controller;
        }

        public static CodesGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new CodesGateway(controller);
            }

            return instance;
        }

        protected override bool _HasRegistration()
        {
            return true;
        }

        protected override bool _HasLesson()
        {
            return true;
        }

        protected override List<Code> _ExtractRegistration(School school)
        {
            // Keyed by the ID string, so if the cache yields two codes with ID 5, only the first
            // is kept.
            Dictionary<string, Code> codes = new Dictionary<string, Code>();
            Code code = null;
            
            foreach (SessionCode sc in new AttendanceCacheProcess().GetAllSessionCodes())
            {
                code = new Code();

                code.Id = sc.ID.ToString();
                code.Mark = sc.Code;
                code.Description = sc.Description;
                code.StatisticalCodeMeaning = ParseStatisticalMeaning(sc.StatisticalDescription);
                code.IsLesson = false;
                
                // sometimes duplicates are passed through.
                if (!codes.ContainsKey(code.Id))
                {
                    codes.Add(code.Id, code);
                }
            }

            return codes.Values.ToList<Code>();
        }

        protected override List<Code> _ExtractLesson(School school)
        {
            Dictionary<string, Code> codes = new Dictionary<string, Code>();
            Code code = null;
            
            foreach (SessionCode sc in new AttendanceCacheProcess().GetAllLessonCodes())
            {
                // Inactive codes are filtered out before the duplicate check, so an inactive code
                // cannot block an active code with the same ID.
                if (sc.Active)
                {
                    code = new Code();

                    code.Id = sc.ID.ToString();
                    code.Mark = sc.Code;
                    code.Description = sc.Description;
                    code.StatisticalCodeMeaning = ParseStatisticalMeaning(sc.StatisticalDescription);
                    code.IsLesson = true;

                    // sometimes duplicates are passed through.
                    if (!codes.ContainsKey(code.Id))
                    {
                        codes.Add(code.Id, code);
                    }
                }
            }

            return codes.Values.ToList<Code>();                    
        }   
         
    }
}
