// Stand-in for the Kactus application server, the WCF service behind IKGnMarcoWCF, with its database
// and providers: records are kept in memory per provider name, shared by all sessions.
using System; using System.Collections.Generic; using System.IO; using System.Linq; using System.ServiceModel; using System.Threading; using KGnMarcoBD.ServiceReference;

namespace KGnMarcoWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKactus : IKGnMarcoWCF
    {
        private static readonly Dictionary<string, List<object>> registros = new Dictionary<string, List<object>>();
        private static TimeSpan inactividad;
        private DateTime ultimaLlamada = DateTime.Now;
        private bool sesionIniciada;

        public static void Main(string[] args)
        {
            Iniciar(int.Parse(args[0]), args.Length > 1 ? double.Parse(args[1]) : 1200);
            Console.WriteLine("KGnMarcoWCF escuchando en net.tcp://localhost:" + args[0] + "/KGnMarcoWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Iniciar(int pPuerto, double pSegundosInactividad)
        {
            inactividad = TimeSpan.FromSeconds(pSegundosInactividad);
            ServiceHost host = new ServiceHost(typeof(ServidorKactus));
            host.AddServiceEndpoint(typeof(IKGnMarcoWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + pPuerto + "/KGnMarcoWCF");
            host.Open();
            return host;
        }

        private void Revisar(bool pExigirSesion = true)
        {
            if (DateTime.Now - ultimaLlamada > inactividad)
            {
                OperationContext.Current.Channel.Abort();
                throw new CommunicationObjectAbortedException("Sesión inactiva");
            }
            ultimaLlamada = DateTime.Now;
            if (pExigirSesion && !sesionIniciada)
                throw new FaultException("Sesión no iniciada");
        }

        private static List<object> Registros(string pProveedor, params object[] pAgregar)
        {
            lock (registros)
            {
                if (!registros.ContainsKey(pProveedor))
                    registros[pProveedor] = new List<object>();
                registros[pProveedor].AddRange(pAgregar);
                return registros[pProveedor].ToList();
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Revisar(false);
            pDataOUT = new object[0];
            pStError = "";
            if (pDataIN == null || pDataIN.Length < 2 || Convert.ToString(pDataIN[0]) == "" || Convert.ToString(pDataIN[1]) == "")
            {
                pStError = "Usuario y clave son obligatorios";
                return 1;
            }
            sesionIniciada = true;
            pDataOUT = new object[] { pDataIN[0], OperationContext.Current.SessionId };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Revisar();
            Registros(ProviderName, Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Revisar();
            List<object> lista = Registros(ProviderName);
            if (lista.Count == 0)
                throw new FaultException("El proveedor " + ProviderName + " no tiene registros");
            List<object> salida = lista.Take(Count == -1 ? lista.Count : Count).ToList();
            RecsOut = salida.Count;
            return string.Join("\n", salida);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Revisar();
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Revisar();
            lock (registros)
                return string.Join(",", registros.Where(r => r.Value.Count > 0).Select(r => r.Key));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Revisar();
            return Registros(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Revisar();
            return Registros(ProviderName).Contains(Row) ? Row : null;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Revisar();
            Registros(ProviderName, CommandText);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Revisar();
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Revisar();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Revisar();
            Registros("SALIDAS", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Revisar();
            pDataOUT = pArrPrograma.Select(p => (object)(Path.Combine(Directory.GetCurrentDirectory(), p + ".exe") + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Revisar();
            Registros("RMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Revisar();
            lock (registros)
                registros["EMPRESA"] = new List<object> { pDataIN[0] };
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Revisar();
            pDataOUT = new object[0];
            pStError = "";
            string sql = Convert.ToString(pDataIN[0]);
            if (sql.Trim() == "")
            {
                pStError = "La sentencia SQL está vacía";
                return 1;
            }
            Registros("SQL", sql);
            pDataOUT = new object[] { sql.Split(';').Count(s => s.Trim() != "") };
            return 0;
        }
    }
}
