/*
 * Drives KGnMarco end to end against one ServidorKactus started inside the test process on a free
 * loopback port, with a 2-second inactivity limit. Every test shares that server, whose
 * per-provider rows persist between tests, so each test uses its own provider names to keep counts
 * predictable. Each test logs in through Conectar, then checks one group of calls. The assertions
 * also pin down how KGnMarco reshapes values: server faults reach the caller as COMException
 * carrying the fault text, and a null reply comes back as DBNull.Value.
 */
using System; using System.Net; using System.Net.Sockets; using System.Runtime.InteropServices; using System.Threading; using KGnMarcoBD; using KGnMarcoWCF; using Xunit;

namespace KGnMarcoBD.Tests
{
    public class KGnMarcoTests
    {
        /// <summary>
        /// The static initializer starts the server once, before the first test reads puerto; the
        /// returned host is not kept, so it stays open for the whole run.
        /// </summary>
        private static readonly string puerto = Iniciar();

        private static string Iniciar()
        {
            // Binding to port 0 lets the OS pick a free loopback port; the listener is stopped at
            // once so the server can take that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            int p = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            // Two seconds is short enough that Inactividad_VuelveAIniciarSesion passes it with a
            // 3-second sleep.
            ServidorKactus.Iniciar(p, 2);
            return p.ToString();
        }

        /// <summary>
        /// The login result is ignored, so an empty user yields a client whose login was refused,
        /// which the inactivity test relies on.
        /// </summary>
        private static KGnMarco Conectar(string pUsuario = "ana")
        {
            KGnMarco marco = new KGnMarco();
            marco.Set_Appserver("localhost", puerto);
            object datos; string error;
            marco.ProgramLogin(new object[] { pUsuario, "clave" }, out datos, out error);
            return marco;
        }

        [Fact]
        public void ProgramLogin_InicioYRechazo()
        {
            KGnMarco marco = new KGnMarco();
            marco.Set_Appserver("localhost", puerto);
            object datos; string error;
            Assert.Equal(0, marco.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            // ServidorKactus answers a login with the user and the session id, so element 0 is the
            // user name.
            Assert.Equal("ana", ((object[])datos)[0]);
            // A second login on the same client with an empty user is refused with 1 and the
            // server's message.
            Assert.Equal(1, marco.ProgramLogin(new object[] { "", "clave" }, out datos, out error));
            Assert.Equal("Usuario y clave son obligatorios", error);
        }

        private static object Leer(KGnMarco pMarco, string pProveedor, int pCuantos, out int pRecsOut, params object[] pParametros)
        {
            // With no extra arguments Params goes as DBNull.Value, as the example client sends it;
            // otherwise the object[] itself is passed.
            object parametros = pParametros.Length > 0 ? pParametros : (object)DBNull.Value, owner = null;
            object res = pMarco.AS_GetRecords(pProveedor, pCuantos, out pRecsOut, 0, null, ref parametros, ref owner);
            // Whatever was passed, KGnMarco must hand Params back as an empty string.
            Assert.Equal("", parametros);
            return res;
        }

        private static void Guardar(KGnMarco pMarco, string pProveedor, params string[] pFilas)
        {
            object owner = null; int errores;
            // Each row is its own update; the server replies null, which KGnMarco must turn into
            // DBNull.Value.
            foreach (string fila in pFilas)
                Assert.Equal(DBNull.Value, pMarco.AS_ApplyUpdates(pProveedor, fila, 0, out errores, ref owner));
        }

        [Fact]
        public void AS_ApplyUpdates_YAS_GetRecords()
        {
            KGnMarco marco = Conectar(); int cuantos;
            Guardar(marco, "EMPLEADOS", "uno", "dos", "tres");
            // Count 2 out of three stored rows: the server takes the first two in insertion order
            // and joins them with newlines, giving "uno\ndos" and RecsOut 2.
            Assert.Equal("uno\ndos", Leer(marco, "EMPLEADOS", 2, out cuantos, "p"));
            Assert.Equal(2, cuantos);
            // A provider with no rows makes the server fault, and the fault text must arrive
            // unchanged as the COMException message.
            COMException ex = Assert.Throws<COMException>(() => Leer(marco, "VACIO", -1, out cuantos));
            Assert.Equal("El proveedor VACIO no tiene registros", ex.Message);
        }

        [Fact]
        public void AS_GetProviderNames_AS_GetParams_AS_RowRequest()
        {
            KGnMarco marco = Conectar(); object owner = null;
            Guardar(marco, "CARGOS", "jefe", "auxiliar");
            // Contains rather than equality, since the list names every non-empty provider filled
            // by any test on the shared server.
            Assert.Contains("CARGOS", ((string)marco.AS_GetProviderNames()).Split(','));
            // AS_GetParams answers with the provider's row count, boxed, here 2.
            Assert.Equal(2, marco.AS_GetParams("CARGOS", ref owner));
            Assert.Equal("jefe", marco.AS_RowRequest("CARGOS", "jefe", 0, ref owner));
            Assert.Null(marco.AS_RowRequest("CARGOS", "gerente", 0, ref owner));
        }

        [Fact]
        public void AS_DataRequest_AS_Execute()
        {
            KGnMarco marco = Conectar(); object parametros = null, owner = null; int cuantos;
            Assert.Equal("a,b", marco.AS_DataRequest("DATOS", new object[] { "a", "b" }));
            // DBNull.Value as Data must reach the server as something that joins to an empty
            // string.
            Assert.Equal("", marco.AS_DataRequest("DATOS", DBNull.Value));
            marco.AS_Execute("COMANDOS", "update x", ref parametros, ref owner);
            // AS_Execute stores the command text as a row, so reading COMANDOS back returns it.
            Assert.Equal("update x", Leer(marco, "COMANDOS", -1, out cuantos));
        }

        [Fact]
        public void Generic_BuscarFechaServidor_BuscarPathProgramaArreglo()
        {
            KGnMarco marco = Conectar(); object datos;
            Assert.Equal(3, marco.Generic(new object[] { 1, 2, 3 }, out datos));
            Assert.Equal(new object[] { 3, 2, 1 }, datos);
            // The server returns the input length, so 1 means DBNull.Value arrived as a
            // one-element array, whose reversed copy must read back as a single empty string.
            Assert.Equal(1, marco.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, datos);
            Assert.InRange(marco.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            marco.BuscarPathProgramaArreglo(new object[] { "NOMINA" }, "-p", "A", "ana", out datos);
            // EndsWith because the server prefixes its current directory, then appends ".exe" and
            // the parameters after a space.
            Assert.EndsWith("NOMINA.exe -p", (string)((object[])datos)[0]);
        }

        [Fact]
        public void ActualizarSalidas_GenerarRMT_AsignaEmpresa()
        {
            KGnMarco marco = Conectar(); object owner = null; int cuantos;
            // ActualizarSalidas and GenerarRMT have no read of their own, so their rows are
            // checked through AS_RowRequest on SALIDAS and RMT.
            marco.ActualizarSalidas("PROG01");
            Assert.Equal("PROG01", marco.AS_RowRequest("SALIDAS", "PROG01", 0, ref owner));
            Assert.Equal(2, marco.GenerarRMT(new object[] { "rmt1", "rmt2" }));
            Assert.Equal("rmt2", marco.AS_RowRequest("RMT", "rmt2", 0, ref owner));
            marco.AsignaEmpresa(new object[] { "EMP9" });
            // AsignaEmpresa replaces the EMPRESA list instead of adding to it, so exactly one row
            // comes back.
            Assert.Equal("EMP9", Leer(marco, "EMPRESA", -1, out cuantos));
        }

        [Fact]
        public void EjecutarSQL_YDispose()
        {
            KGnMarco marco = Conectar(); object datos; string error;
            // Splitting "delete a; delete b" on ';' gives two non-blank parts, so datos is {2}.
            Assert.Equal(0, marco.EjecutarSQL(new object[] { "delete a; delete b" }, out datos, out error));
            Assert.Equal(new object[] { 2 }, datos);
            // A blank statement trims to empty and is refused with 1.
            Assert.Equal(1, marco.EjecutarSQL(new object[] { " " }, out datos, out error));
            Assert.Equal("La sentencia SQL está vacía", error);
            marco.Dispose();
            // After Dispose any call must fail with a COMException.
            Assert.Throws<COMException>(() => marco.BuscarFechaServidor());
        }

        [Fact]
        public void Inactividad_VuelveAIniciarSesion()
        {
            // Five clients, one per expected outcome; all log in before the sleep so each session
            // is idle past the limit.
            KGnMarco registros = Conectar();
            Guardar(registros, "INACTIVO", "fila");
            KGnMarco cambios = Conectar(), sql = Conectar(), fecha = Conectar(), rechazado = Conectar("");
            object owner = null, parametros = DBNull.Value, datos; int errores, cuantos; string error;
            // Three seconds exceed the 2-second limit, so each session's next call makes the
            // server abort its channel and throw.
            Thread.Sleep(3000);
            // An update after expiry is not repeated: it fails with KGnMarco's inactivity message.
            COMException ex = Assert.Throws<COMException>(() => cambios.AS_ApplyUpdates("INACTIVO", "otra", 0, out errores, ref owner));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
            // This read succeeds with the stored row, so KGnMarco must open a new session, log in
            // again and repeat the read.
            Assert.Equal("fila", registros.AS_GetRecords("INACTIVO", -1, out cuantos, 0, "", ref parametros, ref owner));
            // EjecutarSQL fails once on the expired session, and the next call on the same client
            // succeeds on a fresh one.
            Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
            Assert.Equal(0, sql.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
            // Like updates, BuscarFechaServidor reports the expiry instead of repeating the call.
            ex = Assert.Throws<COMException>(() => fecha.BuscarFechaServidor());
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
            // This client's login was refused, so the renewed login after expiry fails too, and
            // its message replaces the inactivity one.
            ex = Assert.Throws<COMException>(() => rechazado.AS_GetRecords("INACTIVO", -1, out cuantos, 0, "", ref parametros, ref owner));
            Assert.Equal("Usuario y clave son obligatorios", ex.Message);
        }
    }
}
