// Stand-in for the KBpRankiWCF application server (the Kactus server can't be had here): one
// instance per session, login required, providers kept in memory, each answer computed from what
// it is sent, one printed line per call. Usage: mono KBpRankiWCF.exe [port]
using KactusDiscovery;
using KBpRankiBD.ServiceReference;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;

namespace KBpRankiWCF
{
    /// <summary>
    /// Every contract call other than ProgramLogin starts with Recibir, which prints the operation
    /// and its arguments flattened into braces by Texto, then raises a FaultException unless
    /// ProgramLogin, given a non-empty user and password, has set this session's logueado flag.
    /// Providers sit in a static dictionary, so rows and parameters stored by one session or host
    /// are visible to every other in the process; BuscarProveedor creates an empty provider on the
    /// first use of a name. Abrir opens the net.tcp host without security and with the
    /// per-operation known-types behavior applied.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKBpRanki : IKBpRankiWCF
    {
        private class Proveedor
        {
            public List<object[]> Filas = new List<object[]>();
            public object Parametros;
        }

        private static readonly Dictionary<string, Proveedor> proveedores = new Dictionary<string, Proveedor>();
        private bool logueado;

        public static void Main(string[] args)
        {
            var host = Abrir(args.Length > 0 ? int.Parse(args[0]) : 8090);
            Console.WriteLine("KBpRankiWCF escuchando en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Abrir(int puerto)
        {
            var host = new ServiceHost(typeof(ServidorKBpRanki));
            var endpoint = host.AddServiceEndpoint(typeof(IKBpRankiWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + puerto + "/" + typeof(IKBpRankiWCF).Name);
            KnownTypesOperationBehavior.Aplicar(endpoint.Contract);
            host.Open();
            return host;
        }

        private static string Texto(object valor)
        {
            var arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "{" + string.Join(", ", arreglo.Select(Texto)) + "}";
        }

        private void Recibir(string operacion, params object[] argumentos)
        {
            Console.WriteLine(operacion + " " + Texto(argumentos));
            if (!logueado)
            {
                throw new FaultException("Sesion no iniciada");
            }
        }

        private static Proveedor BuscarProveedor(string nombre)
        {
            Proveedor proveedor;
            if (!proveedores.TryGetValue(nombre, out proveedor))
            {
                proveedores[nombre] = proveedor = new Proveedor();
            }
            return proveedor;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + Texto(pDataIN == null ? null : pDataIN.FirstOrDefault()));
            if (pDataIN == null || pDataIN.Length < 2 || pDataIN.Take(2).Any(d => string.IsNullOrEmpty(Convert.ToString(d))))
            {
                pDataOUT = null;
                pStError = "Usuario y clave son obligatorios";
                return 1;
            }
            logueado = true;
            pDataOUT = new object[] { pDataIN[0], DateTime.Now };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Recibir("AS_ApplyUpdates", ProviderName, Delta);
            BuscarProveedor(ProviderName).Filas.AddRange(((object[])Delta).Cast<object[]>());
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Recibir("AS_GetRecords", ProviderName, Count, CommandText, Params);
            var filtro = Params[0];
            var filas = BuscarProveedor(ProviderName).Filas.Where(f => "".Equals(filtro) || Equals(f[0], filtro));
            var registros = (Count >= 0 ? filas.Take(Count) : filas).ToArray<object>();
            RecsOut = registros.Length;
            return registros;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Recibir("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Recibir("AS_GetProviderNames");
            return string.Join(",", proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Recibir("AS_GetParams", ProviderName);
            return BuscarProveedor(ProviderName).Parametros;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Recibir("AS_RowRequest", ProviderName, Row);
            return BuscarProveedor(ProviderName).Filas.FirstOrDefault(f => Equals(f[0], ((object[])Row)[0]));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Recibir("AS_Execute", ProviderName, CommandText, Params);
            BuscarProveedor(ProviderName).Parametros = Params;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Recibir("Generic", pDataIN);
            pDataOUT = pDataIN;
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Recibir("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Recibir("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Recibir("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)Path.Combine(AppDomain.CurrentDomain.BaseDirectory, p + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Recibir("GenerarRMT", pDataIN);
            return pDataIN == null || pDataIN.Length == 0 ? 1 : 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Recibir("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibir("EjecutarSQL", pDataIN);
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pDataOUT = null;
                pStError = "Sentencia SQL vacia";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
