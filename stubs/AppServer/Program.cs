// Stand-in application server: AppServer <port> <provider>... serves until Enter is pressed.
using System;
using System.Linq;
using System.ServiceModel;

namespace AppServer
{
    class Program
    {
        static void Main(string[] args)
        {
            ServiceHost host = AppServerService.Abrir(int.Parse(args[0]), args.Skip(1).ToArray());
            Console.WriteLine("AppServer en net.tcp://localhost:" + args[0] + "/, proveedores: " + string.Join(",", args.Skip(1)) + ". Enter para terminar.");
            Console.ReadLine();
            host.Close();
        }
    }
}
