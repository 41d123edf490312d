/*
 * Exposes the service operations to COM clients as a COM-visible interface. KNmMotco implements it
 * by forwarding each call over a WCF channel.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmMotcoBD
{
    [ComVisible(true), Guid("61C05364-E3B0-4953-8717-48232E9CC35D")]
    public interface IKNmMotco
    {
        /// <summary>
        /// Must be called before any other member, because it creates the channel that every other
        /// call uses.
        /// </summary>
        void Set_Appserver(string host, string port);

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
