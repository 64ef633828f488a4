/*
 * Reads and changes sales, their lines, their deliveries and their cancellations, and keeps each
 * sale's Status in step with its units. Every read of sales goes through Consultar, which wraps
 * the Venta table in a query that adds the unpaid Saldo. Every SQL text takes its status constants
 * from Args. A sale is built while Pendiente (header, then lines, then Totalizar recomputes
 * Importe), and ProcesarVenta moves it on once no authorization is missing. After that, deliveries
 * and processed cancellations change the units on DetalleVenta, and Estado derives the sale's
 * Status from those units. Stock movements go to BMAlmacenes only after the database transaction
 * has returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>Sales; this part holds the sales with their lines, deliveries and cancellations.</summary>
    public static partial class BMVentas
    {
        /// <summary>
        /// The derived table exposes Saldo as a column, so callers' conditions can filter on
        /// v.Saldo. Saldo is Importe minus the active payments, for example 1000 - (300 + 200) =
        /// 500, or 1000 when there are no payments, thanks to COALESCE. The text ends in WHERE, so
        /// the condition appended to it must not begin with AND.
        /// </summary>
        const string SqlVentas = "SELECT * FROM (SELECT v.*, v.Importe - COALESCE((SELECT SUM(p.Importe) FROM Pago p WHERE p.IdVenta = v.Id "
            + "AND p.Status = @pagoActivo), 0) AS Saldo FROM Venta v) v WHERE ";

        /// <summary>
        /// Starts with AND, so it can only follow another condition. It limits the query to sales
        /// that have already passed ProcesarVenta.
        /// </summary>
        const string Procesada = " AND v.Status IN (@Apartado, @PorEntregar, @Entregada)";

        static DynamicParameters Args(object args)
        {
            var p = new DynamicParameters(args);
            p.AddDynamicParams(new { pagoActivo = StatusPago.ACTIVO, StatusVenta.Pendiente, StatusVenta.PorAutorizar, StatusVenta.Apartado, StatusVenta.PorEntregar,
                StatusVenta.Entregada, StatusVenta.Cancelada, Status.Activo, Status.Cancelado, StatusCancelacion.PorProcesar });
            return p;
        }

        /// <summary>
        /// pagina and registros are passed on to Db.Query unchanged, and the rows always come
        /// ordered by sale Id.
        /// </summary>
        static Ventas Consultar(string condicion, object args, uint pagina = 0, uint registros = 0)
        {
            return new Ventas(Db.Query<Venta>(SqlVentas + condicion + " ORDER BY v.Id", Args(args), pagina, registros));
        }

        #region Ventas
        /// <summary>
        /// Returns null when the sale does not exist. Otherwise it attaches the client, the razón
        /// social, the lines and the deliveries.
        /// </summary>
        public static Venta ObtenerVenta(uint id)
        {
            var venta = Consultar("v.Id = @id", new { id }).FirstOrDefault();
            if (venta != null)
            {
                // A missing client or razón social becomes an empty object, so callers can read
                // their properties without null checks.
                venta.Cliente = BMCommon.ObtenerCliente(venta.IdCliente) ?? new Cliente();
                venta.RazonSocial = BMCommon.ObtenerRazonSocial(venta.IdRazonSocial) ?? new RazonSocial();
                venta.Detalle = ObtenerDetallesPorVenta(id);
                venta.Entregas = ObtenerEntregasPorVenta(id);
            }
            return venta;
        }

        /// <summary>
        /// Rereads the sale by the Id of the instance it is given and copies the stored values into
        /// that same instance. It returns false and leaves the instance as it was when no row
        /// exists.
        /// </summary>
        public static bool ObtenerVenta(Venta venta)
        {
            var leida = ObtenerVenta(venta.Id);
            if (leida == null) return false;
            Db.Copiar(leida, venta);
            return true;
        }

        /// <summary>0 / MinValue / None / Todos: any; folios are ids. The other searches add their condicion.</summary>
        public static Ventas ObtenerVentas(uint folioInicial, uint folioFinal, uint idCliente, uint idRazonSocial, uint idDireccion, uint idPolitica,
            DateTime fechaInicial, DateTime fechaFinal, uint idSucursal, uint idVendedor, Logical facturada, Logical cobrada, Logical conSaldo,
            TipoVenta tipo, StatusVenta status, uint pagina, uint registros, string condicion = "")
        {
            // Db.Iguales is given these column names, and their values come from the members of
            // the same name, in lower camel case, in the object below. Keep this list and that
            // object in step.
            var columnas = new[] { "IdCliente", "IdRazonSocial", "IdDireccion", "IdPolitica", "IdSucursal", "IdVendedor", "Facturada", "Cobrada", "Tipo", "Status" };
            // A bound of 0 or NULL skips its test, and the upper date bound is exclusive. For
            // conSaldo, 0 means any, 1 means Saldo > 0, and any other value means Saldo <= 0. The
            // caller's condicion is appended last and must begin with AND.
            return Consultar(Db.Iguales("v.", columnas)
                + " AND (@folioInicial = 0 OR v.Id >= @folioInicial) AND (@folioFinal = 0 OR v.Id <= @folioFinal) AND (@desde IS NULL OR v.FechaVenta >= @desde)"
                + " AND (@hasta IS NULL OR v.FechaVenta < @hasta) AND (@conSaldo = 0 OR (v.Saldo > 0) = (@conSaldo = 1))" + condicion,
                new { folioInicial, folioFinal, idCliente, idRazonSocial, idDireccion, idPolitica, desde = Db.Dia(fechaInicial), hasta = Db.Dia(fechaFinal, 1),
                    idSucursal, idVendedor, facturada, cobrada, conSaldo, tipo, status }, pagina, registros);
        }

        /// <summary>
        /// Only processed sales that still have a positive Saldo.
        /// </summary>
        public static Ventas ObtenerVentasParaCobranza(uint folioInicial, uint folioFinal, uint idCliente, uint idRazonSocial, uint idDireccion, uint idPolitica,
            DateTime fechaInicial, DateTime fechaFinal, uint idSucursal, uint idVendedor, Logical facturada, Logical cobrada, Logical conSaldo,
            TipoVenta tipo, StatusVenta status, uint pagina, uint registros)
        {
            return ObtenerVentas(folioInicial, folioFinal, idCliente, idRazonSocial, idDireccion, idPolitica, fechaInicial, fechaFinal, idSucursal, idVendedor,
                facturada, cobrada, conSaldo, tipo, status, pagina, registros, Procesada + " AND v.Saldo > 0");
        }

        /// <summary>
        /// There is no folio range and no balance filter, and only sales whose Status is
        /// PorEntregar are returned.
        /// </summary>
        public static Ventas ObtenerVentasParaDistribucion(uint idCliente, uint idRazonSocial, uint idDireccion, uint idPolitica, DateTime fechaInicial,
            DateTime fechaFinal, uint idSucursal, uint idVendedor, Logical facturada, Logical cobrada, TipoVenta tipo, StatusVenta status, uint pagina, uint registros)
        {
            return ObtenerVentas(0, 0, idCliente, idRazonSocial, idDireccion, idPolitica, fechaInicial, fechaFinal, idSucursal, idVendedor, facturada, cobrada, 0,
                tipo, status, pagina, registros, " AND v.Status = @PorEntregar");
        }

        /// <summary>
        /// idSucursal 0 means every branch. A sale is listed while at least one of its
        /// authorizations is still Pendiente.
        /// </summary>
        public static Ventas ObtenerVentasPendientesAutorizacion(uint idSucursal)
        {
            return Consultar("(@idSucursal = 0 OR v.IdSucursal = @idSucursal) AND EXISTS (SELECT 1 FROM Autorizacion a WHERE a.IdVenta = v.Id AND a.Status = @pedida)",
                new { idSucursal, pedida = StatusAutorizacion.Pendiente });
        }

        /// <summary>
        /// Every other filter is 0 (any), and pagina and registros are 0 too.
        /// </summary>
        public static Ventas ObtenerVentasConSaldo(uint idSucursal, DateTime fechaInicial, DateTime fechaFinal)
        {
            return ObtenerVentas(0, 0, 0, 0, 0, 0, fechaInicial, fechaFinal, idSucursal, 0, 0, 0, 0, 0, 0, 0, 0, Procesada + " AND v.Saldo > 0");
        }

        /// <summary>
        /// Returns false before any write when the branch or the credit policy does not exist.
        /// </summary>
        public static bool GuardarVenta(Venta registro, int regimenfiscal)
        {
            if (registro == null || BMSucursales.ObtenerSucursal(registro.IdSucursal) == null || BMPoliticas.ObtenerPoliticaCredito(registro.IdPolitica) == null)
                return false;
            // A sale without a seller takes the employee in session, and a sale without a client
            // name takes the name of its client.
            if (registro.IdVendedor == 0) registro.IdVendedor = BMPersonal.ObtenerIdEmpleadoEnSesion();
            if (string.IsNullOrEmpty(registro.NombreCliente)) registro.NombreCliente = BMCommon.ObtenerCliente(registro.IdCliente)?.Nombre;
            registro.RegimenFiscal = regimenfiscal;
            // For an existing sale, the stored row is reread inside the transaction. Only a sale
            // that is still Pendiente can be saved.
            return Db.InTransaction((cn, tx) =>
            {
                var actual = registro.Id == 0 ? new Venta { Status = StatusVenta.Pendiente, FechaVenta = DateTime.Now, Facturada = Logical.No, Cobrada = Logical.No }
                    : Db.Bloquear<Venta>(cn, tx, "Venta", registro.Id);
                // A null stored row, or one in any other Status, rejects the save.
                if (actual?.Status != StatusVenta.Pendiente) return false;
                // Status, FechaVenta, Facturada and Cobrada always come from the stored row (or
                // the new-sale defaults), so a caller cannot change them through this method.
                registro.Status = actual.Status;
                registro.FechaVenta = actual.FechaVenta;
                registro.Facturada = actual.Facturada;
                registro.Cobrada = actual.Cobrada;
                // The header is saved first, so its lines can take the sale's Id. All stops at the
                // first line that fails, and Totalizar runs only when every line was saved.
                return Db.Save(registro, "Venta", cn, tx) && (registro.Detalle ?? new DetallesVenta()).All(d => GuardarLinea(cn, tx, registro, d)) && Totalizar(cn, tx, registro);
            });
        }

        /// <summary>
        /// Saves one line of a sale, priced through the sale's branch and credit policy.
        /// </summary>
        static bool GuardarLinea(IDbConnection cn, IDbTransaction tx, Venta venta, DetalleVenta detalle)
        {
            var articulo = BMArticulos.ObtenerArticuloConPrecioPolitica(detalle.IdArticulo, venta.IdSucursal, venta.IdPolitica);
            // An article with no policy price, or a quantity of 0, rejects the line.
            if (articulo == null || detalle.Cantidad == 0) return false;
            detalle.IdVenta = venta.Id;
            // Returns 0 when the sale has no line for this article, so a new line is saved.
            // Otherwise it reuses that line's Id, so a sale keeps one line per article.
            detalle.Id = cn.ExecuteScalar<uint>("SELECT Id FROM DetalleVenta WHERE IdVenta = @IdVenta AND IdArticulo = @IdArticulo", detalle, tx);
            detalle.Descripcion = articulo.Descripcion;
            // A price given by the caller is kept. If it is below the policy price, ProcesarVenta
            // later asks for a PrecioMenor authorization.
            if (detalle.Precio == 0) detalle.Precio = articulo.Precio;
            detalle.CostoUnitario = articulo.Costo;
            // For example, 3 units at 150 give an Importe of 450.
            detalle.Importe = detalle.Cantidad * detalle.Precio;
            // Lines are only edited while the sale is Pendiente, so no unit can have been
            // cancelled or delivered yet.
            detalle.Cancelados = detalle.Entregados = 0;
            return Db.Save(detalle, "DetalleVenta", cn, tx);
        }

        static bool Totalizar(IDbConnection cn, IDbTransaction tx, Venta venta)
        {
            // The sale's Importe is the sum of its lines' Importe, or 0 when it has no lines.
            venta.Importe = cn.ExecuteScalar<decimal>("SELECT COALESCE(SUM(Importe), 0) FROM DetalleVenta WHERE IdVenta = @Id", venta, tx);
            // Returns false when no Venta row was updated.
            return cn.Execute("UPDATE Venta SET Importe = @Importe WHERE Id = @Id", venta, tx) > 0;
        }

        /// <summary>
        /// A line priced below its policy's price, or beyond the available stock, needs an authorization: while one is not
        /// granted the sale waits PorAutorizar. Then its units leave the available stock, and it awaits delivery (a layaway, payment).
        /// </summary>
        public static Venta ProcesarVenta(uint id)
        {
            // Both values are filled inside the transaction and read after it, to record the stock
            // exit.
            Venta venta = null;
            var lineas = new List<DetalleVenta>();
            var ok = Db.InTransaction((cn, tx) =>
            {
                venta = Db.Bloquear<Venta>(cn, tx, "Venta", id);
                // Only a Pendiente or PorAutorizar sale can be processed, so running it again
                // after an authorization is granted is expected.
                if (venta == null || venta.Status != StatusVenta.Pendiente && venta.Status != StatusVenta.PorAutorizar) return false;
                lineas = cn.Query<DetalleVenta>("SELECT * FROM DetalleVenta WHERE IdVenta = @id", new { id }, tx).ToList();
                var faltan = 0;
                foreach (var d in lineas)
                {
                    // For example, a line at 90 when the policy price is 100 needs a PrecioMenor
                    // authorization. An article with no policy price counts as 0 and never asks
                    // for one.
                    if (d.Precio < (BMArticulos.ObtenerArticuloConPrecioPolitica(d.IdArticulo, venta.IdSucursal, venta.IdPolitica)?.Precio ?? 0))
                        faltan += Pedir(cn, tx, d, TipoAutorizacion.PrecioMenor);
                    if (d.Cantidad > BMAlmacenes.ObtenerExistenciaDisponible(venta.IdSucursal, d.IdArticulo))
                        faltan += Pedir(cn, tx, d, TipoAutorizacion.SinExistencia);
                }
                // If any authorization is missing, the sale waits in PorAutorizar. Otherwise it
                // goes to Apartado for a layaway sale, or to PorEntregar.
                venta.Status = faltan > 0 ? StatusVenta.PorAutorizar : venta.Tipo == TipoVenta.Apartado ? StatusVenta.Apartado : StatusVenta.PorEntregar;
                // A sale with no lines is not processed.
                return lineas.Count > 0 && cn.Execute("UPDATE Venta SET Status = @Status WHERE Id = @Id", venta, tx) > 0;
            });
            // The stock exit is recorded only when the sale left PorAutorizar, after the
            // transaction, one movement per line for its whole quantity.
            if (ok && venta.Status != StatusVenta.PorAutorizar)
                foreach (var d in lineas)
                    BMAlmacenes.GuardarExistenciaDisponible(new ExistenciaDisponible { IdArticulo = d.IdArticulo, IdSucursal = venta.IdSucursal,
                        Origen = TipoOrigenFisico.Venta, IdOrigen = id, Movimiento = TipoMovimiento.Salida, Cantidad = d.Cantidad });
            // The sale is reread whatever the outcome, so callers judge the result by its Status.
            return ObtenerVenta(id);
        }

        /// <summary>
        /// Returns 1 while the authorization for this line and type is not granted, and 0 once it
        /// is Autorizada.
        /// </summary>
        static int Pedir(IDbConnection cn, IDbTransaction tx, DetalleVenta d, TipoAutorizacion tipo)
        {
            var args = new { d.IdVenta, d.IdArticulo, tipo, cancelada = StatusAutorizacion.Cancelada, Descripcion = BMAutorizaciones.Descripcion(tipo) + ": " + d.Descripcion };
            // Cancelled requests are ignored, so a new request is created after one is cancelled.
            var status = cn.QueryFirstOrDefault<StatusAutorizacion?>("SELECT Status FROM Autorizacion WHERE IdVenta = @IdVenta AND IdArticulo = @IdArticulo "
                + "AND Tipo = @tipo AND Status <> @cancelada", args, tx);
            // A request is inserted only when none exists yet, so processing a sale again does not
            // duplicate requests. A freshly inserted request still counts as 1.
            if (status == null)
                cn.Execute("INSERT INTO Autorizacion (IdVenta, IdArticulo, Tipo, Descripcion, Fecha, Status) VALUES (@IdVenta, @IdArticulo, @tipo, @Descripcion, NOW(), 1)", args, tx);
            return status == StatusAutorizacion.Autorizada ? 0 : 1;
        }

        public static bool FinalizarApartado(uint id)
        {
            // The update only applies to an Apartado sale whose active payments cover its Importe.
            // For example, 1000 paid against 1000 moves it to PorEntregar, while 999 changes
            // nothing and returns false.
            return Db.Execute("UPDATE Venta v SET v.Status = @PorEntregar WHERE v.Id = @id AND v.Status = @Apartado AND v.Importe <= "
                + "(SELECT COALESCE(SUM(p.Importe), 0) FROM Pago p WHERE p.IdVenta = v.Id AND p.Status = @pagoActivo)", Args(new { id })) > 0;
        }

        /// <summary>
        /// Returns null, and leaves forma, plazo and periodo untouched, when the policy does not
        /// exist or the sale is not Pendiente.
        /// </summary>
        public static Venta CambiarPolitica(uint idVenta, int regimenfiscal, uint idPolitica, ref FormaCredito forma, ref Plazo plazo, ref Periodo periodo)
        {
            var politica = BMPoliticas.ObtenerPoliticaCredito(idPolitica);
            if (politica == null || !Db.InTransaction((cn, tx) =>
            {
                var v = Db.Bloquear<Venta>(cn, tx, "Venta", idVenta);
                if (v?.Status != StatusVenta.Pendiente) return false;
                v.IdPolitica = idPolitica;
                v.RegimenFiscal = regimenfiscal;
                cn.Execute("UPDATE Venta SET IdPolitica = @IdPolitica, RegimenFiscal = @RegimenFiscal WHERE Id = @Id", v, tx);
                // Setting Precio to 0 makes GuardarLinea take the new policy's price for every
                // line, so any price entered by hand is replaced. Totalizar then recomputes
                // Importe.
                return cn.Query<DetalleVenta>("SELECT * FROM DetalleVenta WHERE IdVenta = @idVenta", new { idVenta }, tx).ToList()
                    .All(d => { d.Precio = 0; return GuardarLinea(cn, tx, v, d); }) && Totalizar(cn, tx, v);
            })) return null;
            // These are filled only after the transaction succeeded.
            forma = BMPoliticas.ObtenerFormaCredito(politica.IdFormaCredito);
            plazo = BMPoliticas.ObtenerPlazo(politica.IdPlazo);
            periodo = BMPoliticas.ObtenerPeriodo(politica.IdPeriodo);
            return ObtenerVenta(idVenta);
        }

        public static bool CancelarVenta(uint id)
        {
            // Only a Pendiente or PorAutorizar sale can be cancelled here; processed sales go
            // through a Cancelacion. The >= 0 test lets a sale with no pending authorizations
            // still succeed.
            return Db.InTransaction((cn, tx) => cn.Execute("UPDATE Venta SET Status = @Cancelada WHERE Id = @id AND Status IN (@Pendiente, @PorAutorizar)", Args(new { id }), tx) > 0
                && cn.Execute("UPDATE Autorizacion SET Status = @cancelada WHERE IdVenta = @id AND Status = @pendiente",
                    new { id, cancelada = StatusAutorizacion.Cancelada, pendiente = StatusAutorizacion.Pendiente }, tx) >= 0);
        }

        /// <summary>A processed sale with every unit cancelled is Cancelada; a delivering one follows its units.</summary>
        internal static bool Estado(IDbConnection cn, IDbTransaction tx, uint id)
        {
            // The cases are checked in order. A sale with no uncancelled unit, including one with
            // no lines, becomes Cancelada. A layaway sale stays Apartado. A sale with any unit
            // neither cancelled nor delivered is PorEntregar, and any other is Entregada. For
            // example, a line of 5 with 2 cancelled and 3 delivered gives Entregada. Procesada
            // keeps unprocessed or already cancelled sales untouched.
            cn.Execute("UPDATE Venta v SET v.Status = CASE WHEN NOT EXISTS (SELECT 1 FROM DetalleVenta d WHERE d.IdVenta = v.Id AND d.Cantidad > d.Cancelados) THEN @Cancelada "
                + "WHEN v.Status = @Apartado THEN @Apartado WHEN EXISTS (SELECT 1 FROM DetalleVenta d WHERE d.IdVenta = v.Id AND d.Cantidad > d.Cancelados + d.Entregados) "
                + "THEN @PorEntregar ELSE @Entregada END WHERE v.Id = @id" + Procesada, Args(new { id }), tx);
            // Always true, so it can end a chain of && conditions.
            return true;
        }
        #endregion

        #region Detalles
        public static DetalleVenta ObtenerDetalleVenta(uint id)
        {
            return Db.PorId<DetalleVenta>("DetalleVenta", id);
        }

        public static DetalleVenta ObtenerDetalleVentaPorArticulo(uint idVenta, uint idArticulo)
        {
            return Db.First<DetalleVenta>("SELECT * FROM DetalleVenta WHERE IdVenta = @idVenta AND IdArticulo = @idArticulo", new { idVenta, idArticulo });
        }

        public static DetallesVenta ObtenerDetallesPorVenta(uint idVenta)
        {
            // The lines come in Id order, which is the order they were created in.
            return new DetallesVenta(Db.Query<DetalleVenta>("SELECT * FROM DetalleVenta WHERE IdVenta = @idVenta ORDER BY Id", new { idVenta }));
        }

        /// <summary>A line of a Pendiente sale (a new sale is saved first); idPaquete is not stored.</summary>
        public static bool GuardarDetalleVenta(Venta venta, uint idPaquete, DetalleVenta detalle)
        {
            // A sale without an Id is saved first, with any lines it already carries, in a
            // transaction of its own.
            if (venta == null || detalle == null || venta.Id == 0 && !GuardarVenta(venta, venta.RegimenFiscal)) return false;
            return Db.InTransaction((cn, tx) =>
            {
                // The branch and the policy used to price the line come from the stored sale, not
                // from the caller's instance.
                var v = Db.Bloquear<Venta>(cn, tx, "Venta", venta.Id);
                if (v?.Status != StatusVenta.Pendiente || !GuardarLinea(cn, tx, v, detalle) || !Totalizar(cn, tx, v)) return false;
                // The recomputed total is copied back to the caller's instance.
                venta.Importe = v.Importe;
                return true;
            });
        }

        /// <summary>
        /// Only lines of a Pendiente sale can be reduced, by 1 up to the line's whole quantity.
        /// </summary>
        public static bool CancelarDetalleVenta(uint id, uint cantidad)
        {
            return Db.InTransaction((cn, tx) =>
            {
                var d = cn.QueryFirstOrDefault<DetalleVenta>("SELECT * FROM DetalleVenta WHERE Id = @id", new { id }, tx);
                var v = d == null ? null : Db.Bloquear<Venta>(cn, tx, "Venta", d.IdVenta);
                if (v?.Status != StatusVenta.Pendiente || cantidad == 0 || cantidad > d.Cantidad) return false;
                // A full cancellation deletes the line. A partial one subtracts the units, and
                // because MySQL applies SET assignments from left to right, Importe uses the new
                // Cantidad. For example, 5 at 100 less 2 leaves 3 and an Importe of 300.
                cn.Execute(cantidad == d.Cantidad ? "DELETE FROM DetalleVenta WHERE Id = @id"
                    : "UPDATE DetalleVenta SET Cantidad = Cantidad - @cantidad, Importe = Cantidad * Precio WHERE Id = @id", new { id, cantidad }, tx);
                return Totalizar(cn, tx, v);
            });
        }
        #endregion

        #region Entregas
        /// <summary>A sale's deliveries (one that distribution carries belongs to the sale once its order finishes).</summary>
        static Entregas Entregas(string condicion, object args)
        {
            // Rows with IdVenta 0 are always excluded.
            return new Entregas(Db.Query<Entrega>("SELECT * FROM Entrega WHERE IdVenta <> 0 AND " + condicion + " ORDER BY Id", args));
        }

        public static Entrega ObtenerEntrega(uint id)
        {
            return Entregas("Id = @id", new { id }).FirstOrDefault();
        }

        public static Entregas ObtenerEntregasPorArticulo(uint idVenta, uint idArticulo)
        {
            return Entregas("IdVenta = @idVenta AND IdArticulo = @idArticulo", new { idVenta, idArticulo });
        }

        public static Entregas ObtenerEntregasPorVenta(uint idVenta)
        {
            return Entregas("IdVenta = @idVenta", new { idVenta });
        }

        public static Entregas ObtenerEntregasPorVentas(uint[] ids)
        {
            // A null or empty id list returns an empty list without querying.
            return ids == null || ids.Length == 0 ? new Entregas() : Entregas("IdVenta IN @ids", new { ids });
        }

        /// <summary>All or none, within the units left; their exit from branch idSucursal (0: the sale's) is left for the warehouse.</summary>
        public static bool ProcesarEntregas(Venta venta, uint idSucursal, Entregas entregas)
        {
            // Returns false with no changes when the list is empty or the stored sale is not
            // PorEntregar.
            if (venta == null || entregas == null || entregas.Count == 0 || !Db.InTransaction((cn, tx) =>
            {
                var v = Db.Bloquear<Venta>(cn, tx, "Venta", venta.Id);
                if (v?.Status != StatusVenta.PorEntregar) return false;
                // The resolved branch is kept for the stock exits recorded after the transaction.
                if (idSucursal == 0) idSucursal = v.IdSucursal;
                foreach (var e in entregas)
                {
                    // Each delivery is always inserted as a new, active row of this sale, whatever
                    // the caller's values were.
                    e.Id = 0;
                    e.IdVenta = v.Id;
                    e.Fecha = DateTime.Now;
                    e.Status = Status.Activo;
                    // The WHERE clause only lets a delivery through when it fits in the units
                    // left. For example, 10 sold with 2 cancelled and 5 delivered allows at most 3
                    // more. A quantity of 0 or one that does not fit fails the whole batch.
                    if (e.Cantidad == 0 || cn.Execute("UPDATE DetalleVenta SET Entregados = Entregados + @Cantidad WHERE IdVenta = @IdVenta AND IdArticulo = @IdArticulo "
                        + "AND Cantidad - Cancelados - Entregados >= @Cantidad", e, tx) == 0 || !Db.Save(e, "Entrega", cn, tx)) return false;
                }
                // Estado moves the sale to Entregada once no units remain to deliver.
                return Estado(cn, tx, v.Id);
            })) return false;
            // The physical exit of each delivery is recorded after the transaction and linked to
            // it. The method returns true once the transaction succeeded, whatever these calls
            // return.
            foreach (var e in entregas)
            {
                var salida = new ExistenciaFisica { IdArticulo = e.IdArticulo, IdSucursal = idSucursal, Origen = TipoOrigenFisico.Venta, IdOrigen = e.IdVenta,
                    Movimiento = TipoMovimiento.Salida, Cantidad = e.Cantidad, Descripcion = "Entrega " + e.Id };
                if (BMAlmacenes.GuardarExistenciaFisica(salida)) e.IdExistenciaFisica = salida.Id;
                Db.Execute("UPDATE Entrega SET IdExistenciaFisica = @IdExistenciaFisica WHERE Id = @Id", e);
            }
            return true;
        }

        /// <summary>Only while the warehouse has not applied its exit.</summary>
        public static bool CancelarEntrega(uint id)
        {
            var e = ObtenerEntrega(id);
            // Only an active delivery can be cancelled. A delivery linked to a physical exit must
            // first have that exit cancelled, otherwise it is refused.
            if (e?.Status != Status.Activo || e.IdExistenciaFisica != 0 && !BMAlmacenes.CancelarExistenciaFisica(e.IdExistenciaFisica, "Entrega cancelada", Logical.No))
                return false;
            // The delivered units go back to the line, and Estado can return an Entregada sale to
            // PorEntregar.
            return Db.InTransaction((cn, tx) => cn.Execute("UPDATE Entrega SET Status = @Cancelado WHERE Id = @Id AND Status = @Activo", Args(new { e.Id }), tx) > 0
                && cn.Execute("UPDATE DetalleVenta SET Entregados = Entregados - @Cantidad WHERE IdVenta = @IdVenta AND IdArticulo = @IdArticulo", e, tx) > 0
                && Estado(cn, tx, e.IdVenta));
        }
        #endregion

        #region Cancelaciones
        /// <summary>
        /// With conDetalles, all the active lines of the page are read in one query and grouped by
        /// cancellation. A cancellation without active lines gets an empty list.
        /// </summary>
        static Cancelaciones Cancelaciones(string condicion, object args, uint pagina = 0, uint registros = 0, bool conDetalles = true)
        {
            var lista = new Cancelaciones(Db.Query<Cancelacion>("SELECT * FROM Cancelacion WHERE " + condicion + " ORDER BY Id", args, pagina, registros));
            if (!conDetalles) return lista;
            var detalles = LineasDeCancelacion(lista.Select(c => c.Id).ToArray()).ToLookup(d => d.IdCancelacion);
            lista.ForEach(c => c.Detalles = new DetallesCancelacion(detalles[c.Id]));
            return lista;
        }

        /// <summary>The active lines of the cancellations (read through cn and tx when given).</summary>
        static List<DetalleCancelacion> LineasDeCancelacion(uint[] ids, IDbConnection cn = null, IDbTransaction tx = null)
        {
            return Db.Con(cn, c => c.Query<DetalleCancelacion>("SELECT * FROM DetalleCancelacion WHERE IdCancelacion IN @ids AND Status = @Activo ORDER BY Id",
                new { ids, Status.Activo }, tx).ToList());
        }

        public static Cancelacion ObtenerCancelacion(uint id)
        {
            return Cancelaciones("Id = @id", new { id }).FirstOrDefault();
        }

        /// <summary>
        /// Returns null when the cancellation exists but is not a Dacion.
        /// </summary>
        public static Cancelacion ObtenerCancelacionDacion(uint id)
        {
            return Cancelaciones("Id = @id AND Tipo = @Dacion", new { id, TipoCancelacion.Dacion }).FirstOrDefault();
        }

        public static Cancelaciones ObtenerCancelaciones(uint idVenta, DateTime fechaInicial, DateTime fechaFinal, StatusCancelacion status, uint pagina, uint registros,
            bool conDetalles, TipoCancelacion tipo = TipoCancelacion.Normal)
        {
            // tipo defaults to Normal. idVenta 0 and status 0 mean any, and the upper date bound
            // is exclusive.
            return Cancelaciones("Tipo = @tipo AND (@idVenta = 0 OR IdVenta = @idVenta) AND (@desde IS NULL OR Fecha >= @desde) AND (@hasta IS NULL OR Fecha < @hasta) "
                + "AND (@status = 0 OR Status = @status)", new { tipo, idVenta, desde = Db.Dia(fechaInicial), hasta = Db.Dia(fechaFinal, 1), status }, pagina, registros, conDetalles);
        }

        public static Cancelaciones ObtenerCancelacionesDacion(uint idVenta, DateTime fechaInicial, DateTime fechaFinal, StatusCancelacion status, uint pagina,
            uint registros, bool conDetalles)
        {
            return ObtenerCancelaciones(idVenta, fechaInicial, fechaFinal, status, pagina, registros, conDetalles, TipoCancelacion.Dacion);
        }

        /// <summary>
        /// Returns only a PorProcesar cancellation of the given type. FOR UPDATE locks its row
        /// until the transaction ends.
        /// </summary>
        static Cancelacion Abierta(IDbConnection cn, IDbTransaction tx, uint id, TipoCancelacion tipo)
        {
            return cn.QueryFirstOrDefault<Cancelacion>("SELECT * FROM Cancelacion WHERE Id = @id AND Tipo = @tipo AND Status = @PorProcesar FOR UPDATE",
                Args(new { id, tipo }), tx);
        }

        public static bool GuardarCancelacion(Cancelacion registro, TipoCancelacion tipo = TipoCancelacion.Normal)
        {
            return registro != null && Db.InTransaction((cn, tx) =>
            {
                // An existing cancellation must still be open, of this type and of the same sale.
                // A cancellation cannot move to another sale.
                var actual = registro.Id == 0 ? new Cancelacion { IdVenta = registro.IdVenta, Fecha = DateTime.Now } : Abierta(cn, tx, registro.Id, tipo);
                // The sale must be processed: Apartado, PorEntregar or Entregada.
                if (actual?.IdVenta != registro.IdVenta || cn.ExecuteScalar<int>("SELECT COUNT(*) FROM Venta v WHERE v.Id = @IdVenta" + Procesada, Args(new { registro.IdVenta }), tx) == 0)
                    return false;
                // Tipo, Fecha, Status and mensaje never come from the caller.
                registro.Tipo = tipo;
                registro.Fecha = actual.Fecha;
                registro.Status = StatusCancelacion.PorProcesar;
                registro.mensaje = actual.mensaje;
                return Db.Save(registro, "Cancelacion", cn, tx) && (registro.Detalles ?? new DetallesCancelacion()).All(d => GuardarLinea(cn, tx, registro, d));
            });
        }

        /// <summary>
        /// Adds one line to a cancellation, checked against the units of the sale line that are not
        /// yet cancelled.
        /// </summary>
        static bool GuardarLinea(IDbConnection cn, IDbTransaction tx, Cancelacion c, DetalleCancelacion d)
        {
            // Returns null when the sale has no line for this article.
            var libres = cn.ExecuteScalar<uint?>("SELECT Cantidad - Cancelados FROM DetalleVenta WHERE IdVenta = @IdVenta AND IdArticulo = @IdArticulo",
                new { c.IdVenta, d.IdArticulo }, tx);
            // For example, 10 sold with 3 already cancelled allows 1 to 7 units. Units held by
            // other open cancellations are not counted here.
            if (libres == null || d.Cantidad == 0 || d.Cantidad > libres) return false;
            d.IdCancelacion = c.Id;
            d.Status = Status.Activo;
            // Reuses the active line of the same article, so a cancellation keeps one active line
            // per article.
            d.Id = cn.ExecuteScalar<uint>("SELECT Id FROM DetalleCancelacion WHERE IdCancelacion = @IdCancelacion AND IdArticulo = @IdArticulo AND Status = @Status", d, tx);
            return Db.Save(d, "DetalleCancelacion", cn, tx);
        }

        public static bool GuardarCancelacionDacion(Cancelacion registro)
        {
            return GuardarCancelacion(registro, TipoCancelacion.Dacion);
        }

        public static bool GuardarDetalleCancelacion(ref Cancelacion cancelacion, DetalleCancelacion detalle, TipoCancelacion tipo = TipoCancelacion.Normal)
        {
            var c = cancelacion;
            if (c == null || detalle == null) return false;
            // A new cancellation is created carrying this line as its only line.
            if (c.Id == 0) c.Detalles = new DetallesCancelacion { detalle };
            // An existing cancellation must still be open and of this type before the line is
            // added.
            if (c.Id == 0 ? !GuardarCancelacion(c, tipo) : !Db.InTransaction((cn, tx) => { var a = Abierta(cn, tx, c.Id, tipo); return a != null && GuardarLinea(cn, tx, a, detalle); }))
                return false;
            // On success, the caller's reference is replaced by a fresh read that includes the
            // active lines.
            cancelacion = ObtenerCancelacion(c.Id);
            return true;
        }

        public static bool GuardarDetalleCancelacionDacion(ref Cancelacion cancelacion, DetalleCancelacion detalle)
        {
            return GuardarDetalleCancelacion(ref cancelacion, detalle, TipoCancelacion.Dacion);
        }

        public static bool CancelarCancelacion(uint id)
        {
            // Only a PorProcesar cancellation can be annulled.
            return Db.Execute("UPDATE Cancelacion SET Status = @anulada WHERE Id = @id AND Status = @PorProcesar", Args(new { id, anulada = StatusCancelacion.Cancelada })) > 0;
        }

        public static DetalleCancelacion ObtenerDetalleCancelacion(uint id)
        {
            return Db.PorId<DetalleCancelacion>("DetalleCancelacion", id);
        }

        public static DetallesCancelacion ObtenerDetallesCancelacion(uint id)
        {
            return new DetallesCancelacion(LineasDeCancelacion(new[] { id }));
        }

        public static bool CancelarDetalleCancelacion(uint id)
        {
            // A line can only be withdrawn while its cancellation is PorProcesar.
            // LineasDeCancelacion then skips it.
            return Db.Execute("UPDATE DetalleCancelacion d JOIN Cancelacion c ON c.Id = d.IdCancelacion SET d.Status = @Cancelado WHERE d.Id = @id AND c.Status = @PorProcesar",
                Args(new { id })) > 0;
        }

        /// <summary>
        /// Returns the ids of the open transport orders (Pendiente or Procesada) that carry this
        /// sale through an active EntregaOrden, in ascending order and joined with commas.
        /// </summary>
        public static Cancelacionordenesverificar Obtener_Siestaentrega(uint idVenta, IDbTransaction tx)
        {
            return new Cancelacionordenesverificar { ordenes = string.Join(",", Db.Query<uint>("SELECT DISTINCT o.Id FROM OrdenTransporte o JOIN EntregaOrden e ON e.IdOrdenTransporte = o.Id "
                + "WHERE e.Origen = @origen AND e.IdOrigen = @idVenta AND e.Status = @Activo AND o.Status IN @abiertas ORDER BY o.Id", Args(new { idVenta, origen = TipoOrigenEntrega.VentaAEntregar,
                    abiertas = new[] { (int)StatusOrdenTransporte.Pendiente, (int)StatusOrdenTransporte.Procesada } }))) };
        }

        public static CancelacionTipodifs ObtenerCancelacion_tipo(uint idCancelacion, uint idVenta, IDbTransaction tx)
        {
            // For each article of the sale, compares the units not yet cancelled with the units in
            // this cancellation's active line (0 when there is none), and returns only the
            // articles that differ. For example, 10 with 2 cancelled gives 8 pending; a line of 8
            // is left out, and a line of 5 is listed.
            return new CancelacionTipodifs(Db.Query<CancelacionTipodif>("SELECT d.IdArticulo, d.Cantidad - d.Cancelados AS Pendientes, COALESCE(c.Cantidad, 0) AS Cancelados "
                + "FROM DetalleVenta d LEFT JOIN DetalleCancelacion c ON c.IdArticulo = d.IdArticulo AND c.IdCancelacion = @idCancelacion AND c.Status = @Activo "
                + "WHERE d.IdVenta = @idVenta AND d.Cantidad - d.Cancelados <> COALESCE(c.Cantidad, 0)", new { idCancelacion, idVenta, Status.Activo }));
        }

        /// <summary>The units go back to the available stock (first the undelivered); delivered ones are left pending for the warehouse.</summary>
        public static bool ProcesarCancelacion(uint id, TipoCancelacion tipo = TipoCancelacion.Normal)
        {
            // The undelivered units are cancelled first. Any units beyond them are taken back from
            // the delivered ones and recorded in devueltos, for the stock entries after the
            // transaction.
            Venta venta = null;
            var devueltos = new Dictionary<DetalleCancelacion, uint>();
            return Db.InTransaction((cn, tx) =>
            {
                // Only an open cancellation of the given type can be processed, and its sale is
                // read inside the same transaction.
                var c = Abierta(cn, tx, id, tipo);
                venta = c == null ? null : Db.Bloquear<Venta>(cn, tx, "Venta", c.IdVenta);
                if (venta == null) return false;
                var lineas = LineasDeCancelacion(new[] { id }, cn, tx);
                foreach (var d in lineas)
                {
                    // The sale line is reread with FOR UPDATE, because its units may have changed
                    // since the cancellation was saved.
                    var v = cn.QueryFirstOrDefault<DetalleVenta>("SELECT * FROM DetalleVenta WHERE IdVenta = @IdVenta AND IdArticulo = @IdArticulo FOR UPDATE",
                        new { c.IdVenta, d.IdArticulo }, tx);
                    if (v == null || d.Cantidad > v.Cantidad - v.Cancelados) return false;
                    // For example, a line of 10 with 6 delivered has 4 undelivered. Cancelling 7
                    // gives devueltos 3, so Entregados becomes 3 and Cancelados 7. Cancelling 2
                    // gives max(0, 2 - 4) = 0.
                    devueltos[d] = (uint)Math.Max(0, (long)d.Cantidad - (v.Cantidad - v.Cancelados - v.Entregados));
                    cn.Execute("UPDATE DetalleVenta SET Cancelados = Cancelados + @Cantidad, Entregados = Entregados - @devueltos WHERE Id = @Id",
                        new { d.Cantidad, devueltos = devueltos[d], v.Id }, tx);
                }
                // A cancellation with no active lines is not processed. After the transaction,
                // every cancelled unit returns to the available stock, and only the delivered
                // units returned (devueltos) get a physical entry. The result is true only if all
                // those movements are saved.
                return lineas.Count > 0 && cn.Execute("UPDATE Cancelacion SET Status = @procesada WHERE Id = @id",
                    new { id, procesada = StatusCancelacion.Procesada }, tx) > 0 && Estado(cn, tx, venta.Id);
            }) && devueltos.All(d => BMAlmacenes.GuardarExistenciaDisponible(new ExistenciaDisponible { IdArticulo = d.Key.IdArticulo, IdSucursal = venta.IdSucursal,
                    Origen = TipoOrigenFisico.Venta, IdOrigen = venta.Id, Movimiento = TipoMovimiento.Entrada, Cantidad = d.Key.Cantidad })
                && (d.Value == 0 || BMAlmacenes.GuardarExistenciaFisica(new ExistenciaFisica { IdArticulo = d.Key.IdArticulo, IdSucursal = venta.IdSucursal,
                    Origen = TipoOrigenFisico.Venta, IdOrigen = venta.Id, Movimiento = TipoMovimiento.Entrada, Cantidad = d.Value, Descripcion = "Cancelación " + id })));
        }

        public static bool ProcesarCancelacionDacion(uint idCancelacion, Cancelacion registro)
        {
            // The caller's instance is marked Procesada only when processing succeeded.
            if (!ProcesarCancelacion(idCancelacion, TipoCancelacion.Dacion)) return false;
            registro.Status = StatusCancelacion.Procesada;
            return true;
        }
        #endregion
    }
}
