// Stand-in for the vendor's hosted server, the cloud API that terminals sync with (the
// pLordaliaAPI address). It cannot be had here, so this console program listens on 127.0.0.1 at
// the port given as its first argument and answers each endpoint by handing on to the library's
// own hosted side, on the database its settings name (StandalonePOS.json beside it, or the file
// at STANDALONEPOS_SETTINGS). A database file that does not exist yet is created with the schema
// and one venue's master data (SeedVenue.sql).
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Utilities;
using Newtonsoft.Json;
using StandalonePOS.Controllers.Sync_Controllers.Sync_Models;
using StandalonePOS.Controllers.SyncControllers;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Text;

namespace HostedServer
{
    public static class Program
    {
        /// <summary>
        /// The endpoints, as "METHOD /path": each takes the request's query and JSON body and
        /// returns the object that is sent back as JSON.
        /// </summary>
        private static readonly Dictionary<string, Func<NameValueCollection, string, object>> mRoutes =
            new Dictionary<string, Func<NameValueCollection, string, object>>(StringComparer.OrdinalIgnoreCase)
            {
                { "GET /POSApp/GetSyncDownData", (pQuery, pBody) => SyncDown.SyncDownHosted.FetchStandaloneData().GetAwaiter().GetResult() },
                { "POST /POSApp/PostSyncUpData", (pQuery, pBody) => SyncUp.SyncUpHosted.PostSyncUpData(JsonConvert.DeserializeObject<SyncUpModel>(pBody)) },
                { "POST /POSApp/PostSyncUpCashupData", (pQuery, pBody) => SyncUp.SyncUpHosted.PostSyncUpCashupData(JsonConvert.DeserializeObject<List<CashupSyncUpModel>>(pBody)) }
            };

        public static void Main(string[] pArgs)
        {
            // The settings are read first; relative paths in them (database, log) are then taken
            // beside the program.
            _ = Settings.Current;
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            createDatabase();
            foreach (var lRoute in RemoteEndpoints.Routes)
                mRoutes.Add(lRoute.Key, lRoute.Value);

            var lListener = new HttpListener();
            lListener.Prefixes.Add("http://127.0.0.1:" + int.Parse(pArgs[0]) + "/");
            lListener.Start();
            Console.WriteLine("Listening on http://127.0.0.1:" + pArgs[0]);

            // One request at a time: the library's cache and sequences are shared by all of them.
            while (true)
                answer(lListener.GetContext());
        }

        private static void createDatabase()
        {
            var lBuilder = new DbConnectionStringBuilder { ConnectionString = Settings.Current.ConnectionString };
            if (File.Exists(Convert.ToString(lBuilder["Data Source"])))
                return;
            using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
            {
                foreach (string lScript in new[] { "StandalonePOS.sql", "SeedVenue.sql" })
                {
                    lDB.CreateCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, lScript)));
                    lDB.ExecuteNonQuery();
                }
            }
        }

        /// <summary>Answers 200 with the endpoint's JSON, 404 for an unknown endpoint, 500 when it throws.</summary>
        private static void answer(HttpListenerContext pContext)
        {
            int lStatus = 200;
            string lAnswer = "";
            try
            {
                string lBody;
                using (var lReader = new StreamReader(pContext.Request.InputStream))
                    lBody = lReader.ReadToEnd();
                Func<NameValueCollection, string, object> lRoute;
                if (mRoutes.TryGetValue(pContext.Request.HttpMethod + " " + pContext.Request.Url.AbsolutePath, out lRoute))
                    lAnswer = JsonConvert.SerializeObject(lRoute(pContext.Request.QueryString, lBody));
                else
                    lStatus = 404;
            }
            catch (Exception ex)
            {
                lStatus = 500;
                lAnswer = JsonConvert.SerializeObject(ex.Message);
            }

            byte[] lBytes = Encoding.UTF8.GetBytes(lAnswer);
            pContext.Response.StatusCode = lStatus;
            pContext.Response.ContentType = "application/json";
            pContext.Response.ContentLength64 = lBytes.Length;
            pContext.Response.OutputStream.Write(lBytes, 0, lBytes.Length);
            pContext.Response.Close();
        }
    }
}
