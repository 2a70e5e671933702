/*
 * Exposes a COM-callable object that forwards every call to a WCF service channel and turns WCF
 * failures into COMException for COM clients. Set_Appserver must run first: it builds the channel
 * from a server and port and records both. ProgramLogin records its input, so that
 * InicializaServer can later rebuild the channel and replay the login after a dropped connection.
 * Each method catches FaultException before CommunicationException and passes server faults on by
 * their message. Other failures either lead to a reconnect and one retry, or are thrown with the
 * exception type name. Dispose closes the channel, or aborts it if it has faulted.
 */
using System; using System.ServiceModel; using System.Reflection; using System.ComponentModel; using System.Threading; using System.Globalization; using System.Collections.Generic; using System.Text; using System.IO; using System.Runtime.InteropServices; using KactusDiscovery; using Midas; 

namespace KGnMarcoBD
{
    /// <summary>
    /// COM contract with a fixed interface GUID. Array arguments are typed as object so COM
    /// variants can be passed; the class casts them to object[] before calling the service.
    /// </summary>
    [Guid("53DEAB5F-8D4C-49C4-812C-2054E7B2B61B")]
    [ComVisible(true)]
    public interface IKGnMarco
    {
        /// <summary>
        /// Must be called before any other member, because every other member uses the channel it
        /// creates. Until then each call fails with a NullReferenceException wrapped in a
        /// COMException.
        /// </summary>
        void Set_Appserver(String pStServidor, String pStPuerto);
		/// <summary>
		/// Returns the service's status code. InicializaServer treats 1 as a failed login, with the
		/// reason in p_txtError.
		/// </summary>
		int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor(); void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN); int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }

    /// <summary>
    /// Implements both the COM interface and the Midas IAppServer members on one WCF channel.
    /// AutoDual exposes the class's own members directly to COM callers through a dual interface.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual), Guid("CA53C85A-0570-49DE-A62D-758C9AE82D90"), ProgId("KGnMarcoBD.KGnMarco")]
    public class KGnMarco : IKGnMarco, IDisposable, IAppServer
    {
        /// <summary>
        /// Appended to the exception type name when a communication failure or timeout is reported,
        /// giving text such as "System.TimeoutException" followed by this message. The Metodos
        /// region puts two spaces between them, except Generic, which puts none, as do the Midas
        /// methods.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Service channel created by Set_Appserver and rebuilt by InicializaServer; null until
        /// Set_Appserver runs.
        /// </summary>
        private ServiceReference.IKGnMarcoWCF com;
        /// <summary>
        /// g_data_in keeps the last ProgramLogin input so InicializaServer can replay the login;
        /// g_data_out receives the output of that replay.
        /// </summary>
        private Object g_data_in, g_data_out;
        /// <summary>
        /// g_Txterror receives the replayed login's error text; g_servidor and g_puerto keep the
        /// endpoint given to Set_Appserver for reuse on reconnect.
        /// </summary>
        private string g_Txterror, g_servidor, g_puerto;

        public KGnMarco()
        {
        }

        #region Midas
        /// <summary>
        /// Rebuilds the channel to the saved endpoint and logs in again with the saved input. Only
        /// a return value of 1 throws. A replayed login that meets a communication error or timeout
        /// returns 0 from ProgramLogin, so the caller goes on to retry against the new channel
        /// anyway.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            int rs = this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
			if (rs == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }

        /// <summary>
        /// Only a CommunicationException leads to a reconnect and a single retry. The retry runs
        /// outside the try, so its exceptions reach the COM caller unwrapped. A timeout reconnects
        /// but still throws, so the delta is not resent.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM receives as a null variant
                // rather than an empty one.
                if (res == null)
                    return DBNull.Value;
                return res;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException derives from CommunicationException, so it must be caught first;
                // otherwise a server-side fault would trigger a reconnect and resend.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (res == null)
                    return DBNull.Value;
                return res;
            }
            catch (System.TimeoutException ex)
            {
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalises the COM arguments before the call: a null CommandText becomes an empty
        /// string. Unlike AS_ApplyUpdates, both communication errors and timeouts reconnect and
        /// retry once.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if (Params is System.DBNull)
                Params = "";
            object[] _p;
            // An existing object[] is passed through as is, and any other value becomes the single
            // element. For example, Params = 5 gives _p = {5}, and Params = DBNull, already turned
            // into "", gives _p = {""}.
            if (Params is Object[] && !(Params is System.DBNull))
                _p = (object[])Params;
            else
            {
                _p = new object[1];
                _p[0] = Params;
            }
            try
            {
                object res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _p, ref OwnerData);
                // Params is reset to "" after the call, so the caller never sees the values the
                // service wrote back into _p.
                Params = "";
                return res;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _p, ref OwnerData);
                Params = "";
                return res;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _p, ref OwnerData);
                Params = "";
                return res;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
      
        /// <summary>
        /// Data must be DBNull or an object[]. The cast runs before the try, so any other value
        /// throws InvalidCastException to the caller unwrapped. DBNull is sent as {""}. Unlike
        /// AS_GetRecords, a timeout is reported without reconnecting.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            Object[] _p;
            if (!(Data is System.DBNull))
                _p = (Object[])Data;
            else
            {
                _p = new object[1];
                _p[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, _p);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, _p);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries once only on a communication error; a timeout is reported with
        /// the inactivity message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same failure handling as AS_GetProviderNames. OwnerData is a ref parameter, so values
        /// the service sends back in the reply reach the caller.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); 
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Never retries: a communication error is rethrown as a COMException with its own message,
        /// unlike the other AS_ methods.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        #region Metodos

		/// <summary>
		/// Records p_data_in before calling, so later reconnects replay this login even if this
		/// call fails. Communication errors and timeouts are not thrown: the method returns 0, puts
		/// the exception message in p_txtError and sets p_data_out to the boxed integer 0. A
		/// p_data_in that is not an object[] fails the cast and is reported as a COMException.
		/// </summary>
		public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
				System.Object[] pDataOUT;
				int retorno = com.ProgramLogin((System.Object[])p_data_in, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return retorno;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
				p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (System.TimeoutException ex)
            {
				p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

        }
        /// <summary>
        /// DBNull input is sent as {""}; any other value must be an object[], and that cast happens
        /// outside the try. Communication failures and timeouts are not retried. Both report the
        /// exception type name followed directly by the inactivity message.
        /// </summary>
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            Object[] _p;
            if (pDataIN is DBNull)
            {
                _p = new object[1];
                _p[0] = "";
            }
            else
                _p = (Object[])pDataIN;
            try
            {
                object[] pDataOUTx;
                int res = com.Generic(_p, out pDataOUTx);
                pDataOUT = pDataOUTx;
                return res;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Returns the DateTime reported by the service rather than the local clock. Every failure
        /// becomes a COMException.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Nothing is returned, so success shows only as the absence of a COMException.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object[]. Because the cast is inside the try, a wrong type is
        /// reported as a COMException carrying InvalidCastException's type name. pDataOUT is
        /// assigned only when the call succeeds.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                object[] pDataOUTx;
                com.BuscarPathProgramaArreglo((System.Object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUTx);
                pDataOUT = pDataOUTx;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged; no reconnect is attempted on any
        /// failure.
        /// </summary>
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                return com.GenerarRMT((System.Object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same error mapping as GenerarRMT; no value is returned.
        /// </summary>
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((System.Object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// A communication error reconnects and runs the request once more, and exceptions from
        /// that second run propagate unwrapped. A timeout reconnects but then throws, so the
        /// request is not resent after a timeout.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                object[] _pDataOUT;
                int retorno = com.EjecutarSQL((System.Object[])pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return retorno;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object[] _pDataOUT;
                int retorno = com.EjecutarSQL((System.Object[])pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return retorno;
            }
            catch (System.TimeoutException ex)
            {
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Returns at once without using the sender or the event arguments.
        /// </summary>
        private void OnChannelFaulted(object sender, EventArgs e)
        {
            return;
        }

        #endregion

        #region IDisposable Members
        /// <summary>
        /// A faulted WCF channel is aborted, because Close on a faulted channel throws; a healthy
        /// channel is closed, which ends the required session normally. The casts require com to
        /// implement IClientChannel.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }
            }
            return;
        }
        #endregion

        /// <summary>
        /// Stores the endpoint for InicializaServer, then replaces com with a new channel from
        /// ServiceWrapper, so every later call goes to this server and port.
        /// </summary>
        public void Set_Appserver(String pStServidor, String pStPuerto)
        {
            g_servidor = pStServidor; g_puerto = pStPuerto;
            com = new ServiceWrapper<ServiceReference.IKGnMarcoWCF>(pStServidor, pStPuerto).Channel;
        }
    }
}
