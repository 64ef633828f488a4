using System;
using System.Data;
using System.Linq;
using ApalachesFacturas.generacionfactura;
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.DataLibrary.Data;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>
    /// Customer vouchers (CFDI) and their lines: made Pendiente for a sale, for commissions or by hand, changed only while pending,
    /// issued (stamped by the CFDI service, which writes their files) or cancelled. A voucher's Importe is the total of its lines.
    /// </summary>
    public static partial class BMCajas
    {
        const string RfcPublico = "XAXX010101000";

        static Comprobante Completo(Comprobante c)
        {
            if (c != null)
            {
                c.Conceptos = ObtenerConceptos(c.Id);
                c.Timbre = DAComprobantes.ObtenerTimbre(c.Id, null);
            }
            return c;
        }

        public static Comprobante ObtenerComprobante(uint id)
        {
            return Completo(Db.PorId<Comprobante>("Comprobante", id));
        }

        public static Comprobante ObtenerComprobantePorFolio(TipoComprobante tipo, string serie, uint folio)
        {
            return Completo(Db.First<Comprobante>("SELECT * FROM Comprobante WHERE Tipo = @tipo AND Serie = @serie AND Folio = @folio ORDER BY Id DESC",
                new { tipo, serie = serie ?? "", folio }));
        }

        /// <summary>The vouchers made out to the customer's company names or of its sales (tipo Ninguno: any kind).</summary>
        public static Comprobantes ObtenerComprobantesPorCliente(uint idCliente, TipoComprobante tipo)
        {
            return new Comprobantes(Db.Query<Comprobante>("SELECT * FROM Comprobante WHERE (@tipo = 0 OR Tipo = @tipo) AND (IdRazonSocial IN (SELECT IdRazonSocial "
                + "FROM ClienteRazonSocial WHERE IdCliente = @idCliente) OR IdVenta IN (SELECT Id FROM Venta WHERE IdCliente = @idCliente)) ORDER BY Id", new { idCliente, tipo }));
        }

        /// <summary>The sale's vouchers (tipo, status Ninguno: any).</summary>
        public static Comprobantes ObtenerComprobantesPorVenta(TipoComprobante tipo, uint idVenta, StatusComprobante status = StatusComprobante.Ninguno)
        {
            return new Comprobantes(Db.Query<Comprobante>("SELECT * FROM Comprobante WHERE IdVenta = @idVenta AND (@tipo = 0 OR Tipo = @tipo) AND (@status = 0 OR Status = @status) "
                + "ORDER BY Id", new { tipo, idVenta, status }));
        }

        static string SerieDe(IDbConnection cn, IDbTransaction tx, uint idMovimiento)
        {
            return cn.ExecuteScalar<string>("SELECT c.Serie FROM MovimientoCaja m JOIN Caja c ON c.Id = m.IdCaja WHERE m.Id = @idMovimiento", new { idMovimiento }, tx) ?? "";
        }

        static decimal Totalizar(IDbConnection cn, IDbTransaction tx, uint id)
        {
            cn.Execute("UPDATE Comprobante SET Importe = (SELECT COALESCE(SUM(Importe), 0) FROM Concepto WHERE IdComprobante = @id) WHERE Id = @id", new { id }, tx);
            return cn.ExecuteScalar<decimal>("SELECT Importe FROM Comprobante WHERE Id = @id", new { id }, tx);
        }

        /// <summary>
        /// Stores a voucher pending, made out to its company name's RFC (without one, the general public's); a new one takes the next
        /// folio of its series (series and folio name one voucher, whose files bear them). Lines, when it has them, replace those it had.
        /// </summary>
        internal static bool Guardar(IDbConnection cn, IDbTransaction tx, Comprobante c)
        {
            c.Status = StatusComprobante.Pendiente;
            c.RFC = (c.IdRazonSocial > 0 ? cn.ExecuteScalar<string>("SELECT Rfc FROM RazonSocial WHERE Id = @IdRazonSocial", c, tx) : null) ?? RfcPublico;
            if (c.Folio == 0)
                c.Folio = cn.ExecuteScalar<uint>("SELECT COALESCE(MAX(Folio), 0) + 1 FROM Comprobante WHERE Serie = @Serie FOR UPDATE", c, tx);
            if (!Db.Save(c, "Comprobante", cn, tx)) return false;
            if (c.Conceptos != null)
            {
                cn.Execute("DELETE FROM Concepto WHERE IdComprobante = @Id", c, tx);
                foreach (var x in c.Conceptos)
                {
                    x.Id = 0;
                    x.IdComprobante = c.Id;
                    x.Importe = Math.Round(x.Cantidad * x.Precio, 2);
                    Db.Save(x, "Concepto", cn, tx);
                }
            }
            c.Importe = Totalizar(cn, tx, c.Id);
            return true;
        }

        /// <summary>
        /// Saves a pending voucher (kind Factura and origin Sistema unless given), whose company name, when idCliente is given, must be the
        /// customer's; a new one takes the series of the register of its till session. Its series and folio stay once given.
        /// </summary>
        public static bool GuardarComprobante(uint idCliente, uint idMovimiento, Comprobante c)
        {
            return c != null && Db.InTransaction((cn, tx) =>
            {
                var previo = Db.Bloquear<Comprobante>(cn, tx, "Comprobante", c.Id);
                if (c.Id > 0 && previo?.Status != StatusComprobante.Pendiente || c.IdRazonSocial > 0 && idCliente > 0 && cn.ExecuteScalar<int>("SELECT COUNT(*) FROM "
                    + "ClienteRazonSocial WHERE IdCliente = @idCliente AND IdRazonSocial = @IdRazonSocial", new { idCliente, c.IdRazonSocial }, tx) == 0) return false;
                if (idMovimiento > 0) c.IdMovimiento = idMovimiento;
                c.Serie = previo?.Serie ?? (string.IsNullOrEmpty(c.Serie) ? SerieDe(cn, tx, c.IdMovimiento) : c.Serie);
                c.Folio = previo?.Folio ?? 0;
                c.Tipo = c.Tipo == TipoComprobante.Ninguno ? TipoComprobante.Factura : c.Tipo;
                c.Origen = c.Origen == OrigenComprobante.Ninguno ? OrigenComprobante.Sistema : c.Origen;
                c.Fecha = c.Fecha == DateTime.MinValue ? DateTime.Now : c.Fecha;
                return Guardar(cn, tx, c);
            });
        }

        /// <summary>
        /// Makes pending vouchers for what the sale's vouchers (not cancelled) leave out of a processed sale: of what the lender's credit
        /// paid (origin UltraCredito) and of the rest (Sistema); an invoice to the sale's company name, else a ticket, with the sale's lines
        /// when they make up that amount. The sale is marked invoiced. Returns the sale's vouchers.
        /// </summary>
        public static Comprobantes GenerarComprobantePorVenta(uint idVenta, uint idMovimientoCaja)
        {
            return Db.InTransaction((cn, tx) =>
            {
                var v = Db.Bloquear<Venta>(cn, tx, "Venta", idVenta);
                if (v == null || v.Status == StatusVenta.Pendiente || v.Status == StatusVenta.PorAutorizar || v.Status == StatusVenta.Cancelada) return false;
                var args = Args(new { idVenta, anulado = StatusComprobante.Cancelado, factura = TipoComprobante.Factura, ticket = TipoComprobante.TICKET });
                var credito = cn.ExecuteScalar<decimal>("SELECT COALESCE(SUM(Importe), 0) FROM Pago WHERE IdVenta = @idVenta AND Tipo = @creditoreal AND Status <> @pCancelado", args, tx);
                var lineas = new Conceptos(cn.Query<Concepto>("SELECT d.IdArticulo, COALESCE(d.Descripcion, a.Descripcion) AS Descripcion, d.Cantidad - d.Cancelados AS Cantidad, d.Precio "
                    + "FROM DetalleVenta d LEFT JOIN Articulo a ON a.Id = d.IdArticulo WHERE d.IdVenta = @idVenta AND d.Cantidad > d.Cancelados ORDER BY d.Id", args, tx));
                foreach (var origen in new[] { OrigenComprobante.Sistema, OrigenComprobante.UltraCredito })
                {
                    args.Add("origen", origen);
                    var falta = (origen == OrigenComprobante.Sistema ? v.Importe - credito : credito) - cn.ExecuteScalar<decimal>("SELECT COALESCE(SUM(Importe), 0) FROM Comprobante "
                        + "WHERE IdVenta = @idVenta AND Origen = @origen AND Tipo IN (@factura, @ticket) AND Status <> @anulado", args, tx);
                    if (falta > 0 && !Guardar(cn, tx, new Comprobante { IdVenta = idVenta, IdMovimiento = idMovimientoCaja, IdRazonSocial = v.IdRazonSocial, IdDireccion = v.IdDireccion,
                        Tipo = v.IdRazonSocial > 0 ? TipoComprobante.Factura : TipoComprobante.TICKET, Origen = origen, Serie = SerieDe(cn, tx, idMovimientoCaja), Fecha = DateTime.Now,
                        Conceptos = lineas.Sum(x => x.Cantidad * x.Precio) == falta ? lineas : new Conceptos { new Concepto { Descripcion = "Venta " + idVenta, Cantidad = 1, Precio = falta } } }))
                        return false;
                }
                return cn.Execute("UPDATE Venta SET Facturada = @Si WHERE Id = @idVenta", args, tx) > 0;
            }) ? ObtenerComprobantesPorVenta(0, idVenta) : null;
        }

        /// <summary>A pending invoice to the general public of the branch's settled commission payments not yet invoiced, a line each; they are linked to it.</summary>
        public static Comprobante GenerarComprobantePorComisiones(uint idMovimiento, uint idSucursal, DateTime fechaInicial, DateTime fechaFinal, Pagos comisiones)
        {
            var c = new Comprobante { IdMovimiento = idMovimiento, Tipo = TipoComprobante.Factura, Origen = OrigenComprobante.Sistema, Fecha = fechaFinal, Conceptos = new Conceptos() };
            return comisiones?.Count > 0 && Db.InTransaction((cn, tx) =>
            {
                foreach (var p in comisiones)
                {
                    var importe = cn.ExecuteScalar<decimal?>("SELECT p.Importe FROM Pago p JOIN MovimientoCaja m ON m.Id = p.IdMovimiento WHERE p.Id = @Id AND m.IdSucursal = @idSucursal "
                        + "AND p.Tipo = @comision AND p.Status = @pagado AND p.IdComprobante = 0 FOR UPDATE", Args(new { p.Id, idSucursal }), tx);
                    if (importe == null) return false;
                    c.Conceptos.Add(new Concepto { Descripcion = "Comisión del pago " + p.Id, Cantidad = 1, Precio = importe.Value });
                }
                c.Serie = SerieDe(cn, tx, idMovimiento);
                return Guardar(cn, tx, c) && cn.Execute("UPDATE Pago SET IdComprobante = @Id WHERE Id IN @ids", new { c.Id, ids = comisiones.Select(p => p.Id).ToArray() }, tx)
                    == comisiones.Count;
            }) ? ObtenerComprobante(c.Id) : null;
        }

        /// <summary>
        /// Issues a pending voucher with lines (a new one is saved first): the CFDI service stamps it, writes its files and mails its PDF
        /// to email; usoCfdi, formaPago, metodoPago are the CFDI's codes. A preview only writes its files. The voucher, or null.
        /// </summary>
        public static Comprobante EmitirComprobante(Comprobante comprobante, string email, string usoCfdi, string formaPago, string metodoPago, uint idMovimiento, bool preview)
        {
            if (comprobante == null || comprobante.Id == 0 && !GuardarComprobante(0, idMovimiento, comprobante)) return null;
            var id = comprobante.Id;
            return Db.InTransaction((cn, tx) =>
            {
                var c = Db.Bloquear<Comprobante>(cn, tx, "Comprobante", id);
                if (c?.Status != StatusComprobante.Pendiente || c.Importe <= 0) return false;
                var d = new DatosCfdi { Tipo = c.Tipo == TipoComprobante.NotaCredito ? "E" : "I", Serie = c.Serie, Folio = c.Folio, Rfc = c.RFC, Total = c.Importe, UsoCFDI = usoCfdi,
                    FormaPago = formaPago, MetodoPago = metodoPago, Nombre = cn.ExecuteScalar<string>("SELECT Nombre FROM RazonSocial WHERE Id = @IdRazonSocial", c, tx) ?? "Público en general" };
                foreach (var x in cn.Query<Concepto>("SELECT * FROM Concepto WHERE IdComprobante = @id ORDER BY Id", new { id }, tx))
                    d.Agregar(x.Cantidad, x.Descripcion, x.Precio, x.Importe);
                c.NombreXML = clscfd.Emitir(d, email, preview) + ".xml";
                if (preview) return true;
                c.Fecha = d.Fecha;
                c.Status = StatusComprobante.Timbrado;
                c.IdMovimiento = idMovimiento > 0 ? idMovimiento : c.IdMovimiento;
                return Db.Save(c, "Comprobante", cn, tx) && Db.Save(new Timbre { IdComprobante = id, UUID = d.UUID, Fecha = d.Fecha, Status = Status.Activo }, "Timbre", cn, tx);
            }) ? ObtenerComprobante(id) : null;
        }

        public static bool GuardarNotaCredito(uint idCliente, Comprobante comprobante)
        {
            if (comprobante != null) comprobante.Tipo = TipoComprobante.NotaCredito;
            return GuardarComprobante(idCliente, 0, comprobante);
        }

        /// <summary>Saves and issues a credit note; its amount becomes a credit balance of the customer (without one, of its sale's customer).</summary>
        public static bool ProcesarNotaCredito(uint idCliente, uint idMovimiento, Comprobante comprobante)
        {
            var c = GuardarNotaCredito(idCliente, comprobante) ? EmitirComprobante(comprobante, null, null, null, null, idMovimiento, false) : null;
            idCliente = idCliente > 0 || c == null ? idCliente : Db.First<uint>("SELECT IdCliente FROM Venta WHERE Id = @IdVenta", c);
            return c != null && (idCliente == 0 || GuardarSaldoAFavor(new SaldoAFavor { IdCliente = idCliente, IdVenta = c.IdVenta, IdMovimiento = c.IdMovimiento, Importe = c.Importe }));
        }

        /// <summary>
        /// Pays a voucher by another method (and cheque) in open till session idMovimiento: its payment settled there takes them (its
        /// cheques replaced), or else the sale's next scheduled payment of the voucher's origin is settled whole by them and linked to it.
        /// </summary>
        public static Pago ActualizarPagoComprobante(Comprobante comprobante, MetodoPago metodoPago, Cheque cheque, uint idMovimiento)
        {
            Pago p = null;
            return comprobante != null && metodoPago != null && Db.InTransaction((cn, tx) =>
            {
                var c = cn.QueryFirstOrDefault<Comprobante>("SELECT * FROM Comprobante WHERE Id = @Id AND Status <> @anulado", new { comprobante.Id, anulado = StatusComprobante.Cancelado }, tx);
                if (c == null || !Abierta(cn, tx, idMovimiento)) return false;
                var args = Args(new { c.Id, c.IdVenta, idMovimiento, ultra = c.Origen == OrigenComprobante.UltraCredito });
                p = cn.QueryFirstOrDefault<Pago>("SELECT * FROM Pago WHERE IdComprobante = @Id AND IdMovimiento = @idMovimiento AND Status = @pagado ORDER BY Id LIMIT 1 FOR UPDATE", args, tx);
                if (p == null)
                {
                    p = cn.QueryFirstOrDefault<Pago>("SELECT * FROM Pago WHERE IdVenta = @IdVenta AND IdComprobante IN (0, @Id) AND Status = @espera AND Tipo <> @comision "
                        + "AND (Tipo = @creditoreal) = @ultra ORDER BY FechaProgramada, Id LIMIT 1 FOR UPDATE", args, tx);
                    if (p == null) return false;
                    p.IdComprobante = c.Id;
                    if (!Liquidar(cn, tx, p, idMovimiento, metodoPago.Id, cheque?.IdBanco ?? 0, 0, p.Importe)) return false;
                }
                else
                {
                    p.IdMetodoPago = metodoPago.Id;
                    p.IdBanco = cheque?.IdBanco ?? 0;
                    p.ModificadoPor = BMPersonal.ObtenerIdEmpleadoEnSesion();
                    if (!Db.Save(p, "Pago", cn, tx)) return false;
                    cn.Execute("UPDATE Cheque SET Status = @Cancelado WHERE IdPago = @Id", Args(new { p.Id }), tx);
                }
                return GuardarCheque(cn, tx, cheque, p.Id, p.Importe);
            }) ? p : null;
        }

        /// <summary>Cancels a voucher, a stamped one once the CFDI service voids its stamp; its payments are no longer linked to it. Null when not cancelled.</summary>
        public static Comprobante CancelarComprobante(uint id)
        {
            var c = Db.PorId<Comprobante>("Comprobante", id);
            if (c == null || c.Status == StatusComprobante.Cancelado || c.Status == StatusComprobante.Timbrado
                && clscfd.CANCELARTIMBRENuevo(DAComprobantes.ObtenerTimbre(id, null)?.UUID, c.RFC, c.Importe, "", "").codigo != "Cancelado") return null;
            DAComprobantes.CancelarTimbre(id, BMPersonal.ObtenerIdEmpleadoEnSesion(), null, null);
            Db.Execute("UPDATE Pago SET IdComprobante = 0 WHERE IdComprobante = @id", new { id });
            return ObtenerComprobante(id);
        }

        /// <summary>When a voucher of the sale was cancelled, makes vouchers again for what the others leave out; false when that fails.</summary>
        public static bool VerificarComprobantesCanceladosPorVenta(uint idVenta)
        {
            var cancelado = ObtenerComprobantesPorVenta(0, idVenta, StatusComprobante.Cancelado).LastOrDefault();
            return cancelado == null || GenerarComprobantePorVenta(idVenta, cancelado.IdMovimiento) != null;
        }

        #region Conceptos
        public static Concepto ObtenerConcepto(uint id)
        {
            return Db.PorId<Concepto>("Concepto", id);
        }

        public static Concepto ObtenerConceptoPorArticulo(uint idComprobante, uint idArticulo)
        {
            return Db.First<Concepto>("SELECT * FROM Concepto WHERE IdComprobante = @idComprobante AND IdArticulo = @idArticulo ORDER BY Id", new { idComprobante, idArticulo });
        }

        public static Conceptos ObtenerConceptos(uint idComprobante)
        {
            return new Conceptos(Db.Query<Concepto>("SELECT * FROM Concepto WHERE IdComprobante = @idComprobante ORDER BY Id", new { idComprobante }));
        }

        /// <summary>Changes the lines of a pending voucher and totals it again.</summary>
        static bool EnPendiente(uint idComprobante, Func<IDbConnection, IDbTransaction, bool> cambio)
        {
            return Db.InTransaction((cn, tx) => cn.ExecuteScalar<StatusComprobante>("SELECT Status FROM Comprobante WHERE Id = @idComprobante FOR UPDATE", new { idComprobante }, tx)
                == StatusComprobante.Pendiente && cambio(cn, tx) && Totalizar(cn, tx, idComprobante) >= 0);
        }

        public static bool GuardarConcepto(Concepto registro)
        {
            if (registro == null) return false;
            registro.Importe = Math.Round(registro.Cantidad * registro.Precio, 2);
            return EnPendiente(registro.IdComprobante, (cn, tx) => (registro.Id == 0
                || cn.ExecuteScalar<uint>("SELECT IdComprobante FROM Concepto WHERE Id = @Id", registro, tx) == registro.IdComprobante) && Db.Save(registro, "Concepto", cn, tx));
        }

        public static bool EliminarConcepto(uint id)
        {
            var x = ObtenerConcepto(id);
            return x != null && EnPendiente(x.IdComprobante, (cn, tx) => cn.Execute("DELETE FROM Concepto WHERE Id = @id", new { id }, tx) > 0);
        }

        public static bool EliminarConceptos(uint idComprobante)
        {
            return EnPendiente(idComprobante, (cn, tx) => cn.Execute("DELETE FROM Concepto WHERE IdComprobante = @idComprobante", new { idComprobante }, tx) >= 0);
        }
        #endregion
    }
}
