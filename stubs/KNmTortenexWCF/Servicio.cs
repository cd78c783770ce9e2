// Stand-in for the real application server, which is not rebuilt here. Each session keeps its
// user, its company and each provider's data; every answer is computed from what the call carries.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using KNmTortenexBD.ServiceReference;

namespace KNmTortenexWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servicio : IKNmTortenexWCF
    {
        private string usuario, empresa;
        private readonly Dictionary<string, object> proveedores = new Dictionary<string, object>();

        /// <summary>
        /// Opens the service at net.tcp://localhost:{puerto}/KNmTortenexWCF.
        /// </summary>
        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(Servicio));
            host.AddServiceEndpoint(typeof(IKNmTortenexWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/KNmTortenexWCF");
            host.Open();
            return host;
        }

        private void ValidarLogin()
        {
            if (usuario == null)
                throw new FaultException("Debe ingresar (ProgramLogin) antes de usar el servidor");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuarioIN = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (usuarioIN == "")
            {
                pDataOUT = null;
                pStError = "Falta el usuario";
                return 1;
            }
            usuario = usuarioIN;
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidarLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidarLogin();
            Console.WriteLine("Salida de " + usuario + ": " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidarLogin();
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
                pDataOUT[i] = pArrPrograma[i] + " " + pStParams;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidarLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidarLogin();
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ValidarLogin();
            string sql = Convert.ToString(pDataIN[0]);
            if (sql == "")
            {
                pDataOUT = null;
                pStError = "Falta el texto SQL";
                return 1;
            }
            pDataOUT = new object[] { empresa, sql };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ValidarLogin();
            proveedores[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ValidarLogin();
            RecsOut = Params.Length;
            object datos;
            return proveedores.TryGetValue(ProviderName, out datos) ? datos : CommandText;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ValidarLogin();
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            ValidarLogin();
            return string.Join(",", proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ValidarLogin();
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ValidarLogin();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ValidarLogin();
            Params = CommandText;
        }
    }
}
