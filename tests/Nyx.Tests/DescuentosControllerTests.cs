/*
 * Exercises the discount API end to end. It covers saving, editing, processing and cancelling
 * discounts, and linking them to branches, to articles directly or through a brand, and to credit
 * policies directly or through a credit form. After each link or unlink it checks which discounts
 * the active listings return. NuevoDescuento builds a 10 percent article discount with a GUID in
 * its description, so description filters match only the rows made by that test.
 */
using System;
using System.Linq;
using Nyx.Controllers.API;
using Nyx.Entities;
using Nyx.Models;
using Xunit;

namespace Nyx.Tests
{
    public class DescuentosControllerTests
    {
        /// <summary>
        /// xUnit creates a new instance of the test class for every test, so each test gets its own
        /// controller.
        /// </summary>
        readonly DescuentosController api = new DescuentosController();

        /// <summary>
        /// desdeHace is how many days before today the discount starts, and the end is always today
        /// plus 5. For example, -2 starts it two days from now. With procesar false the saved,
        /// still pending discount is returned.
        /// </summary>
        Descuento NuevoDescuento(string descripcion = null, bool procesar = true, int desdeHace = 1)
        {
            var d = api.GuardarDescuento(new Descuento
            {
                Descripcion = descripcion ?? "d " + Guid.NewGuid().ToString("N"), Tipo = TipoDescuento.Porcentaje, Modalidad = ModalidadDescuento.Articulo,
                Valor = 10, FechaInicio = DateTime.Today.AddDays(-desdeHace), FechaFinal = DateTime.Today.AddDays(5)
            });
            // Processing reloads the discount, so callers see the status that processing set
            // instead of the pending copy that was saved.
            return procesar ? api.ProcesarDescuento(d.Id) : d;
        }

        /// <summary>
        /// Compares by Id, because every listing call returns new objects.
        /// </summary>
        static bool Esta(Descuentos lista, Descuento d) { return lista.Any(x => x.Id == d.Id); }

        [Fact]
        public void Descuentos_SaveProcessListCancel()
        {
            var descripcion = "desc " + Guid.NewGuid().ToString("N");
            // Processing is skipped so the test can check that a pending discount never shows up
            // among the active ones.
            var d = NuevoDescuento(descripcion, false);
            Assert.Equal(StatusDescuento.Pendiente, d.Status);
            Assert.False(Esta(api.ObtenerDescuentosActivos(0, 0), d));
            d.Valor = 15;
            // Saving an edit leaves the discount pending, and the next lines show that the new
            // Valor of 15 survives processing.
            Assert.Equal(StatusDescuento.Pendiente, api.GuardarDescuento(d).Status);
            Assert.Equal(StatusDescuento.Activo, api.ProcesarDescuento(d.Id).Status);
            Assert.Equal(15m, api.ObtenerDescuento(d.Id).Valor);
            Assert.True(Esta(api.ObtenerDescuentosActivos(0, 0), d));
            // desdeHace -2 puts FechaInicio two days ahead, so this discount is processed but
            // still absent from the active list.
            var futuro = NuevoDescuento(descripcion, true, -2);
            Assert.False(Esta(api.ObtenerDescuentosActivos(0, 0), futuro));

            // The lower bound is yesterday. d starts yesterday and futuro starts in two days, so
            // both match, in that order.
            var filtro = new DescuentoModel { Descuento = new Descuento { Descripcion = descripcion }, FechaInicioInicial = DateTime.Today.AddDays(-1) };
            Assert.Equal(new[] { d.Id, futuro.Id }, api.ObtenerDescuentos(filtro).Select(x => x.Id));
            // An upper bound of today drops futuro, whose start date is after today.
            filtro.FechaInicioFinal = DateTime.Today;
            Assert.Equal(d.Id, api.ObtenerDescuentos(filtro).Single().Id);

            Assert.Equal(StatusDescuento.Cancelado, api.CancelarDescuento(d.Id).Status);
            Assert.False(Esta(api.ObtenerDescuentosActivos(0, 0), d));
            // Processing a cancelled discount does not reactivate it; the status stays Cancelado.
            Assert.Equal(StatusDescuento.Cancelado, api.ProcesarDescuento(d.Id).Status);
            Assert.Equal(StatusDescuento.Cancelado, api.CancelarDescuentos(new[] { futuro.Id }).Single().Status);
        }

        [Fact]
        public void Sucursales_LinkListUnlink_ActiveByBranch()
        {
            var d = NuevoDescuento();
            var sucursal = SucursalesControllerTests.NuevaSucursal();
            Assert.True(api.AsociarDescuentoConSucursal(d.Id, sucursal.Id));
            // An Id of 0 is rejected with false instead of an exception.
            Assert.False(api.AsociarDescuentoConSucursal(0, sucursal.Id));
            Assert.Equal(sucursal.Id, api.ObtenerSucursalesPorDescuento(d.Id).Single().Id);
            Assert.Equal(d.Id, api.ObtenerDescuentosActivosPorSucursal(sucursal.Id, 1, 10).Single().Id);
            // Once the only branch link is removed, the branch has no active discounts left.
            Assert.True(api.BorrarSucursalPorDescuento(d.Id, sucursal.Id));
            Assert.Empty(api.ObtenerDescuentosActivosPorSucursal(sucursal.Id, 0, 0));
            // The bulk removal still returns true when no links remain.
            Assert.True(api.BorrarSucursalesPorDescuento(d.Id));
            Assert.Empty(api.ObtenerSucursalesPorDescuento(d.Id));
        }

        [Fact]
        public void Articulos_LinkListUnlink_ActiveForItsArticle()
        {
            var articulos = new ArticulosController();
            var marca = articulos.GuardarMarca(new Marca { Nombre = "m" });
            var deMarca = articulos.GuardarArticulo(new Articulo { Descripcion = "a", IdMarca = marca.Id });
            var suelto = articulos.GuardarArticulo(new Articulo { Descripcion = "b" });
            var d = NuevoDescuento();
            // This link targets a brand rather than an article, so deMarca picks up the discount
            // through IdMarca.
            var porMarca = new Clasificacion { IdDescuento = d.Id, IdMarca = marca.Id };
            // The passed object gets its Id filled in, which the removal further down depends on.
            api.AsociarDescuentoConArticulo(porMarca);
            // The bulk call returns info whose Articulos list holds only the directly linked
            // article and not the brand's articles.
            Assert.Equal(suelto.Id, api.AsociarDescuentoConArticulos(new Clasificaciones { new Clasificacion { IdDescuento = d.Id, IdArticulo = suelto.Id } }).Articulos.Single().Id);
            Assert.Equal(2, api.ObtenerInfoArticulosPorDescuento(d.Id).Clasificaciones.Count);

            // Here the article Id goes in the third argument; the policy test passes a policy Id
            // in the first.
            Assert.Equal(d.Id, api.ObtenerDescuentosActivosPorArticulo(0, 0, deMarca.Id, 0, 0).Single().Id);
            Assert.Equal(d.Id, api.ObtenerDescuentosActivosPorArticulo(0, 0, suelto.Id, 0, 0).Single().Id);
            Assert.True(api.BorrarArticuloPorDescuento(porMarca.Id));
            // Only the brand link was removed, so suelto keeps its discount until every link is
            // deleted.
            Assert.Empty(api.ObtenerDescuentosActivosPorArticulo(0, 0, deMarca.Id, 0, 0));
            Assert.True(api.BorrarArticulosPorDescuento(d.Id));
            Assert.Empty(api.ObtenerArticulosPorDescuento(d.Id));
        }

        [Fact]
        public void Politicas_LinkListUnlink_ActiveByPolicyAndForm()
        {
            var politicas = new PoliticasController();
            var forma = politicas.GuardarFormaCredito(new FormaCredito { Nombre = "f", Tipo = TipoFormaCredito.Clasificador });
            var politica = PoliticasControllerTests.NuevaPolitica();
            // deForma belongs to the classifier credit form, so the link by form reaches it
            // without naming the policy.
            var deForma = PoliticasControllerTests.NuevaPolitica(idFormaCredito: forma.Id);
            var d = NuevoDescuento();
            var conPolitica = new ClasificacionPolitica { IdDescuento = d.Id, IdPolitica = politica.Id };
            api.AsociarDescuentoConPolitica(conPolitica);
            // This links by credit form. The info returned by the bulk call lists no policies,
            // while the info lookup below lists only the directly linked policy next to both
            // classifications.
            var info = api.AsociarDescuentoConPoliticas(new ClasificacionesPolitica { new ClasificacionPolitica { IdDescuento = d.Id, IdFormaCredito = forma.Id } });
            Assert.Empty(info.Politicas);
            info = api.ObtenerInfoPoliticasPorDescuento(d.Id);
            Assert.Equal(politica.Id, info.Politicas.Single().Id);
            Assert.Equal(2, info.Clasificaciones.Count);

            Assert.Equal(d.Id, api.ObtenerDescuentosActivosPorPolitica(deForma.Id, 0, 0).Single().Id);
            // With a policy Id as the first argument, the article-based lookup also finds the
            // discount through its policy link.
            Assert.Equal(d.Id, api.ObtenerDescuentosActivosPorArticulo(politica.Id, 0, 0, 0, 0).Single().Id);
            Assert.True(api.BorrarPoliticaPorDescuento(conPolitica.Id));
            // With the direct link removed, politica no longer gets the discount, even though the
            // link by form is still present.
            Assert.Empty(api.ObtenerDescuentosActivosPorPolitica(politica.Id, 0, 0));
            Assert.True(api.BorrarPoliticasPorDescuento(d.Id));
            Assert.Empty(api.ObtenerPoliticasPorDescuento(d.Id));
        }
    }
}
