/*
 * Builds the SQL for the supplier-payment reports and runs every query through Consulta, which
 * adds the shared status parameters and returns GenPdf2 rows that each public method wraps in its
 * report's collection type. Most queries start from Filas, which gives one row per paid payment of
 * a purchase, repeating on each row the purchase total, the sum paid and the balance. The other
 * queries select only purchase ids. Callers append their own WHERE text or a Db.Filtro text, and
 * then the ordering.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary.Data
{
    /// <summary>The rows of the purchasing reports: purchases with their paid payments.</summary>
    public static class DAComprobanteProveedor
    {
        /// <summary>
        /// Correlated on the alias c, so it only works inside a query over Compra c. It leaves out
        /// payments with IdMetodoPago 0 and cancelled payments, and COALESCE turns a purchase with
        /// no such payment into 0 instead of NULL.
        /// </summary>
        const string Pagado = "(SELECT COALESCE(SUM(Importe), 0) FROM PagoProveedor WHERE IdCompra = c.Id AND IdMetodoPago <> 0 AND Status <> @cancelado)";

        /// <summary>
        /// Needs the aliases p and m. When the payment has no request and no matching MetodoPago
        /// row, the LEFT JOIN leaves m.Nombre NULL.
        /// </summary>
        const string NotaCredito = "IF(p.IdSolicitud <> 0, 'Nota de Credito', m.Nombre)";

        /// <summary>A purchase and one of its paid payments (a credit note is shown as the method "Nota de Credito").</summary>
        const string Filas = "SELECT c.Id AS IdCompras, c.Factura AS FacturaPdf, c.FechaEntrega, c.FechaFactura, c.Importe + c.Impuesto AS ImporteCompra, pr.Nombre, pr.Email AS Emails, "
            + "(SELECT MAX(FechaProgramada) FROM PagoProveedor WHERE IdCompra = c.Id AND Status <> @cancelado) AS vencimiento, " + Pagado + " AS SumImporPagos, "
            + "c.Importe + c.Impuesto - " + Pagado + " AS SaldoActualDes, p.FechaProgramada, p.Importe AS Importeproveedordesglose, p.Importe AS Pago, p.FechaPago AS FechaDePago, "
            + NotaCredito + " AS MetodoPago, " + NotaCredito + " AS MetodoPagoDes, ch.Banco AS NombreBanco, COALESCE(ch.Folio, s.Referencia, '') AS Referenciapdf, "
            + "s.Fecha AS FechanotaCredito, s.Observaciones AS ObservacionesTrue, s.Observaciones AS Observacionessolicitud, ELT(s.Status, 'Pendiente', 'Procesada', 'Cancelada') AS EstatusSoli, "
            + "s.Importe AS ImporteFullSolicitudNc, d.Referencia AS ReferenciaDesglose, d.Desglose AS Tipodesglose, p.IdSolicitud AS IdSolicitudN, p.IdSolicitud AS Id, p.IdDetalleSolicitud AS IdSSol, "
            + "IF(d.Desglose = 'Otros / Bonificaciones', d.Importe, 0) AS Bonificacion, IF(d.Desglose IN ('Servicio / Devolución', 'Compras / Devoluciones'), d.Importe, 0) AS Devolucion "
            + "FROM Compra c JOIN Proveedor pr ON pr.Id = c.IdProveedor JOIN PagoProveedor p ON p.IdCompra = c.Id AND p.IdMetodoPago <> 0 AND p.Status <> @cancelado "
            + "LEFT JOIN MetodoPago m ON m.Id = p.IdMetodoPago LEFT JOIN ChequeProveedor ch ON ch.Id = p.IdCheque LEFT JOIN SolicitudNotaCredito s ON s.Id = p.IdSolicitud "
            + "LEFT JOIN SolicitudNCDetalle d ON d.Id = p.IdDetalleSolicitud";

        static List<GenPdf2> Consulta(string sql, object args)
        {
            var p = new DynamicParameters(args);
            // Adds the three status values that any query here may reference, so callers pass only
            // their own ids.
            p.AddDynamicParams(new { cancelado = StatusPagoProveedor.Cancelado, cancelada = StatusSolicitudNC.Cancelada, procesada = StatusCompra.Procesada });
            return Db.Query<GenPdf2>(sql, p);
        }

        static List<GenPdf2> DeCompra(uint idCompra, uint idSolicitud)
        {
            // An idSolicitud of 0 makes the OR true for every row, giving all paid payments of the
            // purchase, while a nonzero one keeps only that request's payments. For Importe 1000,
            // Impuesto 160 and payments of 500 and 200, both rows show ImporteCompra 1160,
            // SumImporPagos 700 and SaldoActualDes 460. Sorting by p.Id after the date fixes the
            // order of same-day payments.
            return Consulta(Filas + " WHERE c.Id = @idCompra AND (@idSolicitud = 0 OR p.IdSolicitud = @idSolicitud) ORDER BY p.FechaPago, p.Id", new { idCompra, idSolicitud });
        }

        static List<GenPdf2> Aplicada(uint idSolicitud)
        {
            // Rows carry only IdCompras. Unlike Filas this does not test IdMetodoPago, so payments
            // with method 0 count too, and DISTINCT drops repeats when several of the request's
            // payments hit one purchase.
            return Consulta("SELECT DISTINCT IdCompra AS IdCompras FROM PagoProveedor WHERE IdSolicitud = @idSolicitud AND Status <> @cancelado ORDER BY IdCompra", new { idSolicitud });
        }

        public static GenPdf2reporteVfVps GenReporteFacturasVsolicitudesre(uint idSolicitud)
        {
            return new GenPdf2reporteVfVps(Aplicada(idSolicitud));
        }

        public static GenPdf2reporteVfVps GenReporteVariasFacturasdelProveedorre(uint idCompra, uint idSolicitud)
        {
            return new GenPdf2reporteVfVps(DeCompra(idCompra, 0));
        }

        public static GenPdf2s GenReportedosidcom(uint idSolicitud)
        {
            return new GenPdf2s(Aplicada(idSolicitud));
        }

        /// <summary>The purchases the request names (its own and its active lines'), before it is applied.</summary>
        public static AntesGenPdf2s AntesGenReportedosidcom(uint idSolicitud)
        {
            // UNION drops a purchase named both as the origin and by a line. The column takes the
            // name IdCompras from the first SELECT, which lets the final ORDER BY use it.
            // Cancelled lines and zero ids are skipped.
            return new AntesGenPdf2s(Consulta("SELECT IdOrigen AS IdCompras FROM SolicitudNotaCredito WHERE Id = @idSolicitud AND IdOrigen <> 0 UNION SELECT IdCompra FROM SolicitudNCDetalle "
                + "WHERE IdSolicitud = @idSolicitud AND IdCompra <> 0 AND Status <> @cancelada ORDER BY IdCompras", new { idSolicitud }));
        }

        /// <summary>The paid payments of every purchase the request was applied to.</summary>
        public static GenPdf2s GenReportedos(uint idSolicitud)
        {
            // The subquery picks the purchases, but the rows are every paid payment of those
            // purchases, not only the request's. Ordering by c.Id first keeps each purchase's rows
            // together.
            return new GenPdf2s(Consulta(Filas + " WHERE c.Id IN (SELECT IdCompra FROM PagoProveedor WHERE IdSolicitud = @idSolicitud AND Status <> @cancelado) ORDER BY c.Id, p.FechaPago, p.Id",
                new { idSolicitud }));
        }

        public static GenPdf2s GenReportedosidcomprassolosolicitudaplicada(uint idSolicitud, uint idCompra)
        {
            return new GenPdf2s(DeCompra(idCompra, idSolicitud));
        }

        /// <summary>"yyyy-MM-dd"; MinValue (no bound) when it is not a date.</summary>
        static DateTime Fecha(string s)
        {
            DateTime d;
            // The invariant culture keeps the result independent of the machine's regional
            // settings. Null, or text that is not a date, gives MinValue instead of throwing.
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : DateTime.MinValue;
        }

        /// <summary>The supplier's processed purchases dated between the dates.</summary>
        public static ReporteGasTs ReporteGasparUno(uint idProveedor, string fecha1, string fecha2)
        {
            var p = new DynamicParameters(new { idProveedor });
            // Db.Filtro runs while the string is being built, before Consulta, so whatever it adds
            // to p is already there when Consulta wraps p. The text after it begins with AND, so
            // the filter text has to supply the WHERE. The start date is inclusive, the end a
            // strict bound on what Db.Hasta returns, and only processed purchases pass.
            return new ReporteGasTs(Consulta("SELECT c.Id AS IdCompras, c.Importe + c.Impuesto AS ImporteCompra, pr.Nombre FROM Compra c JOIN Proveedor pr ON pr.Id = c.IdProveedor"
                + Db.Filtro(p, "c.Fecha >= {0}", Fecha(fecha1), "c.Fecha < {0}", Db.Hasta(Fecha(fecha2))) + " AND c.IdProveedor = @idProveedor AND c.Status = @procesada ORDER BY c.Fecha, c.Id", p));
        }

        public static ReporteGasTTs ReporteGasparDos(uint idProveedor, uint idCompra, string fecha1, string fecha2)
        {
            var p = new DynamicParameters(new { idProveedor, idCompra });
            // Uses the same bounds as ReporteGasparUno but on the payment date. Because both ids
            // must match, a purchase of another supplier gives no rows.
            return new ReporteGasTTs(Consulta(Filas + Db.Filtro(p, "p.FechaPago >= {0}", Fecha(fecha1), "p.FechaPago < {0}", Db.Hasta(Fecha(fecha2)))
                + " AND c.Id = @idCompra AND c.IdProveedor = @idProveedor ORDER BY p.FechaPago, p.Id", p));
        }

        /// <summary>The credit-note payment of the request's line.</summary>
        public static ReporteGasTTs ReporteGasparTres(uint idProveedor, uint idCompra, uint idSolicitud, uint idSSol, string fecha1, string fecha2)
        {
            var p = new DynamicParameters(new { idProveedor, idCompra, idSolicitud, idSSol });
            // Narrows the rows to the payments of one request line. With no ORDER BY, several
            // matching rows come back in whatever order the database gives.
            return new ReporteGasTTs(Consulta(Filas + Db.Filtro(p, "p.FechaPago >= {0}", Fecha(fecha1), "p.FechaPago < {0}", Db.Hasta(Fecha(fecha2)))
                + " AND c.Id = @idCompra AND c.IdProveedor = @idProveedor AND p.IdSolicitud = @idSolicitud AND p.IdDetalleSolicitud = @idSSol", p));
        }
    }
}
