/*
 * Exposes a session-based WCF service to COM clients through a Midas IAppServer provider interface
 * and a set of application operations, all forwarded over one client channel held in com.
 * Set_Appserver has to run first to build the channel, and ProgramLogin records the login data.
 * InicializaServer reuses both to open a fresh channel and log in again, which is needed because
 * the contract requires a session and a new channel starts a new one. Every call turns WCF faults
 * and other exceptions into COMException. After a lost connection, some calls reconnect and
 * repeat, some reconnect and then raise, and the rest only raise.
 */
namespace KGwParamBD
{
    using System;
    using System.Runtime.InteropServices;
    using Midas;
    using KGwParamBD.ServiceReference;
    using KactusDiscovery;
    using System.ServiceModel;

    /// <summary>
    /// COM-visible contract with a fixed GUID. Its array arguments are typed object so that COM
    /// variants can be passed, and the class casts them to the object[] the service contract
    /// expects.
    /// </summary>
    [Guid("8FFE1272-2661-49B4-8732-F7C6D8B7DD4A")]
    [ComVisible(true)]
    public interface IKGwParam
    {
        void Set_Appserver(string valueA, string valueB);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,
            out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual publishes a dual class interface, so COM clients can call the class members early
    /// or late bound, and the ProgId lets them create it by name.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("006A9E02-D63D-464F-BB6A-1EB70411BF56")]
    [ProgId("KGwParamBD.KGwParam")]
    [ComVisible(true)]
    public class KGwParam : IKGwParam, IAppServer, IDisposable
    {
        /// <summary>
        /// Text added after the exception type name when a connection is lost or a call times out.
        /// Some methods join the two directly and others put two spaces between them.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Shared by every method. It is null until Set_Appserver runs and is replaced on each
        /// reconnect.
        /// </summary>
        private IKGwParamWCF com;
        
        /// <summary>
        /// Login input kept by ProgramLogin so that InicializaServer can repeat the login on a new
        /// channel.
        /// </summary>
        object g_data_in;

        /// <summary>
        /// Holds only the output of the automatic re-login, and nothing else reads it.
        /// </summary>
        object g_data_out;

        string g_Txterror;

        /// <summary>
        /// Connection arguments kept by Set_Appserver so that InicializaServer can rebuild the
        /// channel.
        /// </summary>
        private string g_valueA;
        private string g_valueB;


        /// <summary>
        /// Leaves com null, so calls made before Set_Appserver fail inside their try blocks and
        /// reach the caller as COMException.
        /// </summary>
        public KGwParam()
        {
        }


        /// <summary>
        /// Reconnects using the last arguments and login data. It relies on Set_Appserver and
        /// ProgramLogin having run at least once, because otherwise it passes nulls.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);

            // A new channel opens a new session, so the login has to run again before any further
            // call.
            int res = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            // Only 1 counts as failure here. ProgramLogin returns 0 on a lost connection or
            // timeout, so that case passes silently and the next call on com fails again.
            if (res == 1)
                throw new COMException(g_Txterror);

        }


        /// <summary>
        /// Replaces the channel held in com. Any previous channel is aborted, so a reconnect does not
        /// leave it open. The arguments are stored first so a later reconnect can reuse them.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;

            // The wrapper is built before the old channel is aborted, so if construction throws,
            // com still holds the previous channel. The cast below assumes the channel object
            // implements IClientChannel.
            ServiceWrapper<IKGwParamWCF> wrapper = new ServiceWrapper<IKGwParamWCF>(valueA, valueB);
            if (com != null)
                ((IClientChannel)com).Abort();
            com = wrapper.Channel;
        }


        void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        

        #region Metodos del programa

        #region Midas

        /// <summary>
        /// Forwards a provider update. On a lost connection or timeout it reconnects once but does not
        /// repeat the call, because the service may already have applied the delta; the failure is
        /// raised instead.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, 
            ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so it must be caught first, or
            // service faults would take the reconnect path.
            try
            {
                object resul = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop hands to the caller
                // as a Null variant rather than an empty one.
                if (resul == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return resul;
                }
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();

                // The message is the full type name followed directly by Message, for example
                // System.TimeoutException followed by the text with no space.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                InicializaServer();

                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, 
            string CommandText, ref object Params, ref object OwnerData)
        {
            // Normalises the input before the call: a null CommandText becomes an empty string,
            // and a Params value that is not an array is wrapped in a one-element array.
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] param;

            // For example, DBNull becomes { "" }, 5 becomes { 5 }, and null becomes { null },
            // while an existing object[] is passed through unchanged.
            if ((Params is object[]) && !(Params is DBNull) )
            {
                param = (object[])Params;
            }
            else
            {
                param = new object[1];
                param[0] = Params;
            }

            try
            {
                object resul = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                // Whatever the service writes back into param is discarded, and the caller's
                // Params always comes back as an empty string.
                Params = "";
                return resul;

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and repeats the read once. An exception from the repeated call leaves
                // the method unwrapped, because the sibling catch clauses do not cover code inside
                // a catch block.
                InicializaServer();

                object resul = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return resul;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                object resul = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return resul;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] param;
            // Data must be an object[] or DBNull. Any other type fails this cast before the try
            // and is not wrapped, while a null Data passes through as a null array.
            if (!(Data is DBNull))
            {
                param = (object[])Data;
            }
            else
            {
                param = new object[1];
                param[0] = "" ;
            }

            try
            {
                return com.AS_DataRequest(ProviderName, param);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Only a lost connection is repeated after reconnecting. A timeout below is raised
                // without reconnecting, so com may still hold the old channel afterwards.
                InicializaServer();

                return com.AS_DataRequest(ProviderName, param);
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
                // Same pattern as AS_DataRequest: one reconnect and retry for a lost connection,
                // and a plain COMException for a timeout.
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
                // The retry passes the same OwnerData again, including any value the failed
                // attempt may already have written back into it.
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
                // Repeats the row request once on the new channel. A failure during the retry
                // propagates as the raw exception.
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
                // Unlike the read methods, AS_Execute never reconnects, and a lost connection is
                // reported with only the exception's own message.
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


        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call so that even a failed login leaves the data for
                // InicializaServer to repeat.
                g_data_in = p_data_in;

                // The cast sits inside the try, so a non-array p_data_in raises
                // InvalidCastException, which is reported through the final clause as COMException
                // with its message.
                object[] pData = (object[])p_data_in;
                object[] pData1;

                int res = com.ProgramLogin(pData, out pData1, out p_txtError);
                p_data_out = pData1;

                return res;

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // A lost connection or timeout does not throw. It returns 0, with the boxed
                // integer 0 as output and the exception text as the error.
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
                throw new COMException(e.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pData;
            // DBNull becomes { "" }, and any other input must be an object[]. That cast lies
            // outside the try, so an invalid input is not wrapped.
            if (pDataIN is DBNull)
            {
                pData = new object[1];
                pData[0] = "";
            }
            else
            {
                pData = (object[])pDataIN;
            }

            try
            {
                object[] pData1;

                int res = com.Generic(pData, out pData1);
                pDataOUT = pData1;

                return res;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Generic never reconnects. Both a lost connection and a timeout are raised with
                // Message, so the caller has to re-establish the connection.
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
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // From this method on, two spaces separate the type name from the text in every
                // non-fault message.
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
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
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
                // Casting inside the try means a wrong argument type also comes back as
                // COMException, carrying the InvalidCastException type name.
                object[] pData = (object[])pArrPrograma;
                object[] pData1;

                com.BuscarPathProgramaArreglo(pData, pStParams, pStTipUsua, pStCodUsua, out pData1);
                pDataOUT = pData1;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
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
                // The count returned by the service is passed to the caller unchanged. A failure
                // never yields a number, only a COMException.
                object[] pData = (object[])pDataIN;
                return com.GenerarRMT(pData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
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
                // Same pattern as GenerarRMT, with no result to return.
                object[] pData = (object[])pDataIN;
                com.AsignaEmpresa(pData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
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

        /// <summary>
        /// A lost connection or timeout triggers one reconnect, but the statement is not repeated,
        /// because the first attempt may already have run on the server; the failure is raised.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pData = (object[])pDataIN;

                object[] pData1;
                int res = com.EjecutarSQL(pData, out pData1, out pStError);
                pDataOUT = pData1;

                return res;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            
            catch (CommunicationException e)
            {
                // If the re-login returns 1, InicializaServer throws its own COMException, and
                // that exception replaces the one raised below.
                InicializaServer();

                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                InicializaServer();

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
                IClientChannel channel = (IClientChannel)com;
                // Calling Close on a faulted channel throws, so a faulted channel is aborted and
                // any other channel is closed in the normal way.
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }

        #endregion
    }
}
