/*
 * Hands out one Client per school, keyed by the school's Guid, from a lazily created process-wide
 * instance; each school's ini files are read once, and every caller shares the session state in
 * its Client.
 */
using System;
using System.Collections.Generic;

namespace SIMSExtractorLibAdvance
{
    public class ClientFactory
    {
        private static ClientFactory instance;
        private Dictionary<Guid, Client> clients = new Dictionary<Guid,Client>();

        private ClientFactory() { }

        public static ClientFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ClientFactory();
                }
                return instance;
            }
        }

        /// <summary>
        /// For a Guid already seen, returns the cached Client; the school passed on later calls is
        /// not stored, so the first school object stays bound.
        /// </summary>
        public Client Build(FrogExtractorLibrary.Settings.School school)
        {
            Client client = null;
            if (clients.ContainsKey(school.Guid))
                client = clients[school.Guid];
            else
            {
                client = new Client(school);
                clients.Add(school.Guid, client);
            }
            return client;   
        }
    }
}
