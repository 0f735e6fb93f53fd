/*
 * Runs KNmProav the way a COM host would, against AppServerService hosted in the same process on a
 * loopback port chosen in the constructor. xUnit creates a new instance for each test, so every
 * test gets its own host, port and KNmProav, and Dispose aborts that host afterwards. Most tests
 * log in first, because the service refuses any other call on a session that has not logged in.
 * The service answers with text built from the call's inputs plus the session's user and company,
 * so the assertions check both what KNmProav sent and what it handed back. ReiniciarServidor drops
 * the sessions so tests can check which calls reconnect and repeat the login.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmProavBD.Tests
{
    /// <summary>
    /// Drives KNmProav as a COM host does, against the stand-in application server started
    /// in-process on a free loopback port.
    /// </summary>
    public class KNmProavTests : IDisposable
    {
        /// <summary>
        /// The message is expected to end with this text when a call that does not reconnect runs
        /// on a dropped session.
        /// </summary>
        private const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        private readonly int port;
        private System.ServiceModel.ServiceHost host;
        private readonly KNmProav proav = new KNmProav();

        public KNmProavTests()
        {
            // Port 0 makes the OS pick a free port. The listener is stopped before Iniciar so that
            // the service host can bind that same port.
            System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.Program.Iniciar(port);
            // Set_Appserver runs before any test body, so every call in a test goes to this test's
            // own host.
            proav.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            host.Abort();
        }

        private int Ingresar(string password, out object dataOut, out string txtError)
        {
            // The user is always "ana", so an empty password gives result 1 with "Falta la
            // contraseña", while any other password logs in.
            return proav.ProgramLogin(new object[] { "ana", password }, out dataOut, out txtError);
        }

        private void Ingresar()
        {
            object dataOut;
            string txtError;
            Assert.Equal(0, Ingresar("clave", out dataOut, out txtError));
        }

        // Drops every session: the clients' channels fail on their next call.
        private void ReiniciarServidor()
        {
            host.Abort();
            // Reusing the same port keeps the address given to Set_Appserver valid, so only the
            // session is lost and the server can still be reached.
            host = AppServer.Program.Iniciar(port);
        }

        [Fact]
        public void ProgramLogin_DevuelveCeroOUnoConElError()
        {
            object dataOut;
            string txtError;
            // "ana" is not empty but the password is, so the service's check picks the password
            // message.
            Assert.Equal(1, Ingresar("", out dataOut, out txtError));
            Assert.Equal("Falta la contraseña", txtError);

            Assert.Equal(0, Ingresar("clave", out dataOut, out txtError));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            Assert.Equal("", txtError);
        }

        [Fact]
        public void AS_GetRecords_EnviaLosParametrosYVaciaParams()
        {
            Ingresar();
            object parametros = new object[] { "x", 5 };
            object ownerData = "o";
            int recsOut;
            object result = proav.AS_GetRecords("prov", 10, out recsOut, 0, "select", ref parametros, ref ownerData);
            // The service prints strings in quotes, arrays in brackets and null as null. empresa
            // is null because AsignaEmpresa was never called on this session.
            Assert.Equal("AS_GetRecords(\"prov\", 10, 0, \"select\", [\"x\", 5], \"o\") usuario=\"ana\" empresa=null", result);
            // The service sets RecsOut to the length of the Params array it received, which is 2
            // here.
            Assert.Equal(2, recsOut);
            // The service sends Params back as a one-element array, yet the caller's variable is
            // expected to end up as an empty string.
            Assert.Equal("", parametros);
            Assert.Equal(result, ownerData);
        }

        [Fact]
        public void AS_ApplyUpdates_DevuelveDBNullCuandoElServidorDevuelveNull()
        {
            Ingresar();
            object ownerData = "o";
            int errorCount;
            // The service returns null and sets OwnerData to Delta; KNmProav is expected to give
            // DBNull.Value in place of that null.
            Assert.Equal(DBNull.Value, proav.AS_ApplyUpdates("prov", "delta", 5, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            Assert.Equal("delta", ownerData);
        }

        [Fact]
        public void AS_DataRequest_EnviaLosDatos()
        {
            Ingresar();
            // StartsWith is used because the text goes on with the session's user and company.
            Assert.StartsWith("AS_DataRequest(\"prov\", [\"a\", 1])", (string)proav.AS_DataRequest("prov", new object[] { "a", 1 }));
        }

        [Fact]
        public void AS_GetProviderNames_Responde()
        {
            Ingresar();
            Assert.Equal("AS_GetProviderNames() usuario=\"ana\" empresa=null", proav.AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetParams_DevuelveOwnerData()
        {
            Ingresar();
            object ownerData = "o";
            object result = proav.AS_GetParams("prov", ref ownerData);
            Assert.StartsWith("AS_GetParams(\"prov\", \"o\")", (string)result);
            Assert.Equal(result, ownerData);
        }

        [Fact]
        public void AS_RowRequest_DevuelveOwnerData()
        {
            Ingresar();
            object ownerData = "o";
            object result = proav.AS_RowRequest("prov", "fila", 2, ref ownerData);
            Assert.StartsWith("AS_RowRequest(\"prov\", \"fila\", 2, \"o\")", (string)result);
            Assert.Equal(result, ownerData);
        }

        [Fact]
        public void AS_Execute_DevuelveParamsYOwnerData()
        {
            Ingresar();
            object parametros = "p";
            object ownerData = "o";
            proav.AS_Execute("prov", "update", ref parametros, ref ownerData);
            Assert.StartsWith("AS_Execute(\"prov\", \"update\", \"p\", \"o\")", (string)parametros);
            Assert.Equal(parametros, ownerData);
        }

        [Fact]
        public void Generic_DevuelveLaCuentaYElTexto()
        {
            Ingresar();
            object dataOut;
            // The service returns the length of pDataIN as the count, so two items give 2.
            Assert.Equal(2, proav.Generic(new object[] { "a", "b" }, out dataOut));
            Assert.StartsWith("Generic(\"a\", \"b\")", (string)((object[])dataOut)[0]);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            Ingresar();
            // The service runs in this same process and returns DateTime.Now, so a window of one
            // minute on each side is enough.
            Assert.InRange(proav.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_Responde()
        {
            Ingresar();
            proav.ActualizarSalidas("PRG01");
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveElTexto()
        {
            Ingresar();
            object dataOut;
            proav.BuscarPathProgramaArreglo(new object[] { "PRG01" }, "params", "A", "ana", out dataOut);
            Assert.StartsWith("BuscarPathProgramaArreglo([\"PRG01\"], \"params\", \"A\", \"ana\")", (string)((object[])dataOut)[0]);
        }

        [Fact]
        public void GenerarRMT_DevuelveLaCuenta()
        {
            Ingresar();
            Assert.Equal(3, proav.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresa_QuedaEnLaSesion()
        {
            Ingresar();
            proav.AsignaEmpresa(new object[] { "E01" });
            // The service keeps one instance per session, so the company stored by AsignaEmpresa
            // appears in later calls on the same channel.
            Assert.Equal("AS_GetProviderNames() usuario=\"ana\" empresa=\"E01\"", proav.AS_GetProviderNames());
        }

        [Fact]
        public void EjecutarSQL_DevuelveLaCuentaYElTexto()
        {
            Ingresar();
            object dataOut;
            string stError;
            // The service returns the number of inputs, here 1, and puts the same text in both
            // pDataOUT[0] and pStError.
            Assert.Equal(1, proav.EjecutarSQL(new object[] { "select 1" }, out dataOut, out stError));
            Assert.StartsWith("EjecutarSQL(\"select 1\")", (string)((object[])dataOut)[0]);
            Assert.Equal(((object[])dataOut)[0], stError);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Ingresar();
            proav.Dispose();
            // After Dispose, a call is expected to fail as a COMException whose message names
            // ObjectDisposedException.
            COMException e = Assert.Throws<COMException>(() => proav.AS_GetProviderNames());
            Assert.Contains("ObjectDisposedException", e.Message);
        }

        [Fact]
        public void FaultDelServidor_LlegaComoCOMExceptionConSuTexto()
        {
            object dataOut;
            // No login has happened yet, so the service's fault for an unlogged session is
            // expected to arrive as a COMException with exactly the fault's text.
            COMException e = Assert.Throws<COMException>(() => proav.Generic(new object[] { "a" }, out dataOut));
            Assert.Equal("La sesión no ha ingresado: llame primero a ProgramLogin", e.Message);

            Ingresar();
            object ownerData = "o";
            // The session is logged in now, so the call gets past the login check and fails only
            // on the empty ProviderName.
            e = Assert.Throws<COMException>(() => proav.AS_GetParams("", ref ownerData));
            Assert.Equal("ProviderName está vacío", e.Message);
        }

        [Fact]
        public void SesionPerdida_ReconectaYRepiteElLoginSoloDondeSeReintenta()
        {
            Ingresar();
            ReiniciarServidor();
            object parametros = new object[] { "x" };
            object ownerData = "o";
            int recsOut;
            // The restarted service begins with no user, so it would refuse the call. A result
            // that names "ana" shows that KNmProav reconnected and repeated the login before
            // retrying.
            Assert.EndsWith("usuario=\"ana\" empresa=null", (string)proav.AS_GetRecords("prov", 10, out recsOut, 0, "select", ref parametros, ref ownerData));

            ReiniciarServidor();
            object dataOut;
            string stError;
            Assert.Equal(1, proav.EjecutarSQL(new object[] { "select 1" }, out dataOut, out stError));
            Assert.EndsWith("usuario=\"ana\" empresa=null", stError);

            ReiniciarServidor();
            // Generic is expected not to reconnect, so it fails with the inactivity message.
            COMException e = Assert.Throws<COMException>(() => proav.Generic(new object[] { "a" }, out dataOut));
            Assert.EndsWith(Inactividad, e.Message);
        }

        [Fact]
        public void SesionPerdida_LoginRepetidoFallido_LlevaSuError()
        {
            object dataOut;
            string txtError;
            Assert.Equal(1, Ingresar("", out dataOut, out txtError));
            ReiniciarServidor();
            object parametros = new object[] { "x" };
            object ownerData = "o";
            int recsOut;
            // The login above failed with an empty password. When AS_GetRecords repeats that login
            // after the restart, the same failure is expected to come back as a COMException with
            // the login's error text.
            COMException e = Assert.Throws<COMException>(() => proav.AS_GetRecords("prov", 10, out recsOut, 0, "select", ref parametros, ref ownerData));
            Assert.Equal("Falta la contraseña", e.Message);
        }

        [Fact]
        public void DBNull_LlegaComoUnTextoVacio()
        {
            Ingresar();
            object parametros = DBNull.Value;
            object ownerData = "o";
            int recsOut;
            // The service prints [""] for the DBNull.Value sent as Params: an array holding one
            // empty string.
            Assert.StartsWith("AS_GetRecords(\"prov\", 10, 0, \"select\", [\"\"], \"o\")", (string)proav.AS_GetRecords("prov", 10, out recsOut, 0, "select", ref parametros, ref ownerData));
            Assert.StartsWith("AS_DataRequest(\"prov\", [\"\"])", (string)proav.AS_DataRequest("prov", DBNull.Value));
            object dataOut;
            // Generic is expected to receive a one-element array, because the service returns
            // pDataIN.Length, which is 1.
            Assert.Equal(1, proav.Generic(DBNull.Value, out dataOut));
            Assert.StartsWith("Generic(\"\")", (string)((object[])dataOut)[0]);
        }

        [Fact]
        public void LlamadaAntesDeSet_Appserver_LanzaCOMException()
        {
            object dataOut;
            // This KNmProav never had Set_Appserver called, so it has no server address, and the
            // call is expected to fail as a COMException.
            Assert.Throws<COMException>(() => new KNmProav().Generic(new object[] { "a" }, out dataOut));
        }
    }
}
