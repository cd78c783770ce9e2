using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmTortenexWCF;
using Xunit;

// Mono's ServiceHosts race when two are built at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KNmTortenexBD.Tests
{
    /// <summary>
    /// Each test hosts the stand-in application server on a loopback port and connects a
    /// KNmTortenex to it with Set_Appserver, as a COM client does.
    /// </summary>
    public class KNmTortenexTests : IDisposable
    {
        private const int Puerto = 18090;
        /// <summary>
        /// Text the tests expect at the end of a COMException when the channel to the server is
        /// lost or times out.
        /// </summary>
        private const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// A field initializer, so the host is already open when the constructor connects the
        /// client.
        /// </summary>
        private ServiceHost host = Servicio.Abrir(Puerto);
        private readonly KNmTortenex servidor = new KNmTortenex();
        /// <summary>
        /// ownerData starts as "" and is passed by ref through the provider calls; one test sets
        /// its own value.
        /// </summary>
        private object datos, ownerData = "";
        private string error;
        private int cuenta;

        public KNmTortenexTests()
        {
            servidor.Set_Appserver("localhost:" + Puerto, "KNmTortenexWCF");
        }

        public void Dispose()
        {
            servidor.Dispose();
            // The test itself may already have closed the host.
            host.Close();
        }

        private void Login()
        {
            Assert.Equal(0, servidor.ProgramLogin(new object[] { "usuario" }, out datos, out error));
        }

        /// <summary>Drops every session: the server is closed and opened again.</summary>
        private void ReabrirServidor()
        {
            // The old host must be closed first, since the new one binds the same port. The new
            // host starts with no session, so the client's next call finds no user there.
            host.Close();
            host = Servicio.Abrir(Puerto);
        }

        [Fact]
        public void ProgramLogin_DevuelveResultadoDatosYError()
        {
            Assert.Equal(0, servidor.ProgramLogin(new object[] { "usuario", 7 }, out datos, out error));
            Assert.Equal(new object[] { "usuario", 7 }, datos);
            Assert.Equal("", error);

            // An empty user gives a result of 1 with the message in error, not an exception.
            Assert.Equal(1, servidor.ProgramLogin(new object[] { "" }, out datos, out error));
            Assert.Equal("Falta el usuario", error);
        }

        [Fact]
        public void SinServidor_ProgramLoginDevuelveCeroConElError()
        {
            Login();
            host.Close();
            // With the host gone, ProgramLogin is still expected to return 0, with the failure
            // only in the error text.
            Assert.Equal(0, servidor.ProgramLogin(new object[] { "usuario" }, out datos, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void SinServidor_BuscarFechaServidorAvisaInactividad()
        {
            Login();
            host.Close();
            COMException ex = Assert.Throws<COMException>(() => servidor.BuscarFechaServidor());
            // Other calls throw instead, and the message ends with two spaces and the inactivity
            // text.
            Assert.EndsWith("  " + Inactividad, ex.Message);
        }

        [Fact]
        public void SinLogin_LaFaultExceptionLlegaComoCOMException()
        {
            COMException ex = Assert.Throws<COMException>(() => servidor.GenerarRMT(new object[] { 1 }));
            Assert.Equal("Debe ingresar (ProgramLogin) antes de usar el servidor", ex.Message);
        }

        [Fact]
        public void Generic_EnviaDBNullComoArregloConTextoVacio()
        {
            Login();
            Assert.Equal(2, servidor.Generic(new object[] { "a", 2 }, out datos));
            Assert.Equal(new object[] { "a", 2 }, datos);

            Assert.Equal(1, servidor.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, datos);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            Assert.InRange(servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidorConElUsuario()
        {
            Login();
            TextWriter consola = Console.Out;
            StringWriter salida = new StringWriter();
            Console.SetOut(salida);
            try
            {
                servidor.ActualizarSalidas("NM0001");
            }
            finally
            {
                Console.SetOut(consola);
            }
            Assert.Contains("usuario: NM0001", salida.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_SoloAceptaArreglos()
        {
            Login();
            servidor.BuscarPathProgramaArreglo(new object[] { "p1", "p2" }, "-x", "A", "usuario", out datos);
            Assert.Equal(new object[] { "p1 -x", "p2 -x" }, datos);

            // A plain string instead of an array is rejected with a COMException.
            Assert.Throws<COMException>(() => servidor.BuscarPathProgramaArreglo("p1", "-x", "A", "usuario", out datos));
        }

        [Fact]
        public void GenerarRMT_DevuelveLaRespuestaDelServidor()
        {
            Login();
            Assert.Equal(3, servidor.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void AsignaEmpresa_y_EjecutarSQL()
        {
            Login();
            servidor.AsignaEmpresa(new object[] { "01" });
            Assert.Equal(0, servidor.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            // The company set by AsignaEmpresa stays in the session and comes back first, ahead of
            // the SQL text.
            Assert.Equal(new object[] { "01", "SELECT 1" }, datos);

            Assert.Equal(1, servidor.EjecutarSQL(new object[] { "" }, out datos, out error));
            Assert.Equal("Falta el texto SQL", error);
        }

        [Fact]
        public void AS_ApplyUpdates_AS_GetRecords_y_AS_GetProviderNames()
        {
            Login();
            Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("empleados", "delta", 0, out cuenta, ref ownerData));
            Assert.Equal(0, cuenta);
            servidor.AS_ApplyUpdates("cargos", "otro delta", 0, out cuenta, ref ownerData);
            // The expected order follows the order of the two AS_ApplyUpdates calls.
            Assert.Equal("empleados,cargos", servidor.AS_GetProviderNames());

            object parametros = new object[] { "a", "b" };
            // The stored delta wins over CommandText. cuenta is the length of the two-element
            // array, and the ref parameter is expected back as "".
            Assert.Equal("delta", servidor.AS_GetRecords("empleados", -1, out cuenta, 0, "SELECT", ref parametros, ref ownerData));
            Assert.Equal(2, cuenta);
            Assert.Equal("", parametros);

            // Without data for the provider, the stand-in answers with CommandText.
            parametros = DBNull.Value;
            // A null CommandText is expected back as "", and DBNull parameters count as one
            // element.
            Assert.Equal("", servidor.AS_GetRecords("ninguno", -1, out cuenta, 0, null, ref parametros, ref ownerData));
            Assert.Equal(1, cuenta);
        }

        [Fact]
        public void AS_DataRequest_SoloAceptaArreglosODBNull()
        {
            Login();
            Assert.Equal(3, servidor.AS_DataRequest("empleados", new object[] { 1, 2, 3 }));
            Assert.Equal(1, servidor.AS_DataRequest("empleados", DBNull.Value));
            // A value that is neither an array nor DBNull gives InvalidCastException, which is not
            // turned into a COMException.
            Assert.Throws<InvalidCastException>(() => servidor.AS_DataRequest("empleados", "a"));
        }

        [Fact]
        public void AS_GetParams_AS_RowRequest_y_AS_Execute()
        {
            Login();
            ownerData = "dueño";
            Assert.Equal("dueño", servidor.AS_GetParams("empleados", ref ownerData));
            Assert.Equal("fila 1", servidor.AS_RowRequest("empleados", "fila 1", 0, ref ownerData));

            object parametros = "";
            servidor.AS_Execute("empleados", "DELETE", ref parametros, ref ownerData);
            Assert.Equal("DELETE", parametros);
        }

        [Fact]
        public void Reconexion_RepiteElLoginYReintenta()
        {
            Login();
            ReabrirServidor();
            object parametros = "a";
            Assert.Equal("SELECT", servidor.AS_GetRecords("empleados", -1, out cuenta, 0, "SELECT", ref parametros, ref ownerData));
        }

        [Fact]
        public void Reconexion_TrasUnTimeoutNoReenviaLasEscrituras()
        {
            // Under Mono the first call after the server is reopened times out. A write is not
            // sent again, but the channel and the login are rebuilt.
            Login();
            ReabrirServidor();
            COMException ex = Assert.Throws<COMException>(() => servidor.AS_ApplyUpdates("empleados", "delta", 0, out cuenta, ref ownerData));
            Assert.EndsWith(Inactividad, ex.Message);
            // An empty provider list shows that the delta was never stored on the reopened server.
            Assert.Equal("", servidor.AS_GetProviderNames());

            ReabrirServidor();
            ex = Assert.Throws<COMException>(() => servidor.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            // A second reopen shows the same for EjecutarSQL, here with two spaces before the
            // text.
            Assert.EndsWith("  " + Inactividad, ex.Message);
        }

        [Fact]
        public void Reconexion_ConLoginFallidoEsCOMException()
        {
            Assert.Equal(1, servidor.ProgramLogin(new object[] { "" }, out datos, out error));
            ReabrirServidor();
            // The login the client replays is the failed one, so its error text becomes the whole
            // message.
            COMException ex = Assert.Throws<COMException>(() => servidor.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal("Falta el usuario", ex.Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Login();
            servidor.Dispose();
            COMException ex = Assert.Throws<COMException>(() => servidor.BuscarFechaServidor());
            // After Dispose, the message starts with the name of the exception type.
            Assert.StartsWith("System.ObjectDisposedException", ex.Message);
        }

        [Fact]
        public void Dispose_NoFallaTrasPerderLaSesion()
        {
            Login();
            host.Close();
            Assert.Throws<COMException>(() => servidor.BuscarFechaServidor());
            // Dispose must return normally after the channel has failed; nothing else is asserted.
            servidor.Dispose();
        }
    }
}
