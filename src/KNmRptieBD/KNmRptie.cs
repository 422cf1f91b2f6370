/*
 * Exposes a COM-visible client, KNmRptie, that forwards each call over a WCF session channel to a
 * remote service with the same operations. It turns COM variants into the object[] arrays the
 * contract expects, and turns WCF failures into COMException. Set_Appserver stores the server and
 * service names and builds the channel; call it before anything else. ProgramLogin keeps its input
 * in g_data_in so that InicializaServer can later rebuild the channel and replay that login. Some
 * methods reconnect once and retry the call after a communication failure or a timeout, while the
 * rest pass the failure to the caller. Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Midas;


namespace KNmRptieBD
{
    /// <summary>
    /// COM clients bind to this interface through its fixed Guid, so changing the Guid or the
    /// member order breaks callers compiled against it.
    /// </summary>
    [ComVisible(true)]
    [Guid("436108EF-2649-4BBA-86E2-266DBE2D7F85")]
  
    public interface IKNmRptie
    {
        /// <summary>
        /// Asignar el Servidor
        /// </summary>
        void Set_Appserver(string servidor, string servicio);



        #region AgregarMetodosGenericos
        /// <summary>
        /// Returns the service's code; InicializaServer treats 1 as a refused login.
        /// </summary>
        int ProgramLogin(Object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(Object pDataIN, out Object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua,
                                                     string pStCodUsua, out object pDataOUT);

        int GenerarRMT(Object pDataIN);

        void AsignaEmpresa(Object pDataIN);

        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);

        #endregion

    }
}

namespace KNmRptieBD
{
    /// <summary>
    /// AutoDual also exposes the class's own members to COM, so the ProgId gives late-bound callers
    /// the IAppServer methods as well.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("F3A463D0-7A0D-4BAB-8B64-30ADAA4A0909")]
    [ProgId("KNmRptieBD.KNmRptie")]
    public class KNmRptie : IKNmRptie, IAppServer, IDisposable
    {
        #region variables
        /// <summary>
        /// Channel proxy for the remote service, replaced on every Set_Appserver call and cast to
        /// IClientChannel in Dispose.
        /// </summary>
        private ServiceReference.IKNmRptieWCF com;

        /// <summary>
        /// Spanish text, roughly "inactivity time exceeded, please log in again", sent to COM
        /// callers when a call fails for communication or timeout reasons and is not retried.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Last login input, replayed by InicializaServer after a connection failure.
        /// </summary>
        private Object g_data_in;
        /// <summary>
        /// Receives the output of the replayed login; nothing else reads it or g_Txterror except
        /// the exception thrown on a refused login.
        /// </summary>
        private Object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Kept so InicializaServer can rebuild the channel with the same endpoint.
        /// </summary>
        private string g_servidor;
        private string g_servicio;
        #endregion
        /// <summary>
        /// Rebuilds the channel and logs in again with the stored input. A failed reconnect makes
        /// ProgramLogin return 0 rather than throw, so the retry that follows runs against the new
        /// channel and fails there.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_servidor, g_servicio);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                // Only the code 1 counts as refused; any other value lets the caller go on to
                // retry.
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string servidor, string servicio)
        {
            g_servidor = servidor;
            g_servicio = servicio;
            com = new ServiceWrapper<ServiceReference.IKNmRptieWCF>(servidor, servicio).Channel;
        }


        #region IClientChannel Members
        private void OnChannelFaulted(object sender, EventArgs e) { }

        /// <summary>
        /// A faulted WCF channel cannot close cleanly and Close would throw, so it is aborted
        /// instead.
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

/// <summary>
/// Retries once after reconnecting on a communication failure or a timeout. An exception from the
/// retry leaves the method as it is, because the later catch blocks do not see exceptions thrown
/// inside an earlier catch.
/// </summary>
public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
{
object Retorno;
try
{
Retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
// A null result becomes DBNull.Value, so the COM caller gets a database null Variant.
if (Retorno == null)
        return DBNull.Value;

    return Retorno;
}
catch (System.ServiceModel.FaultException ex)
{
    // Listed before CommunicationException, which FaultException derives from, so a fault reported
    // by the service passes through with its message and never triggers a reconnect.
    throw new System.Runtime.InteropServices.COMException(ex.Message);
}
catch (System.ServiceModel.CommunicationException)
{
    InicializaServer();

    Retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
    if (Retorno == null)
        return DBNull.Value;

    return Retorno;
}
catch (System.TimeoutException)
{
    InicializaServer();

    Retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
    if (Retorno == null)
        return DBNull.Value;

    return Retorno;
}
catch (Exception ex)
{
    // The type name and message are joined with no separator.
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
}
}
/// <summary>
/// Normalizes COM input before the call: a null CommandText becomes "", and a DBNull Params becomes
/// "". Any non-array value is then wrapped in a one-element array.
/// </summary>
public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
{
if (CommandText == null)
    CommandText = "";
if (Params is System.DBNull)
    Params = "";


object[] arrParams;


if (Params is System.Object[] && !(Params is System.DBNull))
{
    // A caller's object[] is sent as it is, for example {1, "x"}.
    arrParams = (object[])Params;
}
else
{
    // Example: Params 5 gives {5}, and DBNull gives {""} after the step above.
    arrParams = new object[1];
    arrParams[0] = Params;
}


object Retorno;

try
{
    Retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
    // Params is reset to "" after the call, so whatever the service returns in arrParams does not
    // reach the caller.
    Params = "";
    return Retorno;
}
catch (System.ServiceModel.FaultException ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.Message);
}
catch (System.ServiceModel.CommunicationException)
{
    InicializaServer();

    Retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
    Params = "";
    return Retorno;
}
catch (System.TimeoutException)
{
    InicializaServer();

    Retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
    Params = "";
    return Retorno;
}
catch (Exception ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
}



}
/// <summary>
/// DBNull becomes {""}. Any other value must be an object[]; the cast runs outside the try, so a
/// non-array raises InvalidCastException unwrapped.
/// </summary>
public object AS_DataRequest(string ProviderName, object Data)
{
object[] arrData;


if (!(Data is System.DBNull))
    arrData = (System.Object[])Data;
else
{
    arrData = new object[1];
    arrData[0] = "";
}


try
{
    return com.AS_DataRequest(ProviderName, arrData);
}
catch (System.ServiceModel.FaultException ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.Message);
}
catch (System.ServiceModel.CommunicationException)
{
    InicializaServer();

    return com.AS_DataRequest(ProviderName, arrData);
}
catch (System.TimeoutException ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
}
catch (Exception ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
}


}
/// <summary>
/// Retries only on a communication failure; a timeout is reported with the inactivity text.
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
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
}
catch (Exception ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
}
}
/// <summary>
/// Same pattern: one reconnect and retry on a communication failure, no retry on a timeout.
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
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
}
catch (Exception ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
}
}
/// <summary>
/// Same pattern: one reconnect and retry on a communication failure, no retry on a timeout.
/// </summary>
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
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
}
catch (Exception ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
}


}
/// <summary>
/// Never reconnects; a communication failure reaches the caller with its own message.
/// </summary>
public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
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
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
}
catch (Exception ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
}
}

#endregion


#region MetodosGenericos


//*******CONTROL DE ACCESOS*********
public int ProgramLogin(Object p_data_in, out object p_data_out, out string p_txtError)
{
try
{
    // Stored before the call, so the input is kept for replay even if this login fails.
    g_data_in = p_data_in;
    // A non-array input throws InvalidCastException, which the last catch wraps in a COMException.
    object[] arrDatosIN = (object[])p_data_in;
    object[] arrDatosOut;


    int retorno = com.ProgramLogin(arrDatosIN, out arrDatosOut, out p_txtError);
    p_data_out = arrDatosOut;


    return retorno;
}
catch (System.ServiceModel.FaultException ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.Message);
}
catch (System.ServiceModel.CommunicationException ex)
{
    // On a communication failure or a timeout, returns 0 with p_data_out set to 0 and the error
    // text, instead of throwing. InicializaServer relies on this when a reconnect fails.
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


//*******CONTROL DE METODOS*********
public int Generic(Object pDataIN, out Object pDataOUT)
{
object[] arrDataIn;


// DBNull is sent as {""}. Any other value is cast outside the try, so a non-array escapes as
// InvalidCastException.
if (pDataIN is System.DBNull)
{
    arrDataIn = new object[1];
    arrDataIn[0] = "";
}
else
    arrDataIn = (object[])pDataIN;


try
{
    object[] arrDataOut;


    int retorno = com.Generic(arrDataIn, out arrDataOut);
    pDataOUT = arrDataOut;


    return retorno;
}
catch (System.ServiceModel.FaultException ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.Message);
}
catch (System.ServiceModel.CommunicationException ex)
{
    // No reconnect here; both communication failures and timeouts end the call with the inactivity
    // text.
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
}
catch (System.TimeoutException ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
}
catch (Exception ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
}
}


//*******FUNCIONES VARIAS*********
public DateTime BuscarFechaServidor()
{
try
{
    // The catches below join the type name and the text with two spaces, unlike the AS_ methods.
    return com.BuscarFechaServidor();
}
catch (System.ServiceModel.FaultException ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.Message);
}
catch (System.ServiceModel.CommunicationException ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
}
catch (System.TimeoutException ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
}
catch (Exception ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
}
}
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
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
}
catch (System.TimeoutException ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
}
catch (Exception ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
}
}
public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua,
                                                     string pStCodUsua, out object pDataOUT)
{
try
{
    // The cast sits inside the try, so a non-array input ends as a COMException carrying the
    // InvalidCastException's type and message.
    object[] arrPrograma = (object[])pArrPrograma;
    object[] arrDataout;
    com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out arrDataout);
    pDataOUT = arrDataout;
}
catch (System.ServiceModel.FaultException ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.Message);
}
catch (System.ServiceModel.CommunicationException ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
}
catch (System.TimeoutException ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
}
catch (Exception ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
}
}

public int GenerarRMT(Object pDataIN)
{
try
{
    // A non-array input is wrapped by the last catch, as in BuscarPathProgramaArreglo.
    object[] arrDatosIN = (object[])pDataIN;
    return com.GenerarRMT(arrDatosIN);
}
catch (System.ServiceModel.FaultException ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.Message);
}
catch (System.ServiceModel.CommunicationException ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
}
catch (System.TimeoutException ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
}
catch (Exception ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
}
}
public void AsignaEmpresa(Object pDataIN)
{
try
{
    // A non-array input is wrapped by the last catch, as in BuscarPathProgramaArreglo.
    object[] arrDatosIN = (object[])pDataIN;
    com.AsignaEmpresa(arrDatosIN);
}
catch (System.ServiceModel.FaultException ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.Message);
}
catch (System.ServiceModel.CommunicationException ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
}
catch (System.TimeoutException ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
}
catch (Exception ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
}
}
/// <summary>
/// Retries once after reconnecting on a communication failure or a timeout, like AS_ApplyUpdates.
/// </summary>
public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
{
object[] arrDatosIN;
object[] arrDatosOut;
int retorno;


try
{
    arrDatosIN = (object[])pDataIN;
    retorno = com.EjecutarSQL(arrDatosIN, out arrDatosOut, out pStError);
    pDataOUT = arrDatosOut;


    return retorno;
}
catch (System.ServiceModel.FaultException ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.Message);
}
catch (System.ServiceModel.CommunicationException)
{
    InicializaServer();

    // The cast is repeated because a variable assigned in the try is not definitely assigned
    // inside a catch, so the compiler requires it again.
    arrDatosIN = (object[])pDataIN;
    retorno = com.EjecutarSQL(arrDatosIN, out arrDatosOut, out pStError);
    pDataOUT = arrDatosOut;


    return retorno;
}
catch (System.TimeoutException)
{
    InicializaServer();

    arrDatosIN = (object[])pDataIN;
    retorno = com.EjecutarSQL(arrDatosIN, out arrDatosOut, out pStError);
    pDataOUT = arrDatosOut;


    return retorno;
}
catch (Exception ex)
{
    throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
}


}

#endregion








}
}
