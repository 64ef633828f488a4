// Stand-in for the electronic-invoice (CFDI) service, which the code knows under two names
// (ApalachesFacturas.generacionfactura and TorrevelFacturas.generacionfactura): it stamps (a new
// UUID and date, kept in its own ledger, table CfdiTimbre) and voids only what it stamped.
using System;
using System.Collections.Generic;
using static Telnotra.Connect.ZConnectGlobals;

namespace ApalachesFacturas.generacionfactura
{
    public partial class clscfd
    {
        /// <summary>Stamps a voucher for total made out to rfc: a new UUID, dated now, kept in the ledger.</summary>
        public static string Timbrar(string rfc, decimal total, out DateTime fecha)
        {
            var uuid = Guid.NewGuid().ToString().ToUpperInvariant();
            var ahora = DateTime.Now;
            fecha = ahora.AddTicks(-(ahora.Ticks % TimeSpan.TicksPerSecond));
            using (var cn = Abrir())
                Comando(cn, "INSERT INTO CfdiTimbre (UUID, Rfc, Total, Fecha, Cancelado) VALUES (@p0, @p1, @p2, @p3, 0)", uuid, rfc ?? "", total, fecha).ExecuteNonQuery();
            return uuid;
        }

        /// <summary>
        /// Voids a stamp: codigo "Cancelado" when the UUID is one it stamped, for that rfc and total (0: not given), not
        /// yet void; any other codigo says why it refused.
        /// </summary>
        public static timbrecancelado CANCELARTIMBRENuevo(string uuid, string rfc, decimal total, string motivo, string folioSustitucion)
        {
            var r = new timbrecancelado { idcomprobante = uuid };
            var a = BuscarAsiento(uuid, r);
            if (a == null) return r;
            if (a.Cancelado) { r.codigo = "CanceladoPreviamente"; r.mensaje = "El CFDI ya estaba cancelado."; }
            else if (!string.Equals(a.Rfc, rfc, StringComparison.OrdinalIgnoreCase) || total != 0 && a.Total != Math.Round(total, 2)) Rechazar(r);
            else
            {
                r.codigo = r.mensaje = "Cancelado";
                using (var cn = Abrir())
                    Comando(cn, "UPDATE CfdiTimbre SET Cancelado = 1 WHERE UUID = @p0", uuid).ExecuteNonQuery();
            }
            return r;
        }

        class Asiento { public string Rfc; public decimal Total; public bool Cancelado; }

        /// <summary>The UUID's entry in the ledger; null, with r saying so, when the service did not stamp it.</summary>
        static Asiento BuscarAsiento(string uuid, timbrecancelado r)
        {
            using (var cn = Abrir())
            using (var leer = Comando(cn, "SELECT Rfc, Total, Cancelado FROM CfdiTimbre WHERE UUID = @p0", uuid ?? "").ExecuteReader())
            {
                if (leer.Read()) return new Asiento { Rfc = leer.GetString(0), Total = leer.GetDecimal(1), Cancelado = leer.GetBoolean(2) };
                r.codigo = "NoEncontrado"; r.mensaje = "El UUID no fue timbrado por este servicio.";
                return null;
            }
        }

        static void Rechazar(timbrecancelado r) { r.codigo = "Rechazado"; r.mensaje = "El RFC o el total no corresponden al CFDI."; }
    }
}

namespace TorrevelFacturas
{
    /// <summary>The same service under its other name.</summary>
    public static class generacionfactura
    {
        public class clscfd : ApalachesFacturas.generacionfactura.clscfd { }
    }
}

// The service's answers, in the global namespace so that the code sees them under either name.
public class timbrecancelado
{
    public string codigo { get; set; }
    public string mensaje { get; set; }
    public string idcomprobante { get; set; }
}

public class timbrecanceladoMasivo : timbrecancelado { }

public class timbrecanceladoMasivos : List<timbrecanceladoMasivo>
{
    public timbrecanceladoMasivos(int capacity) : base(capacity) { }
}
