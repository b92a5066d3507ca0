/*
 * Declares the COM-visible interface, identified by its Guid, for channel setup and the service
 * methods that AppServerProxy implements. Array arguments are typed as object so that COM can pass
 * variants, and the implementation casts them. Set_Appserver must run first, because the channel
 * is created there.
 */
using System;

using System.Runtime.InteropServices;
namespace AppServerBridge
{
    [ComVisible(true)]
    [Guid("E4787A91-33D9-48D5-BEDB-B51AD44686AA")]
    public interface IAppServerProxy
    {
        void Set_Appserver(string serverAddress, string serviceName);
        #region Service Methods
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int LocalQuery(object pDataIn, out object pDataOut, out string pStError);
        #endregion
    }
}
