// Does what a COM client of KNmTortenexBD.KNmTortenex does.
// Arguments: the server's host:port, the service's name, the user.
using System;
using System.Runtime.InteropServices;
using KNmTortenexBD;

namespace Cliente
{
    class Program
    {
        static int Main(string[] args)
        {
            // Created before the try so the finally can dispose it. With fewer than three
            // arguments, the IndexOutOfRangeException that follows is not caught, since only
            // COMException is.
            KNmTortenex servidor = new KNmTortenex();
            try
            {
                servidor.Set_Appserver(args[0], args[1]);
                object datos;
                string error;
                Console.WriteLine("ProgramLogin: " + servidor.ProgramLogin(new object[] { args[2] }, out datos, out error) + " " + error);
                servidor.AsignaEmpresa(new object[] { "01" });
                int resultado = servidor.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error);
                Console.WriteLine("EjecutarSQL: " + resultado + " " + (resultado == 0 ? string.Join(" ", (object[])datos) : error));
                int errores;
                object ownerData = "";
                Console.WriteLine("AS_ApplyUpdates: " + servidor.AS_ApplyUpdates("empleados", "datos de empleados", 0, out errores, ref ownerData) + " errores: " + errores);
                int registros;
                object parametros = DBNull.Value;
                Console.WriteLine("AS_GetRecords: " + servidor.AS_GetRecords("empleados", -1, out registros, 0, null, ref parametros, ref ownerData));
                Console.WriteLine("AS_GetProviderNames: " + servidor.AS_GetProviderNames());
                Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
                return 0;
            }
            catch (COMException ex)
            {
                Console.WriteLine(ex.Message);
                return 1;
            }
            finally
            {
                servidor.Dispose();
            }
        }
    }
}
