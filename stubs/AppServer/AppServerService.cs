// Stand-in for the application server, a whole server program with its own database that is not
// rebuilt here. It hosts the library's IAppServerService on net.tcp://localhost:PORT/KNmTipceWCF
// and keeps its data in memory: one table of text rows per provider name, shared by all sessions.
// A data packet is UTF-8 text in a byte[], one row to a line. It checks no password.
using KactusComBridge.ServiceReference;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        static readonly Dictionary<string, List<string>> Tables = new Dictionary<string, List<string>>();
        object company;

        public static ServiceHost Open(string port)
        {
            var host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KNmTipceWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Open(args[0]);
            Console.WriteLine("AppServer listening on net.tcp://localhost:" + args[0] + "/KNmTipceWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        static List<string> Rows(string ProviderName)
        {
            List<string> rows;
            return Tables.TryGetValue(ProviderName, out rows) ? rows : new List<string>();
        }

        static List<string> Matching(string ProviderName, object[] items)
        {
            var words = items.OfType<string>().Where(w => w != "").ToList();
            return Rows(ProviderName).Where(r => words.All(r.Contains)).ToList();
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (Tables)
            {
                var rows = Rows(ProviderName);
                Tables[ProviderName] = rows;
                rows.AddRange(Encoding.UTF8.GetString((byte[])Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            lock (Tables)
            {
                if (!Tables.ContainsKey(ProviderName))
                {
                    throw new FaultException("Unknown provider " + ProviderName);
                }
                var rows = Matching(ProviderName, Params);
                if (Count != -1)
                {
                    rows = rows.Take(Count).ToList();
                }
                RecsOut = rows.Count;
                return Encoding.UTF8.GetBytes(string.Concat(rows.Select(r => r + "\n")));
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            lock (Tables)
            {
                return Matching(ProviderName, Data).Count;
            }
        }

        public object AS_GetProviderNames()
        {
            lock (Tables)
            {
                return string.Join(",", Tables.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            lock (Tables)
            {
                return Rows(ProviderName).Count;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            lock (Tables)
            {
                return Rows(ProviderName).FirstOrDefault(r => r.StartsWith(Row.ToString()));
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            if (string.IsNullOrEmpty(CommandText))
            {
                throw new FaultException("Empty command text");
            }
            lock (Tables)
            {
                Params = Rows(ProviderName).RemoveAll(r => r.Contains(CommandText));
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "The user is empty";
                return 1;
            }
            pDataOUT = new object[] { pDataIN[0], OperationContext.Current.SessionId };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            if (string.IsNullOrEmpty(pStCodProg))
            {
                throw new FaultException("Empty program code");
            }
            Console.WriteLine("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "The SQL text is empty";
                return 1;
            }
            pDataOUT = new object[] { pDataIN[0], company };
            return 0;
        }
    }
}
