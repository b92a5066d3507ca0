/*
 * Exposes a remote application service to COM clients by forwarding each call over a sessionful
 * WCF channel and turning failures into COMException. Set_Appserver stores the endpoint and opens
 * the channel that every other method shares through the com field. ProgramLogin stores its input,
 * so that on a transport error (and, in some methods, a timeout) InicializaServer can rebuild the
 * channel, log in again with that input and let the method retry once. The remaining methods
 * report such errors with a fixed inactivity text instead. COM variants arrive as object and are
 * converted to the object[] shapes the contract expects, with DBNull often sent as a one-element
 * array holding an empty string.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;


using AppServerBridge.ServiceReference;

namespace AppServerBridge
{
    /// <summary>
    /// COM clients register and create the class by this Guid and ProgId. AutoDual exposes every
    /// public member, including the Midas.IAppServer ones, through a dual class interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("7D5DBDD3-1154-4651-9FAF-09050358A2DC")]
    [ProgId("KRlRhvexBD.KRlRhvex")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class AppServerProxy : IAppServerProxy, Midas.IAppServer, IDisposable
    {
        #region Custom members
        /// <summary>
        /// The current service channel. It stays null until Set_Appserver runs, so a call made
        /// earlier fails with a NullReferenceException, which the catch-all handlers turn into a
        /// COMException.
        /// </summary>
        private IAppServerService com;
        /// <summary>
        /// Last input passed to ProgramLogin, which InicializaServer replays on reconnect. It is
        /// stored even when that login then fails.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output of the login replayed during reconnect.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text of the replayed login; it becomes the COMException message when that login
        /// returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Set_Appserver keeps this and the service name so that InicializaServer can rebuild the
        /// channel to the same endpoint.
        /// </summary>
        private string g_serverAddress;
        private string g_serviceName;
        /// <summary>
        /// Fixed user-facing text appended to the exception type name when a transport error or
        /// timeout is reported instead of retried.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        #endregion

        /// <summary>
        /// COM creation needs this public parameterless constructor; no channel exists until
        /// Set_Appserver is called.
        /// </summary>
        public AppServerProxy()
        {
        }
        /// <summary>
        /// Rebuilds the channel and logs in again with the stored input. A return of 1 from
        /// ProgramLogin, which a second transport failure inside it also gives, is treated as
        /// failure and raised with the error text.
        /// </summary>
        private void InicializaServer()
        {
            // The contract requires a session, so the new channel starts a new session and has to
            // be logged in again before the caller retries.
            Set_Appserver(g_serverAddress, g_serviceName);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        #region IAppServerProxy custom Methods

        public void Set_Appserver(string serverAddress, string serviceName)
        {
            g_serverAddress = serverAddress;
            g_serviceName = serviceName;
            // A new channel is made on every call; the previous one, faulted or not, is aborted.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // Only the Channel of the wrapper is kept; it is later cast to IClientChannel to abort
            // or close it.
            com = new ServiceWrapper<IAppServerService>(serverAddress, serviceName).Channel;
        }

        #endregion

        #region Midas.IAppServer Members
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its handler must come first
            // for server faults to be reported without reconnecting; TimeoutException is not a
            // CommunicationException and needs its own handler.
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result becomes DBNull.Value, because COM interop marshals null as an
                // empty variant but DBNull as a null variant.
                if (result == null) { return DBNull.Value; }
                else { return result; }
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }

            catch (CommunicationException)
            {
                // Reconnect and send the same Delta once more. An exception from this second call
                // is not caught by the handlers of this try and reaches the caller as it is.
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null) { return DBNull.Value; }
                else { return result; }
            }

            catch (TimeoutException)
            {
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null) { return DBNull.Value; }
                else { return result; }
            }
            catch (Exception e)
            {
                // Any other exception is reported with its full type name directly in front of its
                // message, with no separator between them.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The contract takes a string, so a null CommandText from COM is sent as an empty
            // string.
            if (CommandText == null)
            {
                CommandText = "";
            }

            // Example: Params holding DBNull is sent as { "" }, a single value 5 as { 5 }, and an
            // existing object[] as it is.
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] oParam;
            if (!(Params is object[])) { oParam = new object[] { Params }; }
            else { oParam = (object[])Params; }

            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oParam, ref OwnerData);
                // The caller's Params is reset to an empty string after the call, so values the
                // service put back into oParam are not passed on to COM.
                Params = "";
                return result;
            }
            catch (FaultException generic)
            {
                throw new COMException(generic.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The retry sends the same oParam array that was built before the first attempt.
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oParam, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oParam, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrData;
            // DBNull becomes { "" }; any other value must already be an object[]. This cast sits
            // outside the try, so a mismatch raises InvalidCastException rather than a
            // COMException.
            if (Data is DBNull) { arrData = new object[] { "" }; }
            else { arrData = (object[])Data; }
            try
            {
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Only transport errors reconnect and retry here; a timeout is reported with the
                // inactivity text.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (TimeoutException e)
            {
                // The type name and the text are joined without a separator, for example the type
                // name System.TimeoutException followed directly by the message.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Error handling matches AS_DataRequest: one reconnect and retry on a transport error, and
        /// the fixed text on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Same error handling as AS_GetProviderNames. OwnerData is passed by reference to both the
        /// first attempt and the retry.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Row is forwarded unconverted; error handling matches AS_GetParams.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Unlike the other AS_ methods here, a transport error is reported with its own message
        /// and no reconnect is tried.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion

        #region Custom Methods
        private void OnChannelFaulted(object sender, EventArgs e) { }
        #endregion

        #region Service Methods
        /// <summary>
        /// The input is stored before the cast, so a later reconnect replays it. Transport errors
        /// return 1, the failed login's code, with the error text instead of throwing, and
        /// InicializaServer relies on that to avoid recursion.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] pDataOUT;
                // A p_data_in that is not an object[] throws InvalidCastException, which the
                // catch-all turns into a COMException; g_data_in has already been stored by then.
                int result = com.ProgramLogin((object[])p_data_in, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // A boxed 0 stands in for the output, so callers should check the return code
                // before reading p_data_out.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] oDataIN;
            // DBNull input is sent as { "" }, as in AS_DataRequest. Transport errors and timeouts
            // are reported, not retried.
            if (pDataIN is DBNull) { oDataIN = new object[] { "" }; }
            else { oDataIN = (object[])pDataIN; }

            try
            {
                object[] pDataOUTO;
                int result = com.Generic(oDataIN, out pDataOUTO);
                pDataOUT = pDataOUTO;
                return result;
            }
            catch (FaultException generic)
            {
                throw new COMException(generic.Message);
            }

            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }

            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }

            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException generic)
            {
                throw new COMException(generic.Message);
            }

            catch (CommunicationException e)
            {
                // From here on, the type name and the text are separated by two spaces.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }

            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }

            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // pStCodProg is forwarded as it is; every failure surfaces as a COMException.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException generic)
            {
                throw new COMException(generic.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pDataOUTO;
                // pArrPrograma must be an object[]. pDataOUT is assigned only on success, since
                // every failure path throws.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUTO);
                pDataOUT = pDataOUTO;
            }
            catch (FaultException generic)
            {
                throw new COMException(generic.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // pDataIN must be an object[]; otherwise the cast fails inside the try and the
                // catch-all reports it.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException generic)
            {
                throw new COMException(generic.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // No result comes back; error handling matches GenerarRMT.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException generic)
            {
                throw new COMException(generic.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
		
		public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataOUTO;
                // The cast of pDataIN is repeated in each retry, so an invalid input fails the
                // same way there.
                int result = com.EjecutarSQL((object[])pDataIN, out pDataOUTO, out pStError);
                pDataOUT = pDataOUTO;
                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }

            catch (CommunicationException)
            {
                // As in AS_ApplyUpdates, both transport errors and timeouts reconnect, log in
                // again and rerun the statement once.
                InicializaServer();
                object[] pDataOUTO;
                int result = com.EjecutarSQL((object[])pDataIN, out pDataOUTO, out pStError);
                pDataOUT = pDataOUTO;
                return result;
            }

            catch (TimeoutException)
            {
                InicializaServer();
                object[] pDataOUTO;
                int result = com.EjecutarSQL((object[])pDataIN, out pDataOUTO, out pStError);
                pDataOUT = pDataOUTO;
                return result;
            }

            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int LocalQuery(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] pDataOUTO;
                // The contract shape matches EjecutarSQL, but failures are reported and never
                // retried.
                int result = com.LocalQuery((object[])pDataIn, out pDataOUTO, out pStError);
                pDataOut = pDataOUTO;
                return result;
            }
            catch (FaultException generic)
            {
                throw new COMException(generic.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted channel throws, so a faulted channel is aborted instead of
                // closed.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

        #endregion

    }
}
