// Stand-in for the Kactus application server, which can't be had here: it serves the library's
// own IKNmRptieWCF contract over net.tcp on an SQLite database (Mono.Data.Sqlite), whose tables
// are the providers. Its ProgramLogin holds no user list: any user with a password gets in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KNmRptieBD.ServiceReference;
using Mono.Data.Sqlite;

namespace KNmRptieServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servicio : IKNmRptieWCF
    {
        private static SqliteConnection conexion;
        private string usuario;
        private string empresa;

        public static void Main(string[] args)
        {
            string direccion = args.Length > 0 ? args[0] : "net.tcp://localhost:8733/KNmRptieWCF";
            SqliteConnection baseDatos = new SqliteConnection("Data Source=" + (args.Length > 1 ? args[1] : ":memory:"));
            baseDatos.Open();
            Abrir(direccion, baseDatos);
            Console.WriteLine(direccion);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Abrir(string direccion, SqliteConnection baseDatos)
        {
            conexion = baseDatos;
            ServiceHost host = new ServiceHost(typeof(Servicio));
            KnownTypesSerializer.Apply(host.AddServiceEndpoint(typeof(IKNmRptieWCF), new NetTcpBinding(SecurityMode.None), direccion));
            host.Open();
            return host;
        }

        private void Sesion()
        {
            if (usuario == null)
            {
                throw new FaultException("Sesion no iniciada");
            }
        }

        private static SqliteCommand Comando(string sql, IEnumerable<object> parametros)
        {
            SqliteCommand comando = new SqliteCommand(sql, conexion);
            foreach (object valor in parametros ?? new object[0])
            {
                comando.Parameters.Add(new SqliteParameter { Value = valor });
            }
            return comando;
        }

        private static int Ejecutar(string sql, IEnumerable<object> parametros)
        {
            lock (conexion)
            {
                return Comando(sql, parametros).ExecuteNonQuery();
            }
        }

        private static object[] Consultar(string sql, IEnumerable<object> parametros, int maximo)
        {
            List<object> filas = new List<object>();
            lock (conexion)
            {
                using (SqliteDataReader lector = Comando(sql, parametros).ExecuteReader())
                {
                    while ((maximo == -1 || filas.Count < maximo) && lector.Read())
                    {
                        object[] fila = new object[lector.FieldCount];
                        for (int i = 0; i < fila.Length; i++)
                        {
                            fila[i] = lector.IsDBNull(i) ? null : lector.GetValue(i);
                        }
                        filas.Add(fila);
                    }
                }
            }
            return filas.ToArray();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string nombre = pDataIN.Length > 0 ? pDataIN[0] as string : null;
            string clave = pDataIN.Length > 1 ? pDataIN[1] as string : null;
            if (string.IsNullOrEmpty(nombre) || string.IsNullOrEmpty(clave))
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave no validos";
                return 1;
            }
            usuario = nombre;
            pDataOUT = new object[] { nombre };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion();
            empresa = pDataIN[0] as string;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = new object[] { usuario, empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Sesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion();
            Console.WriteLine(usuario + " " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion();
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Sesion();
            try
            {
                pDataOUT = Consultar((string)pDataIN[0], pDataIN.Skip(1), -1);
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
            Sesion();
            return string.Join(",", Consultar("SELECT name FROM sqlite_master WHERE type = 'table'", null, -1).Select(fila => ((object[])fila)[0]));
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Sesion();
            object[] filas = Consultar(CommandText == "" ? "SELECT * FROM " + ProviderName : CommandText, Params, Count);
            RecsOut = filas.Length;
            return filas;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Sesion();
            List<object> errores = new List<object>();
            foreach (object[] fila in (object[])Delta)
            {
                try
                {
                    Ejecutar("INSERT INTO " + ProviderName + " VALUES (" + string.Join(",", fila.Select(valor => "?")) + ")", fila);
                }
                catch (SqliteException ex)
                {
                    errores.Add(ex.Message);
                    if (MaxErrors != -1 && errores.Count > MaxErrors)
                    {
                        break;
                    }
                }
            }
            ErrorCount = errores.Count;
            return errores.Count == 0 ? null : errores.ToArray();
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Sesion();
            return Data;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Sesion();
            return Consultar("PRAGMA table_info(" + ProviderName + ")", null, -1).Select(fila => ((object[])fila)[1]).ToArray();
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Sesion();
            return Consultar("SELECT * FROM " + ProviderName + " WHERE rowid = ?", new[] { Row }, -1).FirstOrDefault();
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Sesion();
            Params = Ejecutar(CommandText, Params as object[] ?? new[] { Params });
        }
    }
}
