/*
 * Drives the KBpRanki client through login, the provider calls, the program calls and the error
 * paths against ServidorKBpRanki hosted inside the test process. xUnit builds a new instance per
 * test, so the host field opens the server and Dispose closes it, freeing the fixed port for the
 * next test. Conectado returns a client already past ProgramLogin, which every other server call
 * needs. Provider rows live in a static dictionary that outlives each host, so tests use distinct
 * provider names.
 */
using KBpRankiBD;
using KBpRankiWCF;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KBpRankiBD.Tests
{
    // Each test opens the stand-in server in-process on one port; the tests of this class run one after another.
    public class KBpRankiTests : IDisposable
    {
        private const int Puerto = 18090;
        private ServiceHost host = ServidorKBpRanki.Abrir(Puerto);
        private object owner = null;

        public void Dispose()
        {
            host.Close();
        }

        private static KBpRanki Conectado()
        {
            var ranki = new KBpRanki();
            ranki.Set_Appserver("localhost", Puerto.ToString());
            object dataOut;
            string error;
            Assert.Equal(0, ranki.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
            return ranki;
        }

        [Fact]
        public void ProgramLogin_DevuelveDatosOError()
        {
            using (var ranki = new KBpRanki())
            {
                ranki.Set_Appserver("localhost", Puerto.ToString());
                object dataOut;
                string error;
                Assert.Equal(0, ranki.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
                Assert.Equal("ana", ((object[])dataOut)[0]);
                Assert.Equal(1, ranki.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
                Assert.Equal("Usuario y clave son obligatorios", error);
            }
        }

        [Fact]
        public void ProveedorMidas_GuardaYDevuelveFilas()
        {
            using (var ranki = Conectado())
            {
                int errores, recs;
                var filas = new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } };
                // The server's AS_ApplyUpdates returns null, which the client is expected to hand
                // back as DBNull.Value.
                Assert.Equal(DBNull.Value, ranki.AS_ApplyUpdates("Empleados", filas, 0, out errores, ref owner));

                object parametros = DBNull.Value;
                // Both rows coming back means the server saw "" as Params[0], its match-all
                // filter, and Count -1 skips the Take; parametros then reads "" instead of DBNull.
                Assert.Equal(filas, ranki.AS_GetRecords("Empleados", -1, out recs, 0, null, ref parametros, ref owner));
                Assert.Equal("", parametros);
                parametros = 2;
                // Filter 2 is compared with each row's first cell, so only {2, Luis} matches and
                // RecsOut is 1.
                Assert.Equal(new object[] { filas[1] }, ranki.AS_GetRecords("Empleados", -1, out recs, 0, null, ref parametros, ref owner));
                Assert.Equal(1, recs);
                Assert.Equal("", parametros);

                Assert.Contains("Empleados", ((string)ranki.AS_GetProviderNames()).Split(','));
                object nuevos = new object[] { "activos" };
                ranki.AS_Execute("Empleados", "UPDATE", ref nuevos, ref owner);
                Assert.Equal(nuevos, ranki.AS_GetParams("Empleados", ref owner));
                Assert.Equal(filas[1], ranki.AS_RowRequest("Empleados", new object[] { 2 }, 0, ref owner));
                // AS_DataRequest echoes Data, so the DBNull sent arrives back as {""}, the same as
                // in the Generic test.
                Assert.Equal(new object[] { "" }, ranki.AS_DataRequest("Empleados", DBNull.Value));
            }
        }

        [Fact]
        public void Generic_EnviaArregloODBNull()
        {
            using (var ranki = Conectado())
            {
                object dataOut;
                Assert.Equal(0, ranki.Generic(new object[] { "P01", 3 }, out dataOut));
                Assert.Equal(new object[] { "P01", 3 }, dataOut);
                ranki.Generic(DBNull.Value, out dataOut);
                Assert.Equal(new object[] { "" }, dataOut);
            }
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveElReloj()
        {
            using (var ranki = Conectado())
            {
                // The server answers with its DateTime.Now from this same process, so a one-minute
                // window either side suffices.
                Assert.InRange(ranki.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void Programas_LleganAlServidor()
        {
            // The in-process server prints each call to Console.Out, so it is swapped for a
            // StringWriter; the finally block restores it even when an assert fails.
            var salida = new StringWriter();
            var consola = Console.Out;
            Console.SetOut(salida);
            try
            {
                using (var ranki = Conectado())
                {
                    ranki.ActualizarSalidas("P01");
                    ranki.AsignaEmpresa(new object[] { "E07" });
                    object paths;
                    ranki.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "", "A", "ana", out paths);
                    Assert.EndsWith("P02.exe", (string)((object[])paths)[1]);
                    Assert.Equal(2, ((object[])paths).Length);
                    Assert.Equal(0, ranki.GenerarRMT(new object[] { "R1" }));
                    Assert.Equal(1, ranki.GenerarRMT(new object[0]));
                }
            }
            finally
            {
                Console.SetOut(consola);
            }
            // Texto wraps the params array in braces: ActualizarSalidas passes one string, giving
            // {P01}, and AsignaEmpresa's object[] becomes the params array itself, giving {E07},
            // not nested braces.
            Assert.Contains("ActualizarSalidas {P01}", salida.ToString());
            Assert.Contains("AsignaEmpresa {E07}", salida.ToString());
        }

        [Fact]
        public void EjecutarSQL_DevuelveDatosOError()
        {
            using (var ranki = Conectado())
            {
                object dataOut;
                string error;
                Assert.Equal(0, ranki.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                Assert.Equal(new object[] { "SELECT 1" }, dataOut);
                Assert.Equal(1, ranki.EjecutarSQL(new object[] { "" }, out dataOut, out error));
                Assert.Equal("Sentencia SQL vacia", error);
            }
        }

        [Fact]
        public void SinLogin_ElErrorDelServidorLlegaComoCOMException()
        {
            using (var ranki = new KBpRanki())
            {
                ranki.Set_Appserver("localhost", Puerto.ToString());
                // Without ProgramLogin the server's Recibir throws a FaultException, which is
                // expected to arrive as a COMException carrying the fault text.
                var error = Assert.Throws<COMException>(() => ranki.BuscarFechaServidor());
                Assert.Contains("Sesion no iniciada", error.Message);
            }
        }

        [Fact]
        public void ServidorReiniciado_ReconectaYVuelveAIngresar()
        {
            // Five separate sessions; restarting the host drops them, and sessions on the new host
            // start not logged in.
            var rankis = Enumerable.Range(0, 5).Select(i => Conectado()).ToArray();
            host.Close();
            host = ServidorKBpRanki.Abrir(Puerto);

            int errores, recs;
            // These three calls must succeed on the new host, so the client has to reconnect and
            // log in again; rankis[1] sees exactly the one row rankis[0] stored, through the
            // static dictionary.
            Assert.Equal(DBNull.Value, rankis[0].AS_ApplyUpdates("Recuperados", new object[] { new object[] { 1 } }, 0, out errores, ref owner));
            object parametros = "";
            Assert.Single((object[])rankis[1].AS_GetRecords("Recuperados", -1, out recs, 0, "", ref parametros, ref owner));
            object dataOut;
            string error;
            Assert.Equal(0, rankis[2].EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));

            var excepcion = Assert.Throws<COMException>(() => rankis[3].AS_GetProviderNames());
            Assert.Contains("El tiempo de inactividad ha sido superado", excepcion.Message);
            Assert.Equal(1, rankis[4].ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            var ranki = Conectado();
            ranki.Dispose();
            Assert.Throws<COMException>(() => ranki.BuscarFechaServidor());
        }
    }
}
