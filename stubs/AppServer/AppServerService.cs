// Stand-in for the application server, which is not rebuilt here: it hosts the session contract
// IDataBridgeService over net.tcp and answers each call with plain values built from what it
// receives, so a caller can see what arrived. It has no database and runs no SQL.
using System;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using AppServerBridge.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, UseSynchronizationContext = false)]
    public class AppServerService : IDataBridgeService
    {
        /// <summary>
        /// Los proveedores que sirve el host abierto por Abrir.
        /// </summary>
        private static string[] proveedores = new string[0];

        private string usuario;
        private string empresa;
        private string salidas;

        /// <summary>
        /// Abre el host en net.tcp://localhost:puerto/ con los proveedores dados.
        /// </summary>
        public static ServiceHost Abrir(int puerto, string[] nombres)
        {
            proveedores = nombres;
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IDataBridgeService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/");
            host.Open();
            return host;
        }

        /// <summary>
        /// Escribe un valor de modo que se vea su tipo: texto entre comillas, arreglos entre corchetes.
        /// </summary>
        private static string Texto(object valor)
        {
            if (valor == null)
                return "null";
            if (valor is string)
                return "\"" + valor + "\"";
            if (valor is byte[])
                return "bytes(" + ((byte[])valor).Length + ")";
            if (valor is object[])
                return "[" + string.Join(",", ((object[])valor).Select(Texto)) + "]";
            return Convert.ToString(valor, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// La llamada con sus argumentos, como respuesta que el cliente puede leer.
        /// </summary>
        private static string Eco(string llamada, params object[] argumentos)
        {
            return llamada + "(" + string.Join(", ", argumentos.Select(Texto)) + ")";
        }

        private void Sesion()
        {
            if (usuario == null)
                throw new FaultException("La sesión no ha iniciado");
        }

        private void Sesion(string ProviderName)
        {
            Sesion();
            if (!proveedores.Contains(ProviderName))
                throw new FaultException("Proveedor desconocido: " + ProviderName);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Sesion(ProviderName);
            // Sin errores no hay paquete de errores que devolver.
            ErrorCount = 0;
            OwnerData = Eco("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Sesion(ProviderName);
            RecsOut = Count;
            string eco = Eco("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            Params = new object[] { RecsOut };
            return eco;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Sesion(ProviderName);
            return Eco("AS_DataRequest", ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            Sesion();
            return string.Join(",", proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Sesion(ProviderName);
            return Eco("AS_GetParams", ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Sesion(ProviderName);
            return Eco("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Sesion(ProviderName);
            Params = Eco("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            if (pDataIN == null || pDataIN.Length < 2 || string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Usuario y clave son obligatorios";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = new object[] { Eco("Generic", (object)pDataIN) };
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Sesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion();
            salidas = pStCodProg;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = new object[] { Eco("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua), empresa, salidas };
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion();
            empresa = Texto(pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Sesion();
            pDataOUT = new object[] { Eco("EjecutarSQL", (object)pDataIN) };
            pStError = "";
            return pDataIN.Length;
        }
    }
}
