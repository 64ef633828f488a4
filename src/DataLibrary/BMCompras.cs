/*
 * Keeps the purchasing records in the database: suppliers, purchase orders and their lines,
 * purchases and their lines, the scheduled payments to suppliers and the cheques issued for them.
 * Every query goes through the shared Db helper, and the state values the SQL refers to by name
 * are added by Args. Orders and purchases change only while pending, and every change to a line
 * recomputes the parent's total with TotalOrden or TotalCompra. Processing a purchase moves stock
 * in through BMAlmacenes, plans its payments with BMPoliticas.Calendario and marks its order
 * received; cancelling it reverses these steps. Payments go from pending to authorized and are
 * then paid one at a time or in a batch, optionally with a cheque issued through BMCajas.
 */
using System;
using System.Data;
using System.Linq;
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>Purchases: suppliers, orders, purchases and the supplier payments (paid when they have a method).</summary>
    public static partial class BMCompras
    {
        #region Proveedores
        public static Proveedor ObtenerProveedor(uint id)
        {
            // Returns whatever Db.PorId gives for an id with no row.
            return Db.PorId<Proveedor>("Proveedor", id);
        }

        /// <summary>Suppliers whose name and RFC contain the filter's, with its status (empty / Todos: any).</summary>
        public static Proveedores ObtenerProveedores(Proveedor filtro, uint pagina, uint registros)
        {
            // A null filter becomes an empty one, so every condition below falls back to matching
            // any value.
            var f = filtro ?? new Proveedor();
            // Null name and RFC become empty strings so the "@x = ''" tests in the SQL skip them.
            // For example, nombre "ac" becomes LIKE '%ac%', which matches both "Tacos" and "Acme".
            string nombre = f.Nombre ?? "", rfc = f.Rfc ?? "";
            // Rows are sorted by name with Id as a tie-breaker, which keeps the order stable from
            // one page to the next when pagina and registros split the result.
            return new Proveedores(Db.Query<Proveedor>("SELECT * FROM Proveedor WHERE (@nombre = '' OR Nombre LIKE CONCAT('%', @nombre, '%'))"
                + " AND (@rfc = '' OR Rfc LIKE CONCAT('%', @rfc, '%')) AND (@Status = 0 OR Status = @Status) ORDER BY Nombre, Id",
                new { nombre, rfc, f.Status }, pagina, registros));
        }

        /// <summary>The active suppliers matching the filter's name and RFC.</summary>
        public static Proveedores ObtenerProveedoresactivos(Proveedor filtro, uint pagina, uint registros)
        {
            // Builds a new filter instead of changing the caller's, so the caller's Status is
            // ignored and the caller's object is left as it was.
            return ObtenerProveedores(new Proveedor { Nombre = filtro?.Nombre, Rfc = filtro?.Rfc, Status = Status.Activo }, pagina, registros);
        }

        public static bool GuardarProveedor(ref Proveedor registro)
        {
            // A null record is not saved and returns false.
            return registro != null && Db.Save(registro, "Proveedor");
        }

        public static Proveedor CancelarProveedor(uint id)
        {
            // The row is read again after cancelling, so the caller gets its stored state. If the
            // id does not exist, the result is whatever ObtenerProveedor returns.
            Db.Cancel("Proveedor", id);
            return ObtenerProveedor(id);
        }

        public static Proveedores CancelarProveedores(uint[] ids)
        {
            return new Proveedores(Db.Cancel<Proveedor>("Proveedor", ids));
        }
        #endregion

        /// <summary>The args with the states the queries name (o: order, c: purchase, p: payment).</summary>
        static DynamicParameters Args(object args = null)
        {
            // The caller's parameters come first, and the state constants are merged on top of
            // them. The SQL in this class can therefore write @oPendiente, @cCancelada or
            // @pAutorizado without each call passing them.
            var p = new DynamicParameters(args);
            p.AddDynamicParams(new { oPendiente = StatusOrdenCompra.Pendiente, oCancelada = StatusOrdenCompra.Cancelada, oSurtida = StatusOrdenCompra.Surtida,
                cPendiente = StatusCompra.Pendiente, cProcesada = StatusCompra.Procesada, cCancelada = StatusCompra.Cancelada,
                pPendiente = StatusPagoProveedor.Pendiente, pAutorizado = StatusPagoProveedor.Autorizado, pCancelado = StatusPagoProveedor.Cancelado });
            return p;
        }

        #region Ordenes
        /// <summary>
        /// Sets an order's Importe to the sum of Cantidad × Costo over its non-cancelled lines.
        /// COALESCE makes an order with no such lines total 0 instead of NULL. For example, lines
        /// of 2 × 10 and 3 × 5 give 35, and cancelling the second line gives 20.
        /// </summary>
        const string TotalOrden = "UPDATE OrdenCompra SET Importe = (SELECT COALESCE(SUM(Cantidad * Costo), 0) FROM DetalleOrdenCompra WHERE IdOrden = @id AND Status <> @oCancelada) WHERE Id = @id";

        public static OrdenCompra ObtenerOrden(uint id)
        {
            // The lines attached here include cancelled ones, because ObtenerDetallesPorOrden does
            // not filter by status.
            var orden = Db.PorId<OrdenCompra>("OrdenCompra", id);
            if (orden != null) orden.Detalles = ObtenerDetallesPorOrden(id);
            return orden;
        }

        public static OrdenesCompra ObtenerOrdenes(uint folioInicial, uint folioFinal, uint idSucursal, uint idProveedor, uint idPolitica, DateTime fechaInicial, DateTime fechaFinal,
            string descripcion, decimal porcentajeImpuesto, TipoOrdenCompra tipo, DateTime fechaEntregaInicial, DateTime fechaEntregaFinal, StatusOrdenCompra status, uint pagina, uint registros)
        {
            var p = new DynamicParameters();
            // Each condition with a {0} placeholder is paired with its value, and Db.Filtro builds
            // the WHERE text and fills p from these pairs. The end dates use a strict "<" against
            // Db.Hasta of the given date. Newest orders come first.
            return new OrdenesCompra(Db.Query<OrdenCompra>("SELECT * FROM OrdenCompra" + Db.Filtro(p, "Id >= {0}", folioInicial, "Id <= {0}", folioFinal, "IdSucursal = {0}", idSucursal,
                "IdProveedor = {0}", idProveedor, "IdPolitica = {0}", idPolitica, "Fecha >= {0}", fechaInicial, "Fecha < {0}", Db.Hasta(fechaFinal), "Descripcion LIKE CONCAT('%', {0}, '%')", descripcion,
                "PorcentajeImpuesto = {0}", porcentajeImpuesto, "Tipo = {0}", tipo, "FechaEntrega >= {0}", fechaEntregaInicial, "FechaEntrega < {0}", Db.Hasta(fechaEntregaFinal),
                "Status = {0}", status) + " ORDER BY Id DESC", p, pagina, registros));
        }

        /// <summary>
        /// Shared query for the order lists. It always restricts to Tipo Orden, adds one
        /// caller-chosen condition and value pair, and then appends siempre to the SQL as it
        /// stands. The LEFT JOIN keeps orders whose supplier row is missing, with a null
        /// NombreProveedor.
        /// </summary>
        static OrdenesCompraDOS OrdenesDOS(uint folio, uint idProveedor, string condicion, object valor, uint pagina, uint registros, string siempre = "")
        {
            var p = new DynamicParameters();
            return new OrdenesCompraDOS(Db.Query<OrdenCompraDOS>("SELECT o.*, p.Nombre AS NombreProveedor FROM OrdenCompra o LEFT JOIN Proveedor p ON p.Id = o.IdProveedor"
                + Db.Filtro(p, "o.Id = {0}", folio, "o.IdProveedor = {0}", idProveedor, "o.Tipo = {0}", TipoOrdenCompra.Orden, condicion, valor) + siempre + " ORDER BY o.Id DESC", p, pagina, registros));
        }

        /// <summary>The pending orders to receive.</summary>
        public static OrdenesCompraDOS ObtenerOrdenesDOS(uint folio, uint idProveedor, uint pagina, uint registros)
        {
            return OrdenesDOS(folio, idProveedor, "o.Status = {0}", StatusOrdenCompra.Pendiente, pagina, registros);
        }

        /// <summary>The orders that a purchase with the invoice (empty: any) was received against.</summary>
        public static OrdenesCompraDOS ObtenerOrdenesTRES(uint folio, uint idProveedor, string factura, uint pagina, uint registros)
        {
            // The fixed clause in siempre still limits the list to orders that have at least one
            // purchase when the invoice condition does not apply.
            return OrdenesDOS(folio, idProveedor, "o.Id IN (SELECT IdOrden FROM Compra WHERE Factura = {0})", factura, pagina, registros, " AND o.Id IN (SELECT IdOrden FROM Compra)");
        }

        static bool Pendiente(uint idOrden)
        {
            // A missing order gives null, and null compared with Pendiente is false, so a missing
            // order counts as not pending.
            return Db.PorId<OrdenCompra>("OrdenCompra", idOrden)?.Status == StatusOrdenCompra.Pendiente;
        }

        /// <summary>Only a pending order changes; its total comes from its lines.</summary>
        public static bool GuardarOrden(OrdenCompra registro)
        {
            // A new order (Id 0) is always accepted. An existing one must still be pending in the
            // database, whatever its in-memory Status says.
            if (registro == null || (registro.Id != 0 && !Pendiente(registro.Id))) return false;
            // These defaults are written into the caller's object before saving. They reset the
            // status, give an unset type the value Orden, and stamp the date and the employee in
            // session.
            registro.Status = StatusOrdenCompra.Pendiente;
            if (registro.Tipo == TipoOrdenCompra.Todos) registro.Tipo = TipoOrdenCompra.Orden;
            if (registro.Fecha == DateTime.MinValue) registro.Fecha = DateTime.Now;
            registro.ModificadoPor = BMPersonal.ObtenerIdEmpleadoEnSesion();
            // The save comes first because a new order needs its Id before TotalOrden can sum its
            // lines. The call returns false if either step changes nothing.
            return Db.Save(registro, "OrdenCompra") && Db.Execute(TotalOrden, Args(new { id = registro.Id })) > 0;
        }

        public static bool CancelarOrden(uint id)
        {
            // The status guard makes this a no-op returning false for an order that is missing,
            // already cancelled or already received (Surtida). Its lines keep their status.
            return Db.Execute("UPDATE OrdenCompra SET Status = @oCancelada WHERE Id = @id AND Status = @oPendiente", Args(new { id })) > 0;
        }

        public static DetalleOrdenCompra ObtenerDetalleOrden(uint id)
        {
            return Db.PorId<DetalleOrdenCompra>("DetalleOrdenCompra", id);
        }

        public static DetalleOrdenCompra ObtenerDetalleOrdenPorArticulo(uint idOrden, uint idArticulo)
        {
            // When an article appears on several non-cancelled lines, the lowest Id wins. The
            // result is null if there are none.
            return Db.First<DetalleOrdenCompra>("SELECT * FROM DetalleOrdenCompra WHERE IdOrden = @idOrden AND IdArticulo = @idArticulo AND Status <> @oCancelada ORDER BY Id",
                Args(new { idOrden, idArticulo }));
        }

        public static DetallesOrdenCompra ObtenerDetallesPorOrden(uint idOrden)
        {
            return new DetallesOrdenCompra(Db.Query<DetalleOrdenCompra>("SELECT * FROM DetalleOrdenCompra WHERE IdOrden = @idOrden ORDER BY Id", new { idOrden }));
        }

        public static bool GuardarDetalleOrden(OrdenCompra orden, DetalleOrdenCompra detalle)
        {
            // A new order is saved first through GuardarOrden so it gets an Id. An existing line
            // must already belong to this order, which stops a line from being moved from another
            // order by its Id.
            if (orden == null || detalle == null || (orden.Id == 0 && !GuardarOrden(orden)) || !Pendiente(orden.Id)
                || (detalle.Id != 0 && ObtenerDetalleOrden(detalle.Id)?.IdOrden != orden.Id)) return false;
            detalle.IdOrden = orden.Id;
            // Lines use the order status enum, so a line is pending or cancelled just like its
            // order.
            detalle.Status = StatusOrdenCompra.Pendiente;
            return Db.Save(detalle, "DetalleOrdenCompra") && Db.Execute(TotalOrden, Args(new { id = orden.Id })) > 0;
        }

        public static bool CancelarDetalleOrden(uint id)
        {
            var d = ObtenerDetalleOrden(id);
            // Both Execute calls always run, because + does not short-circuit. The order's total
            // is therefore recomputed even when only the cancel counts as a change.
            return d != null && d.Status != StatusOrdenCompra.Cancelada && Pendiente(d.IdOrden)
                && Db.Execute("UPDATE DetalleOrdenCompra SET Status = @oCancelada WHERE Id = @id", Args(new { id })) + Db.Execute(TotalOrden, Args(new { id = d.IdOrden })) > 0;
        }
        #endregion

        #region Compras
        /// <summary>
        /// The LEFT JOINs keep purchases whose supplier or credit policy is missing, with null
        /// names.
        /// </summary>
        const string SelectCompras = "SELECT c.*, p.Nombre AS NombreProveedor, pc.Nombre AS NombrePolitica FROM Compra c LEFT JOIN Proveedor p ON p.Id = c.IdProveedor "
            + "LEFT JOIN PoliticaCredito pc ON pc.Id = c.IdPolitica";

        const string TotalCompra = "UPDATE Compra SET Importe = (SELECT COALESCE(SUM(Cantidad * Costo), 0) FROM DetalleCompra WHERE IdCompra = @id AND Status <> @cCancelada), "
            + "Impuesto = ROUND(Importe * PorcentajeImpuesto / 100, 2) WHERE Id = @id";

        public static Compra ObtenerCompra(uint id, bool detalles = false)
        {
            var compra = Db.First<Compra>(SelectCompras + " WHERE c.Id = @id", new { id });
            if (compra != null && detalles) compra.Detalles = ObtenerDetallesPorCompra(id);
            return compra;
        }

        static bool Pendiente(Compra c)
        {
            // Reads the purchase again from the database, so only the stored Status matters. Only
            // the Id of c is used.
            return c != null && ObtenerCompra(c.Id)?.Status == StatusCompra.Pendiente;
        }

        public static Compras ObtenerCompras(uint idOrden, uint idSucursal, uint idProveedor, uint idPolitica, DateTime fechaInicial, DateTime fechaFinal, string descripcion, string factura,
            decimal porcentajeImpuesto, DateTime fechaFacturaInicial, DateTime fechaFacturaFinal, DateTime fechaEntregaInicial, DateTime fechaEntregaFinal, StatusCompra status, uint pagina, uint registros)
        {
            // Passes 0 for both folio bounds, so the search is not limited by folio.
            return RecuperarCompras(0, 0, idOrden, idSucursal, idProveedor, idPolitica, fechaInicial, fechaFinal, descripcion, factura, porcentajeImpuesto,
                fechaFacturaInicial, fechaFacturaFinal, fechaEntregaInicial, fechaEntregaFinal, status, pagina, registros);
        }

        static Compras Buscar(string condicion, object args, uint folioInicial, uint folioFinal, uint idOrden, uint idSucursal, uint idProveedor, uint idPolitica,
            DateTime fechaInicial, DateTime fechaFinal, string descripcion, string factura, decimal porcentajeImpuesto, DateTime fechaFacturaInicial, DateTime fechaFacturaFinal,
            DateTime fechaEntregaInicial, DateTime fechaEntregaFinal, StatusCompra status, uint pagina, uint registros)
        {
            // Args merges the caller's parameters with the state names, so condicion can use both.
            // condicion is appended after the filters and must start with " AND".
            var p = Args(args);
            return new Compras(Db.Query<Compra>(SelectCompras + Db.Filtro(p, "c.Id >= {0}", folioInicial, "c.Id <= {0}", folioFinal, "c.IdOrden = {0}", idOrden, "c.IdSucursal = {0}", idSucursal,
                "c.IdProveedor = {0}", idProveedor, "c.IdPolitica = {0}", idPolitica, "c.Fecha >= {0}", fechaInicial, "c.Fecha < {0}", Db.Hasta(fechaFinal),
                "c.Descripcion LIKE CONCAT('%', {0}, '%')", descripcion, "c.Factura = {0}", factura, "c.PorcentajeImpuesto = {0}", porcentajeImpuesto,
                "c.FechaFactura >= {0}", fechaFacturaInicial, "c.FechaFactura < {0}", Db.Hasta(fechaFacturaFinal), "c.FechaEntrega >= {0}", fechaEntregaInicial,
                "c.FechaEntrega < {0}", Db.Hasta(fechaEntregaFinal), "c.Status = {0}", status) + condicion + " ORDER BY c.Id DESC", p, pagina, registros));
        }

        public static Compras RecuperarCompras(uint folioInicial, uint folioFinal, uint idOrden, uint idSucursal, uint idProveedor, uint idPolitica, DateTime fechaInicial, DateTime fechaFinal,
            string descripcion, string factura, decimal porcentajeImpuesto, DateTime fechaFacturaInicial, DateTime fechaFacturaFinal, DateTime fechaEntregaInicial, DateTime fechaEntregaFinal,
            StatusCompra status, uint pagina, uint registros)
        {
            return Buscar("", null, folioInicial, folioFinal, idOrden, idSucursal, idProveedor, idPolitica, fechaInicial, fechaFinal, descripcion, factura, porcentajeImpuesto,
                fechaFacturaInicial, fechaFacturaFinal, fechaEntregaInicial, fechaEntregaFinal, status, pagina, registros);
        }

        /// <summary>Processed purchases with unpaid payments in statusPagos (Todos: any but cancelled).</summary>
        public static Compras ObtenerComprasConPagosAutorizados(uint folioInicial, uint folioFinal, uint idOrden, uint idProveedor, uint idPolitica, DateTime fechaInicial, DateTime fechaFinal,
            string descripcion, string factura, DateTime fechaFacturaInicial, DateTime fechaFacturaFinal, DateTime fechaEntregaInicial, DateTime fechaEntregaFinal,
            StatusPagoProveedor statusPagos, uint pagina, uint registros)
        {
            // Selects processed purchases that have at least one payment not yet paid
            // (IdMetodoPago 0) and not cancelled, in statusPagos or in any status when it is 0.
            // Branch and tax percentage are passed as 0, and the purchase status is fixed to
            // Procesada.
            return Buscar(" AND c.Id IN (SELECT IdCompra FROM PagoProveedor WHERE IdMetodoPago = 0 AND Status <> @pCancelado AND (@statusPagos = 0 OR Status = @statusPagos))",
                new { statusPagos }, folioInicial, folioFinal, idOrden, 0, idProveedor, idPolitica, fechaInicial, fechaFinal, descripcion, factura, 0,
                fechaFacturaInicial, fechaFacturaFinal, fechaEntregaInicial, fechaEntregaFinal, StatusCompra.Procesada, pagina, registros);
        }

        public static Compras ObtenerComprasConPagosAutorizadosTODOS(uint folioInicial, uint folioFinal, uint idOrden, uint idProveedor, uint idPolitica, DateTime fechaInicial, DateTime fechaFinal,
            string descripcion, string factura, DateTime fechaFacturaInicial, DateTime fechaFacturaFinal, DateTime fechaEntregaInicial, DateTime fechaEntregaFinal,
            StatusPagoProveedor statusPagos, uint pagina, uint registros)
        {
            return ObtenerComprasConPagosAutorizados(folioInicial, folioFinal, idOrden, idProveedor, idPolitica, fechaInicial, fechaFinal, descripcion, factura,
                fechaFacturaInicial, fechaFacturaFinal, fechaEntregaInicial, fechaEntregaFinal, statusPagos, pagina, registros);
        }

        /// <summary>Only a pending purchase under a policy changes, against a pending order or none; the supplier's CFDI it names is assigned to it.</summary>
        public static bool GuardarCompra(Compra registro)
        {
            // Rejects the record when its credit policy does not exist, when its order is set but
            // not pending (the uint overload checks the order), or when an existing purchase is
            // not pending.
            if (registro == null || !Db.Existe("PoliticaCredito", registro.IdPolitica) || (registro.IdOrden != 0 && !Pendiente(registro.IdOrden)) || (registro.Id != 0 && !Pendiente(registro))) return false;
            registro.Status = StatusCompra.Pendiente;
            if (registro.Fecha == DateTime.MinValue) registro.Fecha = DateTime.Now;
            // Saving, recomputing the totals and claiming the CFDI happen in one transaction. The
            // CFDI is claimed only if it belongs to the same supplier, is unassigned or already
            // this purchase's, and is not linked to an expense. If that UPDATE matches no row, the
            // call returns false.
            return Db.InTransaction((cn, tx) => Db.Save(registro, "Compra", cn, tx) && cn.Execute(TotalCompra, Args(new { id = registro.Id }), tx) > 0
                && (registro.IdComprobante == 0 || cn.Execute("UPDATE ComprobanteProveedor SET IdCompra = @Id WHERE Id = @IdComprobante AND IdProveedor = @IdProveedor "
                    + "AND IdCompra IN (0, @Id) AND IdGasto = 0", new { registro.Id, registro.IdComprobante, registro.IdProveedor }, tx) > 0));
        }

        static bool Mover(IDbConnection cn, IDbTransaction tx, Compra c, TipoMovimiento movimiento)
        {
            // Moves each non-cancelled line's quantity in the purchase's branch as the given
            // movement. All stops at the first line that BMAlmacenes.Mover rejects, and the result
            // is false.
            return cn.Query<DetalleCompra>("SELECT * FROM DetalleCompra WHERE IdCompra = @Id AND Status <> @cCancelada", Args(new { c.Id }), tx).ToList()
                .All(d => BMAlmacenes.Mover(cn, tx, TipoOrigenFisico.Compra, c.Id, c.IdSucursal, d.IdArticulo, d.Cantidad, movimiento));
        }

        /// <summary>Receives it: its stock enters, its payments are planned from its policy's term and period, its order is received.</summary>
        public static bool ProcesarCompra(Compra registro)
        {
            var ok = registro != null && Db.InTransaction((cn, tx) =>
            {
                // FOR UPDATE locks the row, and the status test admits only a pending purchase.
                // This stops two calls from processing the same purchase twice.
                var c = cn.QueryFirstOrDefault<Compra>("SELECT * FROM Compra WHERE Id = @Id AND Status = @cPendiente FOR UPDATE", Args(new { registro.Id }), tx);
                // A purchase with Importe 0 is refused. Stock enters before any payments are
                // created.
                if (c == null || c.Importe == 0 || !Mover(cn, tx, c, TipoMovimiento.Entrada)) return false;
                // Payments are scheduled from the invoice date, or from the purchase date when no
                // invoice date is set. Only the date part is used.
                var desde = (c.FechaFactura == DateTime.MinValue ? c.Fecha : c.FechaFactura).Date;
                // Each date and amount pair from the policy's calendar over the total including
                // tax becomes one pending Parcialidad payment.
                foreach (var (fecha, importe) in BMPoliticas.Calendario(c.IdPolitica, c.Importe + c.Impuesto, desde, 1))
                    cn.Execute("INSERT INTO PagoProveedor (IdCompra, IdProveedor, Importe, FechaProgramada, Tipo, Status) VALUES (@Id, @IdProveedor, @importe, @fecha, @tipo, @pPendiente)",
                        Args(new { c.Id, c.IdProveedor, importe, fecha, tipo = TipoPagoProveedor.Parcialidad }), tx);
                // Marks the order Surtida, which does nothing when IdOrden is 0, and then marks
                // the purchase Procesada.
                return cn.Execute("UPDATE OrdenCompra SET Status = @oSurtida WHERE Id = @IdOrden; UPDATE Compra SET Status = @cProcesada WHERE Id = @Id", Args(new { c.Id, c.IdOrden }), tx) > 0;
            });
            // The caller's object is updated only after the transaction succeeds.
            if (ok) registro.Status = StatusCompra.Procesada;
            return ok;
        }

        /// <summary>A processed purchase is cancelled only while unpaid and its stock is still there, which then leaves again.</summary>
        public static bool CancelarCompra(uint id)
        {
            return Db.InTransaction((cn, tx) =>
            {
                // The purchase row is read inside the transaction through Db.Bloquear before any
                // check is made on it.
                var c = Db.Bloquear<Compra>(cn, tx, "Compra", id);
                // A pending purchase is cancelled with no stock movement. A processed one is
                // refused if any payment has been paid (IdMetodoPago set and not cancelled) or if
                // its stock cannot leave again.
                if (c == null || c.Status == StatusCompra.Cancelada || (c.Status == StatusCompra.Procesada && (cn.ExecuteScalar<int>("SELECT COUNT(*) FROM PagoProveedor "
                    + "WHERE IdCompra = @id AND IdMetodoPago <> 0 AND Status <> @pCancelado", Args(new { id }), tx) > 0 || !Mover(cn, tx, c, TipoMovimiento.Salida)))) return false;
                // Cancels every open payment and returns the order to pending only if it was
                // received, then cancels the purchase. The purchase's lines keep their status.
                return cn.Execute("UPDATE PagoProveedor SET Status = @pCancelado, FechaCancelacion = NOW() WHERE IdCompra = @id AND Status <> @pCancelado; "
                    + "UPDATE OrdenCompra SET Status = @oPendiente WHERE Id = @IdOrden AND Status = @oSurtida; UPDATE Compra SET Status = @cCancelada WHERE Id = @id",
                    Args(new { id, c.IdOrden }), tx) > 0;
            });
        }

        public static DetalleCompra ObtenerDetalleCompra(uint id)
        {
            return Db.PorId<DetalleCompra>("DetalleCompra", id);
        }

        public static DetalleCompra ObtenerDetalleCompraPorArticulo(uint idCompra, uint idArticulo)
        {
            // When an article appears on several non-cancelled lines, the lowest Id wins. The
            // result is null if there are none.
            return Db.First<DetalleCompra>("SELECT * FROM DetalleCompra WHERE IdCompra = @idCompra AND IdArticulo = @idArticulo AND Status <> @cCancelada ORDER BY Id",
                Args(new { idCompra, idArticulo }));
        }

        public static DetallesCompra ObtenerDetallesPorCompra(uint idCompra)
        {
            // Includes cancelled lines.
            return new DetallesCompra(Db.Query<DetalleCompra>("SELECT * FROM DetalleCompra WHERE IdCompra = @idCompra ORDER BY Id", new { idCompra }));
        }

        public static bool GuardarDetalleCompra(Compra compra, DetalleCompra detalle)
        {
            // A new purchase is saved first through GuardarCompra so it gets an Id. An existing
            // line must already belong to this purchase.
            if (compra == null || detalle == null || (compra.Id == 0 && !GuardarCompra(compra)) || !Pendiente(compra)
                || (detalle.Id != 0 && ObtenerDetalleCompra(detalle.Id)?.IdCompra != compra.Id)) return false;
            detalle.IdCompra = compra.Id;
            // Purchase lines use the purchase status enum.
            detalle.Status = StatusCompra.Pendiente;
            return Db.Save(detalle, "DetalleCompra") && Db.Execute(TotalCompra, Args(new { id = compra.Id })) > 0;
        }

        public static bool CancelarDetalleCompra(uint id)
        {
            var d = ObtenerDetalleCompra(id);
            // Pendiente needs only the Id, because it reads the purchase again, so a stub object
            // is enough here. Both Execute calls run, so the total is always recomputed.
            return d != null && d.Status != StatusCompra.Cancelada && Pendiente(new Compra { Id = d.IdCompra })
                && Db.Execute("UPDATE DetalleCompra SET Status = @cCancelada WHERE Id = @id", Args(new { id })) + Db.Execute(TotalCompra, Args(new { id = d.IdCompra })) > 0;
        }

        /// <summary>The cost the article was last bought at in a processed purchase, or null.</summary>
        public static ArticuloCompra ObtenerUltimoCostoCompra(uint idArticulo)
        {
            // Only non-cancelled lines of processed purchases count. The latest purchase date
            // wins, and ties go to the higher purchase Id.
            return Db.First<ArticuloCompra>("SELECT d.IdArticulo, c.Id AS IdCompra, c.IdProveedor, d.Costo, c.Fecha FROM DetalleCompra d JOIN Compra c ON c.Id = d.IdCompra "
                + "WHERE d.IdArticulo = @idArticulo AND d.Status <> @cCancelada AND c.Status = @cProcesada ORDER BY c.Fecha DESC, c.Id DESC LIMIT 1", Args(new { idArticulo }));
        }

        public static ArticulosCompra ObtenerUltimosCostoCompra(uint[] ids)
        {
            // A null array is treated as empty. Each article runs its own query, and articles
            // never bought are left out, so the result can be shorter than ids.
            return new ArticulosCompra((ids ?? new uint[0]).Select(ObtenerUltimoCostoCompra).Where(a => a != null));
        }

        /// <summary>Takes the article off the supplier's list (its supplier becomes none).</summary>
        public static bool EliminarArticuloDelProveedor(uint idProveedor, uint idArticulo)
        {
            return EliminarArticulosDelProveedor(idProveedor, new[] { idArticulo });
        }

        public static bool EliminarArticulosDelProveedor(uint idProveedor, uint[] ids)
        {
            // Changes only articles currently assigned to this supplier. It returns false for a
            // null or empty array or when no row changed. Dapper expands @ids into the IN list.
            return ids?.Length > 0 && Db.Execute("UPDATE Articulo SET IdProveedor = 0 WHERE IdProveedor = @idProveedor AND Id IN @ids", new { idProveedor, ids }) > 0;
        }
        #endregion

        #region Pagos a proveedores
        public static PagosProveedor ObtenerPagosProveedorPorCompra(uint idCompra, StatusPagoProveedor status)
        {
            // A status of 0 returns the payments in any status. They are sorted by scheduled date.
            return new PagosProveedor(Db.Query<PagoProveedor>("SELECT * FROM PagoProveedor WHERE IdCompra = @idCompra AND (@status = 0 OR Status = @status) ORDER BY FechaProgramada, Id",
                new { idCompra, status }));
        }

        /// <summary>Payments scheduled between the dates (filters: 0, empty, MinValue: any); the folios are the purchases'.</summary>
        public static PagosProveedor ObtenerPagosProveedor(DateTime fechaInicial, DateTime fechaFinal, uint idCompra, uint idProveedor, DateTime fechaProgramada, DateTime fechaPago,
            DateTime fechaCancelacion, uint idMetodoPago, string observaciones, TipoPagoProveedor tipo, StatusPagoProveedor status, uint folioInicial, uint folioFinal, uint pagina, uint registros)
        {
            var p = new DynamicParameters();
            // The single-day filters compare only the date part of each column with the date part
            // of the value. The folio bounds apply to IdCompra, because the folios are the
            // purchases' own.
            return new PagosProveedor(Db.Query<PagoProveedor>("SELECT * FROM PagoProveedor" + Db.Filtro(p, "FechaProgramada >= {0}", fechaInicial, "FechaProgramada < {0}", Db.Hasta(fechaFinal),
                "IdCompra = {0}", idCompra, "IdProveedor = {0}", idProveedor, "DATE(FechaProgramada) = {0}", fechaProgramada.Date, "DATE(FechaPago) = {0}", fechaPago.Date,
                "DATE(FechaCancelacion) = {0}", fechaCancelacion.Date, "IdMetodoPago = {0}", idMetodoPago, "Observaciones LIKE CONCAT('%', {0}, '%')", observaciones, "Tipo = {0}", tipo,
                "Status = {0}", status, "IdCompra >= {0}", folioInicial, "IdCompra <= {0}", folioFinal) + " ORDER BY FechaProgramada, Id", p, pagina, registros));
        }

        public static PagosProveedor ObtenerPagosProveedorTODOSMES(DateTime fechaInicial, DateTime fechaFinal, uint idCompra, uint idProveedor, DateTime fechaProgramada, DateTime fechaPago,
            DateTime fechaCancelacion, uint idMetodoPago, string observaciones, TipoPagoProveedor tipo, StatusPagoProveedor status, uint folioInicial, uint folioFinal, uint pagina, uint registros)
        {
            return ObtenerPagosProveedor(fechaInicial, fechaFinal, idCompra, idProveedor, fechaProgramada, fechaPago, fechaCancelacion, idMetodoPago, observaciones, tipo, status,
                folioInicial, folioFinal, pagina, registros);
        }

        public static PagosProveedor ObtenerPagosProveedorTODOS(DateTime fechaInicial, DateTime fechaFinal, uint idCompra, uint idProveedor, DateTime fechaProgramada, DateTime fechaPago,
            DateTime fechaCancelacion, uint idMetodoPago, string observaciones, TipoPagoProveedor tipo, StatusPagoProveedor status, uint folioInicial, uint folioFinal, uint pagina, uint registros)
        {
            return ObtenerPagosProveedor(fechaInicial, fechaFinal, idCompra, idProveedor, fechaProgramada, fechaPago, fechaCancelacion, idMetodoPago, observaciones, tipo, status,
                folioInicial, folioFinal, pagina, registros);
        }

        static System.Collections.Generic.List<PagoProveedor> PorPagar(string condicion, object args)
        {
            // Payments that are authorized but not yet paid, highest priority first (lowest
            // Prioridad value), then by scheduled date. condicion must start with " AND".
            return Db.Query<PagoProveedor>("SELECT * FROM PagoProveedor WHERE Status = @pAutorizado AND IdMetodoPago = 0" + condicion + " ORDER BY Prioridad, FechaProgramada, Id", Args(args));
        }

        public static PagosProveedor Obtenerfacturasapagarporproveedor(uint idProveedor)
        {
            return new PagosProveedor(PorPagar(" AND IdProveedor = @idProveedor", new { idProveedor }));
        }

        public static PagosPrioridad ObtenerAutorizadospriorizar()
        {
            return new PagosPrioridad(PorPagar("", null));
        }

        /// <summary>All the payments must be authorized and unpaid.</summary>
        public static bool aplicarprioridad(PagosPrioridad registro)
        {
            // All stops at the first payment whose UPDATE matches no row, because it was paid, is
            // no longer authorized or does not exist. The call then returns false.
            return registro != null && Db.InTransaction((cn, tx) => registro.All(p => cn.Execute("UPDATE PagoProveedor SET Prioridad = @Prioridad WHERE Id = @Id AND Status = @pAutorizado "
                + "AND IdMetodoPago = 0", Args(new { p.Id, p.Prioridad }), tx) > 0));
        }

        public static PagosProveedor AutorizarPagosProveedor(uint[] ids)
        {
            // A null or empty array returns an empty collection without touching the database.
            if (ids == null || ids.Length == 0) return new PagosProveedor();
            // Only pending payments change. The query afterwards returns every requested payment
            // in its current state, including those that were already authorized, paid or
            // cancelled; ids with no row are simply absent.
            Db.Execute("UPDATE PagoProveedor SET Status = @pAutorizado WHERE Id IN @ids AND Status = @pPendiente", Args(new { ids }));
            return new PagosProveedor(Db.Query<PagoProveedor>("SELECT * FROM PagoProveedor WHERE Id IN @ids ORDER BY Id", new { ids }));
        }

        /// <summary>Authorizes an unpaid payment to be paid on the date it carries.</summary>
        public static bool AutorizarConCambioFecha(PagoProveedor pago)
        {
            // A MinValue date is refused. Pending and already authorized payments can both be
            // re-dated, but a paid one (IdMetodoPago set) cannot.
            return pago != null && pago.FechaProgramada != DateTime.MinValue && Db.Execute("UPDATE PagoProveedor SET Status = @pAutorizado, FechaProgramada = @FechaProgramada "
                + "WHERE Id = @Id AND IdMetodoPago = 0 AND Status IN (@pPendiente, @pAutorizado)", Args(new { pago.Id, pago.FechaProgramada })) > 0;
        }

        static uint Cheque(IDbConnection cn, IDbTransaction tx, ChequeProveedor cheque, uint idProveedor, decimal importe)
        {
            // Without a folio no cheque is issued, and 0 stands for "no cheque" in the payment.
            if (string.IsNullOrEmpty(cheque?.Folio)) return 0;
            // Resetting Id makes this always a new cheque. The caller's object is overwritten with
            // the supplier, amount, status and, when unset, the date.
            cheque.Id = 0;
            cheque.IdProveedor = idProveedor;
            cheque.Importe = importe;
            cheque.Status = StatusPagoProveedor.Autorizado;
            if (cheque.Fecha == DateTime.MinValue) cheque.Fecha = DateTime.Now;
            // Returns the Id that BMCajas.EmitirChequeProveedor gave the cheque, or 0 when it
            // refuses.
            return BMCajas.EmitirChequeProveedor(cheque, cn, tx) ? cheque.Id : 0;
        }

        static bool Pagar(IDbConnection cn, IDbTransaction tx, PagoProveedor pago, uint idMetodoPago, uint idCheque, uint idNota)
        {
            // The guards make a second payment of the same row, or the payment of a row that is
            // not authorized, return false instead of overwriting it.
            return cn.Execute("UPDATE PagoProveedor SET IdMetodoPago = @idMetodoPago, IdCheque = @idCheque, IdNota = @idNota, FechaPago = NOW() WHERE Id = @Id AND Status = @pAutorizado "
                + "AND IdMetodoPago = 0", Args(new { pago.Id, idMetodoPago, idCheque, idNota }), tx) > 0;
        }

        /// <summary>Pays all of an authorized payment (by cheque, or with a credit note); returns it as authorized, or null.</summary>
        public static PagoProveedor AplicarPagoProveedor(uint idPago, uint idMetodoPago, uint idNota, decimal importe, ChequeProveedor cheque)
        {
            // Declared outside the lambda so the row read inside the transaction can be returned
            // after it.
            PagoProveedor pago = null;
            return Db.InTransaction((cn, tx) =>
            {
                // Locks the payment, which must still be authorized and unpaid.
                pago = cn.QueryFirstOrDefault<PagoProveedor>("SELECT * FROM PagoProveedor WHERE Id = @idPago AND Status = @pAutorizado AND IdMetodoPago = 0 FOR UPDATE", Args(new { idPago }), tx);
                // A method is required, and importe must equal the payment's amount exactly. For
                // example, 1000.00 against a payment of 999.99 is refused, since partial payment
                // is not handled.
                if (pago == null || idMetodoPago == 0 || importe != pago.Importe) return false;
                // A credit note must be an Egreso CFDI that is unassigned or already this
                // purchase's. The cheque is issued before the payment is marked, so its Id can be
                // stored on the payment.
                return (idNota == 0 || cn.Execute("UPDATE ComprobanteProveedor SET IdCompra = @IdCompra WHERE Id = @idNota AND IdCompra IN (0, @IdCompra) AND Tipo = @egreso",
                    new { pago.IdCompra, idNota, egreso = TipoComprobanteProveedor.Egreso }, tx) > 0) && Pagar(cn, tx, pago, idMetodoPago, Cheque(cn, tx, cheque, pago.IdProveedor, importe), idNota);
            }) ? pago : null;
        }

        /// <summary>Pays every authorized payment of the purchases with one method (and cheque); importe must be their total.</summary>
        public static bool AplicarLotePagos(uint[] compras, uint idMetodo, decimal importe, ChequeProveedor cheque)
        {
            // Refuses an empty or null list and a method of 0 before opening the transaction.
            return compras?.Length > 0 && idMetodo != 0 && Db.InTransaction((cn, tx) =>
            {
                // Locks every authorized, unpaid payment of the listed purchases.
                var pagos = cn.Query<PagoProveedor>("SELECT * FROM PagoProveedor WHERE Status = @pAutorizado AND IdMetodoPago = 0 AND IdCompra IN @compras FOR UPDATE",
                    Args(new { compras }), tx).ToList();
                // importe must equal their sum exactly. For example, payments of 500 and 250
                // require 750, and an empty match fails.
                if (pagos.Count == 0 || pagos.Sum(p => p.Importe) != importe) return false;
                // One cheque covers the whole batch and is issued to the first payment's supplier.
                // The same cheque Id is written on every payment.
                var idCheque = Cheque(cn, tx, cheque, pagos[0].IdProveedor, importe);
                return pagos.All(p => Pagar(cn, tx, p, idMetodo, idCheque, 0));
            });
        }

        /// <summary>Cheques of the day, account, folio and status given (MinValue, empty, Todos: any).</summary>
        public static ChequeProveedorPresentt ObtenerChequeProveedorPorIdPago(DateTime fecha, string cuenta, string folio, StatusPagoProveedor status)
        {
            // Uses the same day as both bounds, so only that day's cheques are returned.
            return ObtenerChequeProveedorPorIdPagoprov(fecha, fecha, cuenta, folio, status);
        }

        public static ChequeProveedorPresentt ObtenerChequeProveedorPorIdPagoprov(DateTime fechaInicial, DateTime fechaFinal, string cuenta, string folio, StatusPagoProveedor status)
        {
            var p = new DynamicParameters();
            // The start date is cut to its date part, while the end uses a strict "<" against
            // Db.Hasta of the end date. This list is not paged.
            return new ChequeProveedorPresentt(Db.Query<ChequeProveedor>("SELECT * FROM ChequeProveedor" + Db.Filtro(p, "Fecha >= {0}", fechaInicial.Date, "Fecha < {0}", Db.Hasta(fechaFinal),
                "Cuenta = {0}", cuenta, "Folio = {0}", folio, "Status = {0}", status) + " ORDER BY Fecha, Id", p));
        }
        #endregion
    }
}
