/*
 * Exposes application settings as static read-only properties, each read through
 * ConfigHelper.GetString by key on every access, with no caching. Company and project text is
 * passed through as read. Paths fall back to a relative folder name when blank. Numeric and
 * boolean settings start from a hard-coded default that is replaced only when the configured text
 * is non-blank.
 */
using System.Web;
using Telnotra.Configuration;

namespace Nyx.Configuration
{
    public class Globals
    {

        /// <summary>
        /// The company and project values have no default and no blank check, unlike the paths and
        /// numbers below.
        /// </summary>
        public static string NombreEmpresa { get { return ConfigHelper.GetString("Nyx.Company"); } }
        public static string DireccionEmpresa { get { return ConfigHelper.GetString("Nyx.Address"); } }
        public static string TelefonosEmpresa { get { return ConfigHelper.GetString("Nyx.PhoneNumer"); } }
        public static string LogoReportes { get { return ConfigHelper.GetString("Nyx.LogoReportes"); } }
        public static string NombreProyecto { get { return ConfigHelper.GetString("Nyx.AppName"); } }

        public static string PathTemporal
        {
            get
            {
                // A blank or whitespace-only setting falls back to the relative folder "temp". A
                // non-blank value is returned as read, untrimmed.
                string path = ConfigHelper.GetString("Nyx.Temp");
                if (string.IsNullOrWhiteSpace(path))
                    path = "temp";
                return path;
            }
        }

        public static string PathArchivos
        {
            get
            {
                string path = ConfigHelper.GetString("Nyx.Archivos");
                if (string.IsNullOrWhiteSpace(path))
                    path = "Archivos";
                return path;
            }
        }

        public static int VigenciaCotizacionDias
        {
            get
            {
                // 30 is kept only when the setting is blank. For non-blank text, TryParse
                // overwrites dias even when parsing fails: "45" gives 45, but "abc" gives 0, not
                // 30.
                int dias = 30;
                string configDias = ConfigHelper.GetString("Nyx.Cotizacion.Vigencia");
                if (!string.IsNullOrWhiteSpace(configDias))
                    int.TryParse(configDias, out dias);
                return dias;
            }
        }

        public static bool ImprimirTickets
        {
            get
            {
                // Blank text means false. bool.TryParse accepts "true" or "false" in any letter
                // case, so "TRUE" gives true, while "1" or "yes" give false.
                bool result = false;
                string status = ConfigHelper.GetString("Nyx.Cobranza.Tickets");
                if (!string.IsNullOrWhiteSpace(status))
                    bool.TryParse(status, out result);
                return result;
            }
        }

        public static decimal LimiteAjusteDocumentoCreditoRealSinPermiso
        {
            get
            {
                // decimal.TryParse reads the text with the current culture's number format, so the
                // decimal separator matters. Text that fails to parse gives 0 rather than the
                // default 5.
                decimal limite = 5m;
                string sValue = ConfigHelper.GetString("Nyx.CreditoReal.LimiteAjuste");
                if (!string.IsNullOrWhiteSpace(sValue))
                    decimal.TryParse(sValue, out limite);
                return limite;
            }
        }

        public static decimal PorcentajeGastosCobranza
        {
            get
            {
                // The default 17.4 is kept only for blank text, and parsing follows the same
                // culture and failure rules as the limit above.
                decimal porc = 17.4m;
                string sValue = ConfigHelper.GetString("Nyx.Creditos.PorcentajeGastos");
                if (!string.IsNullOrWhiteSpace(sValue))
                    decimal.TryParse(sValue, out porc);
                return porc;
            }
        }

        public static uint SucursalSitioWeb
        {
            get
            {
                // uint.TryParse rejects negative text, so "-1" yields 0 rather than the default 1.
                uint suc = 1;
                string sValue = ConfigHelper.GetString("Nyx.Web.Sucursal");
                if (!string.IsNullOrWhiteSpace(sValue))
                    uint.TryParse(sValue, out suc);
                return suc;
            }
        }
        public static uint CaracteristicaPeso
        {
            get
            {
                // The four Caracteristica properties share one pattern: the default 1 is kept for
                // blank text, and otherwise replaced by the parsed value, or by 0 when parsing
                // fails.
                uint CrtPeso = 1;
                string sValue = ConfigHelper.GetString("Nyx.Web.Peso");
                if (!string.IsNullOrWhiteSpace(sValue))
                    uint.TryParse(sValue, out CrtPeso);
                return CrtPeso;
            }
        }

        public static uint CaracteristicaAlto
        {
            get
            {
                uint CrtAlto = 1;
                string sValue = ConfigHelper.GetString("Nyx.Web.Alto");
                if (!string.IsNullOrWhiteSpace(sValue))
                    uint.TryParse(sValue, out CrtAlto);
                return CrtAlto;
            }
        }

        public static uint CaracteristicaAncho
        {
            get
            {
                uint CrtAncho = 1;
                string sValue = ConfigHelper.GetString("Nyx.Web.Ancho");
                if (!string.IsNullOrWhiteSpace(sValue))
                    uint.TryParse(sValue, out CrtAncho);
                return CrtAncho;
            }
        }

        public static uint CaracteristicaProfundidad
        {
            get
            {
                uint CrtProfundidad = 1;
                string sValue = ConfigHelper.GetString("Nyx.Web.Profundidad");
                if (!string.IsNullOrWhiteSpace(sValue))
                    uint.TryParse(sValue, out CrtProfundidad);
                return CrtProfundidad;
            }
        }


        public static int NumberDaysForPassport
        {
            get
            {
                int Valor = 7; // Default
                // Unparsable non-blank text gives 0 days, not 7.
                string sValue = ConfigHelper.GetString("Security.NumDays");
                if (!string.IsNullOrWhiteSpace(sValue))
                    int.TryParse(sValue, out Valor);
                return Valor;
            }

        }



    }
}
