// Stand-in for the electronic-invoice (CFDI) service, the purchases' part: the state of a UUID in the ledger
// of the stamps the service gave and voided (table CfdiTimbre, see stubs/Cfdi.cs).
using System;
using System.Globalization;
using static Telnotra.Connect.ZConnectGlobals;

namespace ApalachesFacturas.generacionfactura
{
    public partial class clscfd
    {
        /// <summary>
        /// The state of a stamp: codigo "Vigente" or "Cancelado" when the UUID is one it stamped, for that rfc and
        /// total; any other codigo says why it can't tell.
        /// </summary>
        public static timbrecancelado CANCELARTIMBREconsulta(string uuid, string rfc, string total)
        {
            var r = new timbrecancelado { idcomprobante = uuid };
            decimal importe;
            using (var cn = Abrir())
            using (var leer = Comando(cn, "SELECT Rfc, Total, Cancelado FROM CfdiTimbre WHERE UUID = @p0", uuid ?? "").ExecuteReader())
                if (!leer.Read()) { r.codigo = "NoEncontrado"; r.mensaje = "El UUID no fue timbrado por este servicio."; }
                else if (!string.Equals(leer.GetString(0), rfc, StringComparison.OrdinalIgnoreCase)
                    || !decimal.TryParse(total, NumberStyles.Number, CultureInfo.InvariantCulture, out importe) || leer.GetDecimal(1) != Math.Round(importe, 2))
                    { r.codigo = "Rechazado"; r.mensaje = "El RFC o el total no corresponden al CFDI."; }
                else r.codigo = r.mensaje = leer.GetBoolean(2) ? "Cancelado" : "Vigente";
            return r;
        }
    }
}
