/*
 * Runs the life of a service order in SQL. An order is saved while pending and moves to processed
 * once it has a workshop. From pending or processed it can be cancelled; from processed it is
 * handed back at a branch, or closed against supplier credit notes. Each transition is a single
 * UPDATE guarded by the current status, so a call on an order in the wrong state changes no row
 * and returns false. Args merges the status constants into a call's parameters so the SQL can name
 * them. Follow-up notes attach to any order that is not cancelled.
 */
using System;
using System.Linq;
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>Workshops; service orders sent to a workshop, handed back and closed; follow-up notes, exchange letters, credit notes.</summary>
    public static class BMServicioTecnico
    {
        static DynamicParameters Args(object args = null)
        {
            // DynamicParameters takes the caller's object first and AddDynamicParams adds the
            // constants, so @pendiente, @procesada, @finalizada, @cancelada, @activo and @egreso
            // exist in every query built with Args.
            var p = new DynamicParameters(args);
            p.AddDynamicParams(new { pendiente = StatusOrdenServicio.Pendiente, procesada = StatusOrdenServicio.Procesada, finalizada = StatusOrdenServicio.Finalizada,
                cancelada = StatusOrdenServicio.Cancelada, activo = Status.Activo, egreso = TipoComprobanteProveedor.Egreso });
            return p;
        }

        public static Taller ObtenerTaller(uint id)
        {
            return Db.PorId<Taller>("Taller", id);
        }

        public static Talleres ObtenerTalleres(Status status, uint pagina, uint registros)
        {
            var p = new DynamicParameters();
            // The same parameter object goes to Db.Filtro and to the query, so both must receive
            // this one instance.
            return new Talleres(Db.Query<Taller>("SELECT * FROM Taller" + Db.Filtro(p, "Status = {0}", status) + " ORDER BY Nombre, Id", p, pagina, registros));
        }

        public static OrdenServicio ObtenerOrdenServicio(uint id)
        {
            return Db.PorId<OrdenServicio>("OrdenServicio", id);
        }

        static OrdenesServicio Ordenes(string condicion, DateTime fechaInicial, DateTime fechaFinal, OrigenServicio origen, uint idSucursal, uint idAlmacen, uint idTaller,
            StatusOrdenServicio status, uint pagina, uint registros)
        {
            var p = new DynamicParameters();
            // condicion is appended straight after the generated filter text and before ORDER BY;
            // the only non-empty value passed starts with AND.
            return new OrdenesServicio(Db.Query<OrdenServicio>("SELECT * FROM OrdenServicio" + Db.Filtro(p, "Fecha >= {0}", fechaInicial, "Fecha < {0}", Db.Hasta(fechaFinal),
                "Origen = {0}", origen, "IdSucursal = {0}", idSucursal, "IdAlmacen = {0}", idAlmacen, "IdTaller = {0}", idTaller, "Status = {0}", status) + condicion
                + " ORDER BY Fecha, Id", p, pagina, registros));
        }

        public static OrdenesServicio ObtenerOrdenesServicio(DateTime fechaInicial, DateTime fechaFinal, OrigenServicio origen, uint idSucursal, uint idAlmacen, uint idTaller,
            StatusOrdenServicio status, uint pagina, uint registros)
        {
            return Ordenes("", fechaInicial, fechaFinal, origen, idSucursal, idAlmacen, idTaller, status, pagina, registros);
        }

        /// <summary>The orders handed back at a branch.</summary>
        public static OrdenesServicio ObtenerOrdenesServicioConEntregas(DateTime fechaInicial, DateTime fechaFinal, OrigenServicio origen, uint idSucursal, uint idAlmacen,
            uint idTaller, StatusOrdenServicio status, uint pagina, uint registros)
        {
            return Ordenes(" AND IdSucursalEntrega <> 0", fechaInicial, fechaFinal, origen, idSucursal, idAlmacen, idTaller, status, pagina, registros);
        }

        /// <summary>A new order (by the signed-in employee), or one still pending.</summary>
        public static bool GuardarOrdenServicio(OrdenServicio registro)
        {
            return registro != null && Db.InTransaction((cn, tx) =>
            {
                // For a new order with Id 0, actual may be null; the null-conditionals below then
                // fall back to the signed-in employee and the current time.
                var actual = Db.Bloquear<OrdenServicio>(cn, tx, "OrdenServicio", registro.Id);
                // An existing order may be changed only while it is pending. An Id with no stored
                // row also fails, because its null status differs from Pendiente.
                if (registro.Id != 0 && actual?.Status != StatusOrdenServicio.Pendiente) return false;
                // The stored creator always wins over the caller's; the stored date is used only
                // when the caller sent none.
                registro.CreadoPor = actual?.CreadoPor ?? BMPersonal.ObtenerIdEmpleadoEnSesion();
                if (registro.Fecha == DateTime.MinValue) registro.Fecha = actual?.Fecha ?? DateTime.Now;
                registro.Status = StatusOrdenServicio.Pendiente;
                return Db.Save(registro, "OrdenServicio", cn, tx);
            });
        }

        public static bool ProcesarOrdenServicio(uint id)
        {
            // Only a pending order that already has a workshop moves to processed; true when a row
            // changed.
            return Db.Execute("UPDATE OrdenServicio SET Status = @procesada WHERE Id = @id AND Status = @pendiente AND IdTaller <> 0", Args(new { id })) > 0;
        }

        public static bool CancelarOrdenServicio(uint id)
        {
            // Finished and already cancelled orders match no row, so true means the order was
            // pending or processed.
            return Db.Execute("UPDATE OrdenServicio SET Status = @cancelada WHERE Id = @id AND Status IN (@pendiente, @procesada)", Args(new { id })) > 0;
        }

        /// <summary>A processed order handed back at a branch; devolucion: the exchange letter; finalizar: closed.</summary>
        public static bool FinalizarOrdenServicio(uint id, DateTime fecha, bool finalizar, bool devolucion, string autorizacion, uint idProveedor, uint idSucursalEntrega)
        {
            if (fecha == DateTime.MinValue) fecha = DateTime.Now;
            var args = Args(new { id, fecha, finalizar, devolucion, autorizacion, idProveedor, idSucursalEntrega });
            // The branch, and the supplier when there is a letter, are checked before the
            // transaction opens. The && chain skips the CartaCambio insert when the UPDATE matched
            // no processed order. CartaCambio OR @devolucion keeps a letter flag already set.
            // Without finalizar the status stays processed, so the order still matches a later
            // hand-back.
            return idSucursalEntrega != 0 && (!devolucion || idProveedor != 0) && Db.InTransaction((cn, tx) =>
                cn.Execute("UPDATE OrdenServicio SET IdSucursalEntrega = @idSucursalEntrega, FechaFinalizacion = @fecha, CartaCambio = CartaCambio OR @devolucion, "
                    + "Status = IF(@finalizar, @finalizada, Status) WHERE Id = @id AND Status = @procesada", args, tx) > 0
                && (!devolucion || cn.Execute("INSERT INTO CartaCambio (IdServicio, IdProveedor, Autorizacion, Fecha) VALUES (@id, @idProveedor, @autorizacion, @fecha)", args, tx) > 0));
        }

        /// <summary>Closes a processed order with active credit notes that settle no other order.</summary>
        public static bool FinalizarOrdenServiciototal(uint id, ComprobantesProveedor notas)
        {
            // A null list becomes empty and duplicate notes collapse, so ids.Length counts
            // distinct notes; an empty list returns false without opening a transaction.
            var ids = (notas ?? new ComprobantesProveedor()).Select(n => n.Id).Distinct().ToArray();
            // The count must equal ids.Length: every note must exist, be an active Egreso and be
            // absent from OrdenServicioNotacredito. Dapper runs the final INSERT once per element
            // of the sequence and sums the rows, so it matches ids.Length only when each insert
            // added one row.
            return ids.Length > 0 && Db.InTransaction((cn, tx) =>
                cn.ExecuteScalar<int>("SELECT COUNT(*) FROM ComprobanteProveedor c WHERE c.Id IN @ids AND c.Tipo = @egreso AND c.Status = @activo AND NOT EXISTS "
                    + "(SELECT 1 FROM OrdenServicioNotacredito n WHERE n.IdComprobante = c.Id)", Args(new { ids }), tx) == ids.Length
                && cn.Execute("UPDATE OrdenServicio SET Status = @finalizada, FechaFinalizacion = NOW() WHERE Id = @id AND Status = @procesada", Args(new { id }), tx) > 0
                && cn.Execute("INSERT INTO OrdenServicioNotacredito (IdServicio, IdComprobante) VALUES (@id, @c)", ids.Select(c => new { id, c }), tx) == ids.Length);
        }

        /// <summary>The latest exchange letter of the order.</summary>
        public static CartaCambio ObtenerCartaCambio(uint idServicio)
        {
            // Ordering by Id descending with LIMIT 1 keeps only the newest letter.
            return Db.First<CartaCambio>("SELECT * FROM CartaCambio WHERE IdServicio = @idServicio ORDER BY Id DESC LIMIT 1", new { idServicio });
        }

        public static ComprobantesProveedor Obtenernotadecredito(string serie, string folio)
        {
            // Only serie and folio come from the caller; status Activo and type Egreso are fixed,
            // the same kind of note FinalizarOrdenServiciototal accepts.
            return BMComprobanteProveedor.ObtenerComprobantesProveedor(0, null, DateTime.MinValue, DateTime.MinValue, serie, folio, null, null, null, null, Status.Activo,
                TipoComprobanteProveedor.Egreso, 0, 0, 0, 0);
        }

        public static OrdenesServicioNotacredito Obtenernotadecreditoservicio(uint idComprobante)
        {
            return new OrdenesServicioNotacredito(Db.Query<OrdenServicioNotacredito>("SELECT * FROM OrdenServicioNotacredito WHERE IdComprobante = @idComprobante ORDER BY Id",
                new { idComprobante }));
        }

        public static SeguimientoServicio ObtenerSeguimiento(uint id)
        {
            return Db.PorId<SeguimientoServicio>("SeguimientoServicio", id);
        }

        public static SeguimientosServicio ObtenerSeguimientos(uint idOrden, DateTime fechaInicial, DateTime fechaFinal, uint pagina, uint registros)
        {
            var p = new DynamicParameters();
            return new SeguimientosServicio(Db.Query<SeguimientoServicio>("SELECT * FROM SeguimientoServicio" + Db.Filtro(p, "IdOrden = {0}", idOrden, "Fecha >= {0}", fechaInicial,
                "Fecha < {0}", Db.Hasta(fechaFinal)) + " ORDER BY Fecha, Id", p, pagina, registros));
        }

        /// <summary>A note (by the signed-in employee) of an order not cancelled.</summary>
        public static bool GuardarSeguimiento(SeguimientoServicio registro)
        {
            // The order is read outside any transaction; a null record short-circuits to a null
            // order and so to false.
            var orden = registro == null ? null : ObtenerOrdenServicio(registro.IdOrden);
            if (orden == null || orden.Status == StatusOrdenServicio.Cancelada) return false;
            if (registro.Fecha == DateTime.MinValue) registro.Fecha = DateTime.Now;
            // The author is always the signed-in employee, even when an existing note is saved
            // again.
            registro.CreadoPor = BMPersonal.ObtenerIdEmpleadoEnSesion();
            return Db.Save(registro, "SeguimientoServicio");
        }
    }
}
