// Stand-in for the application server, which can't be had here: a plain server that lets the
// calls of KNmRpcoh run on this machine. It hosts the contract IKNmRpcohWCF over net.tcp, keeps
// its providers as named lists of text rows in memory, and runs EjecutarSQL on an in-memory
// SQLite database.
using KNmRpcohBD.ServiceReference;
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;

namespace AppServer
{
    public static class Program
    {
        // Start: AppServer.exe PORT USER PASSWORD. It runs until it is stopped.
        public static void Main(string[] args)
        {
            ServiceHost host = Start(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("AppServer listening on " + host.Description.Endpoints[0].Address.Uri);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Opens the service at net.tcp://localhost:{port}/IKNmRpcohWCF, with the user and password
        /// that ProgramLogin accepts. Closing the host that it returns stops the server.
        /// </summary>
        public static ServiceHost Start(int port, string user, string password)
        {
            AppServerService.User = user;
            AppServerService.Password = password;
            var host = new ServiceHost(typeof(AppServerService), new Uri("net.tcp://localhost:" + port));
            host.AddServiceEndpoint(typeof(IKNmRpcohWCF), new NetTcpBinding(SecurityMode.None), "IKNmRpcohWCF");
            host.Open();
            return host;
        }
    }

    /// <summary>
    /// One instance per session; it remembers the session's logged-in user. The providers and the
    /// SQLite database live for the process and are shared by all sessions.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IKNmRpcohWCF
    {
        internal static string User;
        internal static string Password;
        private static readonly object Lock = new object();
        private static readonly Dictionary<string, List<string>> Providers = new Dictionary<string, List<string>>();
        private static SqliteConnection Database;

        private string loggedUser;

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (pDataIN.Length == 2 && Text(pDataIN[0]) == User && Text(pDataIN[1]) == Password)
            {
                loggedUser = User;
                pDataOUT = new object[] { loggedUser };
                pStError = "";
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o clave incorrectos";
            return 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckLogin();
            ErrorCount = 0;
            lock (Lock)
            {
                foreach (string line in Text(Delta).Split('\n'))
                {
                    if (line.Length == 0)
                    {
                        ErrorCount++;
                    }
                    else
                    {
                        Append(ProviderName, line);
                    }
                }
            }
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            CheckLogin();
            lock (Lock)
            {
                if (!Providers.ContainsKey(ProviderName))
                {
                    throw new FaultException("Proveedor no existe: " + ProviderName);
                }
                IEnumerable<string> found = Matching(ProviderName, new object[] { CommandText }.Concat(Params));
                if (Count >= 0)
                {
                    found = found.Take(Count);
                }
                List<string> records = found.ToList();
                RecsOut = records.Count;
                return string.Join("\n", records);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            lock (Lock)
            {
                return Matching(ProviderName, Data).Count();
            }
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            lock (Lock)
            {
                return string.Join(",", Providers.Keys.OrderBy(name => name, StringComparer.Ordinal));
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            CheckLogin();
            lock (Lock)
            {
                return Rows(ProviderName).Count;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckLogin();
            lock (Lock)
            {
                return Rows(ProviderName).FirstOrDefault(row => row.StartsWith(Text(Row), StringComparison.Ordinal));
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            CheckLogin();
            lock (Lock)
            {
                Params = Rows(ProviderName).RemoveAll(row => row.Contains(Text(CommandText)));
            }
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN.Select(item => (object)Text(item)).ToArray();
            return pDataOUT.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
            lock (Lock)
            {
                Append("Salidas", pStCodProg);
            }
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            lock (Lock)
            {
                pDataOUT = pArrPrograma.Select(code =>
                {
                    string prefix = Text(code) + "=";
                    string row = Rows("Programas").FirstOrDefault(r => r.StartsWith(prefix, StringComparison.Ordinal));
                    return (object)(row == null ? "" : row.Substring(prefix.Length));
                }).ToArray();
            }
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            lock (Lock)
            {
                Append("RMT", string.Join(";", pDataIN.Select(Text)));
                return Rows("RMT").Count;
            }
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            lock (Lock)
            {
                Append("Empresas", string.Join(";", pDataIN.Select(Text)));
            }
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            lock (Lock)
            {
                if (Database == null)
                {
                    Database = new SqliteConnection("Data Source=:memory:");
                    Database.Open();
                }
                try
                {
                    using (SqliteCommand command = Database.CreateCommand())
                    {
                        command.CommandText = Text(pDataIN[0]);
                        for (int i = 1; i < pDataIN.Length; i++)
                        {
                            command.Parameters.AddWithValue("@p" + i, pDataIN[i]);
                        }
                        var result = new List<object>();
                        using (SqliteDataReader reader = command.ExecuteReader())
                        {
                            if (reader.FieldCount == 0)
                            {
                                result.Add(reader.RecordsAffected);
                            }
                            while (reader.Read())
                            {
                                result.Add(string.Join(";", Enumerable.Range(0, reader.FieldCount).Select(c => Text(reader.GetValue(c)))));
                            }
                        }
                        pDataOUT = result.ToArray();
                        pStError = "";
                        return 0;
                    }
                }
                catch (SqliteException e)
                {
                    pDataOUT = new object[0];
                    pStError = e.Message;
                    return 1;
                }
            }
        }

        private void CheckLogin()
        {
            if (loggedUser == null)
            {
                throw new FaultException("Sesion no iniciada");
            }
        }

        private static string Text(object value)
        {
            return Convert.ToString(value);
        }

        private static List<string> Rows(string provider)
        {
            List<string> rows;
            return Providers.TryGetValue(provider, out rows) ? rows : new List<string>();
        }

        private static void Append(string provider, string row)
        {
            if (!Providers.ContainsKey(provider))
            {
                Providers[provider] = new List<string>();
            }
            Providers[provider].Add(row);
        }

        // The rows of the provider that contain the text of every one of the values.
        private static IEnumerable<string> Matching(string provider, IEnumerable<object> values)
        {
            return Rows(provider).Where(row => values.All(value => row.Contains(Text(value))));
        }
    }
}
