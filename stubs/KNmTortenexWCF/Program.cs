// Stand-in application server: serves IKNmTortenexWCF on the port given as the first argument
// until the process is stopped (Ctrl+C or kill).
using System;
using System.Threading;

namespace KNmTortenexWCF
{
    class Program
    {
        static void Main(string[] args)
        {
            int puerto = int.Parse(args[0]);
            Servicio.Abrir(puerto);
            Console.WriteLine("KNmTortenexWCF en net.tcp://localhost:" + puerto + "/KNmTortenexWCF");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
