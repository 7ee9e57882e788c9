/*
 * Declares the COM-visible contract for setting the server address, logging in and calling the
 * remote program operations. Payloads are typed object rather than object[], so COM clients can
 * pass variants, and the implementing class casts them to arrays.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmGmensBD
{
    [ComVisible(true), Guid("2388F930-9844-4FAD-9EE8-35C6A4927B96")]
    public interface IKNmGmens
    {
        void Set_Appserver(string valueA, string valueB);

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
