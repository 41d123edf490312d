// Stand-in for the application server, which cannot be had here: a plain host of the
// IKNmMotcoWCF service over net.tcp. It signs sessions in, drops a session that has been idle
// too long, keeps the providers' data packets in memory and answers the other operations from
// their input. There is no database behind it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmMotcoBD.ServiceReference;

namespace AppServer
{
    public class AppServerHost : ServiceHost
    {
        public readonly TimeSpan Inactividad;
        public readonly ConcurrentDictionary<string, object> Paquetes = new ConcurrentDictionary<string, object>();

        public AppServerHost(TimeSpan inactividad) : base(typeof(KNmMotcoServicio))
        {
            Inactividad = inactividad;
        }

        /// <summary>
        /// Opens the service at net.tcp://localhost:{puerto}/IKNmMotcoWCF. A session idle for
        /// longer than segundosInactividad is dropped at its next call.
        /// </summary>
        public static ServiceHost Abrir(int puerto, int segundosInactividad)
        {
            var host = new AppServerHost(TimeSpan.FromSeconds(segundosInactividad));
            host.AddServiceEndpoint(typeof(IKNmMotcoWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/IKNmMotcoWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            var host = Abrir(int.Parse(args[0]), int.Parse(args[1]));
            Console.WriteLine("Sirviendo en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmMotcoServicio : IKNmMotcoWCF
    {
        private string usuario;
        private string empresa = "";
        private readonly List<string> salidas = new List<string>();
        private readonly Dictionary<string, object> parametros = new Dictionary<string, object>();
        private DateTime ultimaLlamada = DateTime.Now;

        /// <summary>
        /// Every operation starts here: an expired session has its channel aborted instead of an
        /// answer, and one that has not signed in is refused.
        /// </summary>
        private AppServerHost Entrar(bool requiereSesion = true)
        {
            var host = (AppServerHost)OperationContext.Current.Host;
            if (DateTime.Now - ultimaLlamada > host.Inactividad)
            {
                OperationContext.Current.Channel.Abort();
                throw new CommunicationObjectAbortedException("Sesión expirada por inactividad");
            }
            ultimaLlamada = DateTime.Now;
            if (requiereSesion && usuario == null)
            {
                throw new FaultException("La sesión no ha iniciado: llame primero a ProgramLogin");
            }
            return host;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Entrar().Paquetes[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object paquete;
            if (!Entrar().Paquetes.TryGetValue(ProviderName, out paquete))
            {
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            }
            RecsOut = paquete is byte[] ? ((byte[])paquete).Length : 1;
            return paquete;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Entrar();
            return ProviderName + ": " + Data.Length + " dato(s) [" + string.Join(",", Data) + "]";
        }

        public object AS_GetProviderNames()
        {
            return string.Join(",", Entrar().Paquetes.Keys.OrderBy(n => n));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Entrar();
            object valor;
            return parametros.TryGetValue(ProviderName, out valor) ? valor : "";
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Entrar();
            return ProviderName + " fila " + Row + " tipo " + RequestType;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Entrar();
            if (string.IsNullOrEmpty(CommandText))
            {
                throw new FaultException("AS_Execute: el comando está vacío");
            }
            parametros[ProviderName] = CommandText + " " + Params;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Entrar(false);
            var user = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            var clave = pDataIN != null && pDataIN.Length > 1 ? Convert.ToString(pDataIN[1]) : "";
            if (user == "" || clave == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave vacíos";
                return 1;
            }
            usuario = user;
            pDataOUT = new object[] { usuario, "sesión iniciada" };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Entrar();
            pDataOUT = new object[] { usuario, empresa, string.Join(",", salidas) }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Entrar();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Entrar();
            salidas.Add(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Entrar();
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Entrar();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Entrar();
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Entrar();
            if (pDataIN.Length == 0 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                throw new FaultException("EjecutarSQL: la sentencia está vacía");
            }
            pDataOUT = new object[] { usuario + "@" + empresa + ": " + pDataIN[0] };
            pStError = "";
            return pDataIN.Length - 1;
        }
    }
}
