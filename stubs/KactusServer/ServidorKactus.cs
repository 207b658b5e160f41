// Stand-in for the Kactus application server, which is not ours and cannot be had: it hosts
// IKNmFenvanorWCF on net.tcp over an in-memory SQLite database built from kactus.sql, and computes
// every answer from what the caller sent and from that database. See README.md.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;

using KNmFenvanorBD.ServiceReference;

using Mono.Data.Sqlite;

namespace KactusServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true, UseSynchronizationContext = false)]
    public class ServidorKactus : IKNmFenvanorWCF
    {
        static SqliteConnection conexion;
        string codUsua;
        string codEmpr;

        static ServidorKactus()
        {
            conexion = new SqliteConnection("Data Source=:memory:");
            conexion.Open();
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "kactus.sql");
            new SqliteCommand(File.ReadAllText(script), conexion).ExecuteNonQuery();
        }

        public static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8523;
            Abrir(puerto);
            Console.WriteLine("KactusServer escuchando en net.tcp://localhost:" + puerto + "/IKNmFenvanorWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorKactus));
            host.AddServiceEndpoint(typeof(IKNmFenvanorWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + puerto + "/IKNmFenvanorWCF");
            host.Open();
            return host;
        }

        // Una consulta da una DataTable con ese nombre; otra sentencia, las filas afectadas
        static object Ejecutar(string nombre, string sql, object[] valores)
        {
            lock (conexion)
            {
                SqliteCommand comando = new SqliteCommand(sql, conexion);
                foreach (object valor in valores)
                    comando.Parameters.Add(new SqliteParameter { Value = valor });
                using (SqliteDataReader lector = comando.ExecuteReader())
                {
                    if (lector.FieldCount == 0)
                        return lector.RecordsAffected;
                    DataTable tabla = new DataTable(nombre);
                    tabla.Load(lector);
                    return tabla;
                }
            }
        }

        static string Paquete(DataTable tabla)
        {
            StringWriter escritor = new StringWriter();
            tabla.WriteXml(escritor, XmlWriteMode.WriteSchema);
            return escritor.ToString();
        }

        static string Filas(string nombre, object[] claves)
        {
            DataTable tabla = (DataTable)Ejecutar(nombre, "SELECT * FROM " + nombre, new object[0]);
            foreach (DataRow fila in tabla.Select())
                if (!claves.Any(clave => Convert.ToString(clave) == Convert.ToString(fila[0])))
                    tabla.Rows.Remove(fila);
            return Paquete(tabla);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            DataTable usuario = (DataTable)Ejecutar("usuarios", "SELECT cod_usua, nom_usua, tip_usua FROM usuarios WHERE cod_usua = ? AND cla_usua = ?", pDataIN);
            if (usuario.Rows.Count == 0)
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave incorrectos";
                return 1;
            }
            codUsua = (string)usuario.Rows[0][0];
            pDataOUT = usuario.Rows[0].ItemArray;
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            codEmpr = Convert.ToString(pDataIN[0]);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { codUsua, codEmpr };
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Ejecutar("salidas", "INSERT INTO salidas VALUES (?, ?, ?)", new object[] { codUsua, pStCodProg, DateTime.Now.ToString("s") });
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
            {
                DataTable programa = (DataTable)Ejecutar("programas", "SELECT pat_prog FROM programas WHERE cod_prog = ?", new object[] { pArrPrograma[i] });
                pDataOUT[i] = programa.Rows.Count == 0 ? "" : programa.Rows[0][0] + " " + pStParams;
            }
        }

        public int GenerarRMT(object[] pDataIN)
        {
            lock (conexion)
            {
                Ejecutar("rmt", "INSERT INTO rmt VALUES (?, ?, ?)", new object[] { codUsua, codEmpr, string.Join("|", pDataIN) });
                return Convert.ToInt32(((DataTable)Ejecutar("rmt", "SELECT last_insert_rowid()", new object[0])).Rows[0][0]);
            }
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            try
            {
                object resultado = Ejecutar("consulta", (string)pDataIN[0], pDataIN.Skip(1).ToArray());
                pDataOUT = new object[] { resultado is DataTable ? Paquete((DataTable)resultado) : resultado };
                pStError = "";
                return 0;
            }
            catch (SqliteException ex)
            {
                pDataOUT = new object[0];
                pStError = ex.Message;
                return 1;
            }
        }

        public object AS_GetProviderNames()
        {
            DataTable tablas = (DataTable)Ejecutar("tablas", "SELECT name FROM sqlite_master WHERE type = 'table'", new object[0]);
            return string.Join(",", tablas.Rows.Cast<DataRow>().Select(fila => fila[0]));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            DataTable tabla = (DataTable)Ejecutar(ProviderName, "SELECT * FROM " + ProviderName + " LIMIT 0", new object[0]);
            return string.Join(",", tabla.Columns.Cast<DataColumn>().Select(columna => columna.ColumnName));
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            DataTable tabla = (DataTable)Ejecutar(ProviderName, CommandText == "" ? "SELECT * FROM " + ProviderName : CommandText, Params);
            while (Count >= 0 && tabla.Rows.Count > Count)
                tabla.Rows.RemoveAt(Count);
            RecsOut = tabla.Rows.Count;
            return Paquete(tabla);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Filas(ProviderName, new object[] { Row });
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Filas(ProviderName, Data);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Ejecutar(ProviderName, CommandText, Params as object[] ?? new object[] { Params });
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            DataTable delta = new DataTable();
            delta.ReadXml(new StringReader((string)Delta));
            IEnumerable<DataColumn> columnas = delta.Columns.Cast<DataColumn>();
            string sql = "INSERT OR REPLACE INTO " + ProviderName + " (" + string.Join(", ", columnas.Select(columna => columna.ColumnName))
                + ") VALUES (" + string.Join(", ", columnas.Select(columna => "?")) + ")";
            List<string> errores = new List<string>();
            ErrorCount = 0;
            foreach (DataRow fila in delta.Rows)
            {
                try
                {
                    Ejecutar(ProviderName, sql, fila.ItemArray);
                }
                catch (SqliteException ex)
                {
                    errores.Add(ex.Message);
                    if (++ErrorCount > MaxErrors && MaxErrors >= 0)
                        break;
                }
            }
            return errores.Count == 0 ? null : string.Join("\n", errores);
        }
    }
}
