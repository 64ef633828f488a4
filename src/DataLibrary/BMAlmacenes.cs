using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.Entities;
using Telnotra.Helpers;

namespace Nyx.DataLibrary
{
    /// <summary>
    /// Warehouses: the physical, available and fiscal kardex of the articles (a stock is the sum of the applied
    /// movements: entries less exits), stock searches, special transfer requests and the credit-note requests
    /// that movements split off with a reason need.
    /// </summary>
    public static partial class BMAlmacenes
    {
        const string Fisica = "ExistenciaFisica", Disponible = "ExistenciaDisponible", Fiscal = "ExistenciaFiscal";

        /// <summary>Entries less exits of the applied movements, never below 0.</summary>
        const string Saldo = "GREATEST(COALESCE(SUM(IF(Movimiento = @Entrada, Cantidad, 0)) - SUM(IF(Movimiento = @Salida, Cantidad, 0)), 0), 0)";

        const string PorArticulo = "IdArticulo = @idArticulo AND (@idSucursal = 0 OR IdSucursal = @idSucursal)";

        /// <summary>The args with the values the stock queries name (the three kardex share the Aplicado number).</summary>
        static DynamicParameters Args(object args = null)
        {
            var p = new DynamicParameters(args);
            p.AddDynamicParams(new { TipoMovimiento.Entrada, TipoMovimiento.Salida, StatusMovimientoFisico.Aplicado, Status.Activo, Status.Cancelado });
            return p;
        }

        /// <summary>A derived table of the stock per branch and article of a kardex.</summary>
        static string Saldos(string tabla)
        {
            return "(SELECT IdSucursal, IdArticulo, CAST(" + Saldo + " AS UNSIGNED) AS Cantidad FROM " + tabla
                + " WHERE Status = @Aplicado GROUP BY IdSucursal, IdArticulo)";
        }

        /// <summary>The stock of the movements that meet condicion; inside a transaction they stay locked until it ends.</summary>
        static uint Existencia(IDbConnection cn, IDbTransaction tx, string tabla, string condicion, object args)
        {
            return Convert.ToUInt32(cn.ExecuteScalar<decimal>("SELECT " + Saldo + " FROM " + tabla + " WHERE Status = @Aplicado AND "
                + condicion + (tx == null ? "" : " FOR UPDATE"), Args(args), tx));
        }

        static uint Existencia(string tabla, string condicion, object args)
        {
            using (var cn = Db.Open()) return Existencia(cn, null, tabla, condicion, args);
        }

        static readonly string FiltroFisico = " WHERE " + Db.Iguales("", "Origen", "IdOrigen", "Movimiento", "Motivo", "IdArticulo", "IdSucursal", "IdReferencia", "Status");

        static bool EsMovimiento(TipoMovimiento movimiento)
        {
            return movimiento == TipoMovimiento.Entrada || movimiento == TipoMovimiento.Salida;
        }

        static uint Pagina(int n) { return (uint)Math.Max(0, n); }

        #region Existencias
        public static uint ObtenerExistenciaFisica(uint idSucursal, uint idArticulo)
        {
            return Existencia(Fisica, PorArticulo, new { idSucursal, idArticulo });
        }

        public static uint ObtenerExistenciaDisponible(uint idSucursal, uint idArticulo)
        {
            return Existencia(Disponible, PorArticulo, new { idSucursal, idArticulo });
        }

        public static uint ObtenerExistenciaFiscal(uint idArticulo)
        {
            return Existencia(Fiscal, "IdArticulo = @idArticulo", new { idArticulo });
        }

        /// <summary>The available stock of the article in each active branch that meets condicion.</summary>
        static Existencias PorSucursal(uint idArticulo, bool soloConExistencia, string condicion, object args)
        {
            var p = Args(args);
            p.AddDynamicParams(new { idArticulo, soloConExistencia });
            return new Existencias(Db.Query<Existencia>("SELECT s.Id AS IdSucursal, @idArticulo AS IdArticulo, COALESCE(d.Cantidad, 0) AS Cantidad FROM Sucursal s LEFT JOIN "
                + Saldos(Disponible) + " d ON d.IdSucursal = s.Id AND d.IdArticulo = @idArticulo WHERE s.Status = @Activo AND (NOT @soloConExistencia OR d.Cantidad > 0)"
                + condicion + " ORDER BY s.Id", p));
        }

        /// <summary>The available stock of the article in the branches of idSucursal's group.</summary>
        public static Existencias ObtenerExistenciasDisponiblesPorGrupo(uint idSucursal, uint idArticulo)
        {
            return PorSucursal(idArticulo, false, " AND s.Grupo = (SELECT Grupo FROM Sucursal WHERE Id = @idSucursal)", new { idSucursal });
        }

        public static Existencias ObtenerExistenciasDisponiblesPorArticulo(uint idArticulo, bool soloConExistencia)
        {
            return PorSucursal(idArticulo, soloConExistencia, "", null);
        }

        /// <summary>Active articles that meet condicion, with their available stock in the branch (and a column more).</summary>
        static List<T> Articulos<T>(string columnas, string condicion, object args, int pagina, int registros)
        {
            return Db.Query<T>("SELECT a.Id AS IdArticulo, @idSucursal AS IdSucursal, a.Modelo, a.Descripcion, COALESCE(d.Cantidad, 0) AS Cantidad" + columnas
                + " FROM Articulo a LEFT JOIN " + Saldos(Disponible) + " d ON d.IdArticulo = a.Id AND d.IdSucursal = @idSucursal WHERE a.Status = @Activo"
                + condicion + " ORDER BY a.Descripcion, a.Id", Args(args), Pagina(pagina), Pagina(registros));
        }

        const string PorTexto = " AND (a.Modelo LIKE @like OR a.Descripcion LIKE @like)";

        public static ExistenciaArticulos ObtenerExistenciasDisponiblesPorSucursal(uint idSucursal, bool soloExistencias)
        {
            return new ExistenciaArticulos(Articulos<ExistenciaArticulo>("", soloExistencias ? " AND d.Cantidad > 0" : "", new { idSucursal }, 0, 0));
        }

        public static ExistenciaArticulos BuscarExistenciaArticulos(string criterio, uint idSucursal, int pagina, int registros)
        {
            return new ExistenciaArticulos(Articulos<ExistenciaArticulo>("", PorTexto, new { idSucursal, like = "%" + criterio + "%" }, pagina, registros));
        }

        /// <summary>As BuscarExistenciaArticulos, with the price idPrecio of the branch's region.</summary>
        public static ExistenciaArticulosPrecio BuscarExistenciaArticulosConPrecio(string criterio, uint idSucursal, uint idPrecio, int pagina, int registros)
        {
            return new ExistenciaArticulosPrecio(Articulos<ExistenciaArticuloPrecio>(", COALESCE((SELECT p.Importe FROM ArticuloPrecio p JOIN Sucursal s ON s.IdRegion = p.IdRegion "
                + "WHERE s.Id = @idSucursal AND p.IdArticulo = a.Id AND p.IdPrecio = @idPrecio AND p.Status = @Activo LIMIT 1), 0) AS Precio",
                PorTexto, new { idSucursal, idPrecio, like = "%" + criterio + "%" }, pagina, registros));
        }

        /// <summary>The available stock (above 0) per branch and article that meets condicion, or per article when agrupado.</summary>
        static ExistenciasDescripcion Distribucion(string condicion, bool agrupado, object args, int pagina, int registros)
        {
            var desde = " FROM " + Saldos(Disponible) + " d JOIN Articulo a ON a.Id = d.IdArticulo JOIN Sucursal s ON s.Id = d.IdSucursal WHERE d.Cantidad > 0"
                + " AND (@idSucursal = 0 OR d.IdSucursal = @idSucursal)" + condicion;
            return new ExistenciasDescripcion(Db.Query<ExistenciaDescripcion>(agrupado
                ? "SELECT 0 AS IdSucursal, '' AS Sucursal, a.Id AS IdArticulo, a.Modelo, a.Descripcion, SUM(d.Cantidad) AS Cantidad" + desde
                    + " GROUP BY a.Id, a.Modelo, a.Descripcion ORDER BY a.Descripcion, a.Id"
                : "SELECT d.IdSucursal, s.Nombre AS Sucursal, a.Id AS IdArticulo, a.Modelo, a.Descripcion, d.Cantidad" + desde
                    + " ORDER BY a.Descripcion, a.Id, s.Nombre", Args(args), Pagina(pagina), Pagina(registros)));
        }

        /// <summary>Where the article can be taken from: its available stock in idSucursal (0: in each branch).</summary>
        public static ExistenciasDescripcion ObtenerExistenciasDisponiblesParaDistribucionConDescripcion(uint idSucursal, uint idArticulo)
        {
            return Distribucion(" AND a.Id = @idArticulo", false, new { idSucursal, idArticulo }, 0, 0);
        }

        public static ExistenciasDescripcion BuscarDisponibleArticulosParaDistribucion(string criterio, uint idSucursal, uint idMarca, uint idLinea, uint idExtension,
            bool agrupado, int pagina, int registros)
        {
            return Distribucion(PorTexto + " AND (@idMarca = 0 OR a.IdMarca = @idMarca) AND (@idLinea = 0 OR a.IdLinea = @idLinea) AND (@idExtension = 0 OR a.IdExtension = @idExtension)",
                agrupado, new { idSucursal, idMarca, idLinea, idExtension, like = "%" + criterio + "%" }, pagina, registros);
        }
        #endregion

        #region Kardex fisico
        public static ExistenciaFisica ObtenerExistenciaFisicaPorId(uint id)
        {
            return Db.PorId<ExistenciaFisica>("ExistenciaFisica", id);
        }

        public static SeriesArticulos ObtenerSeriesArticulos(uint idExistenciaFisica)
        {
            return new SeriesArticulos(Db.Query<SerieArticulo>("SELECT * FROM SerieArticulo WHERE IdExistenciaFisica = @idExistenciaFisica ORDER BY Id", new { idExistenciaFisica }));
        }

        /// <summary>Movements that meet the filter (0 values: any) and condicion, created between the dates (MinValue: open).</summary>
        static ExistenciasFisicas Movimientos(ExistenciaFisica filtro, DateTime fechaInicial, DateTime fechaFinal, uint pagina, uint registros, string condicion)
        {
            var p = new DynamicParameters(filtro ?? new ExistenciaFisica());
            p.Add("desde", Db.Dia(fechaInicial));
            p.Add("hasta", Db.Dia(fechaFinal, 1));
            return new ExistenciasFisicas(Db.Query<ExistenciaFisica>("SELECT * FROM ExistenciaFisica" + FiltroFisico
                + " AND (@desde IS NULL OR Creado >= @desde) AND (@hasta IS NULL OR Creado < @hasta)" + condicion + " ORDER BY Id", p, pagina, registros));
        }

        public static ExistenciasFisicas ObtenerExistenciaFisica(ExistenciaFisica filtro, DateTime fechaInicial, DateTime fechaFinal, uint pagina, uint registros)
        {
            return Movimientos(filtro, fechaInicial, fechaFinal, pagina, registros, "");
        }

        static bool Abierto(ExistenciaFisica e)
        {
            return e.Status == StatusMovimientoFisico.Pendiente || e.Status == StatusMovimientoFisico.Autorizado;
        }

        /// <summary>
        /// Records a movement: a new one is pending (it changes no stock until it is applied); one that is already
        /// applied or cancelled can no longer change.
        /// </summary>
        public static bool GuardarExistenciaFisica(ExistenciaFisica registro)
        {
            if (registro == null || !EsMovimiento(registro.Movimiento)) return false;
            if (registro.Id == 0)
            {
                registro.Status = StatusMovimientoFisico.Pendiente;
                registro.Creado = DateTime.Now;
                registro.Anterior = registro.Posterior = registro.AplicadoPor = 0;
                registro.Aplicado = DateTime.MinValue;
            }
            else
            {
                var actual = ObtenerExistenciaFisicaPorId(registro.Id);
                if (actual == null || !Abierto(actual)) return false;
                registro.Status = actual.Status;
                registro.Creado = actual.Creado;
            }
            return Db.Save(registro, Fisica);
        }

        public static bool AutorizarExistenciaFisica(uint id)
        {
            return Db.Execute("UPDATE ExistenciaFisica SET Status = @autorizado WHERE Id = @id AND Status = @pendiente",
                new { id, autorizado = StatusMovimientoFisico.Autorizado, pendiente = StatusMovimientoFisico.Pendiente }) > 0;
        }

        static uint Existencia(IDbConnection cn, IDbTransaction tx, ExistenciaFisica e)
        {
            return Existencia(cn, tx, Fisica, PorArticulo, new { idSucursal = e.IdSucursal, idArticulo = e.IdArticulo });
        }

        /// <summary>
        /// Applies a pending or authorized movement: the branch's stock before and after are kept on it, and the
        /// series given are recorded with it. An exit beyond the stock is not applied.
        /// </summary>
        static bool Aplicar(IDbConnection cn, IDbTransaction tx, uint id, IEnumerable<SerieArticulo> series)
        {
            var e = Db.Bloquear<ExistenciaFisica>(cn, tx, "ExistenciaFisica", id);
            if (e == null || !Abierto(e)) return false;
            long anterior = Existencia(cn, tx, e);
            var posterior = e.Movimiento == TipoMovimiento.Entrada ? anterior + e.Cantidad : anterior - e.Cantidad;
            if (posterior < 0) return false;
            cn.Execute("UPDATE ExistenciaFisica SET Status = @Aplicado, Anterior = @anterior, Posterior = @posterior, Aplicado = NOW(), AplicadoPor = @por WHERE Id = @id",
                Args(new { id, anterior, posterior, por = BMPersonal.ObtenerIdEmpleadoEnSesion() }), tx);
            foreach (var serie in series ?? Enumerable.Empty<SerieArticulo>())
                cn.Execute("INSERT INTO SerieArticulo (IdExistenciaFisica, Serie) VALUES (@id, @Serie)", new { id, serie.Serie }, tx);
            return true;
        }

        public static bool AplicarExistenciaFisica(uint id)
        {
            return Db.InTransaction((cn, tx) => Aplicar(cn, tx, id, null));
        }

        /// <summary>Applies each movement with its series (IdExistenciaFisica); returns them all as they now stand.</summary>
        public static ExistenciasFisicas AplicarExistenciasFisicas(uint[] ids, SeriesArticulos series)
        {
            var resultado = new ExistenciasFisicas();
            foreach (var id in ids ?? new uint[0])
            {
                Db.InTransaction((cn, tx) => Aplicar(cn, tx, id, series?.Where(s => s.IdExistenciaFisica == id)));
                var e = ObtenerExistenciaFisicaPorId(id);
                if (e == null) continue;
                e.Series = ObtenerSeriesArticulos(id);
                resultado.Add(e);
            }
            return resultado;
        }

        /// <summary>Takes an applied movement back to pending, with its series; not when its entry has already left.</summary>
        static bool Deshacer(IDbConnection cn, IDbTransaction tx, ExistenciaFisica e)
        {
            if (e.Movimiento == TipoMovimiento.Entrada && Existencia(cn, tx, e) < e.Cantidad) return false;
            cn.Execute("UPDATE ExistenciaFisica SET Status = @pendiente, Anterior = 0, Posterior = 0, AplicadoPor = 0, Aplicado = NULL WHERE Id = @Id",
                new { e.Id, pendiente = StatusMovimientoFisico.Pendiente }, tx);
            cn.Execute("DELETE FROM SerieArticulo WHERE IdExistenciaFisica = @Id", new { e.Id }, tx);
            return true;
        }

        public static ExistenciaFisica RevertirExistenciaFisica(uint id)
        {
            Db.InTransaction((cn, tx) =>
            {
                var e = Db.Bloquear<ExistenciaFisica>(cn, tx, "ExistenciaFisica", id);
                return e != null && e.Status == StatusMovimientoFisico.Aplicado && Deshacer(cn, tx, e);
            });
            return ObtenerExistenciaFisicaPorId(id);
        }

        /// <summary>
        /// Splits cantidad off a pending or authorized movement into a new movement like it, marked with the reason;
        /// the two add up to the original quantity. Returns the new movement, or null.
        /// </summary>
        public static ExistenciaFisica DividirExistenciaFisica(uint id, uint cantidad, uint idMotivoCambioEntrada)
        {
            ExistenciaFisica parte = null;
            var ok = Db.InTransaction((cn, tx) =>
            {
                parte = Db.Bloquear<ExistenciaFisica>(cn, tx, "ExistenciaFisica", id);
                if (parte == null || !Abierto(parte) || cantidad == 0 || cantidad >= parte.Cantidad) return false;
                cn.Execute("UPDATE ExistenciaFisica SET Cantidad = Cantidad - @cantidad WHERE Id = @id", new { cantidad, id }, tx);
                parte.Id = 0;
                parte.Cantidad = cantidad;
                parte.IdMotivoCambioEntrada = idMotivoCambioEntrada;
                return Db.Save(parte, Fisica, cn, tx);
            });
            return ok ? parte : null;
        }

        /// <summary>Cancels a movement with remarks; an applied one only when revertir is Si, and then its stock is undone.</summary>
        public static bool CancelarExistenciaFisica(uint id, string observaciones, Logical revertir)
        {
            return Db.InTransaction((cn, tx) =>
            {
                var e = Db.Bloquear<ExistenciaFisica>(cn, tx, "ExistenciaFisica", id);
                if (e == null || e.Status == StatusMovimientoFisico.Cancelado) return false;
                if (e.Status == StatusMovimientoFisico.Aplicado && (revertir != Logical.Si || !Deshacer(cn, tx, e))) return false;
                return cn.Execute("UPDATE ExistenciaFisica SET Status = @cancelado, Observaciones = @observaciones WHERE Id = @id",
                    new { id, observaciones, cancelado = StatusMovimientoFisico.Cancelado }, tx) > 0;
            });
        }

        public static MotivosCambioEntrada ObtenerPorTipoStatus(TipoMovimiento movimiento, Status status)
        {
            return new MotivosCambioEntrada(Db.Query<MotivoCambioEntrada>("SELECT * FROM MotivoCambioEntrada WHERE (@movimiento = 0 OR Movimiento = @movimiento) "
                + "AND (@status = 0 OR Status = @status) ORDER BY Nombre", new { movimiento, status }));
        }
        #endregion

        #region Kardex disponible y fiscal
        public static ExistenciaDisponible ObtenerExistenciaDisponiblePorId(uint id)
        {
            return Db.PorId<ExistenciaDisponible>("ExistenciaDisponible", id);
        }

        public static ExistenciasDisponibles ObtenerExistenciaDisponible(ExistenciaDisponible filtro, uint pagina, uint registros)
        {
            return new ExistenciasDisponibles(Db.Query<ExistenciaDisponible>("SELECT * FROM ExistenciaDisponible WHERE "
                + Db.Iguales("", "Origen", "IdOrigen", "Movimiento", "Motivo", "IdArticulo", "IdSucursal", "Status") + " ORDER BY Id",
                filtro ?? new ExistenciaDisponible(), pagina, registros));
        }

        /// <summary>Records an available-stock movement; one sent without a status is applied.</summary>
        public static bool GuardarExistenciaDisponible(ExistenciaDisponible registro)
        {
            if (registro == null || !EsMovimiento(registro.Movimiento)) return false;
            if (registro.Status == StatusMovimientoDisponible.Todos) registro.Status = StatusMovimientoDisponible.Aplicado;
            if (registro.Creado == DateTime.MinValue) registro.Creado = DateTime.Now;
            return Db.Save(registro, Disponible);
        }

        public static ExistenciaFiscal ObtenerExistenciaFiscalPorId(uint id)
        {
            return Db.PorId<ExistenciaFiscal>("ExistenciaFiscal", id);
        }

        public static ExistenciasFiscales ObtenerExistenciaFiscal(ExistenciaFiscal filtro, uint pagina, uint registros)
        {
            return new ExistenciasFiscales(Db.Query<ExistenciaFiscal>("SELECT * FROM ExistenciaFiscal WHERE "
                + Db.Iguales("", "Origen", "IdOrigen", "Movimiento", "Motivo", "IdArticulo", "Status") + " ORDER BY Id",
                filtro ?? new ExistenciaFiscal(), pagina, registros));
        }

        /// <summary>Records a fiscal movement; one sent without a status is applied.</summary>
        public static bool GuardarExistenciaFiscal(ExistenciaFiscal registro)
        {
            if (registro == null || !EsMovimiento(registro.Movimiento)) return false;
            if (registro.Status == StatusMovimiento.Todos) registro.Status = StatusMovimiento.Aplicado;
            if (registro.Creado == DateTime.MinValue) registro.Creado = DateTime.Now;
            return Db.Save(registro, Fiscal);
        }
        #endregion

        #region Peticiones especiales
        /// <summary>The query as table nombre of a DataSet, page pagina of registros rows (every row when either is 0).</summary>
        static DataSet Tabla(string nombre, string sql, object args, int pagina, int registros)
        {
            return Db.Tabla(nombre, sql, Args(args), Pagina(pagina), Pagina(registros));
        }

        /// <summary>Available stock (above 0) of the active articles of a line (0: any) whose model or description has the text.</summary>
        static readonly string Especiales = "SELECT a.Id AS IdArticulo, a.Modelo, a.Descripcion, a.IdLinea, d.IdSucursal, s.Nombre AS Sucursal, d.Cantidad AS Disponible FROM "
            + Saldos(Disponible) + " d JOIN Articulo a ON a.Id = d.IdArticulo JOIN Sucursal s ON s.Id = d.IdSucursal WHERE d.Cantidad > 0 AND a.Status = @Activo "
            + "AND (@linea = 0 OR a.IdLinea = @linea) AND (a.Modelo LIKE @like OR a.Descripcion LIKE @like)";

        public static DataSet buscarDisponibleArticulosEspeciales(uint linea, string general, int pagina, int registros)
        {
            return Tabla("Articulos", Especiales + " ORDER BY a.Descripcion, a.Id, s.Nombre", new { linea, like = "%" + general + "%" }, pagina, registros);
        }

        public static DataSet obtenerArticulosEspecialesPorId(uint linea, string general, uint tenerIdArtEspecial, int pagina, int registros)
        {
            return Tabla("Articulos", Especiales + " AND a.Id = @tenerIdArtEspecial ORDER BY s.Nombre",
                new { linea, like = "%" + general + "%", tenerIdArtEspecial }, pagina, registros);
        }

        const string Peticiones = "SELECT p.Id, p.IdArticulo, a.Modelo, a.Descripcion, p.IdSucursalOrigen, o.Nombre AS Origen, p.IdSucursalDestino, x.Nombre AS Destino, "
            + "p.Cantidad, p.Fecha FROM PeticionEspecial p LEFT JOIN Articulo a ON a.Id = p.IdArticulo LEFT JOIN Sucursal o ON o.Id = p.IdSucursalOrigen "
            + "LEFT JOIN Sucursal x ON x.Id = p.IdSucursalDestino WHERE p.Status = @Activo";

        /// <summary>The active requests of the article.</summary>
        static DataSet PeticionesDe(uint idArticulo, int pagina, int registros)
        {
            return Tabla("Peticiones", Peticiones + " AND p.IdArticulo = @idArticulo ORDER BY p.Id", new { idArticulo }, pagina, registros);
        }

        static void Pedir(IDbConnection cn, IDbTransaction tx, uint idArticulo, uint destino, uint origen, uint cantidad)
        {
            if (cantidad > 0)
                cn.Execute("INSERT INTO PeticionEspecial (IdArticulo, IdSucursalOrigen, IdSucursalDestino, Cantidad, Fecha, Status) VALUES (@idArticulo, @origen, @destino, @cantidad, NOW(), @Activo)",
                    Args(new { idArticulo, origen, destino, cantidad }), tx);
        }

        /// <summary>Requests cantidad of the article from origin to destination; returns the article's requests.</summary>
        public static DataSet GuardarPeticionesEspeciales(uint idarticulo, uint idsucursaldestino, uint idsucursalOrigen, uint cantidad, int pagina, int registros)
        {
            using (var cn = Db.Open()) Pedir(cn, null, idarticulo, idsucursaldestino, idsucursalOrigen, cantidad);
            return PeticionesDe(idarticulo, pagina, registros);
        }

        /// <summary>Changes the request tenemosid (a new one when it is 0); returns the article's requests.</summary>
        public static DataSet GuardarPeticionesEspecialesdos(uint tenemosid, uint idarticulo, uint idsucursaldestino, uint idsucursalOrigen, uint cantidad, int pagina, int registros)
        {
            if (tenemosid == 0) return GuardarPeticionesEspeciales(idarticulo, idsucursaldestino, idsucursalOrigen, cantidad, pagina, registros);
            Db.Execute("UPDATE PeticionEspecial SET IdArticulo = @idarticulo, IdSucursalDestino = @idsucursaldestino, IdSucursalOrigen = @idsucursalOrigen, Cantidad = @cantidad "
                + "WHERE Id = @tenemosid AND Status = @Activo", Args(new { tenemosid, idarticulo, idsucursaldestino, idsucursalOrigen, cantidad }));
            return PeticionesDe(idarticulo, pagina, registros);
        }

        /// <summary>
        /// Requests the article from origin for several destinations at once: sendfinta lists "destination:quantity"
        /// (a destination alone asks for 1), separated by commas. Returns the article's requests.
        /// </summary>
        public static DataSet GuardarPeticionesEspeciales15(uint idarticulo, string sendfinta, uint idsucursalOrigen, int pagina, int registros)
        {
            Db.InTransaction((cn, tx) =>
            {
                foreach (var par in (sendfinta ?? "").Split(new[] { ',', ';', '|' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var v = par.Split(':');
                    Pedir(cn, tx, idarticulo, uint.Parse(v[0]), idsucursalOrigen, v.Length > 1 ? uint.Parse(v[1]) : 1);
                }
                return true;
            });
            return PeticionesDe(idarticulo, pagina, registros);
        }

        /// <summary>Takes cantidad off the request idd of the article, origin and destination (found for removal); at 0 it is cancelled.</summary>
        public static DataSet GuardarPeticionesEspeciales2(uint idd, uint idarticulo, uint idsucursaldestino, uint idsucursalOrigen, uint cantidad, int pagina, int registros)
        {
            Db.Execute("UPDATE PeticionEspecial SET Cantidad = Cantidad - LEAST(Cantidad, @cantidad) WHERE Id = @idd AND IdArticulo = @idarticulo "
                + "AND IdSucursalDestino = @idsucursaldestino AND IdSucursalOrigen = @idsucursalOrigen AND Status = @Activo; "
                + "UPDATE PeticionEspecial SET Status = @Cancelado WHERE Id = @idd AND Cantidad = 0",
                Args(new { idd, idarticulo, idsucursaldestino, idsucursalOrigen, cantidad }));
            return PeticionesDe(idarticulo, pagina, registros);
        }

        /// <summary>The active requests of the article (0: any) to and from the listed branches (comma lists; empty: any).</summary>
        public static DataSet buscarDisponibleArticulosEspecialesBaja(string sendstringarrayIdDestino, string sendstringarrayIdOrigen, uint articulo, int pagina, int registros)
        {
            var destinos = sendstringarrayIdDestino.FromStringToUIntArray() ?? new uint[0];
            var origenes = sendstringarrayIdOrigen.FromStringToUIntArray() ?? new uint[0];
            return Tabla("Peticiones", Peticiones + " AND (@articulo = 0 OR p.IdArticulo = @articulo) AND (@todosDestinos OR p.IdSucursalDestino IN @destinos) "
                + "AND (@todosOrigenes OR p.IdSucursalOrigen IN @origenes) ORDER BY p.Id",
                new { articulo, destinos, origenes, todosDestinos = destinos.Length == 0, todosOrigenes = origenes.Length == 0 }, pagina, registros);
        }

        /// <summary>
        /// Unites the active requests of the same article, origin and destination into one (the first) with their
        /// total quantity; returns every active request.
        /// </summary>
        public static DataSet EjecutarUnionTabla()
        {
            Db.InTransaction((cn, tx) =>
            {
                const string grupos = "(SELECT MIN(Id) AS Id, SUM(Cantidad) AS Total, IdArticulo, IdSucursalOrigen, IdSucursalDestino FROM PeticionEspecial WHERE Status = @Activo "
                    + "GROUP BY IdArticulo, IdSucursalOrigen, IdSucursalDestino HAVING COUNT(*) > 1) g";
                cn.Execute("UPDATE PeticionEspecial p JOIN " + grupos + " ON p.IdArticulo = g.IdArticulo AND p.IdSucursalOrigen = g.IdSucursalOrigen "
                    + "AND p.IdSucursalDestino = g.IdSucursalDestino AND p.Status = @Activo SET p.Cantidad = IF(p.Id = g.Id, g.Total, p.Cantidad), "
                    + "p.Status = IF(p.Id = g.Id, p.Status, @Cancelado)", Args(), tx);
                return true;
            });
            return Tabla("Peticiones", Peticiones + " ORDER BY p.Id", null, 0, 0);
        }
        #endregion

        #region Solicitudes de nota de credito
        const string SinSolicitud = " AND IdMotivoCambioEntrada <> 0 AND IdSolicitudNotaCredito = 0";

        /// <summary>Movements split off with a reason that have no credit-note request yet.</summary>
        public static ExistenciasFisicas ObtenerSolicitudesNotasCredito(ExistenciaFisica filtro, DateTime fechaInicial, DateTime fechaFinal, uint pagina, uint registros)
        {
            return Movimientos(filtro, fechaInicial, fechaFinal, pagina, registros, SinSolicitud);
        }

        /// <summary>
        /// Generates a credit-note request for each origin document and supplier (the article's) of the movements
        /// that need one, and links them to it; returns the movements.
        /// </summary>
        public static ExistenciasFisicas GenerarSolicitudNC(uint[] ids)
        {
            if (ids == null || ids.Length == 0) return new ExistenciasFisicas();
            Db.InTransaction((cn, tx) =>
            {
                var movimientos = cn.Query<ExistenciaFisica>("SELECT * FROM ExistenciaFisica WHERE Id IN @ids" + SinSolicitud + " FOR UPDATE", new { ids }, tx).ToList();
                foreach (var g in movimientos.GroupBy(e => new { e.IdOrigen, IdProveedor = cn.ExecuteScalar<uint>("SELECT IdProveedor FROM Articulo WHERE Id = @IdArticulo", e, tx) }))
                {
                    var solicitud = new SolicitudNotaCredito { IdOrigen = g.Key.IdOrigen, IdProveedor = g.Key.IdProveedor, Fecha = DateTime.Now, Status = StatusSolicitudNC.Pendiente };
                    Db.Save(solicitud, "SolicitudNotaCredito", cn, tx);
                    cn.Execute("UPDATE ExistenciaFisica SET IdSolicitudNotaCredito = @Id WHERE Id IN @ids", new { solicitud.Id, ids = g.Select(e => e.Id).ToArray() }, tx);
                }
                return true;
            });
            return new ExistenciasFisicas(Db.Query<ExistenciaFisica>("SELECT * FROM ExistenciaFisica WHERE Id IN @ids ORDER BY Id", new { ids }));
        }
        #endregion
    }
}
