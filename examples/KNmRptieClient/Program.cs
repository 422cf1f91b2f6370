// Does the part of the Kactus client program that loads KNmRptie by COM: connects, logs in,
// runs the given SQL and prints every provider's rows.
// dotnet run --project examples/KNmRptieClient -- <host:port> <service> <user> <password> [sql ...]
using System;
using KNmRptieBD;

namespace KNmRptieClient
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            KNmRptie servidor = new KNmRptie();
            // Host:port and service name come from the first two arguments; with fewer than four
            // arguments the args indexing throws before any login.
            servidor.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            // 1 means the login was refused, with the reason in error; the program prints it and
            // exits with code 1.
            if (servidor.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) == 1)
            {
                Console.WriteLine(error);
                return 1;
            }
            Console.WriteLine("Fecha del servidor: " + servidor.BuscarFechaServidor());
            // Each argument from the fifth on runs as its own statement; a failing one prints its
            // error and the loop goes on.
            for (int i = 4; i < args.Length; i++)
            {
                Console.WriteLine(args[i]);
                if (servidor.EjecutarSQL(new object[] { args[i] }, out datos, out error) == 1)
                {
                    Console.WriteLine("  " + error);
                }
                else
                {
                    Imprimir(datos);
                }
            }
            // Names arrive as one comma-separated string; RemoveEmptyEntries makes an empty list
            // run no iterations.
            foreach (string proveedor in ((string)servidor.AS_GetProviderNames()).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Console.WriteLine(proveedor + ":");
                int registros;
                object parametros = DBNull.Value;
                object owner = null;
                // Count -1 asks for all rows, and an empty CommandText for the provider's own
                // query.
                Imprimir(servidor.AS_GetRecords(proveedor, -1, out registros, 0, "", ref parametros, ref owner));
            }
            servidor.Dispose();
            return 0;
        }

        private static void Imprimir(object filas)
        {
            foreach (object[] fila in (object[])filas)
            {
                Console.WriteLine("  " + string.Join(" | ", fila));
            }
        }
    }
}
