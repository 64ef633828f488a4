/*
 * Records installer invoices (installations) and their lines, where each line installs units of
 * one article from one sale. Every line is saved through GuardarLinea, which checks the units
 * still available from Disponibles. Available units are those sold and not cancelled, less those
 * installed by other active lines of active installations. Saves run in a Db.InTransaction and an
 * existing installation must still be active, with its row locked by Activa.
 * ValidarInstalacionesDisponiblesPorArticulo runs the same availability query for a batch of lines
 * without saving them.
 */
using System;
using System.Data;
using System.Linq;
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>
    /// Installations: an installer's invoice with its lines, units of sale articles installed. An article of a sale can't have
    /// more units installed (by lines that stand) than it has sold and not cancelled.
    /// </summary>
    public static class BMInstalaciones
    {
        static DetallesInstalacion Detalles(string condicion, object args)
        {
            // LEFT JOINs keep lines whose article or sale is missing, leaving Descripcion or
            // NombreCliente null.
            return new DetallesInstalacion(Db.Query<DetalleInstalacion>("SELECT x.*, a.Descripcion, v.NombreCliente FROM DetalleInstalacion x LEFT JOIN Articulo a "
                + "ON a.Id = x.IdArticulo LEFT JOIN Venta v ON v.Id = x.IdVenta WHERE " + condicion + " ORDER BY x.Id", args));
        }

        static Instalaciones Instalaciones(string condicion, object args, uint pagina = 0, uint registros = 0)
        {
            return new Instalaciones(Db.Query<Instalacion>("SELECT * FROM Instalacion WHERE " + condicion + " ORDER BY Fecha, Id", args, pagina, registros));
        }

        public static Instalacion ObtenerInstalacion(uint id)
        {
            return ObtenerInstalacion(id, true);
        }

        public static Instalacion ObtenerInstalacion(uint id, bool conDetalles)
        {
            var instalacion = Instalaciones("Id = @id", new { id }).FirstOrDefault();
            if (instalacion != null && conDetalles) instalacion.Detalles = ObtenerDetallesInstalacion(id);
            return instalacion;
        }

        public static Instalaciones ObtenerInstalacionesPorFactura(uint idProveedor, string factura)
        {
            return Instalaciones("IdProveedor = @idProveedor AND Factura = @factura", new { idProveedor, factura });
        }

        public static Instalaciones ObtenerInstalaciones(DateTime fechaInicial, DateTime fechaFinal, uint idProveedor, Status status, uint pagina, uint registros)
        {
            // Db.Dia(fechaFinal, 1) serves as an exclusive upper bound, so the whole final day is
            // included. The SQL drops any bound given as null, and a zero provider or status means
            // any.
            return Instalaciones("(@desde IS NULL OR Fecha >= @desde) AND (@hasta IS NULL OR Fecha < @hasta) AND (@idProveedor = 0 OR IdProveedor = @idProveedor) "
                + "AND (@status = 0 OR Status = @status)", new { desde = Db.Dia(fechaInicial), hasta = Db.Dia(fechaFinal, 1), idProveedor, status }, pagina, registros);
        }

        public static DetallesInstalacion ObtenerReporteInstalacion(uint id)
        {
            // Only active lines are reported, whatever the installation's own status.
            return Detalles("x.IdInstalacion = @id AND x.Status = @Activo", new { id, Status.Activo });
        }

        public static bool GuardarInstalacion(Instalacion registro)
        {
            if (registro == null) return false;
            if (registro.Fecha == DateTime.MinValue) registro.Fecha = DateTime.Now;
            // An existing installation must still be active. All stops at the first line that
            // fails availability, making the result false.
            return Db.InTransaction((cn, tx) => (registro.Id == 0 || Activa(cn, tx, registro)) && Db.Save(registro, "Instalacion", cn, tx)
                && (registro.Detalles ?? new DetallesInstalacion()).All(d => GuardarLinea(cn, tx, registro, d)));
        }

        static bool Activa(IDbConnection cn, IDbTransaction tx, Instalacion i)
        {
            // The row lock holds until the transaction ends, so the installation cannot be
            // cancelled while lines are being added.
            return cn.ExecuteScalar<Status>("SELECT Status FROM Instalacion WHERE Id = @Id FOR UPDATE", i, tx) == Status.Activo;
        }

        public static bool CancelarInstalacion(uint id)
        {
            return Db.Cancel("Instalacion", id);
        }

        public static DetalleInstalacion ObtenerDetalleInstalacion(uint id)
        {
            return Detalles("x.Id = @id", new { id }).FirstOrDefault();
        }

        public static DetallesInstalacion ObtenerDetallesInstalacion(uint idInstalacion)
        {
            return Detalles("x.IdInstalacion = @idInstalacion", new { idInstalacion });
        }

        public static DetallesInstalacion ObtenerDetallesInstalacionPorVenta(uint idVenta)
        {
            return Detalles("x.IdVenta = @idVenta", new { idVenta });
        }

        public static bool GuardarDetalleInstalacion(Instalacion instalacion, DetalleInstalacion detalle)
        {
            if (instalacion == null || detalle == null) return false;
            // A new installation is created holding only this line, replacing any Detalles the
            // caller had set.
            if (instalacion.Id == 0) instalacion.Detalles = new DetallesInstalacion { detalle };
            return instalacion.Id == 0 ? GuardarInstalacion(instalacion)
                : Db.InTransaction((cn, tx) => Activa(cn, tx, instalacion) && GuardarLinea(cn, tx, instalacion, detalle));
        }

        static bool GuardarLinea(IDbConnection cn, IDbTransaction tx, Instalacion instalacion, DetalleInstalacion detalle)
        {
            detalle.IdInstalacion = instalacion.Id;
            // A saved line is always made active, and any positive quantity up to the available
            // units is accepted.
            detalle.Status = Status.Activo;
            return detalle.Cantidad > 0 && Disponibles(cn, tx, detalle).Disponibles >= detalle.Cantidad && Db.Save(detalle, "DetalleInstalacion", cn, tx);
        }

        public static bool CancelarDetalleInstalacion(uint id)
        {
            return Db.Cancel("DetalleInstalacion", id);
        }

        /// <summary>The units of the line's sale article sold (less cancelled), and installed by the other lines that stand.</summary>
        static DetalleVentaInstalacion Disponibles(IDbConnection cn, IDbTransaction tx, DetalleInstalacion d)
        {
            // x.Id <> @Id leaves out the line itself, so editing a line does not count its own old
            // quantity. A sale without that article counts as zero sold. For example, 10 sold, 2
            // cancelled and 5 installed elsewhere leave 3, so a line of 4 is rejected.
            var r = cn.QueryFirst<DetalleVentaInstalacion>("SELECT @IdVenta AS IdVenta, @IdArticulo AS IdArticulo, COALESCE((SELECT Cantidad - Cancelados "
                + "FROM DetalleVenta WHERE IdVenta = @IdVenta AND IdArticulo = @IdArticulo), 0) AS Vendidos, (SELECT COALESCE(SUM(x.Cantidad), 0) FROM DetalleInstalacion x "
                + "JOIN Instalacion i ON i.Id = x.IdInstalacion WHERE x.IdVenta = @IdVenta AND x.IdArticulo = @IdArticulo AND x.Id <> @Id AND x.Status = @Status "
                + "AND i.Status = @Status) AS Instalados", new { d.IdVenta, d.IdArticulo, d.Id, Status = Status.Activo }, tx);
            // The result is clamped at zero, so Disponibles is never negative even when
            // installations exceed the net sold units.
            r.Disponibles = r.Vendidos > r.Instalados ? r.Vendidos - r.Instalados : 0;
            return r;
        }

        public static DetallesVentaInstalacion ValidarInstalacionesDisponiblesPorArticulo(DetallesInstalacion detalles)
        {
            // One connection serves every line with no transaction, giving one availability result
            // per line and none for null input.
            using (var cn = Db.Open())
                return new DetallesVentaInstalacion((detalles ?? new DetallesInstalacion()).Select(d => Disponibles(cn, null, d)));
        }
    }
}
