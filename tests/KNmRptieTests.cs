/*
 * Runs the KNmRptie client against the SQLite stub server in the same process. xUnit builds a new
 * instance for each test, so each test gets a fresh in-memory database and its own host on port
 * 8734, opened in the constructor and aborted in Dispose. The tests check that return codes, out
 * data and error text cross the channel, that server faults reach the client as COMException with
 * the server's message, and that the client's next call still works after a host restart.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmRptieServer;
using Mono.Data.Sqlite;
using Xunit;

namespace KNmRptieBD.Tests
{
    public class KNmRptieTests : IDisposable
    {
        private const string Direccion = "net.tcp://localhost:8734/KNmRptieWCF";
        /// <summary>
        /// An in-memory SQLite database lasts only while this connection stays open, so Reiniciar
        /// keeps it and tables survive a host restart.
        /// </summary>
        private readonly SqliteConnection baseDatos = new SqliteConnection("Data Source=:memory:");
        private ServiceHost host;

        public KNmRptieTests()
        {
            baseDatos.Open();
            host = Servicio.Abrir(Direccion, baseDatos);
        }

        public void Dispose()
        {
            // Abort drops the host without waiting for open client sessions, and the database is
            // closed only after that.
            host.Abort();
            baseDatos.Close();
        }

        /// <summary>
        /// The login result is ignored, so an empty clave still gives back a client; the
        /// rejected-login part of the reconnection test relies on this.
        /// </summary>
        private KNmRptie Conectar(string clave)
        {
            KNmRptie servidor = new KNmRptie();
            servidor.Set_Appserver("localhost:8734", "KNmRptieWCF");
            object datos;
            string error;
            servidor.ProgramLogin(new object[] { "ana", clave }, out datos, out error);
            return servidor;
        }

        /// <summary>
        /// Closing the host ends every server session, and the new host's sessions start with no
        /// user, so each later call needs a fresh login.
        /// </summary>
        private void Reiniciar()
        {
            host.Close();
            host = Servicio.Abrir(Direccion, baseDatos);
        }

        [Fact]
        public void ProgramLogin_DevuelveElUsuarioOElError()
        {
            KNmRptie servidor = new KNmRptie();
            servidor.Set_Appserver("localhost:8734", "KNmRptieWCF");
            object datos;
            string error;
            Assert.Equal(0, servidor.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, (object[])datos);
            // An empty password gives 1, and the stub's message comes back in error.
            Assert.Equal(1, servidor.ProgramLogin(new object[] { "ana", "" }, out datos, out error));
            Assert.Equal("Usuario o clave no validos", error);
        }

        [Fact]
        public void Reconexion_IniciaSesionDeNuevoConLosDatosGuardados()
        {
            KNmRptie servidor = Conectar("secreto");
            object filas;
            string error;
            Reiniciar();
            // After the restart this call reaches a session whose user is null, so returning 0
            // shows the client logged in again with the name and password it kept.
            Assert.Equal(0, servidor.EjecutarSQL(new object[] { "SELECT 1" }, out filas, out error));
            Reiniciar();
            int registros;
            object parametros = DBNull.Value;
            object owner = null;
            // The second restart is checked through a provider call; the fresh database's
            // sqlite_master has no rows, so the result is empty.
            Assert.Empty((object[])servidor.AS_GetRecords("sqlite_master", -1, out registros, 0, "", ref parametros, ref owner));

            KNmRptie rechazado = Conectar("");
            Reiniciar();
            // The replayed login with an empty password fails, and the failure surfaces as a
            // COMException carrying the login error text rather than as a return code.
            Assert.Equal("Usuario o clave no validos", Assert.Throws<COMException>(() => rechazado.EjecutarSQL(new object[] { "SELECT 1" }, out filas, out error)).Message);
        }

        [Fact]
        public void AsignaEmpresa_Generic_DevuelvenUsuarioEmpresaYDatos()
        {
            KNmRptie servidor = Conectar("secreto");
            servidor.AsignaEmpresa(new object[] { "Kactus" });
            object datos;
            Assert.Equal(2, servidor.Generic(new object[] { "a", "b" }, out datos));
            Assert.Equal(new object[] { "ana", "Kactus", "a", "b" }, (object[])datos);
            // DBNull.Value as input counts as one item and comes back as an empty string after
            // user and company.
            Assert.Equal(1, servidor.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "ana", "Kactus", "" }, (object[])datos);
        }

        [Fact]
        public void FuncionesVarias()
        {
            KNmRptie servidor = Conectar("secreto");
            // Server and test share a machine, so the server's DateTime.Now must fall within a
            // minute of the test's.
            Assert.InRange(servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            TextWriter consola = Console.Out;
            StringWriter salida = new StringWriter();
            // The host runs in this process, so the line the stub writes for ActualizarSalidas
            // lands in this writer; finally restores the console even if the call throws.
            Console.SetOut(salida);
            try
            {
                servidor.ActualizarSalidas("NM001");
            }
            finally
            {
                Console.SetOut(consola);
            }
            Assert.Contains("ana NM001", salida.ToString());
            object rutas;
            servidor.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "-e 1", "A", "ana", out rutas);
            // The stub appends ".exe " and the parameter string to each name and ignores user type
            // and code.
            Assert.Equal(new object[] { "NM001.exe -e 1", "NM002.exe -e 1" }, (object[])rutas);
            Assert.Equal(3, servidor.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL_DevuelveFilasOElErrorDeSQLite()
        {
            KNmRptie servidor = Conectar("secreto");
            object filas;
            string error;
            servidor.EjecutarSQL(new object[] { "CREATE TABLE Empleados(Codigo INTEGER, Nombre TEXT)" }, out filas, out error);
            // Values after the SQL bind in order to the ? marks; the results of these setup calls
            // are not checked.
            servidor.EjecutarSQL(new object[] { "INSERT INTO Empleados VALUES (?, ?)", 1, "Ana" }, out filas, out error);
            Assert.Equal(0, servidor.EjecutarSQL(new object[] { "SELECT * FROM Empleados" }, out filas, out error));
            // SQLite returns INTEGER columns as long, hence 1L.
            Assert.Equal(new object[] { 1L, "Ana" }, (object[])((object[])filas)[0]);
            // The misspelled keyword makes SQLite throw; the stub catches it and returns 1 with
            // its message.
            Assert.Equal(1, servidor.EjecutarSQL(new object[] { "SELEC 1" }, out filas, out error));
            Assert.Contains("syntax error", error);
        }

        [Fact]
        public void Proveedores_GetRecordsApplyUpdatesYDemas()
        {
            KNmRptie servidor = Conectar("secreto");
            object owner = null;
            object parametros = new object[0];
            servidor.AS_Execute("Empleados", "CREATE TABLE Empleados(Codigo INTEGER PRIMARY KEY, Nombre TEXT)", ref parametros, ref owner);
            int errores;
            // No insert failed, so the stub returns null, which the client hands back as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("Empleados", new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } }, -1, out errores, ref owner));
            Assert.Equal(0, errores);
            // Codigo 1 exists, so the primary key rejects the row; MaxErrors -1 sets no limit and
            // the array holds SQLite's message.
            Assert.Contains("UNIQUE", ((object[])servidor.AS_ApplyUpdates("Empleados", new object[] { new object[] { 1, "Eva" } }, -1, out errores, ref owner))[0].ToString());
            Assert.Equal(1, errores);
            Assert.Equal("Empleados", servidor.AS_GetProviderNames());

            int registros;
            parametros = DBNull.Value;
            // Count 1 stops reading after one of the two rows, and a null CommandText still gets
            // the whole-table query.
            Assert.Single((object[])servidor.AS_GetRecords("Empleados", 1, out registros, 0, null, ref parametros, ref owner));
            Assert.Equal(1, registros);
            // Params that went in as DBNull.Value come back as an empty string.
            Assert.Equal("", parametros);
            parametros = 2;
            // A single value binds to the one ? and matches only Luis.
            Assert.Equal(new object[] { 2L, "Luis" }, (object[])((object[])servidor.AS_GetRecords("Empleados", -1, out registros, 0, "SELECT * FROM Empleados WHERE Codigo = ?", ref parametros, ref owner))[0]);
            parametros = new object[] { 0, "Ana" };
            // Both values bind in order: Codigo > 0 and Nombre = Ana match one row.
            servidor.AS_GetRecords("Empleados", -1, out registros, 0, "SELECT * FROM Empleados WHERE Codigo > ? AND Nombre = ?", ref parametros, ref owner);
            Assert.Equal(1, registros);
            Assert.Equal("", parametros);

            Assert.Equal(new object[] { "" }, (object[])servidor.AS_DataRequest("Empleados", DBNull.Value));
            Assert.Equal(new object[] { "Codigo", "Nombre" }, (object[])servidor.AS_GetParams("Empleados", ref owner));
            // With INTEGER PRIMARY KEY, Codigo is SQLite's rowid, so rowid 2 finds Luis.
            Assert.Equal(new object[] { 2L, "Luis" }, (object[])servidor.AS_RowRequest("Empleados", 2, 0, ref owner));
            parametros = new object[] { "X" };
            servidor.AS_Execute("Empleados", "UPDATE Empleados SET Nombre = ?", ref parametros, ref owner);
            // The UPDATE changes both rows, and the stub writes that count back into the ref
            // parameter.
            Assert.Equal(2, parametros);
            // The stub does not catch this SqliteException, so it becomes a fault with its detail
            // and then a COMException.
            Assert.Contains("no such table", Assert.Throws<COMException>(() => servidor.AS_GetRecords("Cargos", -1, out registros, 0, "", ref parametros, ref owner)).Message);
        }

        [Fact]
        public void SinProgramLogin_SesionNoIniciada()
        {
            KNmRptie servidor = new KNmRptie();
            servidor.Set_Appserver("localhost:8734", "KNmRptieWCF");
            // Without ProgramLogin the session has no user, so the stub's session check faults
            // with this message.
            Assert.Equal("Sesion no iniciada", Assert.Throws<COMException>(() => servidor.AS_GetProviderNames()).Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            KNmRptie servidor = Conectar("secreto");
            servidor.Dispose();
            // After Dispose, calls fail with a COMException whose message names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => servidor.AS_GetProviderNames()).Message);
        }
    }
}
