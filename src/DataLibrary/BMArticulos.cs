using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>
    /// Articles and their catalogues: brands, lines, extensions, characteristics, price types, prices per
    /// region, price changes, freight rates and web-store data.
    /// </summary>
    public static partial class BMArticulos
    {
        static Caracteristicas CaracteristicasDe(string tabla, uint id)
        {
            return new Caracteristicas(Db.Query<Caracteristica>("SELECT c.* FROM Caracteristica c JOIN " + tabla + "Caracteristica x ON x.IdCaracteristica = c.Id WHERE x.Id"
                + tabla + " = @id ORDER BY c.Nombre", new { id }));
        }

        #region Marcas
        public static Marca ObtenerMarca(uint id)
        {
            return Db.PorId<Marca>("Marca", id);
        }

        public static Marcas ObtenerMarcas(Status status, uint pagina, uint registros)
        {
            return new Marcas(Db.Query<Marca>("SELECT * FROM Marca WHERE (@status = 0 OR Status = @status) ORDER BY Nombre", new { status }, pagina, registros));
        }

        public static bool GuardarMarca(ref Marca registro)
        {
            return registro != null && Db.Save(registro, "Marca");
        }

        public static Marca CancelarMarca(uint id)
        {
            Db.Cancel("Marca", id);
            return ObtenerMarca(id);
        }

        public static Marcas CancelarMarcas(uint[] ids)
        {
            return new Marcas(Db.Cancel<Marca>("Marca", ids));
        }
        #endregion

        #region Lineas
        /// <summary>The line with its characteristics.</summary>
        public static Linea ObtenerLinea(uint id)
        {
            var linea = Db.PorId<Linea>("Linea", id);
            if (linea != null) linea.Caracteristicas = CaracteristicasDe("Linea", id);
            return linea;
        }

        /// <summary>Lines whose name contains filtro.Nombre, with filtro.Status (empty / Todos: any).</summary>
        public static Lineas ObtenerLineas(Linea filtro, uint pagina, uint registros)
        {
            return new Lineas(Db.PorNombre<Linea>("Linea", filtro?.Nombre ?? "", filtro?.Status ?? Status.Todos, "Nombre", pagina, registros));
        }

        public static bool GuardarLinea(ref Linea registro)
        {
            return registro != null && Db.Save(registro, "Linea");
        }

        public static Linea CancelarLinea(uint id)
        {
            Db.Cancel("Linea", id);
            return ObtenerLinea(id);
        }

        public static Lineas CancelarLineas(uint[] ids)
        {
            return new Lineas(Db.Cancel<Linea>("Linea", ids));
        }

        public static bool AgregarCaracteristicaPorLinea(uint idLinea, uint idCaracteristica)
        {
            return Db.Vincular("Linea", idLinea, "Caracteristica", idCaracteristica);
        }

        public static bool RemoverCaracteristicaPorLinea(uint idLinea, uint idCaracteristica)
        {
            return Db.Desvincular("Linea", idLinea, "Caracteristica", idCaracteristica);
        }
        #endregion

        #region Extensiones
        /// <summary>The extension with its characteristics.</summary>
        public static Extension ObtenerExtension(uint id)
        {
            var extension = Db.PorId<Extension>("Extension", id);
            if (extension != null) extension.Caracteristicas = CaracteristicasDe("Extension", id);
            return extension;
        }

        /// <summary>Extensions whose name contains filtro.Nombre, with filtro.Status (empty / Todos: any).</summary>
        public static Extensiones ObtenerExtensiones(Extension filtro, uint pagina, uint registros)
        {
            return new Extensiones(Db.PorNombre<Extension>("Extension", filtro?.Nombre ?? "", filtro?.Status ?? Status.Todos, "Nombre", pagina, registros));
        }

        public static bool GuardarExtension(ref Extension registro)
        {
            return registro != null && Db.Save(registro, "Extension");
        }

        public static Extension CancelarExtension(uint id)
        {
            Db.Cancel("Extension", id);
            return ObtenerExtension(id);
        }

        public static Extensiones CancelarExtensiones(uint[] ids)
        {
            return new Extensiones(Db.Cancel<Extension>("Extension", ids));
        }

        public static bool AgregarCaracteristicaPorExtension(uint idExtension, uint idCaracteristica)
        {
            return Db.Vincular("Extension", idExtension, "Caracteristica", idCaracteristica);
        }

        public static bool RemoverCaracteristicaPorExtension(uint idExtension, uint idCaracteristica)
        {
            return Db.Desvincular("Extension", idExtension, "Caracteristica", idCaracteristica);
        }
        #endregion

        #region Caracteristicas
        public static Caracteristica ObtenerCaracteristica(uint id)
        {
            return Db.PorId<Caracteristica>("Caracteristica", id);
        }

        public static Caracteristicas ObtenerCaracteristicas(Status status, uint pagina, uint registros)
        {
            return BuscarCaracteristicas("", status, pagina, registros);
        }

        /// <summary>Characteristics whose name contains nombre (empty: any).</summary>
        public static Caracteristicas BuscarCaracteristicas(string nombre, Status status, uint pagina, uint registros)
        {
            return new Caracteristicas(Db.PorNombre<Caracteristica>("Caracteristica", nombre ?? "", status, "Nombre", pagina, registros));
        }

        public static bool GuardarCaracteristica(ref Caracteristica registro)
        {
            return registro != null && Db.Save(registro, "Caracteristica");
        }

        public static Caracteristica CancelarCaracteristica(uint id)
        {
            Db.Cancel("Caracteristica", id);
            return ObtenerCaracteristica(id);
        }

        public static Caracteristicas CancelarCaracteristicas(uint[] ids)
        {
            return new Caracteristicas(Db.Cancel<Caracteristica>("Caracteristica", ids));
        }

        /// <summary>The article's characteristics with status (Todos: any), each with the value the article gives it.</summary>
        public static Caracteristicas ObtenerCaracteristicasPorArticulo(uint idArticulo, Status status, uint pagina, uint registros)
        {
            return new Caracteristicas(Db.Query<Caracteristica>("SELECT c.Id, c.Nombre, c.Status, x.Valor FROM Caracteristica c JOIN ArticuloCaracteristica x "
                + "ON x.IdCaracteristica = c.Id WHERE x.IdArticulo = @idArticulo AND (@status = 0 OR c.Status = @status) ORDER BY c.Nombre",
                new { idArticulo, status }, pagina, registros));
        }
        #endregion

        #region Articulos
        /// <summary>The article with its characteristics and their values.</summary>
        public static Articulo ObtenerArticulo(uint id)
        {
            var articulo = Db.PorId<Articulo>("Articulo", id);
            if (articulo != null) articulo.Caracteristicas = ObtenerCaracteristicasPorArticulo(id, Status.Todos, 0, 0);
            return articulo;
        }

        /// <summary>
        /// Articles matching the filter's brand, line, extension, supplier and status (0 / Todos: any), whose
        /// description or model contains texto (empty: any), carried by branch idSucursal (0: any).
        /// </summary>
        static Articulos BuscarArticulos(uint idSucursal, Articulo filtro, string texto, uint pagina, uint registros)
        {
            var f = filtro ?? new Articulo();
            texto = texto ?? "";
            return new Articulos(Db.Query<Articulo>("SELECT a.* FROM Articulo a WHERE (@IdMarca = 0 OR a.IdMarca = @IdMarca)"
                + " AND (@IdLinea = 0 OR a.IdLinea = @IdLinea) AND (@IdExtension = 0 OR a.IdExtension = @IdExtension)"
                + " AND (@IdProveedor = 0 OR a.IdProveedor = @IdProveedor) AND (@Status = 0 OR a.Status = @Status)"
                + " AND (@texto = '' OR a.Descripcion LIKE @like OR a.Modelo LIKE @like)"
                + " AND (@idSucursal = 0 OR a.Id IN (SELECT IdArticulo FROM ArticuloSucursal WHERE IdSucursal = @idSucursal))"
                + " ORDER BY a.Descripcion, a.Id",
                new { f.IdMarca, f.IdLinea, f.IdExtension, f.IdProveedor, f.Status, texto, like = "%" + texto + "%", idSucursal }, pagina, registros));
        }

        /// <summary>Articles matching the filter (see BuscarArticulos; filtro.Descripcion is the text).</summary>
        public static Articulos ObtenerArticulos(Articulo filtro, uint pagina, uint registros)
        {
            return BuscarArticulos(0, filtro, filtro?.Descripcion, pagina, registros);
        }

        /// <summary>Articles whose description or model contains descripcion.</summary>
        public static Articulos Buscar(string descripcion, Status status, uint pagina, uint registros)
        {
            return Buscar(0, descripcion, status, pagina, registros);
        }

        /// <summary>Articles of supplier idProveedor (0: any) whose description or model contains descripcion.</summary>
        public static Articulos Buscar(uint idProveedor, string descripcion, Status status, uint pagina, uint registros)
        {
            return BuscarArticulos(0, new Articulo { IdProveedor = idProveedor, Status = status }, descripcion, pagina, registros);
        }

        /// <summary>Articles available in branch idSucursal (those it carries) whose description or model contains descripcion.</summary>
        public static Articulos BuscarDisponibles(uint idSucursal, string descripcion, Status status, uint pagina, uint registros)
        {
            return BuscarArticulos(idSucursal, new Articulo { Status = status }, descripcion, pagina, registros);
        }

        /// <summary>The articles of a discount package.</summary>
        public static Articulos ObtenerArticulosPorPaquete(uint idDescuento)
        {
            return new Articulos(Db.Query<Articulo>("SELECT a.* FROM Articulo a JOIN Clasificacion c ON c.IdArticulo = a.Id WHERE c.IdDescuento = @idDescuento ORDER BY a.Descripcion",
                new { idDescuento }));
        }

        public static bool GuardarArticulo(ref Articulo registro)
        {
            return registro != null && Db.Save(registro, "Articulo");
        }

        public static Articulo CancelarArticulo(uint id)
        {
            Db.Cancel("Articulo", id);
            return ObtenerArticulo(id);
        }

        public static Articulos CancelarArticulos(uint[] ids)
        {
            return new Articulos(Db.Cancel<Articulo>("Articulo", ids));
        }

        /// <summary>Gives the article the value for the characteristic; the characteristic with that value, or null when either is unknown.</summary>
        public static Caracteristica AgregarCaracteristicaPorArticulo(uint idArticulo, uint idCaracteristica, string valor)
        {
            var caracteristica = ObtenerCaracteristica(idCaracteristica);
            if (caracteristica == null || !Db.Existe("Articulo", idArticulo)) return null;
            Db.Execute("INSERT INTO ArticuloCaracteristica (IdArticulo, IdCaracteristica, Valor) VALUES (@idArticulo, @idCaracteristica, @valor) "
                + "ON DUPLICATE KEY UPDATE Valor = @valor", new { idArticulo, idCaracteristica, valor });
            caracteristica.Valor = valor;
            return caracteristica;
        }

        public static bool RemoverCaracteristicaPorArticulo(uint idArticulo, uint idCaracteristica)
        {
            return Db.Desvincular("Articulo", idArticulo, "Caracteristica", idCaracteristica);
        }

        /// <summary>The article's cost; 0 for an unknown article.</summary>
        public static decimal ObtenerCosto(uint idArticulo)
        {
            return Db.First<decimal>("SELECT Costo FROM Articulo WHERE Id = @idArticulo", new { idArticulo });
        }

        /// <summary>
        /// The active article priced for a sale: Precio is its active amount, in the branch's region, of the
        /// price type the policy sells at (0 when it has none). Null for an unknown branch or an article
        /// that is unknown or not active.
        /// </summary>
        public static Articulo ObtenerArticuloConPrecioPolitica(uint idArticulo, uint idSucursal, uint idPolitica)
        {
            var articulo = ObtenerArticulo(idArticulo);
            var sucursal = BMSucursales.ObtenerSucursal(idSucursal);
            if (articulo == null || articulo.Status != Status.Activo || sucursal == null) return null;
            var idPrecio = Db.First<uint>("SELECT IdPrecio FROM PoliticaCredito WHERE Id = @idPolitica", new { idPolitica });
            articulo.Precio = ObtenerPrecio(sucursal.IdRegion, idArticulo, idPrecio);
            return articulo;
        }
        #endregion

        #region Sucursales
        public static Sucursales ObtenerSucursalesPorArticulo(uint idArticulo)
        {
            return new Sucursales(Db.Query<Sucursal>("SELECT s.* FROM Sucursal s JOIN ArticuloSucursal x ON x.IdSucursal = s.Id WHERE x.IdArticulo = @idArticulo ORDER BY s.Nombre",
                new { idArticulo }));
        }

        /// <summary>The branch carries the article from now on; false when either is unknown.</summary>
        public static bool AsociarArticuloConSucursal(uint idArticulo, uint idSucursal)
        {
            return Db.Vincular("Articulo", idArticulo, "Sucursal", idSucursal);
        }

        public static bool BorrarSucursalPorArticulo(uint idArticulo, uint idSucursal)
        {
            return Db.Desvincular("Articulo", idArticulo, "Sucursal", idSucursal);
        }

        /// <summary>No branch carries the article any more.</summary>
        public static bool BorrarSucursalesPorArticulo(uint idArticulo)
        {
            Db.Execute("DELETE FROM ArticuloSucursal WHERE IdArticulo = @idArticulo", new { idArticulo });
            return true;
        }
        #endregion

        #region Precios
        public static Precio ObtenerPrecio(uint id)
        {
            return Db.PorId<Precio>("Precio", id);
        }

        /// <summary>Price types of tipo and status (Todos: any).</summary>
        public static Precios ObtenerPrecios(TipoPrecio tipo, Status status, uint pagina, uint registros)
        {
            return new Precios(Db.Query<Precio>("SELECT * FROM Precio WHERE (@tipo = 0 OR Tipo = @tipo) AND (@status = 0 OR Status = @status) ORDER BY Nombre",
                new { tipo, status }, pagina, registros));
        }

        public static bool GuardarPrecio(Precio registro)
        {
            return registro != null && Db.Save(registro, "Precio");
        }

        public static Precio CancelarPrecio(uint id)
        {
            Db.Cancel("Precio", id);
            return ObtenerPrecio(id);
        }

        public static Precios CancelarPrecios(uint[] ids)
        {
            return new Precios(Db.Cancel<Precio>("Precio", ids));
        }

        /// <summary>The article's active amount of price type idPrecio in the region; 0 when it has none.</summary>
        public static decimal ObtenerPrecio(uint idRegion, uint idArticulo, uint idPrecio)
        {
            return Db.First<decimal>("SELECT Importe FROM ArticuloPrecio WHERE IdRegion = @idRegion AND IdArticulo = @idArticulo AND IdPrecio = @idPrecio "
                + "AND Status = @Activo ORDER BY Id DESC LIMIT 1", new { idRegion, idArticulo, idPrecio, Status.Activo });
        }

        /// <summary>The article's amounts in region idRegion (0: any), of price types of tipo, with status (Todos: any).</summary>
        public static ArticuloPrecios ObtenerPreciosPorArticulo(uint idArticulo, uint idRegion, TipoPrecio tipo, Status status)
        {
            return new ArticuloPrecios(Precios(new[] { idArticulo }, idRegion, tipo, status));
        }

        static List<ArticuloPrecio> Precios(uint[] ids, uint idRegion, TipoPrecio tipo, Status status)
        {
            return Db.Query<ArticuloPrecio>("SELECT ap.* FROM ArticuloPrecio ap JOIN Precio p ON p.Id = ap.IdPrecio WHERE ap.IdArticulo IN @ids "
                + "AND (@idRegion = 0 OR ap.IdRegion = @idRegion) AND (@tipo = 0 OR p.Tipo = @tipo) AND (@status = 0 OR ap.Status = @status) ORDER BY ap.IdRegion, p.Nombre",
                new { ids, idRegion, tipo, status });
        }

        /// <summary>Articles whose description or model contains articulo, each with its amounts in idRegion (0: any); status filters both.</summary>
        public static Articulos ObtenerPrecios(string articulo, uint idRegion, Status status, uint pagina, uint registros)
        {
            var articulos = BuscarArticulos(0, new Articulo { Status = status }, articulo, pagina, registros);
            var importes = Precios(articulos.Select(a => a.Id).ToArray(), idRegion, TipoPrecio.Todos, status).ToLookup(p => p.IdArticulo);
            foreach (var a in articulos) a.Importes = new ArticuloPrecios(importes[a.Id]);
            return articulos;
        }
        #endregion

        #region Cambios de precio
        public static CambioPrecio ObtenerCambioPrecio(uint id)
        {
            return Db.PorId<CambioPrecio>("CambioPrecio", id);
        }

        /// <summary>The article's price changes in region idRegion (0: any) with status (Todos: any), newest first.</summary>
        public static CambiosPrecio ObtenerCambiosPrecioPorArticulo(uint idArticulo, uint idRegion, StatusCambioPrecio status)
        {
            return new CambiosPrecio(Db.Query<CambioPrecio>("SELECT * FROM CambioPrecio WHERE IdArticulo = @idArticulo AND (@idRegion = 0 OR IdRegion = @idRegion) "
                + "AND (@status = 0 OR Status = @status) ORDER BY Fecha DESC, Id DESC", new { idArticulo, idRegion, status }));
        }

        /// <summary>
        /// Stores a pending change, recording the amount now in force, the date and the employee; a change that
        /// is no longer pending can't be saved again.
        /// </summary>
        static bool GuardarCambioPrecio(CambioPrecio registro, IDbConnection cn, IDbTransaction tx)
        {
            if (registro == null || registro.Id != 0 && cn.ExecuteScalar<StatusCambioPrecio?>("SELECT Status FROM CambioPrecio WHERE Id = @Id", registro, tx) != StatusCambioPrecio.Pendiente)
                return false;
            registro.ImporteAnterior = ObtenerPrecio(registro.IdRegion, registro.IdArticulo, registro.IdPrecio);
            registro.Fecha = DateTime.Now;
            registro.IdEmpleado = BMPersonal.ObtenerIdEmpleadoEnSesion();
            registro.Status = StatusCambioPrecio.Pendiente;
            return Db.Save(registro, "CambioPrecio", cn, tx);
        }

        public static bool GuardarCambioPrecio(CambioPrecio registro)
        {
            return Db.InTransaction((cn, tx) => GuardarCambioPrecio(registro, cn, tx));
        }

        /// <summary>Saves every change or, when one can't be saved, none.</summary>
        public static bool GuardarCambiosPrecio(CambiosPrecio registros)
        {
            return registros != null && Db.InTransaction((cn, tx) => registros.All(r => GuardarCambioPrecio(r, cn, tx)));
        }

        /// <summary>A pending change writes its amount to the article's active price (a new one when it has none) and is applied.</summary>
        static void AplicarCambioPrecio(uint id, IDbConnection cn, IDbTransaction tx)
        {
            var cambio = Db.Bloquear<CambioPrecio>(cn, tx, "CambioPrecio", id);
            if (cambio == null || cambio.Status != StatusCambioPrecio.Pendiente) return;
            var args = new { cambio.IdArticulo, cambio.IdRegion, cambio.IdPrecio, cambio.Importe, Status.Activo };
            if (cn.Execute("UPDATE ArticuloPrecio SET Importe = @Importe WHERE IdArticulo = @IdArticulo AND IdRegion = @IdRegion AND IdPrecio = @IdPrecio AND Status = @Activo", args, tx) == 0)
                cn.Execute("INSERT INTO ArticuloPrecio (IdArticulo, IdRegion, IdPrecio, Importe, Status) VALUES (@IdArticulo, @IdRegion, @IdPrecio, @Importe, @Activo)", args, tx);
            cn.Execute("UPDATE CambioPrecio SET Status = @Aplicado WHERE Id = @id", new { id, StatusCambioPrecio.Aplicado }, tx);
        }

        /// <summary>Applies the change when pending; the change as it then stands.</summary>
        public static CambioPrecio AplicarCambioPrecio(uint id)
        {
            Db.InTransaction((cn, tx) => { AplicarCambioPrecio(id, cn, tx); return true; });
            return ObtenerCambioPrecio(id);
        }

        /// <summary>Applies the pending ones among the changes in one transaction; the changes as they then stand.</summary>
        public static CambiosPrecio AplicarCambiosPrecio(uint[] ids)
        {
            if (ids == null || ids.Length == 0) return new CambiosPrecio();
            Db.InTransaction((cn, tx) => { foreach (var id in ids) AplicarCambioPrecio(id, cn, tx); return true; });
            return new CambiosPrecio(Db.Query<CambioPrecio>("SELECT * FROM CambioPrecio WHERE Id IN @ids", new { ids }));
        }

        /// <summary>Cancels the change when pending (an applied one stays applied); the change as it then stands.</summary>
        public static CambioPrecio CancelarCambioPrecio(uint id)
        {
            return CancelarCambiosPrecio(new[] { id }).FirstOrDefault();
        }

        /// <summary>Cancels the pending ones among the changes; the changes as they then stand.</summary>
        public static CambiosPrecio CancelarCambiosPrecio(uint[] ids)
        {
            if (ids == null || ids.Length == 0) return new CambiosPrecio();
            Db.Execute("UPDATE CambioPrecio SET Status = @Cancelado WHERE Id IN @ids AND Status = @Pendiente",
                new { ids, StatusCambioPrecio.Cancelado, StatusCambioPrecio.Pendiente });
            return new CambiosPrecio(Db.Query<CambioPrecio>("SELECT * FROM CambioPrecio WHERE Id IN @ids", new { ids }));
        }
        #endregion

        #region Clasificaciones
        /// <summary>The brand, line and extension combinations of the active articles, with active catalogues.</summary>
        public static TablaClasificaciones ObtenerTablaClasificaciones()
        {
            return new TablaClasificaciones(Db.Query<TablaClasificacion>("SELECT DISTINCT m.Id IdMarca, m.Nombre Marca, l.Id IdLinea, l.Nombre Linea, e.Id IdExtension, "
                + "e.Nombre Extension FROM Articulo a JOIN Marca m ON m.Id = a.IdMarca JOIN Linea l ON l.Id = a.IdLinea JOIN Extension e ON e.Id = a.IdExtension "
                + "WHERE a.Status = @Activo AND m.Status = @Activo AND l.Status = @Activo AND e.Status = @Activo ORDER BY m.Nombre, l.Nombre, e.Nombre", new { Status.Activo }));
        }
        #endregion

        #region Fletes
        public static Flete ObtenerFlete(uint id)
        {
            return Db.PorId<Flete>("Flete", id);
        }

        /// <summary>The active freight rate from branch idOrigen to branch idDestino.</summary>
        public static Flete ObtenerFlete(uint idOrigen, uint idDestino)
        {
            return Db.First<Flete>("SELECT * FROM Flete WHERE IdOrigen = @idOrigen AND IdDestino = @idDestino AND Status = @Activo ORDER BY Id DESC",
                new { idOrigen, idDestino, Status.Activo });
        }

        /// <summary>Freight rates with the filter's origin, destination and status (0 / Todos: any).</summary>
        public static Fletes ObtenerFletes(Flete filtro, uint pagina, uint registros)
        {
            var f = filtro ?? new Flete();
            return new Fletes(Db.Query<Flete>("SELECT * FROM Flete WHERE (@IdOrigen = 0 OR IdOrigen = @IdOrigen) AND (@IdDestino = 0 OR IdDestino = @IdDestino) "
                + "AND (@Status = 0 OR Status = @Status) ORDER BY IdOrigen, IdDestino, Id", new { f.IdOrigen, f.IdDestino, f.Status }, pagina, registros));
        }

        /// <summary>Freight rates between the filter's two branches in either direction (0: any), with its status.</summary>
        public static Fletes BuscarFletes(Flete filtro, uint pagina, uint registros)
        {
            var f = filtro ?? new Flete();
            return new Fletes(Db.Query<Flete>("SELECT * FROM Flete WHERE (((@IdOrigen = 0 OR IdOrigen = @IdOrigen) AND (@IdDestino = 0 OR IdDestino = @IdDestino)) "
                + "OR ((@IdOrigen = 0 OR IdDestino = @IdOrigen) AND (@IdDestino = 0 OR IdOrigen = @IdDestino))) AND (@Status = 0 OR Status = @Status) "
                + "ORDER BY IdOrigen, IdDestino, Id", new { f.IdOrigen, f.IdDestino, f.Status }, pagina, registros));
        }

        public static bool GuardarFlete(Flete registro)
        {
            return registro != null && Db.Save(registro, "Flete");
        }

        public static Flete CancelarFlete(uint id)
        {
            Db.Cancel("Flete", id);
            return ObtenerFlete(id);
        }

        public static Fletes CancelarFletes(uint[] ids)
        {
            return new Fletes(Db.Cancel<Flete>("Flete", ids));
        }
        #endregion

        #region Web
        /// <summary>The article's web-store data; null when none was saved.</summary>
        public static ArticuloWeb ObtenerParaWeb(uint id)
        {
            return Db.PorId<ArticuloWeb>("ArticuloWeb", id);
        }

        public static bool GuardarParaWeb(ArticuloWeb registro)
        {
            if (registro == null || !Db.Existe("Articulo", registro.Id)) return false;
            Db.Execute("INSERT INTO ArticuloWeb (Id, Descripcion, Resumen) VALUES (@Id, @Descripcion, @Resumen) "
                + "ON DUPLICATE KEY UPDATE Descripcion = @Descripcion, Resumen = @Resumen", registro);
            return true;
        }
        #endregion
    }
}
