// Plays the COM client's part: creates KNmTipce, connects to the application server, logs in,
// applies a few rows to one provider, reads them back and releases the connection.
using KNmTipceBD;
using System;
using System.Text;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            var server = new KNmTipce();
            server.Set_Appserver(args[0], args[1]);
            object data;
            string error;
            Console.WriteLine("ProgramLogin: " + server.ProgramLogin(new object[] { args[2], "" }, out data, out error) + " " + error);

            int errors, records;
            object owner = null, parameters = DBNull.Value;
            server.AS_ApplyUpdates("Empleados", Encoding.UTF8.GetBytes("1;Ana;Contabilidad\n2;Luis;Sistemas\n"), 0, out errors, ref owner);
            var packet = (byte[])server.AS_GetRecords("Empleados", -1, out records, 0, "", ref parameters, ref owner);
            Console.WriteLine("Rows read back: " + records);
            Console.Write(Encoding.UTF8.GetString(packet));
            server.Dispose();
        }
    }
}
