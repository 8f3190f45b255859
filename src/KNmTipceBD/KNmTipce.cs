/*
 * Exposes a remote service to COM clients. Each public method casts or pads its COM variants into
 * the object arrays the service contract expects, calls the shared channel in com, and turns
 * failures into a COMException. Set_Appserver must run before any call, and ProgramLogin before
 * any reconnect, because they record the host, port and login input that InicializaServer replays.
 * On a CommunicationException, the AS_ data-provider methods other than AS_Execute rebuild the
 * channel, log in again and retry once, while the remaining methods only report the error.
 * FaultException is caught first throughout, because it derives from CommunicationException and
 * would otherwise trigger a reconnect.
 */
using KactusComBridge.ServiceReference;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmTipceBD
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmTipceBD.KNmTipce")]
    [Guid("79161263-AAA3-4A3E-AEF4-682D77494DD4")]
    [ComVisible(true)]
    public class KNmTipce : IKNmTipce, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// The single service channel that every method shares. It stays null until Set_Appserver
        /// runs, so a call made before then raises a NullReferenceException, which the general
        /// handler reports as a COMException.
        /// </summary>
        IAppServerService com;
        /// <summary>
        /// Session-expired text shown to the COM caller in place of the underlying message after a
        /// timeout, and after communication failures in Generic and the methods declared after it.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";


        /// <summary>
        /// Leaves com null, so a COM client has to call Set_Appserver and then ProgramLogin before
        /// anything else.
        /// </summary>
        public KNmTipce()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the host and port last given to Set_Appserver and logs in
        /// again with the input last given to ProgramLogin. A nonzero login result becomes a
        /// COMException that carries the server's error text. It is called only from the catch
        /// blocks of the retrying AS_ methods.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // The login also overwrites g_data_out and g_Txterror. If the login throws instead,
            // for example on a timeout, that COMException passes straight out of the calling
            // method's catch block.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Login input recorded by ProgramLogin before its service call, so it is replayed even if
        /// that first login failed.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Endpoint recorded by Set_Appserver so that reconnects can reach the same server.
        /// </summary>
        string g_host;
        string g_port;

        /// <summary>
        /// Replaces com with a new channel each time it is called. The old channel is aborted
        /// first.
        /// </summary>
        public void Set_Appserver([MarshalAs(UnmanagedType.BStr)] string host, [MarshalAs(UnmanagedType.BStr)] string port)
        {
            g_host = host;
            g_port = port;
            (com as IClientChannel)?.Abort();

            // The contract requires sessions, so a new channel is a new session, which is why
            // InicializaServer follows this call with ProgramLogin.
            com = new KactusDiscovery.ServiceWrapper<IAppServerService>(host, port).Channel;
        }

        public object AS_ApplyUpdates([MarshalAs(UnmanagedType.BStr)] string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object loResul; 
            try
            {
                // A null result is replaced by DBNull.Value so that the COM caller receives a
                // database-null variant rather than an empty one.
                loResul = (com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData));
                if (loResul == null)
                {
                    loResul = DBNull.Value;
                }
            }
            catch (FaultException error)
            {
                // This handler sits before the CommunicationException handler because
                // FaultException derives from it, and the server's fault message is passed through
                // unchanged.
                throw new COMException(error.Message);
            }
            catch (CommunicationException comEx)
            {
                // Reconnects and retries once. The retry sits outside any try, so a second failure
                // leaves the method as the raw exception rather than as a COMException.
                InicializaServer();
                loResul = (com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData));
                if (loResul == null)
                {
                    loResul = DBNull.Value;
                }

            }
            catch (System.TimeoutException sEx)
            {

                // The timeout's own message is dropped, and only its type name and the session
                // text reach the caller.
                throw new COMException(sEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                // Any other exception keeps its type name and message, joined without a separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
            return loResul;
        }

        public object AS_GetRecords([MarshalAs(UnmanagedType.BStr)] string ProviderName, int Count, out int RecsOut, int Options, [MarshalAs(UnmanagedType.BStr)] string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }
           

            // DBNull Params become an empty string, which the next step wraps, so the service
            // receives a one-element array holding "".
            if (Params is DBNull)
            {
                Params = "";
            }

          
            object[] AdjustedParams; 
            // An object array is passed as it is, and any other value is wrapped, so Params = 5 is
            // sent as { 5 }.
            if (Params is Object[])
                AdjustedParams = ((Object[])Params);
            else
            {
                AdjustedParams = new object[1];
                AdjustedParams[0] = Params;
            }

            object loResul; 
            try
            {
                loResul = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref AdjustedParams, ref OwnerData);
                // After a successful call the caller's Params always comes back as an empty
                // string, and anything the service writes back into AdjustedParams is not
                // returned.
                Params  = "";
            }
            catch (FaultException error)
            {
               throw new COMException(error.Message);  
                
            }
            catch (CommunicationException comEx)
            {
                // Same reconnect and single retry as AS_ApplyUpdates, reusing the CommandText and
                // parameters already adjusted above.
                InicializaServer();
                loResul = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref AdjustedParams, ref OwnerData);
                Params  = "";
            }
            catch (System.TimeoutException sEx)
            {

                // Unlike AS_ApplyUpdates, this joins the type name and session text without
                // spaces.
                throw new COMException(sEx.GetType().FullName + Message );
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
            return loResul;
        }

        public object AS_DataRequest([MarshalAs(UnmanagedType.BStr)] string ProviderName, object Data)
        {
            // Declared outside the try so that the reconnect retry can resend the same array.
            object[] AdjustedParams = null; 
            try
            {
                // DBNull is sent as { "" }. Any other value that is not an object array fails the
                // cast and is reported by the general handler as an InvalidCastException.
                if (!(Data is DBNull))
                    AdjustedParams = (object[])Data;
                else
                {
                    AdjustedParams = new object[1];
                    AdjustedParams[0] = "";
                }
                return com.AS_DataRequest(ProviderName, AdjustedParams);
            }
            catch (FaultException error)
            {
                
                throw new COMException(error.Message); 

            }
            catch (CommunicationException comEx)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, AdjustedParams);
                
            }
            catch (System.TimeoutException sEx)
            {

                throw new COMException(sEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
              
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                // Takes no arguments, so it needs no adjustment and only follows the shared fault,
                // reconnect and timeout pattern.
                return com.AS_GetProviderNames();
            }
            catch (FaultException error)
            {
                
                throw new COMException(error.Message);

            }
            catch (CommunicationException comEx)
            {
                InicializaServer();
                return com.AS_GetProviderNames();

            }
            catch (System.TimeoutException sEx)
            {

                throw new COMException(sEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
               
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams([MarshalAs(UnmanagedType.BStr)] string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by ref, so whatever the service writes back reaches the COM
                // caller, on the retry as well.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException error)
            {
                
                throw new COMException(error.Message);

            }
            catch (CommunicationException comEx)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (System.TimeoutException sEx)
            {

                throw new COMException(sEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest([MarshalAs(UnmanagedType.BStr)] string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row is forwarded as received, without the DBNull or array adjustment made by
                // AS_GetRecords and AS_DataRequest.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException error)
            {

                throw new COMException(error.Message);

            }
            catch (CommunicationException comEx)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (System.TimeoutException sEx)
            {

                throw new COMException(sEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute([MarshalAs(UnmanagedType.BStr)] string ProviderName, [MarshalAs(UnmanagedType.BStr)] string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // Params and OwnerData go by ref straight to the service, with no DBNull or array
                // adjustment.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException error)
            {
                
                throw new COMException(error.Message);

            }
            catch (CommunicationException comEx)
            {
               
                 // No reconnect here: communication failures are reported with their own message.
                 throw new COMException(comEx.Message);

            }
            catch (System.TimeoutException sEx)
            {

                throw new COMException(sEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            
            try
            {
                g_data_in = p_data_in;
                // An input that is not an object array fails this cast and reaches the general
                // handler, which passes on only ex.Message.
                var apData_in = (object[])(p_data_in); 
                 object[] putout; 

                // The service's return code is handed back unchanged. InicializaServer treats any
                // nonzero value as a failed login and uses p_txtError as the message.
                var value = com.ProgramLogin(apData_in, out putout, out p_txtError);

                p_data_out = putout;
                return value;


            }
            catch (FaultException error)
            {
               
                throw new COMException(error.Message);

            }
            catch (CommunicationException comEx)
            {
                // No reconnect is attempted from the login, which InicializaServer itself calls,
                // and communication failures are reported with their own message.
                if ((com as IClientChannel).State != CommunicationState.Opened)
                 {
                    throw new COMException(comEx.Message);
                }
               
                throw new COMException(comEx.Message );
               
            }
            catch (System.TimeoutException sEx)
            {
                // A timeout throws the session-expired text, so InicializaServer does not take it
                // for a successful login.
                p_data_out = 0;
                p_txtError = sEx.Message;

                throw new COMException(sEx.GetType().FullName + Message);
            }
            
            catch (Exception ex)
            {
                // Unlike the other methods, this general handler leaves out the exception type
                // name.
                throw new COMException(ex.Message); 
            }

        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            try
            {
                object[] AdjustedParams; 
                // DBNull is sent as { "" }, an array is sent as it is, and anything else fails the
                // cast inside the try.
                if (pDataIN is DBNull)
                {
                    AdjustedParams = new object[1];
                    AdjustedParams[0] = "";
                }
                else
                    AdjustedParams = (object[])(pDataIN);


                object[] putout; 
                
                // The out object[] from the service is handed to the COM caller as a plain object.
                var value = com.Generic(AdjustedParams,out putout);
                pDataOUT = putout;
                return value;
               

            }
            catch (FaultException error)
            {               
                throw new COMException(error.Message);
            }
            catch (CommunicationException comEx)
            {
               // Communication failures here report the session-expired text rather than
               // reconnecting.
               throw new COMException(comEx.GetType().FullName + Message);
            }
            catch (System.TimeoutException sEx)
            {
                throw new COMException(sEx.GetType().FullName + Message);
            }


            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }


        }

       

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Returns the service's DateTime directly. From here on, failures are reported
                // with two spaces between the type name and the message.
                return com.BuscarFechaServidor();
            }
            catch (FaultException error)
            {

                throw new COMException(error.Message);

            }
            catch (CommunicationException comEx)
            {

                throw new COMException(comEx.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException sEx)
            {

                throw new COMException(sEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        /// <summary>
        /// A channel in the Faulted state cannot be closed gracefully, and Close would throw, so it
        /// is aborted instead. Earlier channels were aborted by Set_Appserver.
        /// </summary>
        public void Dispose()
        {
            // Skipped when Set_Appserver never ran and com is still null.
            if (com != null)
            {
                if ((com as IClientChannel).State == CommunicationState.Faulted)
                {
                    (com as IClientChannel).Abort();
                }
                else
                {
                    (com as IClientChannel).Close();
                }
            }

        }



        public void ActualizarSalidas(string pStCodProg )
        {
            try
            {
                // The program code is passed through without adjustment, and no reconnect is
                // attempted on failure.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException error)
            {

                throw new COMException(error.Message);

            }
            catch (CommunicationException comEx)
            {

                throw new COMException(comEx.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException sEx)
            {

                throw new COMException(sEx.GetType().FullName + "  " + Message);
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
                // Only pArrPrograma needs the object-array cast, and the three strings are passed
                // unchanged.
                var Programas = (object[])(pArrPrograma);
                object[] putout;
                com.BuscarPathProgramaArreglo(Programas, pStParams, pStTipUsua, pStCodUsua, out putout);
                pDataOUT = putout;

            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException comEx)
            {

                throw new COMException(comEx.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException sEx)
            {

                throw new COMException(sEx.GetType().FullName + "  " + Message);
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
                // Unlike Generic, this does not pad DBNull input, so DBNull fails this cast and
                // surfaces as an InvalidCastException COMException.
                var AdjustedParams = (object[])(pDataIN);

                return com.GenerarRMT(AdjustedParams);
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException comEx)
            {

                throw new COMException(comEx.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException sEx)
            {

                throw new COMException(sEx.GetType().FullName + "  " + Message);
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
                // As in GenerarRMT, DBNull or any other value that is not an array fails this
                // cast.
                var apData_in = (object[])(pDataIN);

                com.AsignaEmpresa(apData_in);
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException comEx)
            {

                throw new COMException(comEx.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException sEx)
            {

                throw new COMException(sEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }


        }
        public int  EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                var apDataIN = (object[])(pDataIN);

                object[] putout;
                // The service fills pStError and returns a status code, and both go back to the
                // caller unchanged, the same as in ProgramLogin.
                var value = com.EjecutarSQL(apDataIN, out putout, out pStError);
                pDataOUT = putout;
                return value;


            }
            catch (FaultException error)
            {

                throw new COMException(error.Message);

            }
            catch (CommunicationException comEx)
            {

                throw new COMException(comEx.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException sEx)
            {

                throw new COMException(sEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


    }
}
