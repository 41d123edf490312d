/*
 * Exposes a session-based WCF service to COM clients. Each Midas-style AS_ method and each own
 * method turns COM variants into the typed arrays that IKNmMotcoWCF expects, calls the current
 * channel in com, and turns failures into COMException. Set_Appserver must run first to build the
 * channel. ProgramLogin stores its input so that InicializaServer can rebuild the channel and sign
 * in again with the same data. After a CommunicationException, some methods use that reconnect to
 * resend the call once, and which ones also do so after a timeout differs per method. Dispose ends
 * the last channel.
 */
using System;
using KNmMotcoBD.ServiceReference;
using System.ServiceModel;
using System.Runtime.InteropServices;

namespace KNmMotcoBD
{
    /// <summary>
    /// AutoDual exposes the public members of the class as a dual COM interface, including the
    /// Midas.IAppServer members. This lets both late-bound and early-bound COM clients call them.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("2D330C60-2647-4B4E-BCF0-3C5CB55AB642"), ProgId("KNmMotcoBD.KNmMotco")]
    public class KNmMotco : IKNmMotco, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Replaced on every Set_Appserver and every reconnect. The old channel is aborted at that
        /// point, and only the current one is closed in Dispose.
        /// </summary>
        private IKNmMotcoWCF com;
        /// <summary>
        /// Added directly after the exception type name in timeout and transport errors. In the AS_
        /// methods there is no separator, so the result is "System.TimeoutException" followed by
        /// this text. The own methods put two spaces between the two.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// The last sign-in input. ProgramLogin sets it, and InicializaServer replays it on a new
        /// channel. It stays null until ProgramLogin has run.
        /// </summary>
        private Object g_data_in=null;
        /// <summary>
        /// Receives the output and error text of the replayed sign-in. Only g_Txterror is read, and
        /// only to build the COMException when the replay fails.
        /// </summary>
        private Object g_data_out = null;
        private String g_Txterror = null;
        /// <summary>
        /// The endpoint last passed to Set_Appserver, which InicializaServer reuses when it
        /// rebuilds the channel.
        /// </summary>
        private string g_host=null;
        private string g_port =null;

        #region Funciones Midas
        public Object AS_ApplyUpdates(string ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData)
        {
            object oReturn;
            // Catch order matters here and in every method below. FaultException derives from
            // CommunicationException, so if it were listed later, the server's own errors would be
            // handled as transport failures.
            try
            {
                // A null result reaches the COM caller as DBNull.Value, and the resend path below
                // does the same.
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and signs in again, then resends the delta once. An exception thrown
                // by the resend propagates as thrown, because the sibling catch clauses do not
                // cover code inside a catch block.
                InicializaServer();
                oReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (oReturn == null)
                {
                    oReturn = DBNull.Value;
                }
                return oReturn;
            }
            catch (TimeoutException ex)
            {
                // The server may already have applied the delta, so it is not sent again on the
                // new channel.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // Any other error keeps its type name as a prefix. This includes the
                // NullReferenceException raised when Set_Appserver has not yet created com.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref Object Params, ref Object OwnerData)
        {
            // The contract needs a string and an object array, so a null CommandText becomes ""
            // and Params is normalized below.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A DBNull Params becomes "" and is then wrapped below, so the server receives the
            // one-element array {""}.
            if ((Params is DBNull))
            {
                Params = "";
            }
            Object[] objParams;
            // An array is passed unchanged, and any other single value is wrapped; for example,
            // the integer 5 is sent as {5}.
            if ((Params is object[]) && !(Params is DBNull))
            {
                objParams = (object[])Params;
            }
            else
            {
                objParams = new Object[1];
                objParams[0] = Params;
            }
            object oReturn;
            try
            {
                oReturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
                // On every successful path the caller's Params is reset to "", and whatever the
                // server wrote back into objParams is not returned.
                Params = "";
                return oReturn;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                oReturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
                Params = "";
                return oReturn;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here also reconnects and resends the request
                // once with the same arguments.
                InicializaServer();
                oReturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
                Params = "";
                return oReturn;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_DataRequest(string ProviderName, Object Data)
        {
            var objBuscar = new Object[1];
            // DBNull becomes {""}. Any other value must already be an object array, because this
            // cast runs before the try block.
            if ((Data is DBNull))
            {
                objBuscar[0] = "";
            }
            else
            {
                objBuscar = (object[])Data;
            }
            try
            {
                return com.AS_DataRequest(ProviderName, objBuscar);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // A transport failure reconnects and resends once. A timeout is reported without a
                // resend, and the channel is left as it is.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, objBuscar);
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
        /// Follows the same pattern as AS_DataRequest: one resend after a reconnect on a transport
        /// failure, and none on a timeout.
        /// </summary>
        public Object AS_GetProviderNames()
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
        /// Follows the same reconnect and resend rules as AS_GetProviderNames, and OwnerData is
        /// passed by reference both times.
        /// </summary>
        public Object AS_GetParams(string ProviderName, ref Object OwnerData)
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
        /// Follows the same reconnect and resend rules as AS_GetProviderNames.
        /// </summary>
        public Object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref Object OwnerData)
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
        /// The only AS_ method with no reconnect. A transport failure is reported with the
        /// exception's own message, and the command is not resent.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData)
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
        #endregion
        #region Metodos Propios
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so InicializaServer replays this input even if this
                // sign-in fails.
                g_data_in = p_data_in;
                // The input must be an object array. Anything else raises InvalidCastException,
                // which the last catch rethrows as a COMException carrying only its message.
                object[] programLogin = (object[])p_data_in;
                object[] __p_data_out;
                // The server's result is returned unchanged, and InicializaServer treats the value
                // 1 as a failed sign-in.
                int pRetorno = com.ProgramLogin(programLogin, out __p_data_out, out p_txtError);
                p_data_out = __p_data_out;
                return pRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Transport failures during sign-in are returned as 1 (failure) plus text rather
                // than thrown. This keeps InicializaServer from recursing into another reconnect.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                // A timeout takes the same return-1 path, with p_data_out set to 0 and the
                // exception text in p_txtError.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] objDataIN;
            // Like AS_DataRequest, DBNull becomes {""}, and any other value must be an object
            // array.
            if ((pDataIN is DBNull))
            {
                objDataIN = new object[1];
                objDataIN[0] = "";
            }
            else
            {
                objDataIN = (object[])pDataIN;
            }
            try
            {
                Object[] _pDataOUT;
                int Retorno=com.Generic(objDataIN, out _pDataOUT);
                pDataOUT = _pDataOUT;
                return Retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No reconnect here. A transport failure is reported with the inactivity message,
                // the same text as a timeout.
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
        /// From here through AsignaEmpresa no method reconnects, and every failure becomes a
        /// COMException. The type name and the text are separated by two spaces, as in
        /// "System.TimeoutException  " followed by Message.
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
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try block, so a non-array argument becomes a COMException
                // whose text starts with "System.InvalidCastException  ".
                object[] _pArrPrograma = (object[])pArrPrograma;
                object[] _pDataOUT;
                com.BuscarPathProgramaArreglo(_pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out _pDataOUT);
                pDataOUT = _pDataOUT;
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
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // As in BuscarPathProgramaArreglo, a non-array input is reported as a COMException
                // rather than a bare cast error.
                object[] _pDataIN = (object[])pDataIN;
                return com.GenerarRMT(_pDataIN);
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
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] _pDataIN = (object[])pDataIN;
                // Nothing is returned, so success is known only by the absence of a COMException.
                com.AsignaEmpresa(_pDataIN);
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
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] _pDataIN, _pDataOUT;
            Int32 pRetorno;
            try
            {
                // The input must be an object array, and the cast failing here falls through to
                // the last catch.
                _pDataIN = (object[])pDataIN;
                pRetorno=com.EjecutarSQL(_pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return pRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // A transport failure reconnects, signs in again and resends the statement once.
                // The input is cast again because C# does not treat a variable assigned inside the
                // try block as definitely assigned in the catch.
                InicializaServer();
                _pDataIN = (object[])pDataIN;
                pRetorno = com.EjecutarSQL(_pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return pRetorno;
            }
            catch (TimeoutException ex)
            {
                // The server may already have run the statement, so it is not sent again on the
                // new channel.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion
        /// <summary>
        /// COM creates the object through this parameterless constructor, and no channel exists
        /// until Set_Appserver is called.
        /// </summary>
        public KNmMotco()
        {
        
        }
        /// <summary>
        /// Rebuilds the channel from the stored host and port, then replays the stored sign-in on
        /// it. The contract uses SessionMode.Required, so the new channel opens a new session and
        /// the sign-in is repeated there.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // ProgramLogin returns 1 for transport failures and timeouts instead of throwing, so a
            // failed reconnect reaches the caller as a COMException carrying that error text.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
            
        }
        public void Set_Appserver(string host, string port)
        {
            // Stored before the channel is built, so InicializaServer can later rebuild the same
            // endpoint.
            g_host = host;
            g_port = port;
            // A new channel is created with every call, and the previous one is aborted.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new KactusDiscovery.ServiceWrapper<IKNmMotcoWCF>(host, port).Channel;
        }

        #region IDisposable implementation          
        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted WCF channel throws CommunicationObjectFaultedException, so a
                // faulted channel is aborted instead.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }
        #endregion
    }
}
