using System;
using System.Linq;
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>Sales; this part holds the discounts with their branches, articles and policies.</summary>
    public static partial class BMVentas
    {
        /// <summary>A discount in force: processed, and today within its dates.</summary>
        const string DescuentoActivo = "SELECT d.* FROM Descuento d WHERE d.Status = @Activo AND CURDATE() BETWEEN DATE(d.FechaInicio) AND DATE(d.FechaFinal)";

        const string DeSucursal = " AND EXISTS (SELECT 1 FROM DescuentoSucursal s WHERE s.IdDescuento = d.Id AND s.IdSucursal = @idSucursal)";

        /// <summary>The discount is placed on the policy, or on every policy of its credit form.</summary>
        const string DePolitica = " AND EXISTS (SELECT 1 FROM ClasificacionPolitica c JOIN PoliticaCredito p ON p.Id = @idPolitica WHERE c.IdDescuento = d.Id"
            + " AND (c.IdPolitica = p.Id OR c.IdPolitica = 0 AND c.IdFormaCredito = p.IdFormaCredito))";

        /// <summary>The discount is placed on the article, or on its brand, line and extension.</summary>
        const string DeArticulo = " AND EXISTS (SELECT 1 FROM Clasificacion c JOIN Articulo a ON a.Id = @idArticulo WHERE c.IdDescuento = d.Id AND (c.IdArticulo = a.Id"
            + " OR c.IdArticulo = 0 AND (c.IdMarca = 0 OR c.IdMarca = a.IdMarca) AND (c.IdLinea = 0 OR c.IdLinea = a.IdLinea) AND (c.IdExtension = 0 OR c.IdExtension = a.IdExtension)))";

        const string Orden = " ORDER BY d.FechaInicio, d.Id";

        #region Descuentos
        public static Descuento ObtenerDescuento(uint id)
        {
            return Db.PorId<Descuento>("Descuento", id);
        }

        /// <summary>
        /// Discounts of price type idPrecio whose description contains descripcion, starting and ending within the
        /// ranges given, of tipo, modalidad and status (0 / empty / MinValue / Todos: any).
        /// </summary>
        public static Descuentos ObtenerDescuentos(uint idPrecio, string descripcion, DateTime fechaInicioInicial, DateTime fechaInicioFinal,
            DateTime fechaFinalInicial, DateTime fechaFinalFinal, TipoDescuento tipo, ModalidadDescuento modalidad, StatusDescuento status, uint pagina, uint registros)
        {
            return new Descuentos(Db.Query<Descuento>("SELECT * FROM Descuento WHERE (@idPrecio = 0 OR IdPrecio = @idPrecio)"
                + " AND (@descripcion = '' OR Descripcion LIKE CONCAT('%', @descripcion, '%'))"
                + " AND (@inicioDesde IS NULL OR DATE(FechaInicio) >= @inicioDesde) AND (@inicioHasta IS NULL OR DATE(FechaInicio) <= @inicioHasta)"
                + " AND (@finalDesde IS NULL OR DATE(FechaFinal) >= @finalDesde) AND (@finalHasta IS NULL OR DATE(FechaFinal) <= @finalHasta)"
                + " AND (@tipo = 0 OR Tipo = @tipo) AND (@modalidad = 0 OR Modalidad = @modalidad) AND (@status = 0 OR Status = @status) ORDER BY FechaInicio, Id",
                new { idPrecio, descripcion = descripcion ?? "", inicioDesde = Db.Dia(fechaInicioInicial), inicioHasta = Db.Dia(fechaInicioFinal),
                    finalDesde = Db.Dia(fechaFinalInicial), finalHasta = Db.Dia(fechaFinalFinal), tipo, modalidad, status }, pagina, registros));
        }

        public static Descuentos ObtenerDescuentosActivos(uint pagina, uint registros)
        {
            return new Descuentos(Db.Query<Descuento>(DescuentoActivo + Orden, new { StatusDescuento.Activo }, pagina, registros));
        }

        /// <summary>The discounts in force in the branch.</summary>
        public static Descuentos ObtenerDescuentosActivosPorSucursal(uint idSucursal, uint pagina, uint registros)
        {
            return new Descuentos(Db.Query<Descuento>(DescuentoActivo + DeSucursal + Orden, new { StatusDescuento.Activo, idSucursal }, pagina, registros));
        }

        /// <summary>The discounts in force for the policy.</summary>
        public static Descuentos ObtenerDescuentosActivosPorPolitica(uint idPolitica, uint pagina, uint registros)
        {
            return new Descuentos(Db.Query<Descuento>(DescuentoActivo + DePolitica + Orden, new { StatusDescuento.Activo, idPolitica }, pagina, registros));
        }

        /// <summary>The discounts in force for the article, sold in the branch under the policy (0: any).</summary>
        public static Descuentos ObtenerDescuentosActivosPorArticulo(uint idPolitica, uint idSucursal, uint idArticulo, uint pagina, uint registros)
        {
            return new Descuentos(Db.Query<Descuento>(DescuentoActivo + (idSucursal == 0 ? "" : DeSucursal) + (idPolitica == 0 ? "" : DePolitica)
                + (idArticulo == 0 ? "" : DeArticulo) + Orden, new { StatusDescuento.Activo, idSucursal, idPolitica, idArticulo }, pagina, registros));
        }

        /// <summary>Saves the discount: a new one is Pendiente until processed; saving leaves the status of an existing one as it is.</summary>
        public static bool GuardarDescuento(Descuento registro)
        {
            if (registro == null) return false;
            registro.Status = registro.Id == 0 ? StatusDescuento.Pendiente : Db.First<StatusDescuento>("SELECT Status FROM Descuento WHERE Id = @Id", registro);
            return Db.Save(registro, "Descuento");
        }

        /// <summary>Puts a pending discount in force; the discount as it then stands.</summary>
        public static Descuento ProcesarDescuento(uint id)
        {
            Db.Execute("UPDATE Descuento SET Status = @Activo WHERE Id = @id AND Status = @Pendiente", new { id, StatusDescuento.Activo, StatusDescuento.Pendiente });
            return ObtenerDescuento(id);
        }

        public static Descuento CancelarDescuento(uint id)
        {
            Db.Cancel("Descuento", id);
            return ObtenerDescuento(id);
        }

        public static Descuentos CancelarDescuentos(uint[] ids)
        {
            return new Descuentos(Db.Cancel<Descuento>("Descuento", ids));
        }
        #endregion

        #region Sucursales del descuento
        public static Sucursales ObtenerSucursalesPorDescuento(uint idDescuento)
        {
            return new Sucursales(Db.Query<Sucursal>("SELECT s.* FROM Sucursal s JOIN DescuentoSucursal x ON x.IdSucursal = s.Id WHERE x.IdDescuento = @idDescuento ORDER BY s.Nombre",
                new { idDescuento }));
        }

        /// <summary>The discount applies in the branch from now on; false when either is unknown.</summary>
        public static bool AsociarDescuentoConSucursal(uint idDescuento, uint idSucursal)
        {
            return Db.Vincular("Descuento", idDescuento, "Sucursal", idSucursal);
        }

        public static bool BorrarSucursalPorDescuento(uint idDescuento, uint idSucursal)
        {
            return Db.Desvincular("Descuento", idDescuento, "Sucursal", idSucursal);
        }

        public static bool BorrarSucursalesPorDescuento(uint idDescuento)
        {
            Db.Execute("DELETE FROM DescuentoSucursal WHERE IdDescuento = @idDescuento", new { idDescuento });
            return true;
        }
        #endregion

        #region Artículos del descuento
        public static Clasificaciones ObtenerArticulosPorDescuento(uint idDescuento)
        {
            return new Clasificaciones(Db.Query<Clasificacion>("SELECT * FROM Clasificacion WHERE IdDescuento = @idDescuento ORDER BY Id", new { idDescuento }));
        }

        /// <summary>Stores the classification (Id written back); false when its discount is unknown.</summary>
        public static bool AsociarDescuentoConArticulo(Clasificacion registro)
        {
            return registro != null && Db.Existe("Descuento", registro.IdDescuento) && Db.Save(registro, "Clasificacion");
        }

        /// <summary>Stores every classification or, when one can't be stored, none.</summary>
        public static bool AsociarDescuentoConArticulos(Clasificaciones registros)
        {
            return registros != null && Db.InTransaction((cn, tx) => registros.All(r => r != null
                && Db.Existe("Descuento", r.IdDescuento, cn, tx) && Db.Save(r, "Clasificacion", cn, tx)));
        }

        public static bool BorrarArticuloPorDescuento(uint idClasificacion)
        {
            return Db.Execute("DELETE FROM Clasificacion WHERE Id = @idClasificacion AND IdDescuento <> 0", new { idClasificacion }) > 0;
        }

        public static bool BorrarArticulosPorDescuento(uint idDescuento)
        {
            Db.Execute("DELETE FROM Clasificacion WHERE IdDescuento = @idDescuento", new { idDescuento });
            return true;
        }
        #endregion

        #region Políticas del descuento
        public static ClasificacionesPolitica ObtenerPoliticasPorDescuento(uint idDescuento)
        {
            return new ClasificacionesPolitica(Db.Query<ClasificacionPolitica>("SELECT * FROM ClasificacionPolitica WHERE IdDescuento = @idDescuento ORDER BY Id", new { idDescuento }));
        }

        /// <summary>Stores the placement (Id written back); false when its discount is unknown.</summary>
        public static bool AsociarDescuentoConPolitica(ClasificacionPolitica registro)
        {
            return registro != null && Db.Existe("Descuento", registro.IdDescuento) && Db.Save(registro, "ClasificacionPolitica");
        }

        /// <summary>Stores every placement or, when one can't be stored, none.</summary>
        public static bool AsociarDescuentoConPoliticas(ClasificacionesPolitica registros)
        {
            return registros != null && Db.InTransaction((cn, tx) => registros.All(r => r != null
                && Db.Existe("Descuento", r.IdDescuento, cn, tx) && Db.Save(r, "ClasificacionPolitica", cn, tx)));
        }

        public static bool BorrarPoliticaPorDescuento(uint idClasificacionPolitica)
        {
            return Db.Execute("DELETE FROM ClasificacionPolitica WHERE Id = @idClasificacionPolitica", new { idClasificacionPolitica }) > 0;
        }

        public static bool BorrarPoliticasPorDescuento(uint idDescuento)
        {
            Db.Execute("DELETE FROM ClasificacionPolitica WHERE IdDescuento = @idDescuento", new { idDescuento });
            return true;
        }
        #endregion
    }
}
