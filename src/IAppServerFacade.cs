/*
 * Declares the COM-visible contract through which COM clients reach the application server;
 * KNmRpcoh implements it by forwarding each call over a WCF channel.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmRpcohBD
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("3FAC6C61-31F9-4E01-8E52-0D4C83759608")]
    public interface IAppServerFacade
    {
        /// <summary>
        /// Call this first: in KNmRpcoh it creates the channel every other member uses, and aborts
        /// any earlier channel.
        /// </summary>
        void Set_Appserver(String host, String port);
        /// <summary>
        /// Returns 1 on failure, including transport errors, with the reason in p_txtError.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError);
        
    }
}
