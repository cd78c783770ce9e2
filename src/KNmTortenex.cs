/*
 * Exposes a WCF session service to COM clients through the KNmTortenex class. Each member casts
 * the COM variant arguments to the object[] shapes of IKNmTortenexWCF, calls the channel held in
 * com, and turns WCF failures into COMException. Set_Appserver must run first to build the
 * channel, and ProgramLogin stores its input so InicializaServer can rebuild the channel and log
 * in again. Some members then repeat the failed call once on the new channel. Which members
 * reconnect, and whether they do so after a CommunicationException or a TimeoutException, differs
 * per member. Dispose closes the channel, or aborts it if it is faulted.
 */
using KactusDiscovery;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
using KNmTortenexBD.ServiceReference;

namespace KNmTortenexBD
{
    /// <summary>
    /// The fixed Guid gives the interface a stable COM identity, so clients built against it keep
    /// binding across rebuilds of this assembly.
    /// </summary>
    [Guid("1677D21E-F46C-419C-9371-4A18B90FFAF1")]
    [ComVisible(true)]
    public interface IKNmTortenex
    {
        /// <summary>
        /// Every other member dereferences com, which stays null until this has run at least once.
        /// </summary>
        void Set_Appserver(string pStServidor, string pStServicio);
        /// <summary>
        /// A communication failure or timeout is returned as 0 with the exception text in
        /// p_txtError instead of being thrown.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual exposes all public members through a dual class interface, including the AS_
    /// members that are not in IKNmTortenex.
    /// </summary>
    [Guid("ADE92448-83F5-447C-AFE0-A70AC68F80B6")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("KNmTortenexBD.KNmTortenex")]
    public class KNmTortenex : IKNmTortenex, IAppServer, IDisposable
    {
        /// <summary>
        /// Appended directly after an exception's full type name in the timeout and communication
        /// errors, e.g. "System.TimeoutException" followed by this text, or with two spaces between
        /// them in the later members.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Replaced by every Set_Appserver call, so a retry after InicializaServer goes through a
        /// fresh channel and session.
        /// </summary>
        private IKNmTortenexWCF com;
        /// <summary>
        /// g_data_in is set by ProgramLogin and replayed by InicializaServer; g_data_out only
        /// receives the output of that replay.
        /// </summary>
        private object g_data_in, g_data_out;
        /// <summary>
        /// g_servidor and g_servicio are written by Set_Appserver and read back by
        /// InicializaServer; g_Txterror holds the error text of the last replayed login.
        /// </summary>
        private string g_Txterror, g_servidor, g_servicio;

        /// <summary>
        /// The order matters: the channel is rebuilt first so the login that follows opens the
        /// session on the new channel that the retried call will use.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_servicio);
            // This also rewrites g_data_in with the same value it already held.
            int lngExisteLogin = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            // A result of 1 is the only failure raised here. ProgramLogin returns 0 on a
            // communication or timeout failure, so a reconnect that cannot reach the server does
            // not throw here; the caller fails after it instead.
            if (lngExisteLogin == 1)
            {
                // Carries the server's error text from the replayed login.
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Applies a delta through the provider and returns the server's result.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object rtn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop passes as a null variant
                // rather than an empty one.
                return (rtn == null ? DBNull.Value : rtn);
            }
            catch (FaultException ex)
            {
                // This catch must stay ahead of the CommunicationException one, because
                // FaultException derives from CommunicationException; swapped, a server-side fault
                // would trigger a reconnect and a resend.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The retry runs inside the catch block, so if it fails again, the raw WCF
                // exception reaches the caller without being wrapped in COMException.
                InicializaServer();
                object rtn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (rtn == null ? DBNull.Value : rtn);
            }
            catch (TimeoutException ex)
            {
                // The server may have applied the delta before the timeout, so it is not sent
                // again; only the channel and the login are rebuilt.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Normalizes the COM arguments to the shapes the service expects, then fetches records. It
        /// reconnects and retries once after both communication failures and timeouts.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service receives an empty string rather than null.
            if (CommandText == null)
                CommandText = "";

            // A DBNull becomes "", which the next step wraps as new object[] { "" }.
            if (Params is DBNull)
                Params = "";

            object[] paramsObjects;
            // An array is passed as is; any other value is wrapped, e.g. Params = 5 is sent as new
            // object[] { 5 }.
            if (Params is object[])
                paramsObjects = (object[])Params;
            else
            {
                paramsObjects = new object[1];
                paramsObjects[0] = Params;
            }

            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsObjects, ref OwnerData);
                // The caller's Params is reset to "", so any values the server writes back into
                // paramsObjects are not handed back to the caller.
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsObjects, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a read is repeated after a timeout, because repeating it
                // has no effect on server data.
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsObjects, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Sends a data request to the named provider and returns the reply unchanged.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] dataObjects;
            // This cast runs before the try, so an argument that is neither DBNull nor an array
            // raises InvalidCastException instead of COMException.
            if (!(Data is DBNull))
                dataObjects = (object[])Data;
            else
            {
                dataObjects = new object[1];
                dataObjects[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, dataObjects);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, dataObjects);
            }
            catch (TimeoutException ex)
            {
                // A timeout is reported without reconnecting or retrying.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Fetches the provider names; reconnects and retries once only after a communication
        /// failure.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Reads a provider's parameters, with the same reconnect rules as AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Requests a row from the provider, with the same reconnect rules as AS_GetProviderNames.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Runs a provider command and never reconnects: a communication failure is passed on as
        /// COMException with the bare message, without the type name.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Logs in on the current channel and returns the server's result code; a result of 1 is
        /// what InicializaServer treats as a failed login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so InicializaServer can replay the login even if this
                // attempt fails.
                g_data_in = p_data_in;
                object[] temp;
                // A non-array argument throws InvalidCastException inside the try, and the final
                // catch turns it into a COMException.
                int result = com.ProgramLogin((object[])p_data_in, out temp, out p_txtError);
                p_data_out = temp;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // The out value is a boxed 0, not an array, so a caller must check the result
                // before reading p_data_out as an array.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// Forwards a generic request. Communication failures and timeouts are both reported with
        /// Message, and neither one reconnects.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDataINObj;

            // A DBNull input is sent as new object[] { "" }, the same substitution AS_DataRequest
            // makes.
            if (pDataIN is DBNull)
            {
                pDataINObj = new object[1];
                pDataINObj[0] = "";
            }
            else
                pDataINObj = (object[])pDataIN;

            try
            {
                object[] temp;
                int r = com.Generic(pDataINObj, out temp);
                pDataOUT = temp;
                return r;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the server's date and time; from here to the end of the class, the error texts
        /// put two spaces between the type name and the message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the program code to the server and returns nothing. Failures are wrapped in
        /// COMException without reconnecting.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Casts pArrPrograma to object[] and returns the server's output array through pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] temp;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out temp);
                pDataOUT = temp;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the server's integer result for the given input array; there is no reconnect.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the input array to the server, with no result and no reconnect.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Runs the request and returns the server's code, output array and error text. It
        /// reconnects and retries only after a communication failure.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] temp;
                int result = com.EjecutarSQL((object[])pDataIN, out temp, out pStError);
                pDataOUT = temp;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The statement is sent again on the rebuilt session, and the out parameters come
                // from that second call.
                InicializaServer();
                object[] temp;
                int result = com.EjecutarSQL((object[])pDataIN, out temp, out pStError);
                pDataOUT = temp;
                return result;
            }
            catch (TimeoutException ex)
            {
                // The server may have run the statement before the timeout, so it is not run again.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The two values are kept so InicializaServer can build the same kind of channel again.
        /// Each call aborts the previous channel before replacing it.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStServicio)
        {
            // Saved before the channel is created, so a later reconnect uses these values even if
            // creating the channel throws here.
            g_servidor = pStServidor;
            g_servicio = pStServicio;
            if (com != null)
                ((IClientChannel)com).Abort();
            // The IClientChannel casts in this class depend on the channel object also
            // implementing that interface, as WCF channel proxies do.
            com = new ServiceWrapper<IKNmTortenexWCF>(pStServidor, pStServicio).Channel;
        }

        /// <summary>
        /// Releases the channel. Close on a faulted WCF channel throws, so a faulted channel is
        /// aborted instead.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((ICommunicationObject)com).Close();
                }
            }

        }
    }
}
