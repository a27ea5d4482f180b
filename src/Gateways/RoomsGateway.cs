/*
 * Reads a school's rooms from the "Rooms" report and returns one Room for each distinct Id. Every
 * row must carry Id, Code and Name, or KeyNotFoundException is thrown and no rooms are returned.
 */
using FrogExtractorLibrary.Data;
using FrogExtractorLibrary.Gateways;
using SIMSExtractorLibAdvance;
using System.Collections.Generic;
using System.Linq;
using FrogExtractorLibrary.Settings;

namespace SIMSExtractorLibAdvance.Gateways
{
    public class RoomsGateway: FrogExtractorLibrary.Gateways.RoomsGateway
    {
        private static RoomsGateway instance;
        private Controller controller;

        private RoomsGateway(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// Creates the instance on the first call only; later controllers are ignored.
        /// </summary>
        public static RoomsGateway Instance(Controller controller)
        {
            if (instance == null)
            {
                instance = new RoomsGateway(controller);
            }
            return instance;
        }

        protected override bool _Has()
        {
            return true;
        }

        protected override List<Room> _Extract(School school)
        {
            Dictionary<string, Room> results = new Dictionary<string, Room>();

            Room r = null;
            List<Dictionary<string, string>> rows = ClientFactory.Instance.Build(school).RunReport(school, "Rooms");

            foreach (Dictionary<string, string> d in rows)
            {
                r = new Room();

                r.Id = d["Id"];
                r.Code = d["Code"];
                // The room name is copied into Description as well, so the two always match.
                r.Name = r.Description = d["Name"];

                // Duplicate Ids keep the first row seen. Two rows with Id "5" named "Lab" and then
                // "Hall" give one room named "Lab".
                if (!results.ContainsKey(r.Id))
                {
                    results.Add(r.Id, r);
                }
            }

            return results.Values.ToList<Room>();
        }
    }
}
