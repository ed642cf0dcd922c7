// Does the Delphi Kactus client's part: creates KBpRanki, connects, logs in and asks the server's date.
// Usage: mono Ejemplo.exe <host> <port> <usuario> <clave>
using KBpRankiBD;
using System;

namespace Ejemplo
{
    public static class Ejemplo
    {
        public static void Main(string[] args)
        {
            using (var ranki = new KBpRanki())
            {
                // Host and port go in as strings; with fewer than four arguments this line or the
                // login throws IndexOutOfRangeException.
                ranki.Set_Appserver(args[0], args[1]);
                object dataOut;
                string txtError;
                var resultado = ranki.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out txtError);
                // Zero means success, and only then is dataOut an array to join; otherwise
                // txtError holds the reason.
                if (resultado == 0)
                {
                    Console.WriteLine(resultado + " " + string.Join(" ", (object[])dataOut));
                    Console.WriteLine("BuscarFechaServidor: " + ranki.BuscarFechaServidor());
                }
                else
                {
                    Console.WriteLine(resultado + " " + txtError);
                }
            }
        }
    }
}
