// Stand-in for the remote application server that KGwParam reaches through IKGwParamWCF. It prints
// one line a call and computes its answers from what it receives; it holds no real data.
namespace KGwParamWCF
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using KGwParamBD.ServiceReference;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KGwParamService : IKGwParamWCF
    {
        /// <summary>
        /// Provider name to the last Delta applied to it, shared by every session.
        /// </summary>
        static readonly Dictionary<string, object> providers = new Dictionary<string, object>();

        static string Show(object value)
        {
            if (value == null)
                return "null";
            if (value is string)
                return "\"" + value + "\"";
            if (value is Array)
                return "[" + string.Join(",", ((Array)value).Cast<object>().Select(Show)) + "]";
            return value.ToString();
        }

        static void Log(string operation, params object[] args)
        {
            Console.WriteLine(operation + " " + string.Join(" ", args.Select(Show)));
        }

        static void Provider(string operation, string ProviderName, params object[] args)
        {
            Log(operation, new object[] { ProviderName }.Concat(args).ToArray());
            if (string.IsNullOrEmpty(ProviderName))
                throw new FaultException(operation + ": ProviderName is empty");
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Provider("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (providers)
                providers[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Provider("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object delta;
            lock (providers)
                RecsOut = providers.TryGetValue(ProviderName, out delta) ? 1 : 0;
            return delta;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Provider("AS_DataRequest", ProviderName, (object)Data);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Log("AS_GetProviderNames");
            lock (providers)
                return string.Join(",", providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Provider("AS_GetParams", ProviderName, OwnerData);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Provider("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Provider("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            OwnerData = CommandText;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", (object)pDataIN);
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Usuario no informado";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Log("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Log("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }

    public static class Program
    {
        /// <summary>
        /// Opens the service at net.tcp://localhost:{port}/KGwParamWCF.
        /// </summary>
        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KGwParamService));
            host.AddServiceEndpoint(typeof(IKGwParamWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/KGwParamWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Open(int.Parse(args[0]));
            Console.WriteLine("KGwParamWCF stand-in on port " + args[0] + "; Enter ends it");
            Console.ReadLine();
            host.Close();
        }
    }
}
