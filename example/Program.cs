// Plays the COM client: Example <host> <port> <user> <password>.
using System;
using KNmGmensBD;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            // The using block disposes the client on every exit, the early return after an answer
            // of 1 included.
            using (KNmGmens bd = new KNmGmens())
            {
                bd.Set_Appserver(args[0], args[1]);

                object dataOut;
                string error;
                // User and password go in as a two-element array, and an answer of 1 ends the
                // program before any other call.
                int respuesta = bd.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                // dataOut is joined with commas when it arrives as an array and printed as is
                // otherwise.
                Console.WriteLine("ProgramLogin: " + respuesta + ", datos: " + (dataOut is object[] ? string.Join(",", (object[])dataOut) : dataOut) + ", error: " + error);
                if (respuesta == 1)
                    return;

                Console.WriteLine("AS_GetProviderNames: " + bd.AS_GetProviderNames());
                Console.WriteLine("BuscarFechaServidor: " + bd.BuscarFechaServidor());
            }
        }
    }
}
