/*
 * Exposes a COM object that forwards data-provider and program calls from COM clients to a remote
 * service over the WCF channel held in com. Set_Appserver must run first to open the channel, and
 * ProgramLogin then records the login payload; InicializaServer replays both to rebuild a dropped
 * session. Methods turn COM variants such as DBNull or a boxed array into the object[] the service
 * contract expects, call the channel, and rethrow service faults and local failures as
 * COMException. After a communication error or timeout some calls reconnect and send again, two
 * reconnect without sending again, and the rest only report the failure.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using System.ServiceModel;
using AppServerBridge.ServiceReference;


namespace KNmGmensBD
{
    /// <summary>
    /// The fixed Guid and ProgId are how COM clients register and create this class, so changing
    /// them breaks existing registrations. AutoDual also puts the class's own public members,
    /// Dispose included, on its class interface.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("E9D96031-1039-403E-A55D-59B621AD6C64"), ProgId("KNmGmensBD.KNmGmens")]
    public class KNmGmens : IKNmGmens, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// This is replaced on every Set_Appserver call, so a reconnect swaps the channel under all
        /// later calls. The old channel is aborted there.
        /// </summary>
        private IDataBridgeService com;

        /// <summary>
        /// These fields hold the last login payload and the last connection arguments.
        /// InicializaServer replays them after a dropped session, so they must be set before any
        /// reconnect can work.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        private string g_host;
        private string g_port;

        /// <summary>
        /// Several handlers send this text after the exception's type name in place of the
        /// exception's own message, e.g. "System.TimeoutException" followed by this text. The
        /// provider methods use no separator and the later methods use two spaces.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #region IDataBridgeService Members

        /// <summary>
        /// Rebuilds the session in two steps. Set_Appserver, called with the stored host and port,
        /// aborts the current channel and opens a new one. ProgramLogin then sends the stored login
        /// payload again. Only a return value of 1 counts as a failed login, and its error text
        /// becomes the COMException. The new login output overwrites g_data_out and g_Txterror.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // ProgramLogin catches its own communication errors and timeouts and returns 0, so a
            // login that cannot reach the server does not throw here.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);

        }

        public void Set_Appserver(string valueA, string valueB)
        {
            // Host and port are stored before anything else so InicializaServer can reuse them
            // later.
            g_host = valueA;
            g_port = valueB;
            // The new wrapper is built before the old channel is touched, so if building it
            // throws, com still refers to the previous channel.
            ServiceWrapper<IDataBridgeService> _WebService = new ServiceWrapper<IDataBridgeService>(valueA, valueB);

            // Abort drops the old channel at once, with no closing exchange, and works even when
            // the channel is already faulted. The cast holds because a WCF client channel
            // implements IClientChannel.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = _WebService.Channel;
        }

        #endregion

        #region MIDAS

        /// <summary>
        /// After a communication error or timeout the session is rebuilt, but the same delta is not
        /// sent again: the first attempt may have reached the server before the link failed, so
        /// the caller gets a COM error. A failure in the reconnect is not wrapped as a COM error.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object r_vObject;

            try
            {
                r_vObject = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is returned as DBNull.Value, so the COM caller receives a Null
                // variant instead of a null reference.
                if (r_vObject == null)
                    return DBNull.Value;

                return r_vObject;
            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so its handler must stay
                // first. Otherwise a fault reported by the server would trigger a reconnect. Only
                // the fault's message is passed on.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Turns the Params variant into the object[] the service takes. After a communication
        /// error or timeout it logs in again and sends the request once more.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";

            // A DBNull Params becomes an empty string, which the next step wraps as the
            // one-element array {""}.
            if (Params is DBNull)
                Params = "";

            //Obtiene array de Parámetros originales

            object[] p_param;

            if (Params is object[] && !(Params is DBNull))
                p_param = (object[])Params;
            else
            {
                // Any value that is not an array is wrapped as a single element, e.g. the integer
                // 5 is sent as {5}.
                p_param = new object[1];
                p_param[0] = Params;
            }

            object r_vObject;
            try
            {
                r_vObject = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p_param, ref OwnerData);
                // The service may update p_param by reference, but Params is reset to an empty
                // string. The COM caller therefore never receives parameter values back.
                Params = "";
                return r_vObject;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The retry runs inside a catch block, so the sibling handlers below do not catch
                // a second failure, and it reaches the caller as the raw exception. The same holds
                // for a failure inside InicializaServer.
                r_vObject = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p_param, ref OwnerData);
                Params = "";
                return r_vObject;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                r_vObject = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p_param, ref OwnerData);
                Params = "";
                return r_vObject;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }


        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] p_data;

            // This cast runs before the try block. Data that is neither DBNull nor an array fails
            // with InvalidCastException, not COMException. DBNull is sent as {""}.
            if (!(Data is DBNull))
                p_data = (Object[])Data;
            else
            {
                p_data = new object[1];
                p_data[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, p_data);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Sends the request once more over the new session. Like the retries below, it has
                // no handler of its own.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, p_data);
            }
            catch (TimeoutException e)
            {
                // Unlike AS_GetRecords and AS_ApplyUpdates, this call does not reconnect after a
                // timeout. It reports the session-expired message instead.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        public object AS_GetProviderNames()
        {
            try
            {
                // A communication error reconnects and asks again once. A timeout only reports the
                // session-expired text.
                return com.AS_GetProviderNames();

            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // Same pattern: a communication error reconnects and retries once, while a timeout
                // is reported without a retry.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row and RequestType pass through unchanged. A communication error leads to a new
                // login and one more call, and a timeout is only reported.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            // Unlike the other provider calls, this one never reconnects. A communication error is
            // reported with its own message, and com keeps the existing channel.
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }
        #endregion

        #region IKNMGMENS Members

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {

            try
            {
                // The payload is stored before the cast and the call, so even a login that throws
                // or is rejected replaces what InicializaServer will send next time.
                g_data_in = p_data_in;

                // The cast is inside the try block, so a payload that is not an array becomes a
                // COMException through the last handler.
                object[] data_in = (object[])p_data_in;
                object[] m_dataOut;
                int ret = com.ProgramLogin(data_in, out m_dataOut, out p_txtError);
                p_data_out = m_dataOut;
                return ret;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Communication errors and timeouts are returned as 0, with a boxed 0 in
                // p_data_out and the error text in p_txtError, rather than thrown. Every out
                // parameter must be assigned before any return.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            // DBNull is sent as {""}. Any other value that is not an array fails this cast outside
            // the try block with InvalidCastException. No reconnect is attempted here.
            object[] m_dataIn;
            if (pDataIN is DBNull)
            {
                m_dataIn = new object[1];
                m_dataIn[0] = "";
            }
            else
                m_dataIn = (object[])pDataIN;

            try
            {
                object[] m_dataOut;
                int ret = com.Generic(m_dataIn, out m_dataOut);
                pDataOUT = m_dataOut;
                return ret;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Here a communication error is reported like a timeout, with the session-expired
                // text rather than its own message.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// This method and the ones that follow never reconnect. Communication errors and timeouts
        /// both come out as the type name, two spaces and the session-expired text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Forwards the code unchanged. The call returns nothing, so success means only
                // that no exception came back.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try block, so an argument that is not an array becomes a
                // COMException with the InvalidCastException type name in front.
                object[] m_arrPrograma = (object[])pArrPrograma;
                object[] m_dataOut;
                com.BuscarPathProgramaArreglo(m_arrPrograma, pStParams, pStTipUsua, pStCodUsua, out m_dataOut);
                pDataOUT = m_dataOut;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The array is passed as it is, and the service's integer result is returned
                // unchanged.
                object[] m_dataIn = (object[])pDataIN;
                return com.GenerarRMT(m_dataIn);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // As in GenerarRMT, a failed cast is reported through the last handler rather than
                // escaping as a raw exception.
                object[] m_dataIn = (object[])pDataIN;
                com.AsignaEmpresa(m_dataIn);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // On a communication error or timeout, the session is rebuilt but the statement is
                // not sent again, because it may already have run on the server before the link
                // failed.
                object[] m_dataIn = (object[])pDataIN;
                object[] m_dataOut;
                int ret = com.EjecutarSQL(m_dataIn, out m_dataOut, out pStError);
                pDataOUT = m_dataOut;
                return ret;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // InicializaServer can throw, e.g. a COMException for a rejected login. That
                // exception then replaces the original error.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #endregion

        /// <summary>
        /// Close throws on a faulted channel, so a faulted channel is aborted instead. Before the
        /// first Set_Appserver call com is null and nothing happens.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                    channel.Close();
            }
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

    }
}
