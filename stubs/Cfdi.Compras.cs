// Stand-in for the electronic-invoice (CFDI) service, the purchases' part: the state of a UUID in the ledger
// of the stamps the service gave and voided (table CfdiTimbre, see stubs/Cfdi.cs).
using System;
using System.Globalization;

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
            var a = BuscarAsiento(uuid, r);
            decimal importe;
            if (a == null) return r;
            if (!string.Equals(a.Rfc, rfc, StringComparison.OrdinalIgnoreCase)
                || !decimal.TryParse(total, NumberStyles.Number, CultureInfo.InvariantCulture, out importe) || a.Total != Math.Round(importe, 2)) Rechazar(r);
            else r.codigo = r.mensaje = a.Cancelado ? "Cancelado" : "Vigente";
            return r;
        }
    }
}
