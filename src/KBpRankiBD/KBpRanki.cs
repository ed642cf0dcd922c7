/*
 * Exposes a COM object that forwards each call over a sessionful WCF channel to the remote service
 * and turns WCF failures into COMException for the COM caller. Set_Appserver must run first to
 * create the channel, and ProgramLogin next. Both store their inputs in fields so InicializaServer
 * can rebuild the channel and log in again. AS_ApplyUpdates, AS_GetRecords and EjecutarSQL
 * reconnect and retry once on communication or timeout failures. AS_DataRequest,
 * AS_GetProviderNames, AS_GetParams and AS_RowRequest do so on communication failures only, and
 * the rest report the failure at once.
 */
using KactusDiscovery;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KBpRankiBD.ServiceReference;
using System;

namespace KBpRankiBD
{
    /// <summary>
    /// AutoDual exposes the class members directly to COM clients as a dual interface, and the
    /// ProgId is the name late-bound clients use to create the object. The fixed Guid keeps the
    /// registered class identity the same across builds.
    /// </summary>
    [Guid("855247B5-D996-4FC1-93FD-533F9374BE83"), ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true), ProgId("KBpRankiBD.KBpRanki")]
    public class KBpRanki : IKBpRanki, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel proxy set by Set_Appserver and replaced on each InicializaServer. It is null
        /// until then, so every forwarding call needs Set_Appserver to have run.
        /// </summary>
        IKBpRankiWCF com;
        /// <summary>
        /// Text appended to the exception type name when a method does not retry after a timeout or
        /// communication failure. It tells the user the idle time ran out and to log in again.
        /// </summary>
        private readonly string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        //Parametros con los cuales se crea el canal
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror = null;
        /// <summary>
        /// Arguments of the last Set_Appserver, reused by InicializaServer to build a fresh
        /// channel.
        /// </summary>
        private string g_valueA = null;
        private string g_valueB = null;

        #region Método que se llama cuando se mata una sesión
        /// <summary>
        /// Rebuilds the channel and replays the stored login, so it relies on Set_Appserver and
        /// ProgramLogin having run before. ProgramLogin returns 1 instead of throwing on
        /// communication or timeout failures. A reconnect that cannot reach the service therefore
        /// surfaces here as a COMException carrying that failure's message.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_valueA, g_valueB);
            if(ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string valueA, string valueB)
        {
            // The values are stored before the channel is built so that InicializaServer can
            // repeat this exact call later.
            g_valueA = valueA;
            g_valueB = valueB;

            this.com = new ServiceWrapper<IKBpRankiWCF>(valueA, valueB).Channel;
        }
        #endregion
        #region Midas
        /// <summary>
        /// Forwards the update. FaultException is caught first because it derives from
        /// CommunicationException and is a reply from the service, so it is reported rather than
        /// retried. Communication and timeout failures trigger one reconnect and one repeat of the
        /// call. If the repeat fails, its exception leaves the catch block without being wrapped.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object obj = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value so the COM caller receives a null
                // variant instead of a null reference.
                if (obj == null)
                {
                    return DBNull.Value;
                }
                return obj;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object obj = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null)
                {
                    return DBNull.Value;
                }
                return obj;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object obj = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null)
                {
                    return DBNull.Value;
                }
                return obj;
            }
            catch (Exception e)
            {

                // Any other exception is wrapped with its full type name written directly in front
                // of its message, with no separator.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalises the arguments before the call: a null CommandText becomes an empty string and
        /// Params is coerced into the object[] the contract requires.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            // DBNull becomes an empty string first and is then wrapped below, so DBNull is sent as
            // { "" }. A single value 7 is sent as { 7 }, and an existing object[] passes through
            // unchanged.
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] objParams;
            if (Params is object[] && !(Params is DBNull))
            {
                objParams = (object[])Params;
            }
            else
            {
                objParams = new object[1] { Params };
            }
            try
            {
                // objParams is passed by ref, but the caller's Params is then set to an empty
                // string instead of receiving the array the service wrote back.
                object obj = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Retried with the same normalised arguments after a reconnect. A failure of the
                // retry propagates unwrapped.
                InicializaServer();
                object obj = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object obj = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull or an object[], and DBNull is sent as { "" }. Any other type throws
        /// InvalidCastException here, outside the try, so it reaches the caller without being
        /// turned into a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objData;
            if (!(Data is DBNull))
            {
                objData = (object[])Data;
            }
            else
            {
                objData = new object[1] { "" };
            }

            try
            {
                return this.com.AS_DataRequest(ProviderName, objData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Only communication failures are retried here. A timeout is reported with the
                // inactivity message and no reconnect.
                InicializaServer();
                return this.com.AS_DataRequest(ProviderName, objData);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same error policy as AS_DataRequest: one reconnect and retry on a communication failure,
        /// and the inactivity message on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// OwnerData is passed by ref, so whatever the service writes back reaches the COM caller.
        /// Errors follow the AS_DataRequest policy.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row is sent as given, without the DBNull or array normalisation used elsewhere. Errors
        /// follow the same one-retry policy on communication failures.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// This method never reconnects: a communication failure is reported with its own message
        /// and a timeout with the inactivity message. Params and OwnerData are passed by ref
        /// straight through, so values the service returns reach the caller.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Closes the channel gracefully when it is usable and aborts it when faulted, since
        /// closing a faulted WCF channel throws. The cast relies on the proxy from Set_Appserver
        /// implementing IClientChannel, as WCF channel proxies do.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                if (((IClientChannel)this.com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)this.com).Abort();
                }
                else
                {
                    ((IClientChannel)this.com).Close();
                }
            }
        }
        #endregion

        #region Nuevos Métodos No se Encuentran en el IAppServer

        /// <summary>
        /// Metodo que autentica un usuario
        /// </summary>
        /// <param name="p_data_in">Array enviado por el cliente con parametros de autenticacion</param>
        /// <param name="p_data_out">Array enviado por el servidor con los resultados de autenticacion</param>
        /// <param name="p_txtError">Texto con posibles errores de ejecucion</param>
        /// <returns>El retorno es un entero con resultado - 0: Exito | 1: Fracaso</returns>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is saved before the call, even if the cast below fails, so
                // InicializaServer replays whatever input was last given.
                g_data_in = p_data_in;
                object[] tempOut;
                // The cast sits inside the try, so a non-array input becomes a COMException
                // through the general catch.
                var result = this.com.ProgramLogin((object[])p_data_in, out tempOut, out p_txtError);
                p_data_out = tempOut;
                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Connection failures are reported through the return value 1 with a boxed 0 as
                // output, not by throwing. InicializaServer depends on this to turn a failed
                // relogin into its own exception.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (System.TimeoutException e)
            {
                // Timeouts are handled the same way as connection failures: the method returns 1
                // with the message, without retrying.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// Metodo generico para ejecutar las funcionalidad de un programa
        /// </summary>
        /// <param name="pDataIN">Array enviado por el cliente con parametros</param>
        /// <param name="pDataOUT">Array enviado por el servidor con los resultados</param>
        /// <returns>El entero con resultado - 0: Exito | 1: Fracaso</returns>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            // DBNull is sent as { "" }, and anything else must already be an object[]. The cast is
            // outside the try, so a wrong type throws InvalidCastException unwrapped.
            object[] tempIn;
            if (pDataIN is DBNull)
            {
                tempIn = new object[1] { "" };
            }
            else
            {
                tempIn = (object[])pDataIN;
            }

            try
            {
                object[] tempOut;
                var result = this.com.Generic(tempIn, out tempOut);
                pDataOUT = tempOut;
                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Generic never reconnects: communication and timeout failures both ask the user
                // to log in again through the inactivity message.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion

        #region Backups

        /// <summary>
        /// The methods in this region never retry. They separate the exception type name from the
        /// text with two spaces, unlike the methods above.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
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
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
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
                object[] tempOut;
                // The cast of pArrPrograma is inside the try, so a non-array argument is reported
                // as a COMException through the last catch.
                this.com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out tempOut);
                pDataOUT = tempOut;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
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
                // As above, an input that is not an object[] fails the cast inside the try and is
                // wrapped by the general catch.
                return this.com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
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
                this.com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Retries once after a reconnect on both communication and timeout failures, casting
        /// pDataIN again each time. pStError and pDataOUT come from whichever call succeeds.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] tempOut;
                var result = this.com.EjecutarSQL((object[])pDataIN, out tempOut, out pStError);
                pDataOUT = tempOut;
                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // If the reconnect or the repeated call fails, that exception leaves this catch
                // block as it is, without being wrapped.
                InicializaServer();
                object[] tempOut;
                var result = this.com.EjecutarSQL((object[])pDataIN, out tempOut, out pStError);
                pDataOUT = tempOut;
                return result;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object[] tempOut;
                var result = this.com.EjecutarSQL((object[])pDataIN, out tempOut, out pStError);
                pDataOUT = tempOut;
                return result;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion
    }
}
