// Stand-in for the application server's IKNmProavWCF service, which can't be had here. Each answer
// is computed from the call's own inputs and the session: its login and its company.
using System;
using System.Globalization;
using System.Linq;

namespace AppServer
{
    // Mono's WCF sends a FaultException's text to the client only with IncludeExceptionDetailInFaults.
    [System.ServiceModel.ServiceBehavior(InstanceContextMode = System.ServiceModel.InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : KNmProavBD.ServiceReference.IAppServerService
    {
        private string usuario;
        private string empresa;

        private static string Valor(object valor)
        {
            if (valor == null)
            {
                return "null";
            }
            if (valor is string)
            {
                return "\"" + valor + "\"";
            }
            if (valor is object[])
            {
                return "[" + string.Join(", ", ((object[])valor).Select(Valor)) + "]";
            }
            return Convert.ToString(valor, CultureInfo.InvariantCulture);
        }

        private static string Llamada(string operacion, object[] entradas)
        {
            string llamada = operacion + "(" + string.Join(", ", entradas.Select(Valor)) + ")";
            Console.WriteLine(llamada);
            return llamada;
        }

        /// <summary>
        /// Prints the call, refuses it when the session has not logged in, and returns the text
        /// that joins the operation, its inputs and the session's user and company.
        /// </summary>
        private string Atender(string operacion, params object[] entradas)
        {
            string llamada = Llamada(operacion, entradas);
            if (usuario == null)
            {
                throw new System.ServiceModel.FaultException("La sesión no ha ingresado: llame primero a ProgramLogin");
            }
            return llamada + " usuario=" + Valor(usuario) + " empresa=" + Valor(empresa);
        }

        private static void ComprobarProveedor(string ProviderName)
        {
            if (string.IsNullOrEmpty(ProviderName))
            {
                throw new System.ServiceModel.FaultException("ProviderName está vacío");
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Atender("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ComprobarProveedor(ProviderName);
            ErrorCount = 0;
            OwnerData = Delta;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            string texto = Atender("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            ComprobarProveedor(ProviderName);
            RecsOut = Params.Length;
            Params = new object[] { texto };
            OwnerData = texto;
            return texto;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            string texto = Atender("AS_DataRequest", ProviderName, Data);
            ComprobarProveedor(ProviderName);
            return texto;
        }

        public object AS_GetProviderNames()
        {
            return Atender("AS_GetProviderNames");
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            string texto = Atender("AS_GetParams", ProviderName, OwnerData);
            ComprobarProveedor(ProviderName);
            OwnerData = texto;
            return texto;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            string texto = Atender("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            ComprobarProveedor(ProviderName);
            OwnerData = texto;
            return texto;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            string texto = Atender("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            ComprobarProveedor(ProviderName);
            Params = texto;
            OwnerData = texto;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("ProgramLogin", pDataIN);
            string user = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            string password = pDataIN.Length > 1 ? Convert.ToString(pDataIN[1]) : "";
            if (user == "" || password == "")
            {
                pDataOUT = new object[0];
                pStError = user == "" ? "Falta el usuario" : "Falta la contraseña";
                return 1;
            }
            usuario = user;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { Atender("Generic", pDataIN) };
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Atender("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Atender("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = new object[] { Atender("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua) };
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Atender("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Atender("AsignaEmpresa", pDataIN);
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string texto = Atender("EjecutarSQL", pDataIN);
            pDataOUT = new object[] { texto };
            pStError = texto;
            return pDataIN.Length;
        }
    }
}
