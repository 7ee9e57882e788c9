using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KNmGmensBD;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test hosts the stand-in application server on a free local port and calls KNmGmens as
    /// the COM client does: Set_Appserver, ProgramLogin, then the call.
    /// </summary>
    public class KNmGmensTests : IDisposable
    {
        private static readonly string[] Proveedores = { "dspEmpleados", "dspCargos" };
        /// <summary>
        /// Expected as the tail of the COMException message when a call that does not reconnect
        /// meets a dropped link.
        /// </summary>
        private const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        private readonly int puerto;
        private ServiceHost host;
        private readonly KNmGmens bd = new KNmGmens();

        public KNmGmensTests()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = AppServerService.Abrir(puerto, Proveedores);
            // Login is left to each test, so a test such as Refused_login_answers_1_with_the_error
            // starts from a client that has not logged in.
            bd.Set_Appserver("localhost", puerto.ToString());
        }

        public void Dispose()
        {
            bd.Dispose();
            host.Close();
        }

        private int Login(string clave, out object dataOut, out string error)
        {
            return bd.ProgramLogin(new object[] { "ana", clave }, out dataOut, out error);
        }

        private void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("secreto", out dataOut, out error));
        }

        /// <summary>
        /// Closes the host after the session's first call and opens it again on the same port, so
        /// that the session's next call meets a dropped link.
        /// </summary>
        private void Soltar()
        {
            // The provider list is static, so the reopened host serves the same names, but the
            // user was kept per session, so a call that does not log in again gets a fault.
            host.Close();
            host = AppServerService.Abrir(puerto, Proveedores);
        }

        [Fact]
        public void ProgramLogin_logs_in()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("secreto", out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void Provider_names_and_params()
        {
            Login();
            Assert.Equal("dspEmpleados,dspCargos", bd.AS_GetProviderNames());
            object ownerData = "x";
            Assert.Equal("AS_GetParams(\"dspCargos\", \"x\")", bd.AS_GetParams("dspCargos", ref ownerData));
        }

        [Fact]
        public void Read_records()
        {
            Login();
            int recsOut;
            object parametros = new object[] { "a", 1 };
            object ownerData = "x";
            Assert.Equal("AS_GetRecords(\"dspEmpleados\", 10, 0, \"SELECT\", [\"a\",1], \"x\")", bd.AS_GetRecords("dspEmpleados", 10, out recsOut, 0, "SELECT", ref parametros, ref ownerData));
            Assert.Equal(10, recsOut);
            Assert.Equal("", parametros);
            Assert.Equal("AS_DataRequest(\"dspEmpleados\", [\"d\"])", bd.AS_DataRequest("dspEmpleados", new object[] { "d" }));
            Assert.Equal("AS_RowRequest(\"dspCargos\", \"fila\", 2, \"x\")", bd.AS_RowRequest("dspCargos", "fila", 2, ref ownerData));
        }

        [Fact]
        public void Write_records()
        {
            Login();
            int errorCount;
            object ownerData = "x";
            Assert.Equal(DBNull.Value, bd.AS_ApplyUpdates("dspEmpleados", new byte[] { 1, 2, 3 }, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            Assert.Equal("AS_ApplyUpdates(\"dspEmpleados\", bytes(3), 0)", ownerData);
            object parametros = "p";
            bd.AS_Execute("dspCargos", "DELETE", ref parametros, ref ownerData);
            // Only the start is checked, because OwnerData now holds the long echo from
            // AS_ApplyUpdates and is echoed again at the end.
            Assert.StartsWith("AS_Execute(\"dspCargos\", \"DELETE\", \"p\"", (string)parametros);
            // After a drop the delta is not sent again: it may already have been applied.
            Soltar();
            Assert.Throws<COMException>(() => bd.AS_ApplyUpdates("dspEmpleados", new byte[] { 1 }, 0, out errorCount, ref ownerData));
        }

        [Fact]
        public void Server_date()
        {
            Login();
            // Both sides read the same machine's clock, so a minute either way leaves room for a
            // slow run.
            Assert.InRange(bd.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void Generic_sends_DBNull_as_one_empty_string()
        {
            Login();
            object dataOut;
            Assert.Equal(1, bd.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "Generic([\"\"])" }, (object[])dataOut);
        }

        [Fact]
        public void EjecutarSQL_runs_on_the_server()
        {
            Login();
            object dataOut;
            string error;
            Assert.Equal(1, bd.EjecutarSQL(new object[] { "UPDATE t SET c = 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "EjecutarSQL([\"UPDATE t SET c = 1\"])" }, (object[])dataOut);
            Assert.Equal("", error);
            // After a drop the statement is not run again: it may already have run.
            Soltar();
            Assert.Throws<COMException>(() => bd.EjecutarSQL(new object[] { "UPDATE t SET c = 1" }, out dataOut, out error));
        }

        [Fact]
        public void Program_housekeeping()
        {
            Login();
            bd.AsignaEmpresa(new object[] { "01" });
            bd.ActualizarSalidas("NM001");
            object dataOut;
            bd.BuscarPathProgramaArreglo(new object[] { "NM001" }, "p", "A", "ana", out dataOut);
            // The echo is followed by what AsignaEmpresa and ActualizarSalidas stored in this
            // session: the company array written as ["01"] and the code NM001.
            Assert.Equal(new object[] { "BuscarPathProgramaArreglo([\"NM001\"], \"p\", \"A\", \"ana\")", "[\"01\"]", "NM001" }, (object[])dataOut);
            Assert.Equal(2, bd.GenerarRMT(new object[] { "a", "b" }));
        }

        [Fact]
        public void Retrying_calls_reconnect_and_log_in_again_after_a_drop()
        {
            Login();
            Soltar();
            int recsOut;
            object parametros = "a";
            object ownerData = "x";
            // This passes only if the client reconnects and logs in again, since the reopened host
            // has no user for the new session; the single string "a" reaches the server as ["a"].
            Assert.Equal("AS_GetRecords(\"dspEmpleados\", 5, 0, \"SELECT\", [\"a\"], \"x\")", bd.AS_GetRecords("dspEmpleados", 5, out recsOut, 0, "SELECT", ref parametros, ref ownerData));
        }

        [Fact]
        public void Dispose_closes_the_channel()
        {
            Login();
            bd.Dispose();
            // After Dispose a call is expected to throw COMException rather than reopen the link.
            Assert.Throws<COMException>(() => bd.AS_GetProviderNames());
        }

        [Fact]
        public void Refused_login_answers_1_with_the_error()
        {
            object dataOut;
            string error;
            Assert.Equal(1, Login("", out dataOut, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void Server_fault_becomes_COMException_with_its_text()
        {
            Login();
            object ownerData = "x";
            COMException e = Assert.Throws<COMException>(() => bd.AS_GetParams("dspOtro", ref ownerData));
            Assert.NotEmpty(e.Message);
            Assert.DoesNotContain("System.", e.Message);
        }

        [Fact]
        public void ProgramLogin_on_a_broken_link_answers_0_with_the_error()
        {
            Login();
            Soltar();
            object dataOut;
            string error;
            // A login that meets the dropped link is expected to answer 0 with a nonempty error,
            // unlike a refused login, which answers 1.
            Assert.Equal(0, Login("secreto", out dataOut, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void Calls_that_do_not_retry_report_inactivity_after_a_drop()
        {
            Login();
            Soltar();
            object dataOut;
            // Generic is one of the calls that do not reconnect after a drop.
            COMException e = Assert.Throws<COMException>(() => bd.Generic(new object[] { "a" }, out dataOut));
            Assert.EndsWith(Inactividad, e.Message);
        }

        [Fact]
        public void AS_GetRecords_sends_null_CommandText_and_DBNull_Params_as_empty()
        {
            Login();
            int recsOut;
            object parametros = DBNull.Value;
            object ownerData = "x";
            // A null CommandText arrives as "" and DBNull Params as [""], and Params again comes
            // back as an empty string.
            Assert.Equal("AS_GetRecords(\"dspEmpleados\", 1, 0, \"\", [\"\"], \"x\")", bd.AS_GetRecords("dspEmpleados", 1, out recsOut, 0, null, ref parametros, ref ownerData));
            Assert.Equal("", parametros);
        }
    }
}
