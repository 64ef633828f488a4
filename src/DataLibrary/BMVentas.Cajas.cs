/*
 * Reads a sale's account for the cash desk: its amount, what is paid, what remains and what is
 * overdue.
 */
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>What the cash desk reads of a sale: its account.</summary>
    public static partial class BMVentas
    {
        public static VentaC ObtenerVentac(uint idVenta)
        {
            // The LEFT JOIN keeps one row for a sale with no payments; then every IF yields 0, so
            // Pagado and Vencido are 0 and Saldo equals Importe.
            return Db.First<VentaC>("SELECT v.Id, v.Importe, SUM(IF(p.Status = @pagado, p.Importe, 0)) AS Pagado, v.Importe - SUM(IF(p.Status = @pagado, p.Importe, 0)) AS Saldo, "
                + "SUM(IF(p.Status = @espera AND p.FechaProgramada < CURDATE(), p.Importe, 0)) AS Vencido FROM Venta v LEFT JOIN Pago p ON p.IdVenta = v.Id WHERE v.Id = @idVenta "
                + "GROUP BY v.Id, v.Importe", new { idVenta, pagado = StatusPago.Pagado, espera = StatusPago.EnEspera });
        }
    }
}
