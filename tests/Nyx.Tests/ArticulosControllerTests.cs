/*
 * Tests the articles API: the catalogues of brands, lines, extensions and characteristics;
 * articles and the branches that carry them; price types and their amounts per region; price
 * changes and their life cycle; freight between branches; web data; search paging; and what
 * cancelling an article removes. Names carry Unico(), and each branch sits in a region of its own,
 * so lookups by name or region find only what the test made. A price is an ArticuloPrecio row
 * keyed by article, region and price type. The price in a branch is read through the branch's
 * region. Cancel-many actions take their ids from the query string through ConIds.
 */
using System;
using System.Linq;
using Nyx.Controllers.API;
using Nyx.DataLibrary.Common;
using Nyx.Entities;
using Nyx.Models;
using Xunit;
using static Nyx.Tests.Web;

namespace Nyx.Tests
{
    public class ArticulosControllerTests
    {
        readonly ArticulosController api = new ArticulosController();

        /// <summary>A new branch in a new region.</summary>
        static Sucursal NuevaSucursal() { return SucursalesControllerTests.NuevaSucursal(idRegion: Insertar("INSERT INTO Region (Nombre) VALUES ('r')")); }

        /// <summary>
        /// A cost of 100 is what ObtenerCosto and ObtenerInfoCambioPrecios are expected to return
        /// later.
        /// </summary>
        Articulo NuevoArticulo(string descripcion, uint idProveedor = 0)
        {
            return api.GuardarArticulo(new Articulo { Descripcion = descripcion, Modelo = "M-" + Unico(), IdProveedor = idProveedor, Costo = 100 });
        }

        /// <summary>Cancels several through the first query-string value, as the screens call it.</summary>
        static T ConIds<T>(Func<uint[], T> cancelar, params uint[] ids)
        {
            // The ids become a comma-separated query value on a fresh request, and the action is
            // passed null; for ids 4 and 9 the URL ends in ?ids=4,9. The action must therefore
            // read its ids from the request.
            Web.Request("http://localhost/?ids=" + string.Join(",", ids));
            return cancelar(null);
        }

        [Fact]
        public void Marcas_SaveLookUpListCancel()
        {
            var a = api.GuardarMarca(new Marca { Nombre = "A" + Unico() });
            var b = api.GuardarMarca(new Marca { Nombre = "B" + Unico() });
            Assert.Equal(Status.Activo, api.ObtenerMarca(a.Id).Status);
            Assert.Contains(api.ObtenerMarcas(new GenericModel { Status = Status.Activo }), m => m.Id == b.Id);
            // Cancelling a single brand returns it with its new status.
            Assert.Equal(Status.Cancelado, api.CancelarMarca(a.Id).Status);
            // a is already cancelled, and cancelling it again with b is not refused: both come
            // back Cancelado.
            Assert.All(ConIds(api.CancelarMarcas, a.Id, b.Id), m => Assert.Equal(Status.Cancelado, m.Status));
            Assert.DoesNotContain(api.ObtenerMarcas(new GenericModel { Status = Status.Activo }), m => m.Id == b.Id);
        }

        [Fact]
        public void Lineas_SaveWithCharacteristicsAndCancel()
        {
            var nombre = "L" + Unico();
            var linea = api.GuardarLinea(new Linea { Nombre = nombre });
            var color = api.GuardarCaracteristica(new Caracteristica { Nombre = "Color" });
            var opciones = new LineaCaracteristicaModel { IdLinea = linea.Id, IdCaracteristica = color.Id };
            // The characteristic linked here then shows up in the line's Caracteristicas.
            Assert.True(api.AgregarCaracteristicaLinea(opciones));
            Assert.Equal(color.Id, api.ObtenerLinea(linea.Id).Caracteristicas.Single().Id);
            Assert.True(api.EliminarCaracteristicaLinea(opciones));
            Assert.Empty(api.ObtenerLinea(linea.Id).Caracteristicas);
            // Characteristic id 0 is refused with false and nothing is linked.
            Assert.False(api.AgregarCaracteristicaLinea(new LineaCaracteristicaModel { IdLinea = linea.Id, IdCaracteristica = 0 }));
            Assert.Equal(linea.Id, api.ObtenerLineas(new LineaCaracteristicaModel { Linea = new Linea { Nombre = nombre } }).Single().Id);
            Assert.Equal(Status.Cancelado, api.CancelarLinea(linea.Id).Status);
            // The line is already cancelled; the cancel-many call still returns it Cancelado.
            Assert.Equal(Status.Cancelado, ConIds(api.CancelarLineas, linea.Id).Single().Status);
            // Filtering by Activo leaves the cancelled line out even though its name matches.
            Assert.Empty(api.ObtenerLineas(new LineaCaracteristicaModel { Linea = new Linea { Nombre = nombre, Status = Status.Activo } }));
        }

        [Fact]
        public void Extensiones_SaveWithCharacteristicsAndCancel()
        {
            var nombre = "E" + Unico();
            var extension = api.GuardarExtension(new Extension { Nombre = nombre });
            var peso = api.GuardarCaracteristica(new Caracteristica { Nombre = "Peso" });
            var opciones = new ExtensionCaracteristicaModel { IdExtension = extension.Id, IdCaracteristica = peso.Id };
            Assert.True(api.AgregarCaracteristicaExtension(opciones));
            Assert.Equal(peso.Id, api.ObtenerExtension(extension.Id).Caracteristicas.Single().Id);
            // Extensions unlink with Remover..., where lines use Eliminar...; the effect is the
            // same, an empty Caracteristicas.
            Assert.True(api.RemoverCaracteristicaExtension(opciones));
            Assert.Empty(api.ObtenerExtension(extension.Id).Caracteristicas);
            Assert.Equal(extension.Id, api.ObtenerExtensiones(new ExtensionCaracteristicaModel { Extension = new Extension { Nombre = nombre } }).Single().Id);
            Assert.Equal(Status.Cancelado, api.CancelarExtension(extension.Id).Status);
            Assert.Equal(Status.Cancelado, ConIds(api.CancelarExtensiones, extension.Id).Single().Status);
        }

        [Fact]
        public void Caracteristicas_SaveSearchCancel()
        {
            var nombre = "C" + Unico();
            var c = api.GuardarCaracteristica(new Caracteristica { Nombre = nombre });
            Assert.Equal(nombre, api.ObtenerCaracteristica(c.Id).Nombre);
            Assert.Contains(api.ObtenerCaracteristicas(new GenericModel { Status = Status.Activo }), x => x.Id == c.Id);
            // Dropping the first three characters still finds exactly this characteristic, so the
            // search matches text contained in the name.
            Assert.Equal(c.Id, api.BuscarCaracteristicas(new GenericModel { Nombre = nombre.Substring(3) }).Single().Id);
            Assert.Equal(Status.Cancelado, api.CancelarCaracteristica(c.Id).Status);
            Assert.Equal(Status.Cancelado, ConIds(api.CancelarCaracteristicas, c.Id).Single().Status);
            // The cancelled characteristic is left out once the search also asks for Activo.
            Assert.Empty(api.BuscarCaracteristicas(new GenericModel { Nombre = nombre, Status = Status.Activo }));
        }

        [Fact]
        public void Articulos_LookUpAndSearch()
        {
            var texto = Unico();
            var idProveedor = Aleatorio();
            var a = NuevoArticulo("Sala " + texto, idProveedor);
            var b = NuevoArticulo("Comedor " + texto);
            var sucursal = NuevaSucursal();
            api.AsociarArticuloConSucursal(b.Id, sucursal.Id);
            var idDescuento = Aleatorio();
            // Links a random discount id to a, which ObtenerArticulosPorPaquete reads below.
            Db.Execute("INSERT INTO Clasificacion (IdDescuento, IdArticulo) VALUES (@idDescuento, @Id)", new { idDescuento, a.Id });

            Assert.Equal(a.Modelo, api.ObtenerArticulo(a.Id).Modelo);
            // Only a carries the random provider id.
            Assert.Equal(a.Id, api.ObtenerArticulos(new ArticuloCaracteristicaModel { Articulo = new Articulo { IdProveedor = idProveedor } }).Single().Id);
            // The text is in both descriptions, so both articles are found.
            Assert.Equal(2, api.BuscarArticulos(new ArticuloCaracteristicaModel { Articulo = new Articulo { Descripcion = texto } }).Count);
            Assert.Equal(a.Id, api.BuscarProveedor(new ArticuloCaracteristicaModel { IdProveedor = idProveedor, Articulo = new Articulo() }).Single().Id);
            // Only b was associated with the branch, so it is the one available there.
            Assert.Equal(b.Id, api.BuscarDisponibles(new ArticuloCaracteristicaModel { IdSucursal = sucursal.Id, Articulo = new Articulo { Descripcion = texto } }).Single().Id);
            Assert.Equal(a.Id, api.ObtenerArticulosPorPaquete(idDescuento).Single().Id);
        }

        [Fact]
        public void Articulo_SaveCharacteristicValueCancel()
        {
            var a = NuevoArticulo("Mesa " + Unico());
            a.Costo = 250;
            // Saving an existing article returns the same instance it was given.
            Assert.Same(a, api.GuardarArticulo(a));
            var color = api.GuardarCaracteristica(new Caracteristica { Nombre = "Color" });
            Assert.Equal("Rojo", api.AgregarCaracteristicaArticulo(new ArticuloCaracteristicaModel { IdArticulo = a.Id, IdCaracteristica = color.Id, Valor = "Rojo" }).Valor);
            // A second value for the same characteristic replaces the first and adds no row, so
            // one "Azul" remains.
            api.AgregarCaracteristicaArticulo(new ArticuloCaracteristicaModel { IdArticulo = a.Id, IdCaracteristica = color.Id, Valor = "Azul" });
            var leido = api.ObtenerArticulo(a.Id);
            Assert.Equal(250m, leido.Costo);
            Assert.Equal("Azul", leido.Caracteristicas.Single().Valor);
            // Article id 0 gives null.
            Assert.Null(api.AgregarCaracteristicaArticulo(new ArticuloCaracteristicaModel { IdArticulo = 0, IdCaracteristica = color.Id }));
            Assert.True(api.EliminarCaracteristicaArticulo(a.Id, color.Id));
            Assert.Empty(api.ObtenerArticulo(a.Id).Caracteristicas);
            Assert.Equal(Status.Cancelado, api.CancelarArticulo(a.Id).Status);
            Assert.Equal(Status.Cancelado, ConIds(api.CancelarArticulos, a.Id).Single().Status);
        }

        [Fact]
        public void Articulo_BranchesThatCarryIt()
        {
            var a = NuevoArticulo("Silla " + Unico());
            var s1 = NuevaSucursal();
            var s2 = NuevaSucursal();
            // Associating returns the branch.
            Assert.Equal(s1.Id, api.AsociarArticuloConSucursal(a.Id, s1.Id).Id);
            api.AsociarArticuloConSucursal(a.Id, s2.Id);
            // Branch 0 gives null, so the list below holds only s1 and s2.
            Assert.Null(api.AsociarArticuloConSucursal(a.Id, 0));
            Assert.Equal(2, api.ObtenerSucursalesPorArticulo(a.Id).Count);
            // Removing one branch leaves the other. BorrarSucursalesPorArticulo then removes them
            // all.
            Assert.True(api.BorrarSucursalPorArticulo(a.Id, s1.Id));
            Assert.Equal(s2.Id, api.ObtenerSucursalesPorArticulo(a.Id).Single().Id);
            Assert.True(api.BorrarSucursalesPorArticulo(a.Id));
            Assert.Empty(api.ObtenerSucursalesPorArticulo(a.Id));
        }

        /// <summary>An active price type with the article priced in the branch's region.</summary>
        Precio Precio(Articulo a, Sucursal s, decimal importe, TipoPrecio tipo = TipoPrecio.Venta)
        {
            // Each call creates a new price type. Calling it twice for one article gives two
            // types, not two regions of one type.
            var precio = api.GuardarPrecio(new Precio { Nombre = "P" + Unico(), Tipo = tipo });
            // The amount row goes straight into the table for the branch's region.
            Db.Execute("INSERT INTO ArticuloPrecio (IdArticulo, IdRegion, IdPrecio, Importe, Status) VALUES (@IdArticulo, @IdRegion, @IdPrecio, @importe, 1)",
                new { IdArticulo = a.Id, s.IdRegion, IdPrecio = precio.Id, importe });
            return precio;
        }

        [Fact]
        public void InfoArticulos_PricedForBranchAndPolicy()
        {
            var a = NuevoArticulo("Cama " + Unico());
            var b = NuevoArticulo("Buró " + Unico());
            var s = NuevaSucursal();
            var precio = Precio(a, s, 9000);
            // b gets 1200 under the same price type in the same region. This row is inserted
            // without the Status column.
            Db.Execute("INSERT INTO ArticuloPrecio (IdArticulo, IdRegion, IdPrecio, Importe) VALUES (@Id, @IdRegion, @IdPrecio, 1200)", new { b.Id, s.IdRegion, IdPrecio = precio.Id });
            // The credit policy names the price type, which is how ObtenerInfoArticulo picks which
            // amount to read.
            var idPolitica = Insertar("INSERT INTO PoliticaCredito (Nombre, IdPrecio) VALUES ('p', @Id)", new { precio.Id });

            // The price comes from the policy's price type in the branch's region: 9000.
            Assert.Equal(9000m, api.ObtenerInfoArticulo(a.Id, s.Id, idPolitica).Precio);
            // Id 0 is dropped from the result, not returned as an empty entry, so two prices come
            // back in request order.
            var varios = api.ObtenerInfoArticulos(new InfoArticulosModel { IdArticulos = new[] { a.Id, 0u, b.Id }, IdSucursal = s.Id, IdPolitica = idPolitica });
            Assert.Equal(new[] { 9000m, 1200m }, varios.Select(x => x.Precio));
            // Branch 0 gives null.
            Assert.Null(api.ObtenerInfoArticulo(a.Id, 0, idPolitica));
        }

        [Fact]
        public void Precios_TypesSaveListCancel()
        {
            var venta = api.GuardarPrecio(new Precio { Nombre = "V" + Unico(), Tipo = TipoPrecio.Venta });
            var compra = api.GuardarPrecio(new Precio { Nombre = "C" + Unico(), Tipo = TipoPrecio.Compra });
            Assert.Equal(TipoPrecio.Compra, api.ObtenerPrecio(compra.Id).Tipo);
            // Asking for Venta and Activo lists the sale type and not the purchase type.
            var ventas = api.ObtenerPrecios(new ArticuloPrecioModel { Tipo = TipoPrecio.Venta, Status = Status.Activo });
            Assert.Contains(ventas, p => p.Id == venta.Id);
            Assert.DoesNotContain(ventas, p => p.Id == compra.Id);
            Assert.Equal(Status.Cancelado, api.CancelarPrecio(venta.Id).Status);
            // venta is already cancelled; both still come back Cancelado.
            Assert.Equal(2, ConIds(api.CancelarPrecios, venta.Id, compra.Id).Count(p => p.Status == Status.Cancelado));
        }

        [Fact]
        public void PreciosDeArticulo_ByTypeRegionStatus_AndCost()
        {
            var texto = Unico();
            var a = NuevoArticulo("Estufa " + texto);
            var s = NuevaSucursal();
            var otra = NuevaSucursal();
            var venta = Precio(a, s, 3000);
            // This creates a second sale type, priced 3100 only in otra's region.
            Precio(a, otra, 3100);
            var compra = Precio(a, s, 2000, TipoPrecio.Compra);

            // The article's amount for the sale type in s's region: 3000.
            Assert.Equal(3000m, api.ObtenerPrecioPorTipo(s.IdRegion, a.Id, venta.Id));
            // Price type 0 has no amount, and the result is 0 rather than null.
            Assert.Equal(0m, api.ObtenerPrecioPorTipo(s.IdRegion, a.Id, 0));
            // Region 0 covers all regions: there are two sale amounts, 3000 in s's region and 3100
            // in otra's.
            Assert.Equal(2, api.ObtenerPreciosPorArticulo(a.Id, 0, TipoPrecio.Venta, Status.Activo).Count);
            Assert.Equal(compra.Id, api.ObtenerPreciosPorArticulo(a.Id, s.IdRegion, TipoPrecio.Compra, Status.Todos).Single().IdPrecio);
            // In s's region the article has two amounts, the 3000 sale and the 2000 purchase,
            // grouped under one search result.
            Assert.Equal(2, api.BuscarPrecios(new ArticuloPrecioModel { Articulo = texto, IdRegion = s.IdRegion }).Single().Importes.Count);
            // The 100 set by NuevoArticulo.
            Assert.Equal(100m, api.ObtenerCosto(a.Id));
        }

        [Fact]
        public void CambiosPrecio_PrepareSaveApplyListByArticle()
        {
            Web.SignIn();
            var a = NuevoArticulo("Lavadora " + Unico());
            var s = NuevaSucursal();
            var precio = Precio(a, s, 5000);
            // The change screen's data holds the cost, the regions, the price types and the
            // current amounts. Only the 5000 exists so far.
            var info = api.ObtenerInfoCambioPrecios(a.Id);
            Assert.Equal(100m, info.Costo);
            Assert.Contains(info.Regiones, r => r.Id == s.IdRegion);
            Assert.Contains(info.Precios, p => p.Id == precio.Id);
            Assert.Equal(5000m, info.Importes.Single().Importe);

            // Saving records the current 5000 as ImporteAnterior.
            var uno = api.GuardarCambioPrecio(new CambioPrecio { IdArticulo = a.Id, IdRegion = s.IdRegion, IdPrecio = precio.Id, Importe = 5500 });
            Assert.Equal(5000m, uno.ImporteAnterior);
            // The employee is taken from the signed-in user, which is why the test starts with
            // Web.SignIn.
            Assert.NotEqual(0u, uno.IdEmpleado);
            // Applying a change writes its amount into the article's price for that region and
            // type.
            Assert.Equal(StatusCambioPrecio.Aplicado, api.AplicarCambioPrecio(uno.Id).Status);
            Assert.Equal(5500m, api.ObtenerPrecioPorTipo(s.IdRegion, a.Id, precio.Id));

            var otra = NuevaSucursal();
            // otra's region has no amount for this type yet; applying the change creates one of
            // 6000.
            var varios = api.GuardarCambiosPrecio(new CambiosPrecio { new CambioPrecio { IdArticulo = a.Id, IdRegion = s.IdRegion, IdPrecio = precio.Id, Importe = 5800 },
                new CambioPrecio { IdArticulo = a.Id, IdRegion = otra.IdRegion, IdPrecio = precio.Id, Importe = 6000 } });
            Assert.All(api.AplicarCambiosPrecio(varios.Select(c => c.Id).ToArray()), c => Assert.Equal(StatusCambioPrecio.Aplicado, c.Status));
            Assert.Equal(5800m, api.ObtenerPrecioPorTipo(s.IdRegion, a.Id, precio.Id));
            Assert.Equal(6000m, api.ObtenerPrecioPorTipo(otra.IdRegion, a.Id, precio.Id));
            // Applying changes updated the existing row in s's region rather than adding rows, so
            // there is still one.
            Assert.Single(api.ObtenerPreciosPorArticulo(a.Id, s.IdRegion, TipoPrecio.Todos, Status.Todos));
            // Three changes were applied across all regions: 5500, 5800 and 6000.
            Assert.Equal(3, api.ObtenerCambioPrecio(a.Id, 0, StatusCambioPrecio.Aplicado).Count);
            // In s's region the later 5800 comes before the earlier 5500.
            Assert.Equal(5800m, api.ObtenerCambioPrecio(a.Id, s.IdRegion, StatusCambioPrecio.Todos).First().Importe);
        }

        [Fact]
        public void CambiosPrecio_CancelledNeverApply_AppliedNeverCancelOrChange()
        {
            var a = NuevoArticulo("Horno " + Unico());
            var s = NuevaSucursal();
            var precio = Precio(a, s, 800);
            Func<decimal, CambioPrecio> nuevo = importe => api.GuardarCambioPrecio(new CambioPrecio { IdArticulo = a.Id, IdRegion = s.IdRegion, IdPrecio = precio.Id, Importe = importe });
            var cancelado = nuevo(900);
            var otro = nuevo(950);
            Assert.Equal(StatusCambioPrecio.Cancelado, api.CancelarCambioPrecio(cancelado.Id).Status);
            Assert.Equal(StatusCambioPrecio.Cancelado, ConIds(api.CancelarCambiosPrecio, otro.Id).Single().Status);
            // Applying a cancelled change leaves it Cancelado, and the price stays at 800.
            Assert.Equal(StatusCambioPrecio.Cancelado, api.AplicarCambioPrecio(cancelado.Id).Status);
            Assert.Equal(800m, api.ObtenerPrecioPorTipo(s.IdRegion, a.Id, precio.Id));

            var aplicado = nuevo(1000);
            api.AplicarCambioPrecio(aplicado.Id);
            // Cancelling an applied change leaves it Aplicado, and the price stays at 1000.
            Assert.Equal(StatusCambioPrecio.Aplicado, api.CancelarCambioPrecio(aplicado.Id).Status);
            Assert.Equal(1000m, api.ObtenerPrecioPorTipo(s.IdRegion, a.Id, precio.Id));
            aplicado.Importe = 1;
            // An applied change cannot be edited; saving it gives null.
            Assert.Null(api.GuardarCambioPrecio(aplicado));
            // A batch with a change that can't be saved stores none of it.
            var pendiente = new CambioPrecio { IdArticulo = a.Id, IdRegion = s.IdRegion, IdPrecio = precio.Id, Importe = 2 };
            Assert.Null(api.GuardarCambiosPrecio(new CambiosPrecio { pendiente, aplicado }));
            // Nothing is pending: 900 and 950 were cancelled, 1000 was applied, and the batch's
            // change of 2 was not stored.
            Assert.Empty(api.ObtenerCambioPrecio(a.Id, 0, StatusCambioPrecio.Pendiente));
        }

        [Fact]
        public void TablaClasificaciones_ListsActiveCombinations()
        {
            var marca = api.GuardarMarca(new Marca { Nombre = "M" + Unico() });
            var linea = api.GuardarLinea(new Linea { Nombre = "L" + Unico() });
            var extension = api.GuardarExtension(new Extension { Nombre = "E" + Unico() });
            var a = api.GuardarArticulo(new Articulo { Descripcion = "x", IdMarca = marca.Id, IdLinea = linea.Id, IdExtension = extension.Id });
            // The table lists the article's brand, line and extension combination, with the line
            // given by name.
            Assert.Contains(api.ObtenerTablaClasificaciones(), t => t.IdMarca == marca.Id && t.Linea == linea.Nombre && t.IdExtension == extension.Id);
            api.CancelarLinea(linea.Id);
            // Once the line is cancelled, the combination drops out of the table.
            Assert.DoesNotContain(api.ObtenerTablaClasificaciones(), t => t.IdMarca == marca.Id);
        }

        [Fact]
        public void Fletes_SaveLookUpSearchCancel()
        {
            var origen = NuevaSucursal();
            var destino = NuevaSucursal();
            var ida = api.GuardarFlete(new Flete { IdOrigen = origen.Id, IdDestino = destino.Id, Importe = 350 });
            var vuelta = api.GuardarFlete(new Flete { IdOrigen = destino.Id, IdDestino = origen.Id, Importe = 300 });
            Assert.Equal(350m, api.ObtenerFlete(ida.Id).Importe);
            // The lookup depends on direction: destination then origin finds the return trip.
            Assert.Equal(vuelta.Id, api.ObtenerFletePorOrigenDestino(destino.Id, origen.Id).Id);
            var filtro = new ArticuloFleteModel { Flete = new Flete { IdOrigen = origen.Id, IdDestino = destino.Id } };
            // The filter matches only the freight in the given direction.
            Assert.Equal(ida.Id, api.ObtenerFletes(filtro).Single().Id);
            // The search returns both directions.
            Assert.Equal(2, api.BuscarFletes(filtro).Count);
            Assert.Equal(Status.Cancelado, api.CancelarFlete(ida.Id).Status);
            // A cancelled freight is no longer found by origin and destination.
            Assert.Null(api.ObtenerFletePorOrigenDestino(origen.Id, destino.Id));
            Assert.Equal(2, ConIds(api.CancelarFletes, ida.Id, vuelta.Id).Count(f => f.Status == Status.Cancelado));
        }

        [Fact]
        public void ArticuloWeb_ReadAndSave()
        {
            var a = NuevoArticulo("Tele " + Unico());
            // An article has no web data until it is saved.
            Assert.Null(api.ObtenerArticuloWeb(a.Id));
            api.GuardarArticuloWeb(new ArticuloWeb { Id = a.Id, Descripcion = "Televisor", Resumen = "Pantalla" });
            // A second save overwrites the first and does not add a record.
            api.GuardarArticuloWeb(new ArticuloWeb { Id = a.Id, Descripcion = "Televisor 50", Resumen = "Pantalla plana" });
            var web = api.ObtenerArticuloWeb(a.Id);
            Assert.Equal("Televisor 50", web.Descripcion);
            Assert.Equal("Pantalla plana", web.Resumen);
            // Id 0 gives null.
            Assert.Null(api.GuardarArticuloWeb(new ArticuloWeb { Id = 0 }));
        }

        [Fact]
        public void Search_FiltersByStatusAndPages()
        {
            var texto = Unico();
            // Three articles, "0 …", "1 …" and "2 …", all contain the same unique text.
            var articulos = Enumerable.Range(0, 3).Select(i => NuevoArticulo(i + " " + texto)).ToList();
            api.CancelarArticulo(articulos[1].Id);
            Func<Status, uint, uint, Articulos> buscar = (status, pagina, registros) =>
                api.BuscarArticulos(new ArticuloCaracteristicaModel { Articulo = new Articulo { Descripcion = texto, Status = status }, Pagina = pagina, Registros = registros });
            // Page 0 with 0 records means no paging: all three come back.
            Assert.Equal(3, buscar(Status.Todos, 0, 0).Count);
            // Activo leaves out the middle article, which was cancelled above.
            Assert.Equal(new[] { articulos[0].Id, articulos[2].Id }, buscar(Status.Activo, 0, 0).Select(a => a.Id));
            Assert.Equal(articulos[1].Id, buscar(Status.Cancelado, 0, 0).Single().Id);
            // Pages count from 1: page 2 with 1 record per page is the second article.
            Assert.Equal(articulos[1].Id, buscar(Status.Todos, 2, 1).Single().Id);
            // Page 2 with 2 records per page holds records 3 and 4, and only the third exists.
            Assert.Single(buscar(Status.Todos, 2, 2));
        }

        [Fact]
        public void CancelledArticle_LeavesActiveListsAndCantBeSold()
        {
            var texto = Unico();
            var a = NuevoArticulo("Sofá " + texto);
            var s = NuevaSucursal();
            api.AsociarArticuloConSucursal(a.Id, s.Id);
            Precio(a, s, 10);
            // The article was in the branch and had a price there before the cancel; the checks
            // below show that cancelling removes it from each of these.
            api.CancelarArticulo(a.Id);
            var activos = new ArticuloCaracteristicaModel { IdSucursal = s.Id, Articulo = new Articulo { Descripcion = texto, Status = Status.Activo } };
            Assert.Empty(api.ObtenerArticulos(activos));
            Assert.Empty(api.BuscarDisponibles(activos));
            Assert.Empty(api.BuscarPrecios(new ArticuloPrecioModel { Articulo = texto, Status = Status.Activo }));
            // Even with a price in the branch's region, a cancelled article gives null.
            Assert.Null(api.ObtenerInfoArticulo(a.Id, s.Id, 0));
        }
    }
}
