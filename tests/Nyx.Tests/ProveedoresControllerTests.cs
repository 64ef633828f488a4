/*
 * Drives the Web API ProveedoresController through saving, lookup by id, a paged name-filtered
 * list, the active-only list and cancellation by id or through the ids query parameter. Other test
 * classes also use NuevoProveedor to create a supplier.
 */
using System;
using System.Linq;
using Nyx.Controllers.API;
using Nyx.Entities;
using Nyx.Models;
using Xunit;

namespace Nyx.Tests
{
    public class ProveedoresControllerTests
    {
        internal static Proveedor NuevoProveedor(string nombre = null)
        {
            // With no name given, twelve random hex digits keep separate runs from matching each
            // other's filters.
            return new ProveedoresController().Guardar(new Proveedor { Nombre = nombre ?? "p" + Guid.NewGuid().ToString("N").Substring(0, 12), Rfc = "XAXX010101000" });
        }

        [Fact]
        public void Proveedores_SaveLookUpListCancel()
        {
            var api = new ProveedoresController();
            var nombre = "Prov " + Guid.NewGuid().ToString("N").Substring(0, 10);
            var a = NuevoProveedor(nombre + " A");
            var b = NuevoProveedor(nombre + " B");
            Assert.Equal(Status.Activo, api.Obtener(a.Id).Status);
            var filtro = new ProveedorModel { Proveedor = new Proveedor { Nombre = nombre }, Pagina = 1, Registros = 1 };
            Assert.Equal(new[] { a.Id }, api.ObtenerProveedores(filtro).Select(p => p.Id));

            Assert.Equal(Status.Cancelado, api.Cancelar(a.Id).Status);
            // With Registros 0 the page size stops limiting the list, so both suppliers come back,
            // cancelled A included.
            filtro.Registros = 0;
            Assert.Equal(new[] { b.Id }, api.ObtenerProveedoresactivos(filtro).Select(p => p.Id));
            Assert.Equal(2, api.ObtenerProveedores(filtro).Count);
            // CancelarVarios gets null here, so b's id reaches it through the ids query parameter
            // of this request.
            Web.Request("http://localhost/?ids=" + b.Id);
            Assert.Equal(Status.Cancelado, api.CancelarVarios(null).Single().Status);
            Assert.Empty(api.ObtenerProveedoresactivos(filtro));
        }
    }
}
