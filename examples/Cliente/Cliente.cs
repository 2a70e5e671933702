// Does what a MIDAS client does with KGnMarco: Cliente.exe <host> <port> <user> <password> <provider> [record ...]
using System; using KGnMarcoBD;

namespace Cliente
{
    public static class Programa
    {
        public static int Main(string[] args)
        {
            KGnMarco marco = new KGnMarco();
            marco.Set_Appserver(args[0], args[1]);
            object datos; string error; int errores; int registros;
            object parametros = DBNull.Value, owner = null;
            // A result of 1 means the login was refused; error then holds the message, which is
            // printed and becomes exit code 1.
            if (marco.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) == 1)
            {
                Console.WriteLine(error);
                return 1;
            }
            // Arguments from index 5 on are each sent as one separate update to the provider named
            // by args[4], before anything is read back.
            for (int i = 5; i < args.Length; i++)
                marco.AS_ApplyUpdates(args[4], args[i], 0, out errores, ref owner);
            // A count of -1 asks for every record of that provider.
            object res = marco.AS_GetRecords(args[4], -1, out registros, 0, null, ref parametros, ref owner);
            Console.WriteLine(registros + " registros:\n" + res);
            Console.WriteLine("Fecha del servidor: " + marco.BuscarFechaServidor());
            marco.Dispose();
            return 0;
        }
    }
}
