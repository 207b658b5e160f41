/*
 * Exposes a session-based WCF service to COM clients by implementing IAppServer and IKNmFenvanor
 * as thin forwarders over one channel held in com. Callers first run Set_Appserver to build the
 * channel and then ProgramLogin to open the session. Both store their arguments in fields, so
 * InicializaServer can later rebuild the channel and replay the login. Failures mostly surface as
 * COMException: server faults pass their message through. Communication errors and timeouts either
 * trigger one reconnect-and-retry or become an error built from the exception type and the
 * inactivity text in Message. Dispose closes the channel, or aborts it if it has faulted.
 */
using System;
using KNmFenvanorBD.ServiceReference;
using System.Runtime.InteropServices;
using Midas;
using KactusDiscovery;
using System.ServiceModel;

namespace KNmFenvanorBD
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("D1BE3BBC-FC5F-4A78-9AF4-E879131B692A")]
    [ProgId("KNmFenvanorBD.KNmFenvanor")]
    public class KNmFenvanor : IAppServer, IKNmFenvanor, IDisposable
    {

        /// <summary>
        /// The single service channel that every forwarding call goes through. Set_Appserver
        /// replaces it, including during a reconnect, and Dispose closes or aborts it.
        /// </summary>
        private IKNmFenvanorWCF com;
        /// <summary>
        /// Appended after the exception's type name in the errors for timeouts and, in some
        /// methods, communication failures. It tells the user that the inactivity time was exceeded
        /// and to log in again.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// The login input last passed to ProgramLogin, kept so that InicializaServer can replay
        /// the same login on a fresh channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receive the replayed login's output and error text. Only g_Txterror is read, to build
        /// the COMException when the replay reports failure.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver call, reused when the channel is rebuilt.
        /// </summary>
        string g_servidor;
        string g_puerto;

        /// <summary>
        /// COM activation needs a public parameterless constructor. No channel exists until
        /// Set_Appserver runs, so forwarding members called before it end in a COMException for a
        /// null reference.
        /// </summary>
        public KNmFenvanor()
        {

        }

        #region funciones

        /// <summary>
        /// Gives the retry paths a new session by rebuilding the channel from the saved server and
        /// port and replaying the saved login. It depends on Set_Appserver and ProgramLogin having
        /// run before. A replay that returns 1 throws with the server's error text. Any other
        /// result, including the 0 that ProgramLogin returns when the new channel cannot
        /// communicate, lets the caller go on to its retry.
        /// </summary>
        private void InicializaServer()
        {

            Set_Appserver(g_servidor, g_puerto);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);



        }

        /// <summary>
        /// Saves the endpoint before creating the channel, so InicializaServer can call this method
        /// again with the same values.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_servidor = pStServidor;
            g_puerto = pStPuerto;

            com = new ServiceWrapper<IKNmFenvanorWCF>(pStServidor, pStPuerto).Channel;
        }

        private void OnChannelFaulted(Object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Releases the channel. The cast to IClientChannel means com must be a WCF client channel.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Calling Close on a faulted channel throws, so a faulted channel is aborted and
                // the method returns early. Otherwise Close ends the session normally.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                    return;
                }
                ((IClientChannel)com).Close();
            }
        }

        #endregion

        #region AppServerImplement

        /// <summary>
        /// Forwards the update request and, on a communication error or timeout, reconnects and
        /// retries once. FaultException derives from CommunicationException, so its catch must stay
        /// first; otherwise server faults would trigger a reconnect instead of reaching the caller.
        /// An exception thrown by the retry itself is outside any try and reaches the caller
        /// unwrapped.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;

            try
            {
                result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop hands to the caller as a
                // Null variant instead of an empty one.
                if (result == null) return DBNull.Value;
                return result;
            }
            catch (FaultException exFault)
            {
                throw new COMException(exFault.Message);

            }
            catch (CommunicationException)
            {
                InicializaServer();
                result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) return DBNull.Value;
                return result;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) return DBNull.Value;
                return result;
            }
            catch (Exception ex)
            {
                // Any other exception is reported as its full type name joined directly to its
                // message, with no separator between them.
                throw new COMException(ex.GetType().FullName + ex.Message);

            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // COM callers may pass null text or a DBNull Params. Both become empty strings before
            // the call.
            if (CommandText == null) CommandText = "";
            if (Params is System.DBNull) Params = "";

            // The service expects an object[] of parameters. An array is passed as it is, and
            // anything else is wrapped. Example: a DBNull Params becomes "" above and then the
            // one-element array {""}.
            object[] oParams = (Params is object[]) && !(Params is System.DBNull) ?
                (object[])Params :
                new object[1] { Params };

            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref  oParams, ref OwnerData);
                // Params is set to an empty string after a successful call, so the caller never
                // receives oParams back through its ref argument.
                Params = "";
                return result;
            }
            catch (FaultException exFault)
            {

                throw new COMException(exFault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref  oParams, ref OwnerData);
                Params = "";
                return result;

            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref  oParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);

            }


        }

        /// <summary>
        /// Unlike AS_ApplyUpdates and AS_GetRecords, this method does not retry on a timeout. Only
        /// a communication error triggers one reconnect and retry.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] InputParams;

            // A non-DBNull Data must already be an object[]. The cast sits outside the try, so any
            // other type escapes as an InvalidCastException rather than a COMException. DBNull
            // becomes the one-element array {""}.
            if (!(Data is System.DBNull)) InputParams = (object[])Data;
            else
            {
                InputParams = new object[1];
                InputParams[0] = "";
            }


            try
            {
                return com.AS_DataRequest(ProviderName, InputParams);
            }
            catch (FaultException exFault)
            {

                throw new COMException(exFault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, InputParams);

            }
            catch (System.TimeoutException exTimeOut)
            {

                // Reports the timeout as the exception's full type name followed directly by the
                // inactivity text.
                throw new COMException(exTimeOut.GetType().FullName + Message);
            }
            catch (Exception ex)
            {


                throw new COMException(ex.GetType().FullName + ex.Message);

            }
        }

        /// <summary>
        /// Uses the same rule as AS_DataRequest: one reconnect-and-retry on a communication error,
        /// and none on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException exFault)
            {

                throw new COMException(exFault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException exTimeOut)
            {
                throw new COMException(exTimeOut.GetType().FullName + Message);
            }
            catch (Exception ex)
            {


                throw new COMException(ex.GetType().FullName + ex.Message);

            }
        }

        /// <summary>
        /// Uses the same retry rule as AS_GetProviderNames, passing OwnerData through by reference
        /// to the service.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref  OwnerData);
            }
            catch (FaultException exFault)
            {

                throw new COMException(exFault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref  OwnerData);

            }
            catch (System.TimeoutException exTimeOut)
            {
                throw new COMException(exTimeOut.GetType().FullName + Message);
            }
            catch (Exception ex)
            {

                throw new COMException(ex.GetType().FullName + ex.Message);

            }
        }

        /// <summary>
        /// Uses the same retry rule as AS_GetProviderNames. Row and RequestType are forwarded
        /// without any conversion.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException exFault)
            {

                throw new COMException(exFault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (System.TimeoutException exTimeOut)
            {
                throw new COMException(exTimeOut.GetType().FullName + Message);
            }
            catch (Exception ex)
            {

                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The only IAppServer member with no reconnect. Every failure, a communication error
        /// included, is rethrown as a COMException, so this method never sends the command a second
        /// time.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref  Params, ref OwnerData);
            }
            catch (FaultException exFault)
            {

                throw new COMException(exFault.Message);
            }
            catch (CommunicationException exCom)
            {
                throw new COMException(exCom.Message);
            }
            catch (System.TimeoutException exTimeOut)
            {
                throw new COMException(exTimeOut.GetType().FullName + Message);
            }
            catch (Exception ex)
            {

                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }


        #endregion

        #region Metodos de Interface
        /// <summary>
        /// Opens the server session. g_data_in is saved first, even if the cast or the call then
        /// fails, so InicializaServer always replays the latest input. Communication errors and
        /// timeouts do not throw. They return 0, with p_data_out set to 0 and p_txtError holding
        /// the exception message. A result of 1 is the value InicializaServer treats as a failed
        /// login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] pDataOUT;
                // p_data_in must be an object[]. Any other type fails the cast, and the general
                // catch below turns it into a COMException carrying only the message.
                int result = com.ProgramLogin((object[])p_data_in, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return result;

            }
            catch (FaultException exFault)
            {

                throw new COMException(exFault.Message);
            }
            catch (CommunicationException exCom)
            {
                p_data_out = 0;
                p_txtError = exCom.Message;
                return 0;
            }
            catch (System.TimeoutException exTimeOut)
            {
                p_data_out = 0;
                p_txtError = exTimeOut.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);

            }
        }

        /// <summary>
        /// Forwards a general request. A DBNull input becomes the array {""}; any other input is
        /// cast to object[] before the try, so a wrong type escapes as an InvalidCastException. No
        /// failure is retried: communication errors and timeouts both become a COMException with
        /// the type name and the inactivity text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {


            object[] pNewData;
            if (pDataIN is System.DBNull)
            {
                pNewData = new object[1];
                pNewData[0] = "";
            }
            else
                pNewData = (object[])pDataIN;


            try
            {
                object[] pData;
                int result = com.Generic(pNewData, out pData);
                pDataOUT = pData;
                return result;
            }
            catch (FaultException exFault)
            {

                throw new COMException(exFault.Message);
            }
            catch (CommunicationException exCom)
            {
                throw new COMException(exCom.GetType().FullName + Message);
            }
            catch (System.TimeoutException exTimeOut)
            {
                throw new COMException(exTimeOut.GetType().FullName + Message);
            }
            catch (Exception ex)
            {

                throw new COMException(ex.GetType().FullName + ex.Message);

            }

        }

        /// <summary>
        /// This method and the service calls that follow it share one rule: no retry.
        /// Communication, timeout and other errors become a COMException holding the exception's
        /// full type name, two spaces, and either the inactivity text or the exception's own
        /// message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException exFault)
            {

                throw new COMException(exFault.Message);
            }
            catch (CommunicationException exCom)
            {
                throw new COMException(exCom.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exTimeOut)
            {
                throw new COMException(exTimeOut.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {

                throw new COMException(ex.GetType().FullName + "  " + ex.Message);

            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);

            }
            catch (FaultException exFault)
            {

                throw new COMException(exFault.Message);
            }
            catch (CommunicationException exCom)
            {
                throw new COMException(exCom.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exTimeOut)
            {
                throw new COMException(exTimeOut.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {

                throw new COMException(ex.GetType().FullName + "  " + ex.Message);

            }
        }

        /// <summary>
        /// pArrPrograma must be an object[]. The cast is inside the try, so a wrong type becomes a
        /// COMException through the general catch.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pData;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pData);
                pDataOUT = pData;

            }
            catch (FaultException exFault)
            {

                throw new COMException(exFault.Message);
            }
            catch (CommunicationException exCom)
            {
                throw new COMException(exCom.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exTimeOut)
            {
                throw new COMException(exTimeOut.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {

                throw new COMException(ex.GetType().FullName + "  " + ex.Message);

            }
        }

        /// <summary>
        /// pDataIN must be an object[]. As in the neighbouring methods, a failed cast is reported
        /// as a COMException with its type name.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);

            }
            catch (FaultException exFault)
            {

                throw new COMException(exFault.Message);
            }
            catch (CommunicationException exCom)
            {
                throw new COMException(exCom.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exTimeOut)
            {
                throw new COMException(exTimeOut.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {

                throw new COMException(ex.GetType().FullName + "  " + ex.Message);

            }
        }

        /// <summary>
        /// Returns nothing, so the only sign of failure the caller gets is the COMException thrown
        /// from one of the catches.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);

            }
            catch (FaultException exFault)
            {

                throw new COMException(exFault.Message);
            }
            catch (CommunicationException exCom)
            {
                throw new COMException(exCom.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exTimeOut)
            {
                throw new COMException(exTimeOut.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {

                throw new COMException(ex.GetType().FullName + "  " + ex.Message);

            }
        }

        /// <summary>
        /// Like AS_ApplyUpdates, this method reconnects and retries once on a communication error
        /// or a timeout. An exception thrown by the retry escapes without conversion to
        /// COMException.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataSalida;
                int result = com.EjecutarSQL((object[])pDataIN, out pDataSalida, out pStError);
                pDataOUT = pDataSalida;
                return result;

            }

            catch (FaultException exFault)
            {

                throw new COMException(exFault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] pDataSalida;
                int result = com.EjecutarSQL((object[])pDataIN, out pDataSalida, out pStError);
                pDataOUT = pDataSalida;
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] pDataSalida;
                int result = com.EjecutarSQL((object[])pDataIN, out pDataSalida, out pStError);
                pDataOUT = pDataSalida;
                return result;
            }
            catch (Exception ex)
            {

                throw new COMException(ex.GetType().FullName + "  " + ex.Message);

            }
        }


        #endregion
    }

}
