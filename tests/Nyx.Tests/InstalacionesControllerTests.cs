/*
 * Registers installations against the units of a sale and checks how many units are still
 * available for installation as installations and their details are saved and cancelled. A second
 * test checks the view actions that open the screens.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Nyx.Controllers.API;
using Nyx.Entities;
using Nyx.Models;
using Xunit;
using static Nyx.Tests.VentasControllerTests;

namespace Nyx.Tests
{
    public class InstalacionesControllerTests
    {
        readonly InstalacionesController api = new InstalacionesController();

        [Fact]
        public void Installations_WithinUnitsSold_LookUpListBreakdownCancel()
        {
            Web.SignIn();
            var t = new Tienda();
            var a = t.Articulo();
            var v = t.Venta(TipoVenta.Venta, Linea(a, 2));
            // A fresh 12-character invoice number keeps these installations apart from other
            // installations of supplier 7.
            var factura = Guid.NewGuid().ToString("N").Substring(0, 12);
            Func<uint, DetallesInstalacion> lineas = n => new DetallesInstalacion { new DetalleInstalacion { IdVenta = v.Id, IdArticulo = a, Cantidad = n } };
            Func<uint> disponibles = () => api.ValidarInstalacionesDisponiblesPorArticulo(lineas(1)).Single().Disponibles;
            // The sale has 2 units, so installing 3 is refused with null.
            Assert.Null(api.GuardarInstalacion(new Instalacion { IdProveedor = 7, Factura = factura, Detalles = lineas(3) }));
            var i = api.GuardarInstalacion(new Instalacion { IdProveedor = 7, Factura = factura, Detalles = lineas(1) });
            Assert.Equal(1u, disponibles());
            // Adding 2 more to the first installation would exceed the 1 unit left.
            Assert.Null(api.GuardarDetalleInstalacion(new Instalacion { Id = i.Id, Detalles = lineas(2) }));
            // Without an Id, this saves a second installation for the same supplier and invoice,
            // which uses up the last unit.
            var otra = api.GuardarDetalleInstalacion(new Instalacion { IdProveedor = 7, Factura = factura, Detalles = lineas(1) });
            Assert.Equal(0u, disponibles());
            Assert.Equal(2, api.ObtenerInstalacionesPorFactura(7, factura).Count);

            Assert.Equal("c", api.ObtenerDesgloseInstalacion(i.Id).DesgloseDetalles.Single().NombreCliente);
            // Cancelling a detail frees its unit, so 0 available becomes 1, and cancelling the
            // second installation frees another, bringing it back to 2.
            Assert.Equal(Status.Cancelado, api.CancelarDetalleInstalacion(api.ObtenerDetallesInstalacionPorVenta(v.Id).First().Id).Status);
            Assert.Equal(1u, disponibles());
            Assert.Equal(Status.Cancelado, api.CancelarInstalacion(otra.Id).Status);
            Assert.Equal(2u, disponibles());
            Assert.Equal(i.Id, api.ObtenerInstalaciones(new InstalacionesModel { IdProveedor = 7, Status = Status.Activo, FechaInicial = DateTime.Today })
                .Single(x => x.Factura == factura).Id);
        }

        [Fact]
        public void Screens_OpenEmptyOrWithTheInstallation()
        {
            Web.SignIn();
            var c = new Nyx.Controllers.InstalacionesController();
            // The id given to the action reaches the view through ViewBag.
            Assert.Equal(5u, (uint)((ViewResult)c.CapturaPorId(5)).ViewBag.Precargar);
            Assert.Equal(5u, (uint)((ViewResult)c.ConsultarPorId(5)).ViewBag.Folio);
            foreach (var r in new[] { c.Captura(), c.Rastreo() }) Assert.IsType<UserProfile>(((ViewResult)r).Model);
        }
    }
}
