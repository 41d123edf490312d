using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using KNmMotcoBD;
using Xunit;

namespace KNmMotcoBD.Tests
{
    /// <summary>
    /// Drives a real KNmMotco, as the MIDAS client does, against the stand-in application server
    /// opened on a free localhost port.
    /// </summary>
    public class KNmMotcoTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this list holds only the hosts of the
        /// running test.
        /// </summary>
        private readonly List<ServiceHost> hosts = new List<ServiceHost>();

        private KNmMotco Conectar(int segundosInactividad = 600, bool iniciarSesion = true)
        {
            // Binding to port 0 makes the system assign a free port, which is read back and
            // released so the host can claim it.
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            var puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            hosts.Add(AppServer.AppServerHost.Abrir(puerto, segundosInactividad));
            var motco = new KNmMotco();
            motco.Set_Appserver("localhost", puerto.ToString());
            object datos;
            string error;
            if (iniciarSesion)
            {
                // Signing in here lets most tests start from a live session; the login test passes
                // false so it can see the refusal itself.
                Assert.Equal(0, motco.ProgramLogin(new object[] { "usuario", "clave" }, out datos, out error));
            }
            return motco;
        }

        public void Dispose()
        {
            // Abort shuts each host down at once without waiting for open sessions to close.
            hosts.ForEach(h => h.Abort());
        }

        [Fact]
        public void CallsBeforeSetAppserverFailWithComException()
        {
            var motco = new KNmMotco();
            object dataOut;
            // No host or port has been set yet, so the client is expected to fail with
            // COMException rather than a WCF error.
            Assert.Throws<COMException>(() => motco.BuscarFechaServidor());
            Assert.Throws<COMException>(() => motco.Generic(new object[] { "x" }, out dataOut));
        }

        [Fact]
        public void ProgramLoginSignsInOrReturnsTheServersRefusal()
        {
            var motco = Conectar(iniciarSesion: false);
            object datos;
            string error;
            // The server refuses an empty password with code 1 and its own text, and the same
            // client can still sign in successfully afterwards.
            Assert.Equal(1, motco.ProgramLogin(new object[] { "usuario", "" }, out datos, out error));
            Assert.Equal("Usuario o clave vacíos", error);
            Assert.Equal(0, motco.ProgramLogin(new object[] { "usuario", "clave" }, out datos, out error));
            Assert.Equal("usuario", ((object[])datos)[0]);
            Assert.Equal("", error);
        }

        [Fact]
        public void ProvidersKeepWhatApplyUpdatesWritesForGetRecords()
        {
            var motco = Conectar();
            object ownerData = null, parametros = DBNull.Value;
            int errores, registros;
            Assert.Equal(DBNull.Value, motco.AS_ApplyUpdates("Empleados", new byte[] { 1, 2, 3 }, 0, out errores, ref ownerData));
            // The packet is kept on the host rather than in the session, and it comes back byte
            // for byte.
            Assert.Equal(new byte[] { 1, 2, 3 }, motco.AS_GetRecords("Empleados", -1, out registros, 0, null, ref parametros, ref ownerData));
            // parametros comes back as "" whether DBNull.Value or 5 went in.
            Assert.Equal("", parametros);
            parametros = 5;
            motco.AS_GetRecords("Empleados", -1, out registros, 0, "", ref parametros, ref ownerData);
            Assert.Equal("", parametros);
            Assert.Equal("Empleados", motco.AS_GetProviderNames());
        }

        [Fact]
        public void ServerServicesAnswerFromTheSessionAndTheInput()
        {
            var motco = Conectar();
            object datos;
            motco.AsignaEmpresa(new object[] { "EMP01" });
            motco.ActualizarSalidas("NM001");
            Assert.Equal(1, motco.Generic(new object[] { "uno" }, out datos));
            // The echo starts with the session's user, company and recorded outputs, then appends
            // the input; the result is the input's length, 1.
            Assert.Equal(new object[] { "usuario", "EMP01", "NM001", "uno" }, (object[])datos);
            // DBNull.Value is expected to reach the server as a one-element array whose element
            // reads as empty, which makes both the count and the fourth entry of the echo come out
            // this way.
            Assert.Equal(1, motco.Generic(DBNull.Value, out datos));
            Assert.Equal("", ((object[])datos)[3]);
            Assert.InRange(motco.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            motco.BuscarPathProgramaArreglo(new object[] { "NM001" }, "p=1", "A", "usuario", out datos);
            Assert.Equal(new object[] { "A/usuario/NM001?p=1" }, (object[])datos);
            Assert.Equal(2, motco.GenerarRMT(new object[] { "NM001", 2026 }));
            Assert.Equal("Empleados: 1 dato(s) []", motco.AS_DataRequest("Empleados", DBNull.Value));
        }

        [Fact]
        public void EjecutarSQLReturnsTheServersAnswer()
        {
            var motco = Conectar();
            object datos;
            string error;
            // No company was assigned in this session, so the text reads "usuario@:", and the
            // count is 2 elements minus the statement, which gives 1.
            Assert.Equal(1, motco.EjecutarSQL(new object[] { "SELECT 1 WHERE ID = ?", 5 }, out datos, out error));
            Assert.Equal(new object[] { "usuario@: SELECT 1 WHERE ID = ?" }, (object[])datos);
        }

        [Fact]
        public void ServerFaultsComeBackAsComExceptionWithTheServersText()
        {
            var motco = Conectar();
            object parametros = null, ownerData = null;
            // The server faults on an empty command, and the client must carry the server's text
            // inside the COMException.
            var ex = Assert.Throws<COMException>(() => motco.AS_Execute("Empleados", "", ref parametros, ref ownerData));
            Assert.Contains("el comando está vacío", ex.Message);
        }

        [Fact]
        public void ExpiredSessionReconnectsSignsInAgainAndRetries()
        {
            // A 1-second limit followed by the 2-second sleep lets the next call find the session
            // expired, so the server aborts the channel.
            var motco = Conectar(1);
            object ownerData = null, parametros = "", datos;
            int errores, registros;
            motco.AS_ApplyUpdates("Empleados", new byte[] { 7 }, 0, out errores, ref ownerData);
            Thread.Sleep(2000);
            // Getting {7} back shows that the client reconnected, signed in again and retried,
            // since a new session starts unsigned and the packet survives on the host.
            Assert.Equal(new byte[] { 7 }, motco.AS_GetRecords("Empleados", -1, out registros, 0, "", ref parametros, ref ownerData));
            Assert.Equal(1, motco.Generic(new object[] { "x" }, out datos));
        }

        [Fact]
        public void ExpiredSessionFailsWithTheInactivityMessageWhereNotRetried()
        {
            // Under Mono an expired session comes back as a timeout, after which a statement or a
            // delta, which the server may already have run, must not be sent again.
            var motcos = new[] { Conectar(1), Conectar(1), Conectar(1) };
            object ownerData = null, datos;
            string error;
            int errores;
            Thread.Sleep(2000);
            foreach (var ex in new[]
            {
                Assert.Throws<COMException>(() => motcos[0].AS_GetProviderNames()),
                Assert.Throws<COMException>(() => motcos[1].EjecutarSQL(new object[] { "DELETE FROM EMPLEADOS" }, out datos, out error)),
                Assert.Throws<COMException>(() => motcos[2].AS_ApplyUpdates("Empleados", new byte[] { 7 }, 0, out errores, ref ownerData)),
            })
            {
                Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
            }
        }

        [Fact]
        public void CallsAfterDisposeFailWithComException()
        {
            var motco = Conectar();
            motco.Dispose();
            // Once the client is disposed, calls are expected to fail as COMException instead of
            // reaching the server.
            Assert.Throws<COMException>(() => motco.BuscarFechaServidor());
        }
    }
}
