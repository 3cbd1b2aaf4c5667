// The host's part: plays the legacy client that creates KGwParam and calls it.
// Arguments: host port user password.
namespace Example
{
    using System;
    using KGwParamBD;

    static class Program
    {
        static void Main(string[] args)
        {
            KGwParam kgw = new KGwParam();
            kgw.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            // The user and password given here are what KGwParam sends again when it logs back in
            // after a lost connection.
            int login = kgw.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + error);

            Console.WriteLine("BuscarFechaServidor: " + kgw.BuscarFechaServidor());

            int count;
            object ownerData = null;
            kgw.AS_ApplyUpdates("Clientes", new byte[] { 1, 2, 3 }, 0, out count, ref ownerData);
            object param = DBNull.Value;
            object records = kgw.AS_GetRecords("Clientes", -1, out count, 0, null, ref param, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + BitConverter.ToString((byte[])records));

            Console.WriteLine("AS_GetProviderNames: " + kgw.AS_GetProviderNames());

            Console.WriteLine("Generic: " + kgw.Generic(DBNull.Value, out dataOut));

            int sql = kgw.EjecutarSQL(new object[] { "UPDATE EMPRESAS SET ACTIVA = 1" }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + sql + " " + error);

            // After Dispose the channel is closed and further calls raise COMException.
            kgw.Dispose();
        }
    }
}
