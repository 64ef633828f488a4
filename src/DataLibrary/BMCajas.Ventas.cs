/*
 * Reads a sale's payments and its fiscal vouchers, and finds its most recent lender credit
 * (CesionCliente). The one writing method locks the credit row, checks that it is standing and
 * covers the amount, lowers its balance and records a settled CREDITOREAL payment of the credit's
 * sale, all in one transaction, so either both changes are made or the method returns false.
 */
using System;
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>Cash desk; this part holds what sales read of it: payments, vouchers, and the lender's credit that goods pay.</summary>
    public static partial class BMCajas
    {
        public static Pago ObtenerPago(uint id)
        {
            return Db.PorId<Pago>("Pago", id);
        }

        public static Pagos ObtenerPagosPorVenta(uint idVenta)
        {
            return new Pagos(Db.Query<Pago>("SELECT * FROM Pago WHERE IdVenta = @idVenta ORDER BY FechaPago, Id", new { idVenta }));
        }

        public static Comprobantes ObtenerComprobantes(TipoComprobante tipo, uint idMovimiento, uint idVenta)
        {
            // Filters by type, movement and sale only; every other filter gets its any value, and
            // page and size are 0.
            return ObtenerComprobantes(tipo, idMovimiento, idVenta, 0, 0, "", 0, DateTime.MinValue, DateTime.MinValue, 0, 0, 0, 0);
        }

        /// <summary>0 / "" / "0" / MinValue / Ninguno: any.</summary>
        public static Comprobantes ObtenerComprobantes(TipoComprobante tipo, uint idMovimiento, uint idVenta, uint idRazonSocial, uint idDireccion, string serie, uint folio,
            DateTime fechaInicial, DateTime fechaFinal, OrigenComprobante origen, StatusComprobante status, uint pagina, uint registros)
        {
            // Each filter is written as value-empty OR column-matches, so one fixed statement
            // serves every combination. A null serie is sent as empty; Fecha must be at least
            // desde and strictly below hasta, which is Db.Dia of the final date with 1.
            return new Comprobantes(Db.Query<Comprobante>("SELECT * FROM Comprobante WHERE (@tipo = 0 OR Tipo = @tipo) AND (@idMovimiento = 0 OR IdMovimiento = @idMovimiento) "
                + "AND (@idVenta = 0 OR IdVenta = @idVenta) AND (@idRazonSocial = 0 OR IdRazonSocial = @idRazonSocial) AND (@idDireccion = 0 OR IdDireccion = @idDireccion) "
                + "AND (@serie IN ('', '0') OR Serie = @serie) AND (@folio = 0 OR Folio = @folio) AND (@desde IS NULL OR Fecha >= @desde) AND (@hasta IS NULL OR Fecha < @hasta) "
                + "AND (@origen = 0 OR Origen = @origen) AND (@status = 0 OR Status = @status) ORDER BY Id", new { tipo, idMovimiento, idVenta, idRazonSocial, idDireccion,
                    serie = serie ?? "", folio, origen, status, desde = Db.Dia(fechaInicial), hasta = Db.Dia(fechaFinal, 1) }, pagina, registros));
        }

        public static CesionCliente ObtenerCreditosrealPorVenta(uint idVenta, StatusPagoCredito status)
        {
            // The newest credit of the sale comes first; a status of 0 accepts any.
            return Db.First<CesionCliente>("SELECT * FROM CesionCliente WHERE IdVenta = @idVenta AND (@status = 0 OR Status = @status) ORDER BY Id DESC", new { idVenta, status });
        }

        /// <summary>Pays importe of a standing credit that owes it, in cash movement idMovimiento: a payment of its sale.</summary>
        public static bool AplicarPagoUltracreditoPorImporteDacion(uint idMovimiento, uint idCredito, decimal importe)
        {
            return Db.InTransaction((cn, tx) =>
            {
                // The credit is locked so that concurrent payments on it run one after another and
                // each sees the balance the other left.
                var c = Db.Bloquear<CesionCliente>(cn, tx, "CesionCliente", idCredito);
                // Refuses a missing or not standing credit and an amount that is zero, negative or
                // above the balance; with a balance of 800, anything from 0.01 to 800 passes.
                if (c?.Status != StatusPagoCredito.Vigente || importe <= 0 || importe > c.Saldo) return false;
                // The balance is lowered before the payment row is written, both on tx.
                cn.Execute("UPDATE CesionCliente SET Saldo = Saldo - @importe WHERE Id = @idCredito", new { importe, idCredito }, tx);
                // The payment is saved already Pagado, with no method or bank, and the
                // transaction's result is that of this save.
                return Db.Save(new Pago { IdVenta = c.IdVenta, IdMovimiento = idMovimiento, Tipo = TipoPago.CREDITOREAL, Importe = importe, FechaPago = DateTime.Now,
                    FechaProgramada = DateTime.Now, Status = StatusPago.ACTIVO, ModificadoPor = BMPersonal.ObtenerIdEmpleadoEnSesion() }, "Pago", cn, tx);
            });
        }
    }
}
