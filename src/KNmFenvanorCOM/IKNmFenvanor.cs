/*
 * Declares the COM-visible contract, fixed by its Guid, for endpoint setup, login and the service
 * operations outside IAppServer. The implementing class builds its service channel in
 * Set_Appserver, so that member must be called before any other.
 */
using System;
using System.Runtime.InteropServices;

using KNmFenvanorBD.ServiceReference;

using Midas;


namespace KNmFenvanorBD
{
    [ComVisible(true), Guid("E6751AD4-BDE0-4CE7-8C80-2EE98FC6FC54")]
    public interface IKNmFenvanor
    {
        void Set_Appserver(string pStServidor, string pStPuerto);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, String pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);


    }

    
}
