/*
 * Runs one region through the Web API RegionesController: save with a random name, lookup by id,
 * and listing by status. It then cancels regions singly and in a batch, checking that a cancelled
 * region leaves the active list and appears in the cancelled one.
 */
using System;
using System.Linq;
using Nyx.Controllers.API;
using Nyx.Entities;
using Xunit;

namespace Nyx.Tests
{
    public class RegionesControllerTests
    {
        [Fact]
        public void Regiones_SaveLookUpListAndCancel()
        {
            Web.Request();
            var api = new RegionesController();
            var region = api.Guardar(new Region { Nombre = "r" + Guid.NewGuid().ToString("N") });
            Assert.Equal(region.Nombre, api.Obtener(region.Id).Nombre);
            Assert.Contains(api.Obtener(Status.Activo), r => r.Id == region.Id);
            Assert.Equal(Status.Cancelado, api.Cancelar(region.Id).Status);
            Assert.DoesNotContain(api.Obtener(Status.Activo), r => r.Id == region.Id);
            var otra = api.Guardar(new Region { Nombre = "r" + Guid.NewGuid().ToString("N") });
            Assert.Equal(Status.Cancelado, api.CancelarVarios(new[] { otra.Id }).Single().Status);
            Assert.Contains(api.Obtener(Status.Cancelado), r => r.Id == otra.Id);
        }
    }
}
