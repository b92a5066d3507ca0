using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServerBridge.Stubs;
using Xunit;

namespace AppServerBridge.Tests
{
    /// <summary>
    /// Each test opens the stand-in on a free loopback port and drives it through AppServerProxy
    /// as the desktop client does.
    /// </summary>
    public class AppServerProxyTests : IDisposable
    {
        private readonly int port;
        /// <summary>
        /// Stays null in tests that never call Conectar, so Dispose has nothing to close for them.
        /// </summary>
        private ServiceHost host;
        /// <summary>
        /// xUnit builds a new instance for each test, so no session or credentials carry over
        /// between tests.
        /// </summary>
        private readonly AppServerProxy proxy = new AppServerProxy();

        public AppServerProxyTests()
        {
            // Port 0 makes the system pick a free loopback port. The listener is stopped at once
            // so that AppServer.Open can bind that same port later.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            port = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
        }

        /// <summary>
        /// Close, not Abort: under Mono an aborted net.tcp host can crash the process from its
        /// accept callback. A host that never accepted a session can take a minute to close, so
        /// it is only opened by the tests that connect.
        /// </summary>
        public void Dispose()
        {
            if (host != null)
            {
                host.Close();
            }
        }

        private void Conectar()
        {
            host = AppServer.Open(port);
            // The service name matches the "/AppServer" path that AppServer.Open gives its
            // endpoint.
            proxy.Set_Appserver("localhost:" + port, "AppServer");
        }

        private int Ingresar(string usuario, out object salida, out string error)
        {
            Conectar();
            return proxy.ProgramLogin(new object[] { usuario, "clave" }, out salida, out error);
        }

        private void Ingresar()
        {
            object salida;
            string error;
            // "pepe" is the user that Respuesta appends as "usuario: pepe" to every answer in the
            // tests below.
            Assert.Equal(0, Ingresar("pepe", out salida, out error));
        }

        /// <summary>
        /// Drops every session of the stand-in and opens it again on the same port.
        /// </summary>
        private void CaerServidor()
        {
            host.Close();
            // The new host serves fresh per-session instances whose user is unset, so any call on
            // them faults until a new ProgramLogin is made.
            host = AppServer.Open(port);
        }

        [Fact]
        public void UnaLlamadaAntesDeSetAppserverLlegaComoCOMException()
        {
            // With no server set, a call fails as a COMException, the same form as a server fault.
            Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
        }

        [Fact]
        public void ProgramLoginDevuelveCodigoSalidaYError()
        {
            object salida;
            string error;
            Assert.Equal(0, Ingresar("pepe", out salida, out error));
            Assert.Equal(new object[] { "pepe" }, (object[])salida);
            Assert.Equal("", error);

            Assert.Equal(1, proxy.ProgramLogin(new object[] { "", "clave" }, out salida, out error));
            Assert.Contains("Usuario vacío", error);
        }

        [Fact]
        public void ProgramLoginDevuelveUnoConElErrorDeTransporte()
        {
            Ingresar();
            CaerServidor();
            object salida;
            string error;
            Assert.Equal(1, proxy.ProgramLogin(new object[] { "pepe", "clave" }, out salida, out error));
            // On a transport failure the proxy gives the integer 0 in salida, not an array, so a
            // caller must check the code before casting salida to object[].
            Assert.Equal(0, salida);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void UnaFallaDelServidorLlegaComoCOMExceptionConSuTexto()
        {
            Conectar();
            COMException e = Assert.Throws<COMException>(() => proxy.AS_GetProviderNames());
            Assert.Contains("requiere ProgramLogin", e.Message);
        }

        [Fact]
        public void AS_GetRecordsEnvuelveElEscalarYLimpiaParams()
        {
            Ingresar();
            int registros;
            object parametros = 5;
            object ownerData = "propietario";
            object respuesta = proxy.AS_GetRecords("Proveedor", 10, out registros, 0, null, ref parametros, ref ownerData);
            Assert.Equal("AS_GetRecords(Proveedor, 10, 0, , {5}, propietario) usuario: pepe", respuesta);
            Assert.Equal(1, registros);
            // After the call the proxy leaves Params as an empty string, not as the array it sent.
            Assert.Equal("", parametros);

            parametros = DBNull.Value;
            respuesta = proxy.AS_GetRecords("Proveedor", 10, out registros, 0, "SELECT 1", ref parametros, ref ownerData);
            // DBNull goes out as an empty array, printed as "{}".
            Assert.Contains("SELECT 1, {}", (string)respuesta);
            Assert.Equal(1, registros);
        }

        [Fact]
        public void AS_ApplyUpdatesDevuelveDBNullPorElNuloDelServidor()
        {
            Ingresar();
            int errores;
            object ownerData = "propietario";
            Assert.Equal(DBNull.Value, proxy.AS_ApplyUpdates("Proveedor", "delta", 3, out errores, ref ownerData));
            Assert.Equal(0, errores);
            Assert.Equal("AS_ApplyUpdates(Proveedor, delta, 3, propietario) usuario: pepe", ownerData);
        }

        [Fact]
        public void AS_DataRequestEnviaElArregloYDBNullComoVacio()
        {
            Ingresar();
            Assert.Equal("AS_DataRequest(Proveedor, {a, b}) usuario: pepe", proxy.AS_DataRequest("Proveedor", new object[] { "a", "b" }));
            Assert.Equal("AS_DataRequest(Proveedor, {}) usuario: pepe", proxy.AS_DataRequest("Proveedor", DBNull.Value));
            // A value that is neither an array nor DBNull fails in the proxy with a plain
            // InvalidCastException; GenerarRMT below wraps the same failure in a COMException
            // instead.
            Assert.Throws<InvalidCastException>(() => proxy.AS_DataRequest("Proveedor", "dato"));
        }

        [Fact]
        public void AS_GetProviderNamesResponde()
        {
            Ingresar();
            Assert.Equal("AS_GetProviderNames() usuario: pepe", proxy.AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetParamsResponde()
        {
            Ingresar();
            object ownerData = "propietario";
            Assert.Equal("AS_GetParams(Proveedor, propietario) usuario: pepe", proxy.AS_GetParams("Proveedor", ref ownerData));
        }

        [Fact]
        public void AS_RowRequestResponde()
        {
            Ingresar();
            object ownerData = "propietario";
            Assert.Equal("AS_RowRequest(Proveedor, fila, 2, propietario) usuario: pepe", proxy.AS_RowRequest("Proveedor", "fila", 2, ref ownerData));
        }

        [Fact]
        public void AS_ExecuteDevuelveOwnerData()
        {
            Ingresar();
            object parametros = "parametro";
            object ownerData = "propietario";
            proxy.AS_Execute("Proveedor", "DELETE", ref parametros, ref ownerData);
            Assert.Equal("AS_Execute(Proveedor, DELETE, parametro, propietario) usuario: pepe", ownerData);
        }

        [Fact]
        public void GenericEnviaElArregloYDBNullComoVacio()
        {
            Ingresar();
            object salida;
            // The array is passed as Respuesta's params array itself, so the text shows
            // "Generic(a, b)" without braces, and the return value is pDataIN.Length, 2.
            Assert.Equal(2, proxy.Generic(new object[] { "a", "b" }, out salida));
            Assert.Equal(new object[] { "Generic(a, b) usuario: pepe" }, (object[])salida);
            Assert.Equal(1, proxy.Generic(DBNull.Value, out salida));
            Assert.Throws<InvalidCastException>(() => proxy.Generic("dato", out salida));
        }

        [Fact]
        public void BuscarFechaServidorDevuelveLaFechaDelServidor()
        {
            Ingresar();
            Assert.InRange(proxy.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasLlegaAlServidor()
        {
            Ingresar();
            // ActualizarSalidas returns nothing, so the test captures Console output, where
            // Respuesta writes every answer. The host is in this process, so its output lands in
            // the redirected writer.
            TextWriter consola = Console.Out;
            StringWriter registro = new StringWriter();
            Console.SetOut(registro);
            try
            {
                proxy.ActualizarSalidas("PROG01");
            }
            finally
            {
                // Console is restored in finally so that a failing call does not leave later tests
                // writing to the StringWriter.
                Console.SetOut(consola);
            }
            Assert.Contains("ActualizarSalidas(PROG01) usuario: pepe", registro.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArregloDevuelveLaRespuesta()
        {
            Ingresar();
            object salida;
            proxy.BuscarPathProgramaArreglo(new object[] { "PROG01" }, "p", "A", "pepe", out salida);
            // pArrPrograma is one argument among several, so Texto prints it with braces as
            // "{PROG01}".
            Assert.Equal(new object[] { "BuscarPathProgramaArreglo({PROG01}, p, A, pepe) usuario: pepe" }, (object[])salida);
        }

        [Fact]
        public void GenerarRMTEnviaElArregloYEnvuelveElErrorDeConversion()
        {
            Ingresar();
            Assert.Equal(3, proxy.GenerarRMT(new object[] { "a", "b", "c" }));
            // Here the cast failure is wrapped: the COMException message carries the
            // InvalidCastException's type name.
            COMException e = Assert.Throws<COMException>(() => proxy.GenerarRMT("dato"));
            Assert.Contains("System.InvalidCastException", e.Message);
        }

        [Fact]
        public void AsignaEmpresaApareceEnLocalQuery()
        {
            Ingresar();
            // The company is stored in the session, so a later call on the same session shows "
            // empresa: 01"; this shows the proxy keeps one session across calls.
            proxy.AsignaEmpresa(new object[] { "01" });
            object salida;
            string error;
            Assert.Equal(0, proxy.LocalQuery(new object[] { "SELECT 2" }, out salida, out error));
            Assert.Equal(new object[] { "LocalQuery(SELECT 2) usuario: pepe empresa: 01" }, (object[])salida);
            Assert.Equal("", error);
        }

        [Fact]
        public void EjecutarSQLDevuelveLaRespuesta()
        {
            Ingresar();
            object salida;
            string error;
            Assert.Equal(0, proxy.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            // As with Generic, the single-element array becomes Respuesta's argument list, giving
            // "EjecutarSQL(SELECT 1)".
            Assert.Equal(new object[] { "EjecutarSQL(SELECT 1) usuario: pepe" }, (object[])salida);
            Assert.Equal("", error);
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            Ingresar();
            proxy.Dispose();
            // After Dispose, a call fails the same way as a call made before Set_Appserver.
            Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
        }

        /// <summary>
        /// Under Mono a dropped channel surfaces as a TimeoutException, which these three calls
        /// retry; the other provider calls retry only a CommunicationException.
        /// </summary>
        [Theory]
        [InlineData("AS_GetRecords")]
        [InlineData("AS_ApplyUpdates")]
        [InlineData("EjecutarSQL")]
        public void TrasUnaCaidaReconectaEIngresaDeNuevo(string operacion)
        {
            Ingresar();
            CaerServidor();
            object ownerData = "propietario";
            object parametros = "parametro";
            object salida;
            string error;
            int numero;
            object respuesta;
            switch (operacion)
            {
                case "AS_GetRecords":
                    respuesta = proxy.AS_GetRecords("Proveedor", 1, out numero, 0, "", ref parametros, ref ownerData);
                    break;
                case "AS_ApplyUpdates":
                    proxy.AS_ApplyUpdates("Proveedor", "delta", 0, out numero, ref ownerData);
                    respuesta = ownerData;
                    break;
                default:
                    proxy.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error);
                    respuesta = ((object[])salida)[0];
                    break;
            }
            Assert.StartsWith(operacion + "(", (string)respuesta);
            Assert.EndsWith("usuario: pepe", (string)respuesta);
        }

        [Fact]
        public void TrasUnaCaidaUnIngresoFallidoSeLanza()
        {
            object salida;
            string error;
            // Ingresar also connects, so the proxy holds the failed credentials of user "" from
            // here on.
            Assert.Equal(1, Ingresar("", out salida, out error));
            CaerServidor();
            object parametros = "parametro";
            object ownerData = "";
            int registros;
            COMException e = Assert.Throws<COMException>(() => proxy.AS_GetRecords("Proveedor", 1, out registros, 0, "", ref parametros, ref ownerData));
            // The reconnect repeats the failing login, and the COMException message is exactly
            // that login's error text, not a transport message.
            Assert.Equal(error, e.Message);
        }

        [Fact]
        public void TrasUnaCaidaGenericNoReintentaYDaElMensajeDeInactividad()
        {
            Ingresar();
            CaerServidor();
            object salida;
            COMException e = Assert.Throws<COMException>(() => proxy.Generic(new object[] { "a" }, out salida));
            // Generic makes no retry, so the dropped channel surfaces in the COMException message
            // as the inactivity message.
            Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
        }

        [Fact]
        public void TrasUnaCaidaAS_ExecuteNoReintenta()
        {
            Ingresar();
            CaerServidor();
            object parametros = "parametro";
            object ownerData = "";
            // AS_Execute makes no reconnect, so the dropped session surfaces as a COMException.
            Assert.Throws<COMException>(() => proxy.AS_Execute("Proveedor", "", ref parametros, ref ownerData));
        }
    }
}
