/*
 * Tests the warehouse API: the physical, available and fiscal stock kardexes, the life of a
 * physical movement (record, authorize, apply, revert, split, cancel), stock queries by branch,
 * group and article, special requests, credit-note requests and the MVC screens. Every test makes
 * new branches through SucursalesControllerTests.NuevaSucursal and new articles through Articulo,
 * so the counts and sums it asserts see only its own rows. The helpers Movimiento, Disponible and
 * Fisica wrap the common calls and assert that each one succeeds. Physical stock changes only when
 * a movement is applied. Available and fiscal entries count as soon as they are saved.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.Mvc;
using Nyx.Controllers.API;
using Nyx.DataLibrary.Common;
using Nyx.Entities;
using Nyx.Models;
using Xunit;
using static Nyx.Entities.TipoMovimiento;
using static Nyx.Entities.StatusMovimientoFisico;
using static Nyx.Tests.Web;

namespace Nyx.Tests
{
    public class AlmacenesControllerTests
    {
        readonly AlmacenesController api = new AlmacenesController();

        /// <summary>
        /// Only the new branch's Id is kept, because every API call below takes branch ids.
        /// </summary>
        static uint Sucursal(uint grupo = 0) { return SucursalesControllerTests.NuevaSucursal(grupo: grupo).Id; }

        /// <summary>
        /// Inserts the article directly with IdLinea 7 and an optional provider, and returns the
        /// new id. The tests search by the description, so they pass a unique one when a search is
        /// involved.
        /// </summary>
        static uint Articulo(string d, uint p = 0) { return Insertar("INSERT INTO Articulo (Descripcion, IdProveedor, IdLinea) VALUES (@d, @p, 7)", new { d, p }); }

        /// <summary>
        /// Saves a physical movement with a purchase origin and IdOrigen 9; when aplicar is set it
        /// applies the movement at once, with no authorize step. The save fills e.Id, which later
        /// calls use. CreditNoteRequests reads the 9 back as the request's IdOrigen.
        /// </summary>
        ExistenciaFisica Movimiento(uint suc, uint art, TipoMovimiento tipo, uint cantidad, bool aplicar = false)
        {
            var e = new ExistenciaFisica { IdSucursal = suc, IdArticulo = art, Movimiento = tipo, Cantidad = cantidad, Origen = TipoOrigenFisico.Compra, IdOrigen = 9 };
            Assert.True(api.GuardarKardexExistenciaFisica(e));
            if (aplicar) Assert.True(api.AplicarKardexExistenciaFisica(e.Id));
            return e;
        }

        void Disponible(uint suc, uint art, uint cantidad)
        {
            // Records an available-stock entry. No apply call follows, yet the available totals
            // include it at once.
            Assert.True(api.GuardarKardexExistenciaDisponible(new ExistenciaDisponible { IdSucursal = suc, IdArticulo = art, Movimiento = Entrada, Cantidad = cantidad }));
        }

        /// <summary>
        /// A branch that never held the article gives 0, not null (see the last line of
        /// Stock_PhysicalAvailableFiscal).
        /// </summary>
        uint Fisica(uint suc, uint art) { return api.ObtenerExistenciaFisica(new ExistenciaModel { IdSucursal = suc, IdArticulo = art }).Cantidad; }

        [Fact]
        public void Stock_PhysicalAvailableFiscal_PerBranch()
        {
            Web.SignIn();
            uint suc = Sucursal(), art = Articulo("a");
            // The three stocks are kept apart: 5 applied physical units, 4 available, and fiscal 3
            // in minus 1 out, which gives 2. Fiscal movements carry no branch, and they count
            // without any apply call.
            Movimiento(suc, art, Entrada, 5, true);
            Disponible(suc, art, 4);
            Assert.True(api.GuardarKardexExistenciaFiscal(new ExistenciaFiscal { IdArticulo = art, Movimiento = Entrada, Cantidad = 3 }));
            Assert.True(api.GuardarKardexExistenciaFiscal(new ExistenciaFiscal { IdArticulo = art, Movimiento = Salida, Cantidad = 1 }));
            var todas = api.ObtenerExistenciasPorArticulo(suc, art);
            Assert.Equal(new uint[] { 5, 4, 2 }, new[] { todas.Fisica, todas.Disponible, todas.Fiscal });
            Assert.Equal(2u, api.ObtenerExistenciaFiscal(art).Cantidad);
            // A second new branch holds none of the article, so physical stock is kept per branch.
            Assert.Equal(0u, Fisica(Sucursal(), art));
        }

        [Fact]
        public void AvailableStock_ByGroupBranchArticle_AndSearchWithPrice()
        {
            // Branches a and b share a random group, and otra is outside it. Only a (2 units) and
            // otra (6 units) get stock.
            var grupo = Aleatorio();
            uint a = Sucursal(grupo), b = Sucursal(grupo), otra = Sucursal();
            var nombre = "x" + Unico();
            var art = Articulo(nombre);
            Disponible(a, art, 2);
            Disponible(otra, art, 6);
            // Asked from b, the group query lists every branch in b's group, b included with 0, as
            // [2, 0]. It leaves out otra's 6.
            Assert.Equal(new uint[] { 2, 0 }, api.ObtenerExistenciasDisponiblesPorGrupo(b, art).Select(e => e.Cantidad));
            // Only a and otra hold the article, so b does not appear.
            Assert.Equal(new[] { a, otra }, api.ObtenerExistenciasDisponiblesPorArticulo(art, true).Select(e => e.IdSucursal));
            Assert.Contains(api.ObtenerExistenciasDisponiblesPorSucursal(a, true), e => e.IdArticulo == art && e.Cantidad == 2);
            Assert.DoesNotContain(api.ObtenerExistenciasDisponiblesPorSucursal(b, true), e => e.IdArticulo == art);
            // The name is unique, so the search in branch a, page 1 of 10, finds exactly this
            // article with a's 2 units.
            Assert.Equal(2u, api.BuscarExistenciaArticulos(nombre, a, 1, 10).Single().Cantidad);
            // Branch a is moved into a new region, and a price of 99.5 is stored for that region
            // under IdPrecio 3. Branch otra stays outside the region.
            var region = Insertar("INSERT INTO Region (Nombre) VALUES ('r')");
            Db.Execute("UPDATE Sucursal SET IdRegion = @region WHERE Id = @a", new { region, a });
            Db.Execute("INSERT INTO ArticuloPrecio (IdArticulo, IdRegion, IdPrecio, Importe) VALUES (@art, @region, 3, 99.5)", new { art, region });
            var conPrecio = api.BuscarExistenciaArticulosConPrecio(nombre, a, 3, 1, 10).Single();
            Assert.Equal(new[] { 2m, 99.5m }, new[] { conPrecio.Cantidad, conPrecio.Precio });
            // otra has no price in IdPrecio 3, but the article is still returned, with Precio 0.
            Assert.Equal(0m, api.BuscarExistenciaArticulosConPrecio(nombre, otra, 3, 1, 10).Single().Precio);
        }

        [Fact]
        public void PhysicalKardex_RecordAuthorizeApply_StockFollows()
        {
            Web.SignIn();
            uint suc = Sucursal(), art = Articulo("k");
            // A new movement is Pendiente and leaves stock at 0 until it is applied.
            var entrada = Movimiento(suc, art, Entrada, 10);
            Assert.Equal(Pendiente, api.ObtenerKardexExistenciaFisicaPorId(entrada.Id).Status);
            Assert.Equal(0u, Fisica(suc, art));
            // Elsewhere Movimiento applies without this call, so authorizing is not a precondition
            // for applying.
            Assert.True(api.AutorizarKardexExistenciaFisica(entrada.Id));
            Assert.True(api.AplicarKardexExistenciaFisica(entrada.Id));
            // A second apply of the same movement returns false and does not add the 10 again.
            Assert.False(api.AplicarKardexExistenciaFisica(entrada.Id));
            Assert.Equal(10u, Fisica(suc, art));
            var s1 = Movimiento(suc, art, Salida, 3);
            var s2 = Movimiento(suc, art, Salida, 4);
            var series = new SeriesArticulos { new SerieArticulo { IdExistenciaFisica = s2.Id, Serie = "SN1" } };
            var aplicadas = api.AplicarKardexExistenciasFisicas(new AplicarExistenciasModel { Ids = new[] { s1.Id, s2.Id }, Series = series });
            Assert.All(aplicadas, e => Assert.Equal(Aplicado, e.Status));
            // The batch applies in the order of Ids, and each exit starts from the stock the
            // previous one left: 10 less 3 gives 7, then 7 less 4 gives 3.
            Assert.Equal(new uint[] { 10, 7, 7, 3 }, new[] { aplicadas[0].Anterior, aplicadas[0].Posterior, aplicadas[1].Anterior, aplicadas[1].Posterior });
            // The serial number is attached only to s2, the movement it names through
            // IdExistenciaFisica.
            Assert.Equal("SN1", aplicadas[1].Series.Single().Serie);
            Assert.Equal(3u, Fisica(suc, art));
            var hoy = new ExistenciaFisicaModel { Existencia = new ExistenciaFisica { IdArticulo = art, Movimiento = Salida }, FechaInicial = DateTime.Today, FechaFinal = DateTime.Today };
            // Filtering by article, exit and today returns s1 and s2 in that order. The entry of
            // 10 is left out because it is not an exit.
            Assert.Equal(new[] { s1.Id, s2.Id }, api.ObtenerKardexExistenciaFisica(hoy).Select(e => e.Id));
            // An exit beyond the stock is not applied, and an applied movement can't be changed.
            Assert.False(api.AplicarKardexExistenciaFisica(Movimiento(suc, art, Salida, 4).Id));
            // s1 is already applied, so saving this change of quantity is refused and the stock
            // stays 3.
            s1.Cantidad = 1;
            Assert.False(api.GuardarKardexExistenciaFisica(s1));
            Assert.Equal(3u, Fisica(suc, art));
        }

        [Fact]
        public void PhysicalKardex_RevertSplitCancel()
        {
            Web.SignIn();
            uint suc = Sucursal(), art = Articulo("r");
            var entrada = Movimiento(suc, art, Entrada, 8, true);
            // Reverting an applied entry returns it to Pendiente and takes its 8 units off the
            // stock.
            Assert.Equal(Pendiente, api.RevertirExistenciaFisica(entrada.Id).Status);
            Assert.Equal(0u, Fisica(suc, art));

            // Splitting 3 off the pending 8 leaves 5 on the original and creates a new movement of
            // 3. The third argument, 0, is the reason id.
            var parte = api.DividirExistenciaFisica(entrada.Id, 3, 0);
            Assert.Equal(new uint[] { 5, 3 }, new[] { api.ObtenerKardexExistenciaFisicaPorId(entrada.Id).Cantidad, parte.Cantidad });
            // Splitting off all 5 remaining units is refused with null.
            Assert.Null(api.DividirExistenciaFisica(entrada.Id, 5, 0));

            Assert.True(api.AplicarKardexExistenciaFisica(entrada.Id));
            var salida = Movimiento(suc, art, Salida, 4, true);
            // Reverting an entry whose stock has left is refused.
            Assert.Equal(Aplicado, api.RevertirExistenciaFisica(entrada.Id).Status);
            // The revert was refused: of the entry's 5 units, 4 left with the exit and only 1
            // remains.
            Assert.Equal(1u, Fisica(suc, art));

            // Cancelling an applied exit stores the given text in Observaciones and puts its 4
            // units back, so stock goes from 1 to 5.
            Assert.True(api.CancelarExistenciaFisica(salida.Id, "dañado"));
            Assert.Equal("dañado", api.ObtenerKardexExistenciaFisicaPorId(salida.Id).Observaciones);
            // A movement that is already cancelled cannot be cancelled again.
            Assert.False(api.CancelarExistenciaFisica(salida.Id, "otra vez"));
            Assert.Equal(5u, Fisica(suc, art));
        }

        [Fact]
        public void Reasons_AndAvailableAndFiscalKardex()
        {
            var nombre = "m" + Unico();
            // Three reasons share one name, and only one of them has the movement and status the
            // query asks for, so exactly one matches.
            Db.Execute("INSERT INTO MotivoCambioEntrada (Nombre, Movimiento, Status) VALUES (@nombre, 1, 1), (@nombre, 2, 1), (@nombre, 1, 2)", new { nombre });
            Assert.Single(api.ObtenerPorTipoStatus(new MotivoCambioEntrada { Movimiento = Entrada, Status = Status.Activo }), m => m.Nombre == nombre);

            uint suc = Sucursal(), art = Articulo("d");
            var p = new ExistenciaDisponible { IdSucursal = suc, IdArticulo = art, Movimiento = Salida, Cantidad = 1, Status = StatusMovimientoDisponible.Pendiente };
            Assert.True(api.GuardarKardexExistenciaDisponible(p));
            Disponible(suc, art, 2);
            // The pending exit of 1 is not taken off: available stock is just the 2 from the
            // entry.
            Assert.Equal(2u, api.ObtenerExistenciaDisponible(new ExistenciaModel { IdSucursal = suc, IdArticulo = art }).Cantidad);
            Assert.Equal(Salida, api.ObtenerKardexExistenciaDisponiblePorId(p.Id).Movimiento);
            // With Id cleared, p works as the query example. Only the pending exit comes back, not
            // the entry of 2 that Disponible added.
            p.Id = 0;
            Assert.Equal(Salida, api.ObtenerKardexExistenciaDisponible(new ExistenciaDisponibleModel { Existencia = p }).Single().Movimiento);

            var fiscal = new ExistenciaFiscal { IdArticulo = art, Movimiento = Entrada, Cantidad = 4, Origen = TipoOrigenFiscal.Venta, IdOrigen = 5 };
            Assert.True(api.GuardarKardexExistenciaFiscal(fiscal));
            // A fiscal movement is Aplicado as soon as it is saved, with no separate apply step.
            Assert.Equal(StatusMovimiento.Aplicado, api.ObtenerKardexExistenciaFiscalPorId(fiscal.Id).Status);
            Assert.Equal(fiscal.Id, api.ObtenerKardexExistenciaFiscal(new ExistenciaFiscalModel { Existencia = new ExistenciaFiscal { IdArticulo = art } }).Single().Id);
        }

        [Fact]
        public void StockToDistribute_ByArticleAndBySearch()
        {
            uint a = Sucursal(), b = Sucursal();
            var nombre = "t" + Unico();
            var art = Articulo(nombre);
            Disponible(a, art, 2);
            Disponible(b, art, 5);
            // Asked for branch b, only b's 5 units are listed.
            Assert.Equal(new uint[] { 5 }, api.ObtenerExistenciasDisponiblesParaDistribucion(b, art).Select(e => e.Cantidad));
            // Branch 0 lists both branches that hold the article.
            Assert.Equal(2, api.ObtenerExistenciasDisponiblesParaDistribucion(0, art).Count);
            // With 7 in this argument the search finds both branches' rows. With 8 it finds none
            // (see the last call).
            Assert.Equal(2, api.BuscarDisponibleArticulosParaDistribucion(nombre, 0, 0, 7, 0, false, 1, 10).Count);
            // With the flag set, the search returns one row whose Cantidad is 7, the sum of 2 and
            // 5 over the two branches.
            Assert.Equal(7u, api.BuscarDisponibleArticulosParaDistribucion(nombre, 0, 0, 0, 0, true, 1, 10).Single().Cantidad);
            Assert.Empty(api.BuscarDisponibleArticulosParaDistribucion(nombre, 0, 0, 8, 0, false, 1, 10));
        }

        /// <summary>
        /// The stored-procedure style calls return DataSets; only the first table is read.
        /// </summary>
        static DataRow[] Filas(DataSet ds) { return ds.Tables[0].Rows.Cast<DataRow>().ToArray(); }

        /// <summary>
        /// Convert.ToUInt32 accepts whatever numeric type the Cantidad column comes back as.
        /// </summary>
        static uint[] Cantidades(DataSet ds) { return Filas(ds).Select(r => Convert.ToUInt32(r["Cantidad"])).ToArray(); }

        [Fact]
        public void SpecialRequests_SearchSaveRemoveUnite()
        {
            uint a = Sucursal(), b = Sucursal(), c = Sucursal();
            var nombre = "e" + Unico();
            var art = Articulo(nombre);
            Disponible(a, art, 3);
            Disponible(b, art, 1);
            // Branches a (3 units) and b (1 unit) hold the article, so two rows are found. The
            // same argument set to 8 finds none.
            Assert.Equal(2, Filas(api.buscarDisponibleArticulosEspeciales(7, nombre, 1, 10)).Length);
            Assert.Equal(2, Filas(api.obtenerArticulosEspecialesPorId(0, null, art, 0, 0)).Length);
            Assert.Empty(Filas(api.buscarDisponibleArticulosEspeciales(8, nombre, 1, 10)));

            // Saving a request from b to a for 2 units returns one row; its Id is reused by the
            // later calls that take primera.
            var primera = Convert.ToUInt32(Filas(api.GuardarPeticionesEspeciales(art, b, a, 2, 0, 0)).Single()["Id"]);
            Assert.Equal(new uint[] { 1 }, Cantidades(api.GuardarPeticionesEspecialesdos(primera, art, b, a, 1, 0, 0)));
            // The second argument is one string that joins b with ":2," and then c. The rows
            // returned carry quantities 1, 2 and 1.
            Assert.Equal(new uint[] { 1, 2, 1 }, Cantidades(api.GuardarPeticionesEspeciales15(art, b + ":2," + c, a, 0, 0)));
            Assert.Equal(new uint[] { 1 }, Cantidades(api.buscarDisponibleArticulosEspecialesBaja(c.ToString(), a.ToString(), art, 0, 0)));
            // The union rows for this article still show the 3 and 1 units recorded for a and b.
            var union = Filas(api.EjecutarUnionTabla()).Where(r => Convert.ToUInt32(r["IdArticulo"]) == art);
            Assert.Equal(new uint[] { 3, 1 }, union.Select(r => Convert.ToUInt32(r["Cantidad"])));
            // The same request with 2 gives rows of 1 and 1. With 5 it gives a single row of 1.
            Assert.Equal(new uint[] { 1, 1 }, Cantidades(api.GuardarPeticionesEspeciales2(primera, art, b, a, 2, 0, 0)));
            Assert.Equal(new uint[] { 1 }, Cantidades(api.GuardarPeticionesEspeciales2(primera, art, b, a, 5, 0, 0)));
        }

        [Fact]
        public void CreditNoteRequests_ListAndGenerate()
        {
            Web.SignIn();
            uint suc = Sucursal(), proveedor = Aleatorio(), art = Articulo("n", proveedor);
            var entrada = Movimiento(suc, art, Entrada, 6);
            var motivo = Insertar("INSERT INTO MotivoCambioEntrada (Nombre, Movimiento) VALUES ('dañado', 1)");
            var parte = api.DividirExistenciaFisica(entrada.Id, 2, motivo);
            var consulta = new ExistenciaFisicaModel { Existencia = new ExistenciaFisica { IdArticulo = art } };
            // Only the part split off with a reason is listed as a credit-note candidate. The
            // pending remainder is not listed.
            Assert.Equal(new[] { parte.Id }, api.ObtenerSolicitudesNotasCredito(consulta).Select(e => e.Id));

            // Only the split part gets a request. The plain entry comes back with
            // IdSolicitudNotaCredito 0.
            var generadas = api.GenerarSolicitudNC(new SolicitarNotaCreditoModel { Ids = new[] { parte.Id, entrada.Id } });
            Assert.Equal(0u, generadas.Single(e => e.Id == entrada.Id).IdSolicitudNotaCredito);
            var solicitud = Db.First<SolicitudNotaCredito>("SELECT * FROM SolicitudNotaCredito WHERE Id = @IdSolicitudNotaCredito", generadas.Single(e => e.Id == parte.Id));
            // The request takes its provider from the article and its IdOrigen (9) from the
            // movement.
            Assert.Equal(new[] { proveedor, 9u }, new[] { solicitud.IdProveedor, solicitud.IdOrigen });
            // Once its request exists, the part is no longer listed as a candidate.
            Assert.Empty(api.ObtenerSolicitudesNotasCredito(consulta));
        }

        [Fact]
        public void Screens_ShowTheSignedInUser()
        {
            var login = Web.NuevoEmpleado();
            Web.SignIn(login);
            var c = new Nyx.Controllers.AlmacenesController();
            // Every screen is a ViewResult whose model is the signed-in user's profile, so SignIn
            // must come before the controller is used.
            foreach (var result in new[] { c.Entradas(), c.Salidas(), c.PeticionesEspeciales(), c.Ajustes(), c.Seguimiento(), c.Peticiones(), c.AdminPeticiones() })
                Assert.Equal(login, Assert.IsType<UserProfile>(((ViewResult)result).Model).NickName);
            var entradas = (ViewResult)c.Entradas();
            // Entradas renders the shared "Movimientos" view and picks the movement type through
            // ViewBag.Tipo; Salidas sets Salida there.
            Assert.Equal("Movimientos", entradas.ViewName);
            Assert.Equal(Entrada, (TipoMovimiento)entradas.ViewBag.Tipo);
            Assert.Equal(Salida, (TipoMovimiento)((ViewResult)c.Salidas()).ViewBag.Tipo);
        }
    }
}
