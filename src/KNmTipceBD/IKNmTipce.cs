/*
 * Defines the COM contract, under a fixed interface GUID, for the login, generic-request,
 * server-date, SQL and program-path operations that KNmTipce forwards to the remote service. The
 * AS_ provider calls reach COM through the other interface the class implements.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmTipceBD
{
    [Guid("940A1CB1-C1C1-49C7-A0DD-071CEF8CD911")]
    [ComVisible(true)]
    public interface IKNmTipce
    {
        void Set_Appserver([MarshalAs(UnmanagedType.BStr)] string host, [MarshalAs(UnmanagedType.BStr)] string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }
}
