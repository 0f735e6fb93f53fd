/*
 * Exposes a remote application-server service to COM clients as a COM-registered class whose
 * service methods each forward to a WCF channel and turn its exceptions into COMException.
 * Set_Appserver must run first to build the channel from a host and port, followed by
 * ProgramLogin, whose input is kept for later. When the connection drops or times out,
 * AS_ApplyUpdates, AS_GetRecords and EjecutarSQL, plus the four data-request methods for dropped
 * connections only, rebuild the channel through InicializaServer and repeat the call once.
 * InicializaServer logs in again with the stored host, port and login data. The other methods
 * report the failure at once, and Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using Midas;

using ValreviaDiscovery;

namespace KNmProavBD
{
    /// <summary>
    /// The fixed Guid keeps this interface's identity the same for COM clients across builds.
    /// </summary>
    [ComVisible(true)]
    [Guid("BF2B7D3A-DC4A-4698-A341-A62714500627")]
    public interface IKNmProav
    {
        /// <summary>
        /// Must be called before any other member, because it creates the channel every service
        /// call goes through.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// InicializaServer treats a return of 1 as a failed login, and the catch blocks in the
        /// implementation also return 1.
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
    /// ProgId lets late-bound COM clients create the class by name, and AutoDual gives it a class
    /// interface usable through both IDispatch and vtable binding.
    /// </summary>
    [ComVisible(true)]
    [Guid("4C14572B-3BF1-4D4D-A39D-FEA5D8D2383A")]
    [ProgId("KNmProavBD.KNmProav")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class KNmProav : IKNmProav, IAppServer, IDisposable
    {
        /// <summary>
        /// The proxy every call goes through; it stays null until Set_Appserver runs and is
        /// replaced on each reconnect, so a reference taken earlier would point at an aborted
        /// channel.
        /// </summary>
        private ServiceReference.IAppServerService com;

        /// <summary>
        /// The login payload from the last ProgramLogin call, which InicializaServer replays after
        /// reconnecting; it stays null until ProgramLogin is first called.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These receive the outputs of the replayed login, and g_Txterror becomes the COMException
        /// text when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused by InicializaServer to build a
        /// fresh channel.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// User message appended after the exception type name when a dropped connection or timeout
        /// is reported instead of retried.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Does no setup, so a service call made before Set_Appserver hits a null channel inside
        /// the try, and the final catch turns that into a COMException naming
        /// NullReferenceException.
        /// </summary>
        public KNmProav()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the stored host and port, then replays the stored login. Only
        /// a return of 1 counts as failure; any other value lets the caller repeat its request on
        /// the new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                // Because this is thrown from inside a caller's catch block, it leaves that method
                // directly, and the caller's other catch clauses never see it.
                throw new COMException(g_Txterror, null);
            }
        }

        public void Set_Appserver(string valueA, string valueB)
        {
            g_host = valueA;
            g_port = valueB;

            // Each call builds a new channel. The one it replaces is aborted first, so that its
            // connection does not stay open.
            if (com != null)
            {
                ((System.ServiceModel.IClientChannel)com).Abort();
            }
            com = new ServiceWrapper<ServiceReference.IAppServerService>(valueA, valueB).Channel;
        }

        /// <summary>
        /// A null result is returned as DBNull.Value, so COM callers receive a Null variant instead
        /// of an empty reference.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object AS_ApplyUpdatesRet = default;
            try
            {
                AS_ApplyUpdatesRet = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (AS_ApplyUpdatesRet == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return AS_ApplyUpdatesRet;
                }
            }
            catch (System.ServiceModel.FaultException fe)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // above the next one; otherwise a service fault would trigger a reconnect and
                // retry instead of being reported with the server's message.
                throw new COMException(fe.Message, null);

            }
            catch (System.ServiceModel.CommunicationException)
            {
                // If the retried call throws, the clauses below do not catch it, and it reaches
                // the caller as the raw WCF or timeout exception.
                InicializaServer();
                AS_ApplyUpdatesRet = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (AS_ApplyUpdatesRet == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return AS_ApplyUpdatesRet;
                }
            }
            catch (System.TimeoutException)
            {

                InicializaServer();
                AS_ApplyUpdatesRet = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (AS_ApplyUpdatesRet == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return AS_ApplyUpdatesRet;
                }
            }
            catch (Exception ex)
            {
                // Any other exception, such as an InvalidCastException, becomes a COMException
                // whose text is the full type name joined directly to the message with no
                // separator.
                throw new COMException(ex.GetType().FullName + ex.Message, null);

            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service call receives an empty string instead of null.
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is System.DBNull)
            {
                Params = "";
            }

            // Wraps any non-array Params in a one-element array because the contract takes
            // object[]. For example, Params = 5 gives {5}, a DBNull gives {""} through the step
            // above, and an object[] passes through unchanged.
            object[] ParamsArr = (Params is object[]) & !(Params is System.DBNull) ? (Params as object[]) : new[] { Params };

            object AS_GetRecordsRet;
            try
            {
                AS_GetRecordsRet = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsArr, ref OwnerData);
                // After each successful call the caller's Params becomes an empty string, and the
                // values the service returns in ParamsArr are not passed back.
                Params = "";
                return AS_GetRecordsRet;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message, null);

            }
            catch (System.ServiceModel.CommunicationException)
            {

                // The retry reuses the same ParamsArr and OwnerData that went into the failed
                // call.
                InicializaServer();
                AS_GetRecordsRet = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsArr, ref OwnerData);
                Params = "";
                return AS_GetRecordsRet;

            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                AS_GetRecordsRet = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsArr, ref OwnerData);
                Params = "";
                return AS_GetRecordsRet;

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message, null);

            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            // This cast runs before the try. Data that is neither DBNull nor an object[] therefore
            // throws InvalidCastException to the caller instead of a COMException, while DBNull
            // becomes {""}.
            object[] DataArr = !(Data is System.DBNull) ? (object[])Data : new object[] { "" };

            try
            {
                return com.AS_DataRequest(ProviderName, DataArr);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message, null);

            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Only a dropped connection is retried here, and a timeout is reported with the
                // inactivity message; AS_GetProviderNames, AS_GetParams and AS_RowRequest follow
                // the same rule.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, DataArr);

            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message, null);

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message, null);

            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message, null);

            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();

            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message, null);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message, null);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message, null);

            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message, null);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message, null);

            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message, null);

            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message, null);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message, null);

            }

        }

        /// <summary>
        /// Never reconnects: a dropped connection is reported with its own message and a timeout
        /// with the inactivity message, so the command is never sent a second time.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message, null);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.Message, null);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message, null);

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message, null);
            }

        }

        /// <summary> 
        /// Permite validar los datos del usuario que realiza la conexión.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast so InicializaServer can replay this exact payload; it is
                // kept even when the cast or the login then fails.
                g_data_in = p_data_in;
                // A non-array p_data_in throws InvalidCastException here, and the last catch
                // reports it with its message only.
                object[] arrV_data_in = (object[])p_data_in;

                object[] p_data_outXX;

                int retorno = com.ProgramLogin(arrV_data_in, out p_data_outXX, out p_txtError);
                p_data_out = p_data_outXX;
                return retorno;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message, null);

            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                // A dropped connection during login does not throw. It returns 1, a failed login,
                // with the message in p_txtError, so InicializaServer throws it as the COM error.
                p_data_out = 0;
                p_txtError = ce.Message;
                return 1;

            }
            catch (System.TimeoutException te)
            {
                // A timeout is handled like a dropped connection, returning failure code 1 with
                // the timeout's message.
                p_data_out = 0;
                p_txtError = te.Message;
                return 1;

            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message, null);
            }
        }


        /// <summary>
        /// Never retries: a dropped connection and a timeout are both reported as the exception
        /// type name followed by the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            // DBNull becomes {""}. This runs outside the try, so any other non-array input throws
            // InvalidCastException to the caller uncaught.
            object[] arrV_dataIN = pDataIN is System.DBNull ? new object[] { "" } : (object[])pDataIN;
            try
            {
                object[] pDataOUTX;

                int retorno = com.Generic(arrV_dataIN, out pDataOUTX);
                pDataOUT = pDataOUTX;
                return retorno;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message, null);

            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + Message, null);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message, null);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message, null);

            }
        }

        /// <summary>
        /// Neither this method nor the four after it retry, and each failure becomes a COMException
        /// with two spaces between the type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {

                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message, null);

            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message, null);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message, null);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message, null);

            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message, null);

            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message, null);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message, null);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message, null);

            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // Inside the try, so a non-array argument is reported as a COMException naming
                // InvalidCastException, as it also is in GenerarRMT and AsignaEmpresa.
                object[] pArrProgramaArr = (object[])pArrPrograma;

                object[] pDataOUTX;

                com.BuscarPathProgramaArreglo(pArrProgramaArr, pStParams, pStTipUsua, pStCodUsua, out pDataOUTX);
                // pDataOUT is assigned only when the call returns, because every failure path
                // throws.
                pDataOUT = pDataOUTX;

            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message, null);

            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message, null);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message, null);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message, null);

            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pDataINX = (object[])pDataIN;

                return com.GenerarRMT(pDataINX);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message, null);

            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message, null);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message, null);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message, null);

            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pDataINX = (object[])pDataIN;
                com.AsignaEmpresa(pDataINX);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message, null);

            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message, null);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message, null);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message, null);

            }
        }

        /// <summary>
        /// Retries once after reconnecting on both a dropped connection and a timeout, like
        /// AS_ApplyUpdates.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataINX = (object[])pDataIN;
                object[] pDataOUTX;
                int retorno = com.EjecutarSQL(pDataINX, out pDataOUTX, out pStError);
                pDataOUT = pDataOUTX;
                return retorno;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message, null);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // The cast is repeated because the variable from the try block is out of scope
                // here, and pStError gets its value from the retried call.
                object[] pDataINX = (object[])pDataIN;
                object[] pDataOUTX;
                int retorno = com.EjecutarSQL(pDataINX, out pDataOUTX, out pStError);
                pDataOUT = pDataOUTX;
                return retorno;

            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object[] pDataINX = (object[])pDataIN;
                object[] pDataOUTX;
                int retorno = com.EjecutarSQL(pDataINX, out pDataOUTX, out pStError);
                pDataOUT = pDataOUTX;
                return retorno;

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message, null);

            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        // Implement IDisposable.
        public void Dispose()
        {
            // Does nothing when Set_Appserver was never called.
            if (com != null)
            {
                // Close on a faulted channel throws, so a faulted channel is aborted instead.
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }

            }
        }
    }
}
