namespace KGwParamBD.Tests
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using Xunit;

    /// <summary>
    /// Each test gets its own stand-in service on a free loopback port and a KGwParam pointed at it,
    /// as the legacy client sets it up.
    /// </summary>
    public class KGwParamTests : IDisposable
    {
        /// <summary>
        /// Expected at the end of the COMException message when a call finds its session lost; the
        /// EjecutarSQL test expects two spaces before it after the TimeoutException type name, the
        /// Generic test none.
        /// </summary>
        const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        readonly int port;
        /// <summary>
        /// Not readonly because LoseConnection replaces it.
        /// </summary>
        ServiceHost host;
        readonly KGwParam kgw = new KGwParam();
        object dataOut;
        string error;

        public KGwParamTests()
        {
            // Port 0 makes the system pick a free loopback port; the listener is stopped so the
            // service can open on that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            host = KGwParamWCF.Program.Open(port);
            kgw.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            host.Close();
        }

        /// <summary>
        /// Stops the service and starts it again on the same port, so the session is lost.
        /// </summary>
        void LoseConnection()
        {
            host.Close();
            host = KGwParamWCF.Program.Open(port);
        }

        /// <summary>
        /// What the stand-in prints while call runs.
        /// </summary>
        static string Printed(Action call)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                call();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        int Login(string user)
        {
            return kgw.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error);
        }

        [Fact]
        public void ProgramLogin_AcceptsAUserAndRejectsAnEmptyOne()
        {
            Assert.Equal(0, Login("ana"));
            Assert.Equal(new object[] { "ana", "clave" }, (object[])dataOut);
            Assert.Equal("", error);

            Assert.Equal(1, Login(""));
            Assert.Equal("Usuario no informado", error);
        }

        [Fact]
        public void AS_GetRecords_ReturnsWhatAS_ApplyUpdatesStored()
        {
            int count;
            object ownerData = null;
            Assert.Equal(DBNull.Value, kgw.AS_ApplyUpdates("Clientes", new byte[] { 1, 2, 3 }, 0, out count, ref ownerData));

            // DBNull.Value reaches the service as an array holding one empty string, logged as
            // [""], and comes back to the caller as an empty string.
            object param = DBNull.Value;
            object records = null;
            string printed = Printed(() =>
                records = kgw.AS_GetRecords("Clientes", -1, out count, 0, null, ref param, ref ownerData));

            Assert.Equal(new byte[] { 1, 2, 3 }, records);
            Assert.Equal(1, count);
            Assert.Contains("[\"\"]", printed);
            Assert.Equal("", param);
        }

        [Fact]
        public void OtherProviderCalls_ReachTheService()
        {
            int count;
            object ownerData = null;
            kgw.AS_ApplyUpdates("Empleados", new byte[] { 4 }, 0, out count, ref ownerData);
            // The provider dictionary is static, so names from earlier tests may also be listed;
            // hence a membership check, not equality.
            Assert.Contains("Empleados", ((string)kgw.AS_GetProviderNames()).Split(','));

            ownerData = "dueño";
            Assert.Equal("dueño", kgw.AS_GetParams("Empleados", ref ownerData));
            Assert.Equal("a,b", kgw.AS_DataRequest("Empleados", new object[] { "a", "b" }));
            Assert.Equal("fila", kgw.AS_RowRequest("Empleados", "fila", 0, ref ownerData));

            object param = null;
            kgw.AS_Execute("Empleados", "BORRAR", ref param, ref ownerData);
            Assert.Equal("BORRAR", ownerData);
        }

        [Fact]
        public void Generic_SendsDBNullAsOneEmptyString()
        {
            Assert.Equal(1, kgw.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServiceDate()
        {
            Assert.InRange(kgw.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheServiceResult()
        {
            Assert.Equal(0, kgw.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void ProgramCalls_ReachTheService()
        {
            string printed = Printed(() =>
            {
                kgw.ActualizarSalidas("PRG01");
                kgw.BuscarPathProgramaArreglo(new object[] { "PRG01" }, "p", "A", "ana", out dataOut);
                Assert.Equal(2, kgw.GenerarRMT(new object[] { "x", "y" }));
                kgw.AsignaEmpresa(new object[] { "EMP7" });
            });

            Assert.Equal(new object[] { "PRG01" }, (object[])dataOut);
            // Log lines are the operation name then each argument, strings quoted and arrays in
            // brackets.
            Assert.Contains("ActualizarSalidas \"PRG01\"", printed);
            Assert.Contains("AsignaEmpresa [\"EMP7\"]", printed);
        }

        [Fact]
        public void ServiceFaults_LeaveAsCOMExceptionsWithTheServiceText()
        {
            int count;
            object ownerData = null;
            object param = null;
            Assert.Equal("AS_ApplyUpdates: ProviderName is empty", Assert.Throws<COMException>(() =>
                kgw.AS_ApplyUpdates("", null, 0, out count, ref ownerData)).Message);
            Assert.Equal("AS_GetRecords: ProviderName is empty", Assert.Throws<COMException>(() =>
                kgw.AS_GetRecords("", 0, out count, 0, "", ref param, ref ownerData)).Message);
            Assert.Equal("AS_DataRequest: ProviderName is empty", Assert.Throws<COMException>(() =>
                kgw.AS_DataRequest("", DBNull.Value)).Message);
            Assert.Equal("AS_GetParams: ProviderName is empty", Assert.Throws<COMException>(() =>
                kgw.AS_GetParams("", ref ownerData)).Message);
            Assert.Equal("AS_RowRequest: ProviderName is empty", Assert.Throws<COMException>(() =>
                kgw.AS_RowRequest("", null, 0, ref ownerData)).Message);
            Assert.Equal("AS_Execute: ProviderName is empty", Assert.Throws<COMException>(() =>
                kgw.AS_Execute("", "", ref param, ref ownerData)).Message);
        }

        [Fact]
        public void LostConnection_AS_GetRecordsLogsInAgainAndRepeats()
        {
            Login("ana");
            int count;
            object ownerData = null;
            // Stores data before the restart so the repeated AS_GetRecords has something to
            // return.
            kgw.AS_ApplyUpdates("Nomina", new byte[] { 9 }, 0, out count, ref ownerData);
            LoseConnection();

            object param = DBNull.Value;
            object records = null;
            string printed = Printed(() =>
                records = kgw.AS_GetRecords("Nomina", -1, out count, 0, null, ref param, ref ownerData));

            // The first attempt fails on the lost session, KGwParam logs in again with ana and
            // clave, then repeats the call, which returns the stored byte.
            Assert.Contains("ProgramLogin [\"ana\",\"clave\"]", printed);
            Assert.Equal(new byte[] { 9 }, records);
        }

        [Fact]
        public void LostConnection_EjecutarSQLAndAS_ApplyUpdatesLogInAgainButDoNotRepeat()
        {
            Login("ana");
            LoseConnection();

            COMException e = null;
            string printed = Printed(() => e = Assert.Throws<COMException>(() =>
                kgw.EjecutarSQL(new object[] { "UPDATE 2" }, out dataOut, out error)));

            // The call fails after the new login and the SQL never reaches the service; the next
            // call succeeds on the new session.
            Assert.Equal(typeof(TimeoutException).FullName + "  " + Inactividad, e.Message);
            Assert.Contains("ProgramLogin [\"ana\",\"clave\"]", printed);
            Assert.DoesNotContain("EjecutarSQL", printed);
            Assert.Equal(0, kgw.EjecutarSQL(new object[] { "UPDATE 2" }, out dataOut, out error));

            LoseConnection();
            int count;
            object ownerData = null;
            printed = Printed(() => Assert.Throws<COMException>(() =>
                kgw.AS_ApplyUpdates("Nomina", new byte[] { 9 }, 0, out count, ref ownerData)));

            Assert.Contains("ProgramLogin", printed);
            Assert.DoesNotContain("AS_ApplyUpdates", printed);
        }

        [Fact]
        public void LostConnection_GenericAsksToLogInAgain()
        {
            Login("ana");
            LoseConnection();

            COMException e = Assert.Throws<COMException>(() => kgw.Generic(DBNull.Value, out dataOut));
            Assert.Equal(typeof(TimeoutException).FullName + Inactividad, e.Message);
        }

        [Fact]
        public void LostConnection_ProgramLoginReturns0WithTheErrorText()
        {
            Login("ana");
            LoseConnection();

            // After the loss ProgramLogin still returns 0, but dataOut is 0 rather than an array
            // and error is not empty.
            Assert.Equal(0, Login("ana"));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void LostConnection_RejectedReLoginRaisesTheServiceText()
        {
            // The last login had an empty user, so the new login after the loss is rejected and
            // its error text becomes the COMException message.
            Login("");
            LoseConnection();

            Assert.Equal("Usuario no informado", Assert.Throws<COMException>(() =>
                kgw.EjecutarSQL(new object[] { "SELECT 3" }, out dataOut, out error)).Message);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            kgw.Dispose();

            // Dispose closes the channel, so a later call raises COMException.
            Assert.Throws<COMException>(() => kgw.BuscarFechaServidor());
        }
    }
}
