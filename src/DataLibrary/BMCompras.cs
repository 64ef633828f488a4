using System;
using System.Data;
using System.Linq;
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>
    /// Purchases: suppliers, purchase orders, purchases (processing one enters its stock in the warehouse kardex and
    /// plans its payments from its policy's term), last costs, and the supplier payments: authorized, prioritised,
    /// paid one by one or in a batch (by cheque or transfer), cancelled with their purchase.
    /// </summary>
    public static partial class BMCompras
    {
        #region Proveedores
        public static Proveedor ObtenerProveedor(uint id)
        {
            return Db.First<Proveedor>("SELECT * FROM Proveedor WHERE Id = @id", new { id });
        }

        /// <summary>Suppliers whose name and RFC contain the filter's, with its status (empty / Todos: any).</summary>
        public static Proveedores ObtenerProveedores(Proveedor filtro, uint pagina, uint registros)
        {
            var f = filtro ?? new Proveedor();
            string nombre = f.Nombre ?? "", rfc = f.Rfc ?? "";
            return new Proveedores(Db.Query<Proveedor>("SELECT * FROM Proveedor WHERE (@nombre = '' OR Nombre LIKE CONCAT('%', @nombre, '%'))"
                + " AND (@rfc = '' OR Rfc LIKE CONCAT('%', @rfc, '%')) AND (@Status = 0 OR Status = @Status) ORDER BY Nombre, Id",
                new { nombre, rfc, f.Status }, pagina, registros));
        }

        /// <summary>The active suppliers matching the filter's name and RFC.</summary>
        public static Proveedores ObtenerProveedoresactivos(Proveedor filtro, uint pagina, uint registros)
        {
            return ObtenerProveedores(new Proveedor { Nombre = filtro?.Nombre, Rfc = filtro?.Rfc, Status = Status.Activo }, pagina, registros);
        }

        public static bool GuardarProveedor(ref Proveedor registro)
        {
            return registro != null && Db.Save(registro, "Proveedor");
        }

        public static Proveedor CancelarProveedor(uint id)
        {
            Db.Cancel("Proveedor", id);
            return ObtenerProveedor(id);
        }

        public static Proveedores CancelarProveedores(uint[] ids)
        {
            return new Proveedores(Db.Cancel<Proveedor>("Proveedor", ids));
        }
        #endregion

        #region Ordenes
        const string TotalOrden = "UPDATE OrdenCompra SET Importe = (SELECT COALESCE(SUM(Cantidad * Costo), 0) FROM DetalleOrdenCompra WHERE IdOrden = @id AND Status <> @c) WHERE Id = @id";

        public static OrdenCompra ObtenerOrden(uint id)
        {
            var orden = Db.First<OrdenCompra>("SELECT * FROM OrdenCompra WHERE Id = @id", new { id });
            if (orden != null) orden.Detalles = ObtenerDetallesPorOrden(id);
            return orden;
        }

        /// <summary>Orders by folio range, branch, supplier, policy, dates, description, tax, kind and status (0, empty, MinValue: any).</summary>
        public static OrdenesCompra ObtenerOrdenes(uint folioInicial, uint folioFinal, uint idSucursal, uint idProveedor, uint idPolitica, DateTime fechaInicial, DateTime fechaFinal,
            string descripcion, decimal porcentajeImpuesto, TipoOrdenCompra tipo, DateTime fechaEntregaInicial, DateTime fechaEntregaFinal, StatusOrdenCompra status, uint pagina, uint registros)
        {
            var p = new DynamicParameters();
            return new OrdenesCompra(Db.Query<OrdenCompra>("SELECT * FROM OrdenCompra" + Db.Filtro(p, "Id >= {0}", folioInicial, "Id <= {0}", folioFinal, "IdSucursal = {0}", idSucursal,
                "IdProveedor = {0}", idProveedor, "IdPolitica = {0}", idPolitica, "Fecha >= {0}", fechaInicial, "Fecha < {0}", Db.Hasta(fechaFinal), "Descripcion LIKE CONCAT('%', {0}, '%')", descripcion,
                "PorcentajeImpuesto = {0}", porcentajeImpuesto, "Tipo = {0}", tipo, "FechaEntrega >= {0}", fechaEntregaInicial, "FechaEntrega < {0}", Db.Hasta(fechaEntregaFinal),
                "Status = {0}", status) + " ORDER BY Id DESC", p, pagina, registros));
        }

        /// <summary>The orders (not quotations) of the folio and supplier (0: any) that meet condicion, with the supplier's name.</summary>
        static OrdenesCompraDOS OrdenesDOS(uint folio, uint idProveedor, string condicion, object valor, uint pagina, uint registros)
        {
            var p = new DynamicParameters();
            return new OrdenesCompraDOS(Db.Query<OrdenCompraDOS>("SELECT o.*, p.Nombre AS NombreProveedor FROM OrdenCompra o LEFT JOIN Proveedor p ON p.Id = o.IdProveedor"
                + Db.Filtro(p, "o.Id = {0}", folio, "o.IdProveedor = {0}", idProveedor, "o.Tipo = {0}", TipoOrdenCompra.Orden, condicion, valor) + " ORDER BY o.Id DESC", p, pagina, registros));
        }

        /// <summary>The pending orders to receive.</summary>
        public static OrdenesCompraDOS ObtenerOrdenesDOS(uint folio, uint idProveedor, uint pagina, uint registros)
        {
            return OrdenesDOS(folio, idProveedor, "o.Status = {0}", StatusOrdenCompra.Pendiente, pagina, registros);
        }

        /// <summary>The orders that a purchase with the invoice (empty: any) was received against.</summary>
        public static OrdenesCompraDOS ObtenerOrdenesTRES(uint folio, uint idProveedor, string factura, uint pagina, uint registros)
        {
            return OrdenesDOS(folio, idProveedor, "o.Id IN (SELECT IdOrden FROM Compra WHERE Factura = {0})", factura, pagina, registros);
        }

        static OrdenCompra Orden(uint id)
        {
            return Db.First<OrdenCompra>("SELECT * FROM OrdenCompra WHERE Id = @id", new { id });
        }

        /// <summary>A new order is pending (an order unless it says quotation); only a pending one changes. Its total comes from its lines.</summary>
        public static bool GuardarOrden(OrdenCompra registro)
        {
            if (registro == null) return false;
            if (registro.Id == 0)
            {
                registro.Status = StatusOrdenCompra.Pendiente;
                registro.Importe = 0;
                if (registro.Tipo == TipoOrdenCompra.Todos) registro.Tipo = TipoOrdenCompra.Orden;
                if (registro.Fecha == DateTime.MinValue) registro.Fecha = DateTime.Now;
            }
            else
            {
                var actual = Orden(registro.Id);
                if (actual?.Status != StatusOrdenCompra.Pendiente) return false;
                registro.Status = actual.Status;
                registro.Importe = actual.Importe;
            }
            registro.ModificadoPor = BMPersonal.ObtenerIdEmpleadoEnSesion();
            return Db.Save(registro, "OrdenCompra");
        }

        public static bool CancelarOrden(uint id)
        {
            return Db.Execute("UPDATE OrdenCompra SET Status = @c WHERE Id = @id AND Status = @p", new { id, c = StatusOrdenCompra.Cancelada, p = StatusOrdenCompra.Pendiente }) > 0;
        }

        public static DetalleOrdenCompra ObtenerDetalleOrden(uint id)
        {
            return Db.First<DetalleOrdenCompra>("SELECT * FROM DetalleOrdenCompra WHERE Id = @id", new { id });
        }

        /// <summary>The order's active line of the article.</summary>
        public static DetalleOrdenCompra ObtenerDetalleOrdenPorArticulo(uint idOrden, uint idArticulo)
        {
            return Db.First<DetalleOrdenCompra>("SELECT * FROM DetalleOrdenCompra WHERE IdOrden = @idOrden AND IdArticulo = @idArticulo AND Status <> @c ORDER BY Id",
                new { idOrden, idArticulo, c = StatusOrdenCompra.Cancelada });
        }

        public static DetallesOrdenCompra ObtenerDetallesPorOrden(uint idOrden)
        {
            return new DetallesOrdenCompra(Db.Query<DetalleOrdenCompra>("SELECT * FROM DetalleOrdenCompra WHERE IdOrden = @idOrden ORDER BY Id", new { idOrden }));
        }

        /// <summary>Saves a line of a pending order (a new order is saved first) and the order's total.</summary>
        public static bool GuardarDetalleOrden(OrdenCompra orden, DetalleOrdenCompra detalle)
        {
            if (orden == null || detalle == null || (orden.Id == 0 && !GuardarOrden(orden)) || Orden(orden.Id)?.Status != StatusOrdenCompra.Pendiente) return false;
            if (detalle.Id != 0 && ObtenerDetalleOrden(detalle.Id)?.IdOrden != orden.Id) return false;
            detalle.IdOrden = orden.Id;
            detalle.Status = StatusOrdenCompra.Pendiente;
            return Db.Save(detalle, "DetalleOrdenCompra") && Db.Execute(TotalOrden, new { id = orden.Id, c = StatusOrdenCompra.Cancelada }) > 0;
        }

        /// <summary>Cancels a line of a pending order, which keeps the total of the others.</summary>
        public static bool CancelarDetalleOrden(uint id)
        {
            var d = ObtenerDetalleOrden(id);
            if (d == null || d.Status == StatusOrdenCompra.Cancelada || Orden(d.IdOrden)?.Status != StatusOrdenCompra.Pendiente) return false;
            var c = StatusOrdenCompra.Cancelada;
            return Db.Execute("UPDATE DetalleOrdenCompra SET Status = @c WHERE Id = @id; " + TotalOrden.Replace("@id", "@IdOrden"), new { id, d.IdOrden, c }) > 0;
        }
        #endregion

        #region Compras
        const string SelectCompras = "SELECT c.*, p.Nombre AS NombreProveedor, pc.Nombre AS NombrePolitica FROM Compra c LEFT JOIN Proveedor p ON p.Id = c.IdProveedor "
            + "LEFT JOIN PoliticaCredito pc ON pc.Id = c.IdPolitica";

        const string TotalCompra = "UPDATE Compra SET Importe = (SELECT COALESCE(SUM(Cantidad * Costo), 0) FROM DetalleCompra WHERE IdCompra = @id AND Status <> @c), "
            + "Impuesto = ROUND(Importe * PorcentajeImpuesto / 100, 2) WHERE Id = @id";

        /// <summary>The purchase with its supplier's and policy's names; with its lines when detalles.</summary>
        public static Compra ObtenerCompra(uint id, bool detalles = false)
        {
            var compra = Db.First<Compra>(SelectCompras + " WHERE c.Id = @id", new { id });
            if (compra != null && detalles) compra.Detalles = ObtenerDetallesPorCompra(id);
            return compra;
        }

        /// <summary>Purchases by the filters given (0, empty, MinValue: any) that also meet condicion.</summary>
        static Compras BuscarCompras(string condicion, object args, uint folioInicial, uint folioFinal, uint idOrden, uint idSucursal, uint idProveedor, uint idPolitica,
            DateTime fechaInicial, DateTime fechaFinal, string descripcion, string factura, decimal porcentajeImpuesto, DateTime fechaFacturaInicial, DateTime fechaFacturaFinal,
            DateTime fechaEntregaInicial, DateTime fechaEntregaFinal, StatusCompra status, uint pagina, uint registros)
        {
            var p = new DynamicParameters(args);
            return new Compras(Db.Query<Compra>(SelectCompras + Db.Filtro(p, "c.Id >= {0}", folioInicial, "c.Id <= {0}", folioFinal, "c.IdOrden = {0}", idOrden, "c.IdSucursal = {0}", idSucursal,
                "c.IdProveedor = {0}", idProveedor, "c.IdPolitica = {0}", idPolitica, "c.Fecha >= {0}", fechaInicial, "c.Fecha < {0}", Db.Hasta(fechaFinal),
                "c.Descripcion LIKE CONCAT('%', {0}, '%')", descripcion, "c.Factura = {0}", factura, "c.PorcentajeImpuesto = {0}", porcentajeImpuesto,
                "c.FechaFactura >= {0}", fechaFacturaInicial, "c.FechaFactura < {0}", Db.Hasta(fechaFacturaFinal), "c.FechaEntrega >= {0}", fechaEntregaInicial,
                "c.FechaEntrega < {0}", Db.Hasta(fechaEntregaFinal), "c.Status = {0}", status) + condicion + " ORDER BY c.Id DESC", p, pagina, registros));
        }

        public static Compras ObtenerCompras(uint idOrden, uint idSucursal, uint idProveedor, uint idPolitica, DateTime fechaInicial, DateTime fechaFinal, string descripcion, string factura,
            decimal porcentajeImpuesto, DateTime fechaFacturaInicial, DateTime fechaFacturaFinal, DateTime fechaEntregaInicial, DateTime fechaEntregaFinal, StatusCompra status, uint pagina, uint registros)
        {
            return RecuperarCompras(0, 0, idOrden, idSucursal, idProveedor, idPolitica, fechaInicial, fechaFinal, descripcion, factura, porcentajeImpuesto,
                fechaFacturaInicial, fechaFacturaFinal, fechaEntregaInicial, fechaEntregaFinal, status, pagina, registros);
        }

        /// <summary>As ObtenerCompras, within a folio range.</summary>
        public static Compras RecuperarCompras(uint folioInicial, uint folioFinal, uint idOrden, uint idSucursal, uint idProveedor, uint idPolitica, DateTime fechaInicial, DateTime fechaFinal,
            string descripcion, string factura, decimal porcentajeImpuesto, DateTime fechaFacturaInicial, DateTime fechaFacturaFinal, DateTime fechaEntregaInicial, DateTime fechaEntregaFinal,
            StatusCompra status, uint pagina, uint registros)
        {
            return BuscarCompras("", null, folioInicial, folioFinal, idOrden, idSucursal, idProveedor, idPolitica, fechaInicial, fechaFinal, descripcion, factura, porcentajeImpuesto,
                fechaFacturaInicial, fechaFacturaFinal, fechaEntregaInicial, fechaEntregaFinal, status, pagina, registros);
        }

        /// <summary>Purchases with unpaid payments in statusPagos (Todos: any but cancelled).</summary>
        public static Compras ObtenerComprasConPagosAutorizados(uint folioInicial, uint folioFinal, uint idOrden, uint idProveedor, uint idPolitica, DateTime fechaInicial, DateTime fechaFinal,
            string descripcion, string factura, DateTime fechaFacturaInicial, DateTime fechaFacturaFinal, DateTime fechaEntregaInicial, DateTime fechaEntregaFinal,
            StatusPagoProveedor statusPagos, uint pagina, uint registros)
        {
            return BuscarCompras(" AND c.Id IN (SELECT IdCompra FROM PagoProveedor WHERE IdMetodoPago = 0 AND Status <> @cancelado AND (@statusPagos = 0 OR Status = @statusPagos))",
                new { statusPagos, cancelado = StatusPagoProveedor.Cancelado }, folioInicial, folioFinal, idOrden, 0, idProveedor, idPolitica, fechaInicial, fechaFinal, descripcion, factura, 0,
                fechaFacturaInicial, fechaFacturaFinal, fechaEntregaInicial, fechaEntregaFinal, StatusCompra.Procesada, pagina, registros);
        }

        public static Compras ObtenerComprasConPagosAutorizadosTODOS(uint folioInicial, uint folioFinal, uint idOrden, uint idProveedor, uint idPolitica, DateTime fechaInicial, DateTime fechaFinal,
            string descripcion, string factura, DateTime fechaFacturaInicial, DateTime fechaFacturaFinal, DateTime fechaEntregaInicial, DateTime fechaEntregaFinal,
            StatusPagoProveedor statusPagos, uint pagina, uint registros)
        {
            return ObtenerComprasConPagosAutorizados(folioInicial, folioFinal, idOrden, idProveedor, idPolitica, fechaInicial, fechaFinal, descripcion, factura,
                fechaFacturaInicial, fechaFacturaFinal, fechaEntregaInicial, fechaEntregaFinal, statusPagos, pagina, registros);
        }

        /// <summary>
        /// A new purchase is pending, against a pending order or none; only a pending one changes. Its totals come from
        /// its lines; the supplier's CFDI it names, free or already its own, is assigned to it.
        /// </summary>
        public static bool GuardarCompra(Compra registro)
        {
            if (registro == null || (registro.IdOrden != 0 && Orden(registro.IdOrden)?.Status != StatusOrdenCompra.Pendiente)) return false;
            if (registro.Id == 0)
            {
                registro.Status = StatusCompra.Pendiente;
                if (registro.Fecha == DateTime.MinValue) registro.Fecha = DateTime.Now;
            }
            else if (ObtenerCompra(registro.Id)?.Status != StatusCompra.Pendiente) return false;
            return Db.InTransaction((cn, tx) => Db.Save(registro, "Compra", cn, tx) && cn.Execute(TotalCompra, new { id = registro.Id, c = StatusCompra.Cancelada }, tx) > 0
                && (registro.IdComprobante == 0 || cn.Execute("UPDATE ComprobanteProveedor SET IdCompra = @Id WHERE Id = @IdComprobante AND IdProveedor = @IdProveedor "
                    + "AND IdCompra IN (0, @Id)", new { registro.Id, registro.IdComprobante, registro.IdProveedor }, tx) > 0));
        }

        static Compra Bloquear(IDbConnection cn, IDbTransaction tx, uint id)
        {
            return cn.QueryFirstOrDefault<Compra>("SELECT * FROM Compra WHERE Id = @id FOR UPDATE", new { id }, tx);
        }

        /// <summary>Enters (or takes out) the active lines of the purchase in the branch's stock.</summary>
        static bool Mover(IDbConnection cn, IDbTransaction tx, Compra c, TipoMovimiento movimiento)
        {
            return cn.Query<DetalleCompra>("SELECT * FROM DetalleCompra WHERE IdCompra = @Id AND Status <> @cancelada", new { c.Id, cancelada = StatusCompra.Cancelada }, tx).ToList()
                .All(d => BMAlmacenes.Mover(cn, tx, TipoOrigenFisico.Compra, c.Id, c.IdSucursal, d.IdArticulo, d.Cantidad, movimiento));
        }

        /// <summary>
        /// Receives a pending purchase with lines: its stock enters the branch, its payments are planned from its policy
        /// (the term's number of payments, one period apart from the invoice date) and its order is marked received.
        /// </summary>
        public static bool ProcesarCompra(Compra registro)
        {
            var ok = registro != null && Db.InTransaction((cn, tx) =>
            {
                var c = Bloquear(cn, tx, registro.Id);
                if (c?.Status != StatusCompra.Pendiente || cn.ExecuteScalar<int>("SELECT COUNT(*) FROM DetalleCompra WHERE IdCompra = @Id AND Status <> @cancelada",
                    new { c.Id, cancelada = StatusCompra.Cancelada }, tx) == 0 || !Mover(cn, tx, c, TipoMovimiento.Entrada)) return false;
                var politica = BMPoliticas.ObtenerPoliticaCredito(c.IdPolitica);
                var n = (int)Math.Max(1, politica == null ? 0 : BMPoliticas.ObtenerPlazo(politica.IdPlazo)?.Pagos ?? 0);
                var dias = politica == null ? 0 : BMPoliticas.ObtenerPeriodo(politica.IdPeriodo)?.Dias ?? 0;
                decimal total = c.Importe + c.Impuesto, parte = Math.Round(total / n, 2);
                var desde = (c.FechaFactura == DateTime.MinValue ? c.Fecha : c.FechaFactura).Date;
                for (var i = 1; i <= n; i++)
                    cn.Execute("INSERT INTO PagoProveedor (IdCompra, IdProveedor, Importe, FechaProgramada, Tipo, Status) VALUES (@Id, @IdProveedor, @importe, @fecha, @tipo, @status)",
                        new { c.Id, c.IdProveedor, importe = i < n ? parte : total - parte * (n - 1), fecha = desde.AddDays(dias * i), tipo = TipoPagoProveedor.Parcialidad,
                            status = StatusPagoProveedor.Pendiente }, tx);
                cn.Execute("UPDATE OrdenCompra SET Status = @surtida WHERE Id = @IdOrden", new { c.IdOrden, surtida = StatusOrdenCompra.Surtida }, tx);
                return cn.Execute("UPDATE Compra SET Status = @procesada WHERE Id = @Id", new { c.Id, procesada = StatusCompra.Procesada }, tx) > 0;
            });
            if (ok) registro.Status = StatusCompra.Procesada;
            return ok;
        }

        /// <summary>
        /// Cancels a pending purchase, or a processed one none of whose payments was paid: its stock leaves the branch
        /// again (not when it has already left), its payments are cancelled and its order is pending again.
        /// </summary>
        public static bool CancelarCompra(uint id)
        {
            return Db.InTransaction((cn, tx) =>
            {
                var c = Bloquear(cn, tx, id);
                if (c == null || c.Status == StatusCompra.Cancelada) return false;
                if (c.Status == StatusCompra.Procesada)
                {
                    if (cn.ExecuteScalar<int>("SELECT COUNT(*) FROM PagoProveedor WHERE IdCompra = @id AND IdMetodoPago <> 0 AND Status <> @cancelado",
                        new { id, cancelado = StatusPagoProveedor.Cancelado }, tx) > 0 || !Mover(cn, tx, c, TipoMovimiento.Salida)) return false;
                    cn.Execute("UPDATE PagoProveedor SET Status = @cancelado, FechaCancelacion = NOW() WHERE IdCompra = @id AND Status <> @cancelado",
                        new { id, cancelado = StatusPagoProveedor.Cancelado }, tx);
                    cn.Execute("UPDATE OrdenCompra SET Status = @pendiente WHERE Id = @IdOrden AND Status = @surtida",
                        new { c.IdOrden, pendiente = StatusOrdenCompra.Pendiente, surtida = StatusOrdenCompra.Surtida }, tx);
                }
                return cn.Execute("UPDATE Compra SET Status = @cancelada WHERE Id = @id", new { id, cancelada = StatusCompra.Cancelada }, tx) > 0;
            });
        }

        public static DetalleCompra ObtenerDetalleCompra(uint id)
        {
            return Db.First<DetalleCompra>("SELECT * FROM DetalleCompra WHERE Id = @id", new { id });
        }

        /// <summary>The purchase's active line of the article.</summary>
        public static DetalleCompra ObtenerDetalleCompraPorArticulo(uint idCompra, uint idArticulo)
        {
            return Db.First<DetalleCompra>("SELECT * FROM DetalleCompra WHERE IdCompra = @idCompra AND IdArticulo = @idArticulo AND Status <> @c ORDER BY Id",
                new { idCompra, idArticulo, c = StatusCompra.Cancelada });
        }

        public static DetallesCompra ObtenerDetallesPorCompra(uint idCompra)
        {
            return new DetallesCompra(Db.Query<DetalleCompra>("SELECT * FROM DetalleCompra WHERE IdCompra = @idCompra ORDER BY Id", new { idCompra }));
        }

        /// <summary>Saves a line of a pending purchase (a new purchase is saved first) and the purchase's totals.</summary>
        public static bool GuardarDetalleCompra(Compra compra, DetalleCompra detalle)
        {
            if (compra == null || detalle == null || (compra.Id == 0 && !GuardarCompra(compra)) || ObtenerCompra(compra.Id)?.Status != StatusCompra.Pendiente) return false;
            if (detalle.Id != 0 && ObtenerDetalleCompra(detalle.Id)?.IdCompra != compra.Id) return false;
            detalle.IdCompra = compra.Id;
            detalle.Status = StatusCompra.Pendiente;
            return Db.Save(detalle, "DetalleCompra") && Db.Execute(TotalCompra, new { id = compra.Id, c = StatusCompra.Cancelada }) > 0;
        }

        /// <summary>Cancels a line of a pending purchase, which keeps the totals of the others.</summary>
        public static bool CancelarDetalleCompra(uint id)
        {
            var d = ObtenerDetalleCompra(id);
            if (d == null || d.Status == StatusCompra.Cancelada || ObtenerCompra(d.IdCompra)?.Status != StatusCompra.Pendiente) return false;
            var c = StatusCompra.Cancelada;
            return Db.Execute("UPDATE DetalleCompra SET Status = @c WHERE Id = @id; " + TotalCompra.Replace("@id", "@IdCompra"), new { id, d.IdCompra, c }) > 0;
        }

        /// <summary>The cost the article was last bought at in a processed purchase, or null.</summary>
        public static ArticuloCompra ObtenerUltimoCostoCompra(uint idArticulo)
        {
            return Db.First<ArticuloCompra>("SELECT d.IdArticulo, c.Id AS IdCompra, c.IdProveedor, d.Costo, c.Fecha FROM DetalleCompra d JOIN Compra c ON c.Id = d.IdCompra "
                + "WHERE d.IdArticulo = @idArticulo AND d.Status <> @cancelada AND c.Status = @procesada ORDER BY c.Fecha DESC, c.Id DESC LIMIT 1",
                new { idArticulo, cancelada = StatusCompra.Cancelada, procesada = StatusCompra.Procesada });
        }

        /// <summary>The last cost of each article that has one.</summary>
        public static ArticulosCompra ObtenerUltimosCostoCompra(uint[] ids)
        {
            return new ArticulosCompra((ids ?? new uint[0]).Select(ObtenerUltimoCostoCompra).Where(a => a != null));
        }

        /// <summary>Takes the article off the supplier's list (its supplier becomes none).</summary>
        public static bool EliminarArticuloDelProveedor(uint idProveedor, uint idArticulo)
        {
            return EliminarArticulosDelProveedor(idProveedor, new[] { idArticulo });
        }

        public static bool EliminarArticulosDelProveedor(uint idProveedor, uint[] ids)
        {
            return ids?.Length > 0 && Db.Execute("UPDATE Articulo SET IdProveedor = 0 WHERE IdProveedor = @idProveedor AND Id IN @ids", new { idProveedor, ids }) > 0;
        }
        #endregion

        #region Pagos a proveedores
        public static PagosProveedor ObtenerPagosProveedorPorCompra(uint idCompra, StatusPagoProveedor status)
        {
            return new PagosProveedor(Db.Query<PagoProveedor>("SELECT * FROM PagoProveedor WHERE IdCompra = @idCompra AND (@status = 0 OR Status = @status) ORDER BY FechaProgramada, Id",
                new { idCompra, status }));
        }

        /// <summary>Payments scheduled between the dates that meet the other filters (0, empty, MinValue: any); the folios are the purchases'.</summary>
        public static PagosProveedor ObtenerPagosProveedor(DateTime fechaInicial, DateTime fechaFinal, uint idCompra, uint idProveedor, DateTime fechaProgramada, DateTime fechaPago,
            DateTime fechaCancelacion, uint idMetodoPago, string observaciones, TipoPagoProveedor tipo, StatusPagoProveedor status, uint folioInicial, uint folioFinal, uint pagina, uint registros)
        {
            var p = new DynamicParameters();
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

        const string PorPagar = "SELECT * FROM PagoProveedor WHERE Status = @autorizado AND IdMetodoPago = 0";

        /// <summary>The supplier's authorized payments still to pay (its invoices to pay), by priority.</summary>
        public static PagosProveedor Obtenerfacturasapagarporproveedor(uint idProveedor)
        {
            return new PagosProveedor(Db.Query<PagoProveedor>(PorPagar + " AND IdProveedor = @idProveedor ORDER BY Prioridad, FechaProgramada, Id",
                new { idProveedor, autorizado = StatusPagoProveedor.Autorizado }));
        }

        public static PagosPrioridad ObtenerAutorizadospriorizar()
        {
            return new PagosPrioridad(Db.Query<PagoProveedor>(PorPagar + " ORDER BY Prioridad, FechaProgramada, Id", new { autorizado = StatusPagoProveedor.Autorizado }));
        }

        /// <summary>Stores the priority of each payment; all of them must be authorized and still to pay.</summary>
        public static bool aplicarprioridad(PagosPrioridad registro)
        {
            return registro != null && Db.InTransaction((cn, tx) => registro.All(p => cn.Execute("UPDATE PagoProveedor SET Prioridad = @Prioridad WHERE Id = @Id AND Status = @autorizado "
                + "AND IdMetodoPago = 0", new { p.Id, p.Prioridad, autorizado = StatusPagoProveedor.Autorizado }, tx) > 0));
        }

        /// <summary>Authorizes the pending payments; returns them all as they now stand.</summary>
        public static PagosProveedor AutorizarPagosProveedor(uint[] ids)
        {
            if (ids == null || ids.Length == 0) return new PagosProveedor();
            Db.Execute("UPDATE PagoProveedor SET Status = @autorizado WHERE Id IN @ids AND Status = @pendiente",
                new { ids, autorizado = StatusPagoProveedor.Autorizado, pendiente = StatusPagoProveedor.Pendiente });
            return new PagosProveedor(Db.Query<PagoProveedor>("SELECT * FROM PagoProveedor WHERE Id IN @ids ORDER BY Id", new { ids }));
        }

        /// <summary>Authorizes an unpaid payment to be paid on the date it carries.</summary>
        public static bool AutorizarConCambioFecha(PagoProveedor pago)
        {
            return pago != null && pago.FechaProgramada != DateTime.MinValue && Db.Execute("UPDATE PagoProveedor SET Status = @autorizado, FechaProgramada = @FechaProgramada "
                + "WHERE Id = @Id AND IdMetodoPago = 0 AND Status IN (@pendiente, @autorizado)",
                new { pago.Id, pago.FechaProgramada, autorizado = StatusPagoProveedor.Autorizado, pendiente = StatusPagoProveedor.Pendiente }) > 0;
        }

        /// <summary>Issues the cheque (when one with a folio is given) for the payments of a supplier; its id, or 0.</summary>
        static uint Cheque(IDbConnection cn, IDbTransaction tx, ChequeProveedor cheque, uint idProveedor, decimal importe)
        {
            if (string.IsNullOrEmpty(cheque?.Folio)) return 0;
            cheque.Id = 0;
            cheque.IdProveedor = idProveedor;
            cheque.Importe = importe;
            cheque.Status = StatusPagoProveedor.Autorizado;
            if (cheque.Fecha == DateTime.MinValue) cheque.Fecha = DateTime.Now;
            return BMCajas.EmitirChequeProveedor(cheque, cn, tx) ? cheque.Id : 0;
        }

        /// <summary>Records that an authorized payment was paid with the method, the cheque and the credit note.</summary>
        static bool Pagar(IDbConnection cn, IDbTransaction tx, PagoProveedor pago, uint idMetodoPago, uint idCheque, uint idNota)
        {
            return cn.Execute("UPDATE PagoProveedor SET IdMetodoPago = @idMetodoPago, IdCheque = @idCheque, IdNota = @idNota, FechaPago = NOW() WHERE Id = @Id AND Status = @autorizado "
                + "AND IdMetodoPago = 0", new { pago.Id, idMetodoPago, idCheque, idNota, autorizado = StatusPagoProveedor.Autorizado }, tx) > 0;
        }

        /// <summary>
        /// Pays importe of an authorized payment with the method (by cheque when its data is given, or with a credit
        /// note, which is assigned to the purchase); a smaller amount leaves the rest as another authorized payment of
        /// the same date. Returns the payment as it was authorized, or null when it was not paid.
        /// </summary>
        public static PagoProveedor AplicarPagoProveedor(uint idPago, uint idMetodoPago, uint idNota, decimal importe, ChequeProveedor cheque)
        {
            PagoProveedor pago = null;
            return Db.InTransaction((cn, tx) =>
            {
                pago = cn.QueryFirstOrDefault<PagoProveedor>(PorPagar + " AND Id = @idPago FOR UPDATE", new { idPago, autorizado = StatusPagoProveedor.Autorizado }, tx);
                if (pago == null || idMetodoPago == 0 || importe <= 0 || importe > pago.Importe) return false;
                if (importe < pago.Importe)
                {
                    cn.Execute("INSERT INTO PagoProveedor (IdCompra, IdProveedor, Importe, FechaProgramada, Prioridad, Observaciones, Tipo, Status) SELECT IdCompra, IdProveedor, "
                        + "Importe - @importe, FechaProgramada, Prioridad, Observaciones, Tipo, Status FROM PagoProveedor WHERE Id = @idPago", new { idPago, importe }, tx);
                    cn.Execute("UPDATE PagoProveedor SET Importe = @importe WHERE Id = @idPago", new { idPago, importe }, tx);
                }
                return (idNota == 0 || cn.Execute("UPDATE ComprobanteProveedor SET IdCompra = @IdCompra WHERE Id = @idNota AND IdCompra IN (0, @IdCompra) AND Tipo = @egreso",
                    new { pago.IdCompra, idNota, egreso = TipoComprobanteProveedor.Egreso }, tx) > 0) && Pagar(cn, tx, pago, idMetodoPago, Cheque(cn, tx, cheque, pago.IdProveedor, importe), idNota);
            }) ? pago : null;
        }

        /// <summary>
        /// Pays with one method (and one cheque, when given) every authorized, unpaid payment of the purchases; importe
        /// must be their total.
        /// </summary>
        public static bool AplicarLotePagos(uint[] compras, uint idMetodo, decimal importe, ChequeProveedor cheque)
        {
            return compras?.Length > 0 && idMetodo != 0 && Db.InTransaction((cn, tx) =>
            {
                var pagos = cn.Query<PagoProveedor>(PorPagar + " AND IdCompra IN @compras FOR UPDATE", new { compras, autorizado = StatusPagoProveedor.Autorizado }, tx).ToList();
                if (pagos.Count == 0 || pagos.Sum(p => p.Importe) != importe) return false;
                var idCheque = Cheque(cn, tx, cheque, pagos[0].IdProveedor, importe);
                return pagos.All(p => Pagar(cn, tx, p, idMetodo, idCheque, 0));
            });
        }

        /// <summary>Cheques to present of the day, account and folio given, whose payments are in status (MinValue, empty, Todos: any).</summary>
        public static ChequeProveedorPresentt ObtenerChequeProveedorPorIdPago(DateTime fecha, string cuenta, string folio, StatusPagoProveedor status)
        {
            return ObtenerChequeProveedorPorIdPagoprov(fecha, fecha, cuenta, folio, status);
        }

        /// <summary>As ObtenerChequeProveedorPorIdPago, issued between the dates.</summary>
        public static ChequeProveedorPresentt ObtenerChequeProveedorPorIdPagoprov(DateTime fechaInicial, DateTime fechaFinal, string cuenta, string folio, StatusPagoProveedor status)
        {
            var p = new DynamicParameters();
            return new ChequeProveedorPresentt(Db.Query<ChequeProveedor>("SELECT * FROM ChequeProveedor" + Db.Filtro(p, "Fecha >= {0}", fechaInicial.Date, "Fecha < {0}", Db.Hasta(fechaFinal),
                "Cuenta = {0}", cuenta, "Folio = {0}", folio, "Status = {0}", status) + " ORDER BY Fecha, Id", p));
        }
        #endregion
    }
}
