// Does the part of the COM client: logs in through a KNmRpcoh, applies two rows to a provider,
// reads them back and asks for the server's date.
using KNmRpcohBD;
using System;

namespace Example
{
    public static class Program
    {
        // Run: Example.exe HOST PORT USER PASSWORD
        public static void Main(string[] args)
        {
            using (var server = new KNmRpcoh())
            {
                server.Set_Appserver(args[0], args[1]);

                object dataOut;
                string error;
                int login = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + login + " " + error);

                object ownerData = null;
                int errorCount;
                server.AS_ApplyUpdates("Clientes", "1;Ana\n2;Luis", 0, out errorCount, ref ownerData);
                Console.WriteLine("AS_ApplyUpdates: " + errorCount + " errors");

                object parameters = DBNull.Value;
                int recsOut;
                object records = server.AS_GetRecords("Clientes", -1, out recsOut, 0, "", ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + recsOut + " rows");
                Console.WriteLine(records);

                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            }
        }
    }
}
