using KactusDiscovery;
using KNmRpcohBD.ServiceReference;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;

namespace KNmRpcohBD
{   
    //***************************************************
    // Configura el assemblie para COM.
    //***************************************************    
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ProgId("KNmRpcohBD.KNmRpcoh")]
    [System.Runtime.InteropServices.Guid("AC7FE01F-6A08-4EF7-97F3-DAFA77363246")]
    public class KNmRpcoh : IAppServerFacade, IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the application server. It is null until Set_Appserver runs, so every remote
        /// call before that fails with the generic COMException path.
        /// </summary>
        private KNmRpcohBD.ServiceReference.IKNmRpcohWCF com;
        /// <summary>
        /// Text reported to the client when a call that does not retry hits a lost connection or a
        /// timeout. It is shown in place of the transport error's own message.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Last login payload passed to ProgramLogin. It is kept so InicializaServer can log in
        /// again with the same data after a reconnect.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        /// <summary>
        /// Error text from the most recent automatic relogin. It is overwritten by each relogin.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Endpoint arguments from the last Set_Appserver call. They are replayed on reconnect to
        /// build a fresh channel to the same server.
        /// </summary>
        private string g_host;
        private string g_port;
              
        public KNmRpcoh() { }

        /// <summary>
        /// Rebuilds the channel and logs in again with the stored arguments. It is the recovery
        /// step before each retry. It assumes Set_Appserver and ProgramLogin have both already run
        /// once, because it replays their saved inputs.
        /// </summary>
        private void InicializaServer()
        {
            // A new channel is needed because a channel that threw a CommunicationException is
            // unusable. Since the contract requires a session, the login must then be repeated on
            // the new channel.
            Set_Appserver(g_host, g_port);
            // A result of 1 counts as failure. A transport error during relogin also makes
            // ProgramLogin return 1, so its message reaches the client as a COMException.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        #region IAppServer Members

        //Invocación de la operación ASApplyUpdates de WCF
        //Params
        //ProviderName = Dataset Emisor
        //Delta = Lista de registros nuevos y viejos
        //MaxErrors = Número máximo de errores que puede reportar el DataSnap
        //ErrorCount = N mero total de errores devueltos
        //OwnerData = Datos de  Usuarios Incluidos en la versión INI y las conexiones de la Aplicación
        public object AS_ApplyUpdates(String ProviderName, object Delta, Int32 MaxErrors, out Int32 ErrorCount, ref object OwnerData)
        {
            // Pattern used by the retrying methods. FaultException is caught first because it
            // derives from CommunicationException and means the server answered, so retrying would
            // not help. Any other CommunicationException or a TimeoutException leads to one
            // reconnect and a single retry with the same arguments.
            try
            {
                var ResultadoAS_ApplyUpdates = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ResultadoAS_ApplyUpdates == null)
                {
                    // A null result is turned into DBNull so the COM client receives an empty
                    // variant instead of a null reference.
                    return System.DBNull.Value;
                }
                else
                {
                    return ResultadoAS_ApplyUpdates;
                }
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The retry sits outside the try, so a second failure propagates as the raw .NET
                // exception rather than a COMException. The update batch may be resent if the
                // first attempt reached the server before the connection dropped.
                InicializaServer();
                var ResultadoAS_ApplyUpdates = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ResultadoAS_ApplyUpdates == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return ResultadoAS_ApplyUpdates;
                }
            }  
            catch (System.TimeoutException)
            {
                InicializaServer();
                var ResultadoAS_ApplyUpdates = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ResultadoAS_ApplyUpdates == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return ResultadoAS_ApplyUpdates;
                }
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        //Invocación de la operación ASGetRecords de WCF
        //Retorna el Data Set Solicitado
        //Params
        //ProviderName = Dataset Emisor
        //Count = Número máximo de registros que interviene en el Get
        //RecsOut = Número máximo de registros que devuelve el Data Set al DataSnap
        //Options = Opciones adicionales de cada cliente
        //CommandText = Parametros adicionales en forma de cadena
        //Params = Parametros adicionales devueltos por CommandText
        //OwnerData = Datos de  Usuarios Incluidos en la versión INI y las conexiones de la Aplicación
        public object AS_GetRecords(String ProviderName, Int32 Count, out Int32 RecsOut, Int32 Options, String CommandText, ref object Params, ref object OwnerData)
        {
            // The proxy is handed an empty string instead of null for CommandText.
            if (CommandText == null)
            {
                CommandText = "";
            }

            // A DBNull from COM is replaced with an empty string. It is then wrapped by the else
            // branch below, so the server receives [""].
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] ParamsWCF;

            // The WCF contract takes object[]. An array is passed through as is, and any other
            // single value becomes a one-element array. For example, 5 is sent as [5].
            if (Params is object[])
            {
                ParamsWCF = (object[])Params;
            }
            else
            {
                ParamsWCF = new object[1];
                ParamsWCF[0] = Params;
            }
            
            try
            {                
                var ResultadoASGetRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsWCF, ref OwnerData);
                // Params is reset to an empty string, so the caller never receives the values that
                // came back through ParamsWCF.
                Params = "";
                return ResultadoASGetRecords;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);                
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                var ResultadoASGetRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsWCF, ref OwnerData);
                Params = "";
                return ResultadoASGetRecords;
            }  
            catch (System.TimeoutException)
            {
                InicializaServer();
                var ResultadoASGetRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsWCF, ref OwnerData);
                Params = "";
                return ResultadoASGetRecords;
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        //Invocación de la operación ASDataRequest de WCF
        //Params
        //ProviderName = Dataset Emisor
        //Data = Datos Adicionales del Data set
        public object AS_DataRequest(string ProviderName, object Data)
        {
            // It is assigned inside the try, before the call that the retry repeats.
            object[] ParamsWCF = null;

            try
            {
                // A DBNull is sent as [""]. Any value other than DBNull is cast to object[], so a
                // non-array value throws InvalidCastException, which is reported through the generic
                // handler.
                if (!(Data is DBNull))
                {
                    ParamsWCF = (object[])Data;
                }
                else
                {
                    ParamsWCF = new object[1];
                    ParamsWCF[0] = "";
                }

                return com.AS_DataRequest(ProviderName, ParamsWCF);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, ParamsWCF);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        //Invocación de la operación ASGetProviderNames de WCF
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);                
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();                
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        //Invocación de la operación ASGetParams de WCF
        //Params
        //ProviderName = Dataset Emisor
        //OwnerData = Datos de  Usuarios Incluidos en la versión INI y las conexiones de la Aplicación
        public object AS_GetParams(String ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);                
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);                
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        //Invocación de la operación ASRowRequest de WCF
        //Params
        //ProviderName = Dataset Emisor
        //Row = Datos de las tablas
        //RequestType = Solicitud de Enumerador de Tipo Objeto
        //OwnerData = Datos de  Usuarios Incluidos en la versión INI y las conexiones de la Aplicación
        public object AS_RowRequest(String ProviderName, object Row, Int32 RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);                
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);                
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        //Invocación de la operación ASExecute de WCF.
        //Params
        //ProviderName = Dataset Emisor
        //CommandText = Datos Adicionales texto
        //Params = Datos Adicionales
        //OwnerData = Datos de  Usuarios Incluidos en la versión INI y las conexiones de la Aplicación
        public void AS_Execute(String ProviderName, String CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);                
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion

        #region IAppServerFacade Members
        
        /// <summary>
        ///Invocación de la operación ProgramLogin de WCF.
        ///Op  Exitosa Retorna 0
        ///Error Operación Retorna 1
        ///p_data_in = Es la variable de entrada
        ///p_data_out = Es la variables de salida
        ///p_txtError = Es la variable que se captura el mensaje de error
        /// </summary>  
        /// <params>
        /// p_data_in  Object
        /// p_data_out Object
        /// p_txtError String
        /// </params>
        /// <returns>Retorna un valor tipo entero </returns> 
        public int ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError)
        {
            try
            {
                // The input is saved before the call so that InicializaServer can replay this same
                // login even if this attempt fails.
                g_data_in = p_data_in;
                // p_data_in must be an object[]. Any other type throws InvalidCastException, which
                // is rethrown as a COMException carrying only its message.
                object[] Parametros = (object[])p_data_in;
                object[] Parametros_out;
                int Result = com.ProgramLogin(Parametros, out Parametros_out, out p_txtError);
                p_data_out = Parametros_out;
                return Result;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);                
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (System.TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
        }

        /// <summary>
        ///Invocación de la operación Generic de WCF.
        /// </summary>  
        /// <params>
        /// pDataIN  Object
        /// pDataOUT Object
        /// </params>
        /// <returns>Retorna un valor tipo entero </returns> 
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] ParamIN;
            // A DBNull input is sent as [""]. Any other value must already be an object[].
            if (pDataIN is DBNull)
            {
                ParamIN = new object[1];
                ParamIN[0] = "";
            }
            else
            {
                ParamIN = (object[])pDataIN;
            }

            try
            {
                object[] ParamsOUT;
                int Result = com.Generic(ParamIN, out ParamsOUT);
                pDataOUT = ParamsOUT;
                return Result;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch(System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        //Invocación de la operación BuscarFechaServidor de WCF
        //Retorna la fecha del servidor.
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        
        //Invocación de la operación ActualizarSalidas de WCF.
        //Params
        //pStCodProg = Codigo Programa.
        public void ActualizarSalidas(string pStCodProg)
        {            
            try
            {
                com.ActualizarSalidas(pStCodProg);                
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        //Invocación de la operación BuscarPathProgramaArreglo de WCF.
        //Params
        //pArrPrograma = Referencia Programa.
        //pStParams = Parametros Adicionales
        //pStTipUsua = Tipo Usuario
        //pStCodUsua = CodigoUsuario
        //pDataOUT = variable de salida
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] ParamIN = (object[])pArrPrograma;
                object[] ParamsOUT;
                com.BuscarPathProgramaArreglo(ParamIN, pStParams, pStTipUsua, pStCodUsua, out ParamsOUT);
                pDataOUT = ParamsOUT;                
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        //Invocación de la operación GenerarRMT de WCF.
        //Params
        //pDataIN = Datos Adicionales.
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] ParamIN = (object[])pDataIN;
                return com.GenerarRMT(ParamIN);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        //Invocación de la operación AsignaEmpresa de WCF.
        //Params
        //pDataIN = Datos Adicionales.
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] ParamIN = (object[])pDataIN;
                com.AsignaEmpresa(ParamIN);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        //Invocación de la operación EjecutarSQL de WCF.
        //Params
        //pDataIN = Datos Adicionales.
        //pDataOUT = Datos de Salida.
        //pStError = Descripción del error.
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError)
        {            
            try
            {
                object[] ParamIN = (object[])pDataIN;
                // ParamIN is reused as the out parameter. After the call it holds the server's
                // output rather than the input, and that output is what reaches pDataOUT.
                int Valor = com.EjecutarSQL(ParamIN, out ParamIN, out pStError);
                pDataOUT = ParamIN;
                return Valor;
                
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // The cast is repeated because the earlier ParamIN local exists only inside the
                // try block.
                object[] ParamIN = (object[])pDataIN;
                int Valor = com.EjecutarSQL(ParamIN, out ParamIN, out pStError);
                pDataOUT = ParamIN;
                return Valor;                
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object[] ParamIN = (object[])pDataIN;
                int Valor = com.EjecutarSQL(ParamIN, out ParamIN, out pStError);
                pDataOUT = ParamIN;
                return Valor;                
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        //Invocación para configurar la ruta del wcf.
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            com = new ServiceWrapper<IKNmRpcohWCF>(host, port).Channel;
        }                
        #endregion

        /// <summary>
        /// Closes the channel normally. A channel in the Faulted state is aborted instead, because
        /// calling Close on a faulted channel throws.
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
                    ((IClientChannel)com).Close();
                }
            }
        }
    }
}
