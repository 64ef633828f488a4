using System;
using Nyx.Controllers.API;
using Nyx.DataLibrary.Common;
using Nyx.Entities;
using Xunit;

namespace Nyx.Tests
{
    public class EnlaceFinancieraControllerTests
    {
        [Fact]
        public void obtenerTipodeidentificacion_ListsTheTypesOfTheStatus()
        {
            Web.Request();
            // A GUID-based name keeps these rows apart from anything already in the table, and the
            // second row reuses it with an x suffix.
            var nombre = "i" + Guid.NewGuid().ToString("N");
            Db.Execute("INSERT INTO Tipodeidentificacion (Nombre, Status) VALUES (@nombre, 1), (@cancelado, 2)", new { nombre, cancelado = nombre + "x" });
            var api = new EnlaceFinancieraController();
            Assert.Contains(api.obtenerTipodeidentificacion(Status.Activo), t => t.Nombre == nombre);
            Assert.DoesNotContain(api.obtenerTipodeidentificacion(Status.Activo), t => t.Nombre == nombre + "x");
            Assert.Contains(api.obtenerTipodeidentificacion(Status.Todos), t => t.Nombre == nombre + "x");
        }
    }
}
