// Stand-in for the CrediErp prospect web service (TorrevelFacturas.WebserviceCrediErp): it finds a
// prospect by name in its own table, CrediErpProspecto, whose columns are named as the answer's fields.
using static Telnotra.Connect.ZConnectGlobals;

namespace TorrevelFacturas.WebserviceCrediErp
{
    public class AuthHeader
    {
        public string UsuarioNombre { get; set; }
        public string UsuarioClave { get; set; }
    }

    public class InformacionOriginacion
    {
        public string sApellidoPaterno { get; set; }
        public string sApellidoMaterno { get; set; }
        public string sPrimerNombre { get; set; }
        public string sSegundoNombre { get; set; }
    }

    public class WSInformacion
    {
        public int nIdProspecto { get; set; }
        public string sCalle { get; set; }
        public string sColonia { get; set; }
        public string sCP { get; set; }
        public string sEstadoLug { get; set; }
        public string sMunicipio { get; set; }
        public string sNroInt { get; set; }
        public string sNroExt { get; set; }
        public string sEstado { get; set; }
    }

    public class wsInformacionOriginacionRequest
    {
        public AuthHeader AuthHeader { get; set; }
        public InformacionOriginacion Input { get; set; }
    }

    public class wsInformacionOriginacionResponse { }

    public class WSNyxCrediErpSoapClient
    {
        /// <summary>The first prospect of that paternal surname and first name (and the others, when given); nIdProspecto 0: none.</summary>
        public WSInformacion wsInformacionOriginacion(AuthHeader auth, InformacionOriginacion input)
        {
            var r = new WSInformacion();
            using (var cn = Abrir())
            using (var leer = Comando(cn, "SELECT * FROM CrediErpProspecto WHERE sApellidoPaterno = @p0 AND sPrimerNombre = @p1"
                + " AND @p2 IN ('', sApellidoMaterno) AND @p3 IN ('', sSegundoNombre) ORDER BY nIdProspecto LIMIT 1",
                input.sApellidoPaterno ?? "", input.sPrimerNombre ?? "", input.sApellidoMaterno ?? "", input.sSegundoNombre ?? "").ExecuteReader())
            {
                if (!leer.Read()) return r;
                foreach (var p in typeof(WSInformacion).GetProperties())
                    p.SetValue(r, leer[p.Name] is System.DBNull ? null : leer[p.Name]);
            }
            return r;
        }
    }
}
