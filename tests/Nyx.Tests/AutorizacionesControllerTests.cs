/*
 * Drives one sale through the authorization flow. Processing a sale that asks for more stock than
 * exists, plus a line flagged as below price, leaves it PorAutorizar with one authorization per
 * cause. Granting only the first keeps it waiting. AutorizarTodos grants the rest, after which
 * processing moves the sale to PorEntregar.
 */
using System.Linq;
using Nyx.Controllers.API;
using Nyx.Entities;
using Xunit;
using static Nyx.Tests.VentasControllerTests;

namespace Nyx.Tests
{
    public class AutorizacionesControllerTests
    {
        readonly AutorizacionesController api = new AutorizacionesController();

        [Fact]
        public void Authorizations_AskedWhenProcessing_GrantOneAndAll_ThenTheSaleProcesses()
        {
            Web.SignIn();
            var ventas = new VentasController();
            var t = new Tienda();
            // Article with one unit on hand; the sale asks for two, which is what raises the
            // SinExistencia authorization.
            var escaso = t.Articulo(100, 1);
            var v = t.Venta(TipoVenta.Venta, Linea(escaso, 2), Linea(t.Articulo(50), 1, 30));
            Assert.Equal(StatusVenta.PorAutorizar, ventas.ProcesarVenta(v.Id).Status);
            var pedidas = api.ObtenerPorVenta(v.Id);
            Assert.Equal(new[] { TipoAutorizacion.SinExistencia, TipoAutorizacion.PrecioMenor }, pedidas.Select(x => x.Tipo).ToArray());
            Assert.Equal(v.Id, ventas.ObtenerVentasPendientesAutorizacion(t.IdSucursal).Single().Id);
            // A sale stuck waiting for authorization has not taken stock yet: the one unit is
            // still available.
            Assert.Equal(1u, DataLibrary.BMAlmacenes.ObtenerExistenciaDisponible(t.IdSucursal, escaso));

            Assert.True(api.Autorizar(pedidas[0].Id));
            Assert.Equal(StatusAutorizacion.Autorizada, api.Obtener(pedidas[0].Id).Status);
            // Reprocessing after one grant is not enough; the sale waits while any of its
            // authorizations is pending.
            Assert.Equal(StatusVenta.PorAutorizar, ventas.ProcesarVenta(v.Id).Status);
            Assert.Contains(api.ObtenerPorStatus(StatusAutorizacion.Pendiente, 0, 0), x => x.Id == pedidas[1].Id);
            Assert.All(api.AutorizarTodos(v.Id), x => Assert.Equal(StatusAutorizacion.Autorizada, x.Status));
            Assert.Empty(ventas.ObtenerVentasPendientesAutorizacion(t.IdSucursal));
            Assert.Equal(StatusVenta.PorEntregar, ventas.ProcesarVenta(v.Id).Status);
            Assert.Equal(2, api.ObtenerDescripcionTipos().Count);
        }
    }
}
