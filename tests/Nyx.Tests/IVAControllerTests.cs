/*
 * Seeds four VAT rates with two statuses and checks that ObtenerPorcentajesIVA filters by status
 * and pages its results.
 */
using System.Linq;
using Nyx.Controllers.API;
using Nyx.DataLibrary.Common;
using Nyx.Entities;
using Xunit;

namespace Nyx.Tests
{
    public class IVAControllerTests
    {
        [Fact]
        public void ObtenerPorcentajesIVA_PagesTheRatesOfTheStatus()
        {
            Web.Request();
            Db.Execute("INSERT INTO IVA (Porcentaje, Status) VALUES (16, 1), (8, 1), (0, 1), (11, 2)");
            var api = new IVAController();
            var todos = api.ObtenerPorcentajesIVA(Status.Activo, 0, 0);
            Assert.True(todos.Count >= 3);
            Assert.All(todos, i => Assert.Equal(Status.Activo, i.Status));
            Assert.Contains(api.ObtenerPorcentajesIVA(Status.Cancelado, 0, 0), i => i.Porcentaje == 11m);
            // Pages 1 and 2 of size 2 together must equal the first four rows of the 0, 0 call, so
            // page numbers start at 1 and the row order holds from call to call.
            var paginas = api.ObtenerPorcentajesIVA(Status.Activo, 1, 2).Concat(api.ObtenerPorcentajesIVA(Status.Activo, 2, 2)).ToList();
            Assert.Equal(2, api.ObtenerPorcentajesIVA(Status.Activo, 1, 2).Count);
            Assert.Equal(todos.Take(4).Select(i => i.Id), paginas.Select(i => i.Id));
        }
    }
}
