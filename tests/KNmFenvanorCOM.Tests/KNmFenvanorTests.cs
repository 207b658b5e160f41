/*
 * Drives KNmFenvanor end to end against ServidorKactus hosts opened in this process on free
 * loopback ports. Most tests share one client logged in as admin, together with its session state
 * such as the company from AsignaEmpresa; tests that close or restart a host open their own on
 * another port. All hosts use the same static SQLite connection of ServidorKactus, so rows one
 * test writes are seen by the others.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;

using KNmFenvanorBD;
using KactusServer;

using Xunit;

namespace KNmFenvanorCOM.Tests
{
    // Cada prueba usa KNmFenvanor como un cliente COM, contra el servidor suplente abierto aqui mismo.
    // Un solo cliente para el servidor comun: en Mono, una conexion que llega mientras otra sesion
    // del mismo host se cierra puede quedar sin atender.
    public class KNmFenvanorTests
    {
        /// <summary>
        /// Static readonly fields initialize in textual order: the port exists before the host
        /// opens on it, and the host is open before Conectar logs in.
        /// </summary>
        static readonly int puerto = PuertoLibre();
        static readonly ServiceHost host = ServidorKactus.Abrir(puerto);
        static readonly KNmFenvanor servidor = Conectar(puerto);
        object OwnerData = null;
        int RecsOut;

        /// <summary>
        /// Port 0 lets the system pick a free port; the listener stops at once so a host can bind
        /// it.
        /// </summary>
        static int PuertoLibre()
        {
            TcpListener escucha = new TcpListener(IPAddress.Loopback, 0);
            escucha.Start();
            int libre = ((IPEndPoint)escucha.LocalEndpoint).Port;
            escucha.Stop();
            return libre;
        }

        /// <summary>
        /// When called from the static field initializer, a failed login assertion surfaces as a
        /// TypeInitializationException in each test that uses the shared client.
        /// </summary>
        static KNmFenvanor Conectar(int pPuerto)
        {
            KNmFenvanor servidor = new KNmFenvanor();
            servidor.Set_Appserver("localhost", pPuerto.ToString());
            object pDataOUT;
            string pStError;
            Assert.Equal(0, servidor.ProgramLogin(new object[] { "admin", "kactus" }, out pDataOUT, out pStError));
            return servidor;
        }

        static DataTable Leer(object paquete)
        {
            DataTable tabla = new DataTable();
            tabla.ReadXml(new StringReader((string)paquete));
            return tabla;
        }

        DataTable Registros(KNmFenvanor pServidor, string CommandText, object Params)
        {
            // Params is this method's own parameter passed by reference, so a value the call
            // writes back does not reach the caller.
            return Leer(pServidor.AS_GetRecords("empleados", -1, out RecsOut, 0, CommandText, ref Params, ref OwnerData));
        }

        [Fact]
        public void ProgramLogin()
        {
            object pDataOUT;
            string pStError;

            // The bad password goes first so the last, successful login leaves the shared session
            // logged in as admin.
            Assert.Equal(1, servidor.ProgramLogin(new object[] { "admin", "mala" }, out pDataOUT, out pStError));
            Assert.Equal("Usuario o clave incorrectos", pStError);
            Assert.Equal(0, servidor.ProgramLogin(new object[] { "admin", "kactus" }, out pDataOUT, out pStError));
            Assert.Equal(new object[] { "admin", "Administrador", "A" }, (object[])pDataOUT);
        }

        [Fact]
        public void ServidorCaidoProgramLoginDaElErrorYGenericLaInactividad()
        {
            int otroPuerto = PuertoLibre();
            ServiceHost otroHost = ServidorKactus.Abrir(otroPuerto);
            // Two clients on a separate host, so closing it spares the shared client.
            KNmFenvanor primero = Conectar(otroPuerto);
            KNmFenvanor segundo = Conectar(otroPuerto);
            otroHost.Close();
            object pDataOUT;
            string pStError;

            // With the host closed, ProgramLogin is expected to return 0 yet still leave a message
            // in pStError.
            Assert.Equal(0, primero.ProgramLogin(new object[] { "admin", "kactus" }, out pDataOUT, out pStError));
            Assert.NotEmpty(pStError);
            COMException ex = Assert.Throws<COMException>(() => segundo.Generic(DBNull.Value, out pDataOUT));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
        }

        [Fact]
        public void AsignaEmpresaYGeneric()
        {
            object pDataOUT;

            // The company stays on the shared session and GenerarRMT sets "01" on it too, so each
            // test sets it just before use.
            servidor.AsignaEmpresa(new object[] { "02" });
            Assert.Equal(0, servidor.Generic(DBNull.Value, out pDataOUT));
            Assert.Equal(new object[] { "admin", "02" }, (object[])pDataOUT);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            Assert.InRange(servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas()
        {
            object pDataOUT;
            string pStError;

            servidor.ActualizarSalidas("SALIDA" + puerto);
            // The row is read back with the same program code as the only parameter; its first
            // cell must be admin.
            Assert.Equal(0, servidor.EjecutarSQL(new object[] { "SELECT cod_usua FROM salidas WHERE cod_prog = ?", "SALIDA" + puerto }, out pDataOUT, out pStError));
            Assert.Equal("admin", Leer(((object[])pDataOUT)[0]).Rows[0][0]);
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            object pDataOUT;

            // Found codes give their path, a space and pStParams; a code with no program gives an
            // empty string.
            servidor.BuscarPathProgramaArreglo(new object[] { "NMNOMINA", "NMRMT", "NOEXISTE" }, "/e 01", "A", "admin", out pDataOUT);
            Assert.Equal(new object[] { @"C:\Kactus\NmNomina.exe /e 01", @"C:\Kactus\NmRmt.exe /e 01", "" }, (object[])pDataOUT);
        }

        [Fact]
        public void GenerarRMT()
        {
            object pDataOUT;
            string pStError;

            servidor.AsignaEmpresa(new object[] { "01" });
            int primero = servidor.GenerarRMT(new object[] { "2026", "11" });
            int segundo = servidor.GenerarRMT(new object[] { "2026", "12" });
            // Returned ids grow with each insert; the second row in rowid order must hold company
            // "01" and the input joined by "|".
            Assert.True(segundo > primero);
            servidor.EjecutarSQL(new object[] { "SELECT cod_empr, datos FROM rmt WHERE rowid IN (?, ?) ORDER BY rowid", primero, segundo }, out pDataOUT, out pStError);
            DataTable rmt = Leer(((object[])pDataOUT)[0]);
            Assert.Equal(new object[] { "01", "2026|12" }, rmt.Rows[1].ItemArray);
            Assert.Equal(2, rmt.Rows.Count);
        }

        [Fact]
        public void EjecutarSQL()
        {
            object pDataOUT;
            string pStError;

            Assert.Equal(0, servidor.EjecutarSQL(new object[] { "SELECT cod_empl FROM empleados WHERE cod_empr = ? AND cod_empl < 4", "01" }, out pDataOUT, out pStError));
            Assert.Equal(2, Leer(((object[])pDataOUT)[0]).Rows.Count);
            // The UPDATE rewrites a column with its own value and still counts one affected row; a
            // misspelled statement returns 1 with the error text instead of throwing.
            Assert.Equal(0, servidor.EjecutarSQL(new object[] { "UPDATE empleados SET cod_empr = cod_empr WHERE cod_empl = ?", 3 }, out pDataOUT, out pStError));
            Assert.Equal(1, ((object[])pDataOUT)[0]);
            Assert.Equal(1, servidor.EjecutarSQL(new object[] { "SELEC 1" }, out pDataOUT, out pStError));
            Assert.Contains("syntax error", pStError);
        }

        [Fact]
        public void AS_GetProviderNamesYAS_GetParams()
        {
            Assert.Equal("usuarios,programas,empleados,salidas,rmt", servidor.AS_GetProviderNames());
            Assert.Equal("cod_empl,nom_empl,cod_empr", servidor.AS_GetParams("empleados", ref OwnerData));
        }

        [Fact]
        public void AS_GetRecords()
        {
            object Params = DBNull.Value;

            // Count 2 trims to two rows and RecsOut reports 2; the test expects Params back as an
            // empty string and an unknown provider to raise COMException.
            Assert.Equal(2, Leer(servidor.AS_GetRecords("empleados", 2, out RecsOut, 0, null, ref Params, ref OwnerData)).Rows.Count);
            Assert.Equal(2, RecsOut);
            Assert.Equal("", Params);
            COMException ex = Assert.Throws<COMException>(() => servidor.AS_GetRecords("noexiste", -1, out RecsOut, 0, "", ref Params, ref OwnerData));
            Assert.Contains("no such table", ex.Message);
        }

        [Fact]
        public void AS_RowRequestYAS_DataRequest()
        {
            DataTable fila = Leer(servidor.AS_RowRequest("empleados", 2, 0, ref OwnerData));
            Assert.Equal(2L, fila.Rows[0]["cod_empl"]);
            Assert.Equal(1, fila.Rows.Count);
            Assert.Equal(2, Leer(servidor.AS_DataRequest("empleados", new object[] { 1, 3 })).Rows.Count);
            // DBNull.Value as the key list is expected to select no rows.
            Assert.Equal(0, Leer(servidor.AS_DataRequest("empleados", DBNull.Value)).Rows.Count);
        }

        [Fact]
        public void AS_ApplyUpdates()
        {
            // Employee 1 is read, renamed, and joined by a new row 20 of company "02" before being
            // sent as XML with schema.
            DataTable delta = Registros(servidor, "SELECT * FROM empleados WHERE cod_empl = ?", 1);
            delta.Rows[0]["nom_empl"] = "Ana Gomez Diaz";
            delta.Rows.Add(20L, "Pedro Mora", "02");
            StringWriter escritor = new StringWriter();
            delta.WriteXml(escritor, XmlWriteMode.WriteSchema);
            int ErrorCount;

            // MaxErrors -1 sets no error limit; a DBNull.Value result with ErrorCount 0 is
            // expected when every row is written.
            Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("empleados", escritor.ToString(), -1, out ErrorCount, ref OwnerData));
            Assert.Equal(0, ErrorCount);
            DataTable empleados = Registros(servidor, "SELECT nom_empl FROM empleados WHERE cod_empl IN (1, 20) ORDER BY cod_empl", DBNull.Value);
            Assert.Equal("Ana Gomez Diaz", empleados.Rows[0][0]);
            Assert.Equal("Pedro Mora", empleados.Rows[1][0]);
        }

        [Fact]
        public void AS_Execute()
        {
            // A single value, not an array, is passed, and the test expects it to fill the
            // UPDATE's one parameter.
            object Params = "Luis Diaz Rojas";

            servidor.AS_Execute("empleados", "UPDATE empleados SET nom_empl = ? WHERE cod_empl = 2", ref Params, ref OwnerData);
            Assert.Equal("Luis Diaz Rojas", Registros(servidor, "SELECT nom_empl FROM empleados WHERE cod_empl = 2", DBNull.Value).Rows[0][0]);
        }

        [Fact]
        public void ReconectaTrasPerderLaSesion()
        {
            int otroPuerto = PuertoLibre();
            ServiceHost otroHost = ServidorKactus.Abrir(otroPuerto);
            KNmFenvanor cliente = Conectar(otroPuerto);
            object pDataOUT;
            string pStError;

            otroHost.Close();
            otroHost = ServidorKactus.Abrir(otroPuerto);
            Assert.Equal(3, Registros(cliente, "SELECT * FROM empleados WHERE cod_empl < 4", DBNull.Value).Rows.Count);
            otroHost.Close();
            otroHost = ServidorKactus.Abrir(otroPuerto);
            Assert.Equal(0, cliente.EjecutarSQL(new object[] { "SELECT 1" }, out pDataOUT, out pStError));
            // A new session on a reopened host knows no user until ProgramLogin runs, so admin
            // here shows the client logged in again by itself.
            cliente.Generic(DBNull.Value, out pDataOUT);
            Assert.Equal("admin", ((object[])pDataOUT)[0]);
            otroHost.Close();
        }

        [Fact]
        public void Dispose()
        {
            // Its own client, so disposing it leaves the shared one usable; any call after Dispose
            // is expected to throw COMException.
            KNmFenvanor cliente = Conectar(puerto);

            cliente.Dispose();
            Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
        }
    }
}
