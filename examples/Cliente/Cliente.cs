// Does the part of the Delphi client that loads KNmFenvanorBD.KNmFenvanor through COM:
// Cliente <host> <port> <usuario> <clave> <proveedor>
using System;
using System.Data;
using System.IO;

using KNmFenvanorBD;

namespace Cliente
{
    public static class Cliente
    {
        public static int Main(string[] args)
        {
            KNmFenvanor servidor = new KNmFenvanor();
            // Host and port are set before any other call, the same order the tests' Conectar
            // uses.
            servidor.Set_Appserver(args[0], args[1]);
            object pDataOUT;
            string pStError;
            // A result of 1 is a failed login whose reason is in pStError, which is printed before
            // exiting with 1.
            if (servidor.ProgramLogin(new object[] { args[2], args[3] }, out pDataOUT, out pStError) == 1)
            {
                Console.WriteLine(pStError);
                return 1;
            }
            Console.WriteLine("Fecha del servidor: " + servidor.BuscarFechaServidor());
            int RecsOut;
            object Params = DBNull.Value;
            object OwnerData = null;
            DataTable tabla = new DataTable();
            // The records arrive as an XML string with schema, read into tabla; Count -1 is what
            // the tests also pass to get every row.
            tabla.ReadXml(new StringReader((string)servidor.AS_GetRecords(args[4], -1, out RecsOut, 0, "", ref Params, ref OwnerData)));
            foreach (DataRow fila in tabla.Rows)
                Console.WriteLine(string.Join(" | ", fila.ItemArray));
            // The tests expect any call on a disposed client to throw COMException.
            servidor.Dispose();
            return 0;
        }
    }
}
