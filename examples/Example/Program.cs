/*
 * Command-line client that points an AppServerProxy at args[0] (host:port) and service args[1] and
 * logs in with user args[2] and password args[3]. It then prints the server date and the answers
 * of one AS_GetRecords call and one EjecutarSQL call. The exit code is 1 after a refused login and
 * 0 otherwise.
 */
using System;
using AppServerBridge;

namespace Example
{
    /// <summary>
    /// The desktop client's part: Example.exe servidor:puerto servicio usuario clave
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            using (AppServerProxy proxy = new AppServerProxy())
            {
                proxy.Set_Appserver(args[0], args[1]);

                object salida;
                string error;
                int codigo = proxy.ProgramLogin(new object[] { args[2], args[3] }, out salida, out error);
                Console.WriteLine("Ingreso: " + codigo + " " + error);
                if (codigo == 1)
                {
                    return 1;
                }

                Console.WriteLine("Fecha del servidor: " + proxy.BuscarFechaServidor());

                int registros;
                object parametros = "parametro";
                object ownerData = "";
                Console.WriteLine("AS_GetRecords: " + proxy.AS_GetRecords("Proveedor", -1, out registros, 0, "SELECT 1", ref parametros, ref ownerData));

                proxy.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error);
                // salida was last set by the login; EjecutarSQL refills it with an array, and only
                // that array's first element is printed.
                Console.WriteLine("EjecutarSQL: " + ((object[])salida)[0]);
            }
            return 0;
        }
    }
}
