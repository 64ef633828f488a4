/*
 * Covers departments and positions in the Web API RecursosHumanosController: saving, lookup,
 * status-filtered lists, single and batch cancellation, and lookups by employee. It also checks
 * the rule that an item still held by an active employee is not cancelled. The MVC Sedes screen is
 * checked to receive the signed-in user's profile. NuevoDepartamento and NuevoPuesto create
 * records with unique names through Web.Unico, and other test classes reuse them.
 */
using System.Linq;
using System.Web.Mvc;
using Nyx.Controllers.API;
using Nyx.DataLibrary;
using Nyx.Entities;
using Nyx.Models;
using Xunit;

namespace Nyx.Tests
{
    public class RecursosHumanosControllerTests
    {
        internal static Departamento NuevoDepartamento() { return new RecursosHumanosController().GuardarDepartamento(new Departamento { Nombre = Web.Unico() }); }

        internal static Puesto NuevoPuesto() { return new RecursosHumanosController().GuardarPuesto(new Puesto { Nombre = Web.Unico() }); }

        [Fact]
        public void Departamentos_SaveLookUpListAndCancel()
        {
            Web.Request();
            var api = new RecursosHumanosController();
            var d = NuevoDepartamento();
            Assert.Equal(d.Nombre, api.ObtenerDepartamento(d.Id).Nombre);
            Assert.Contains(api.ObtenerDepartamentos(Status.Activo), x => x.Id == d.Id);
            Assert.Equal(Status.Cancelado, api.CancelarDepartamento(d.Id).Status);
            Assert.DoesNotContain(api.ObtenerDepartamentos(Status.Activo), x => x.Id == d.Id);
            var otros = new[] { NuevoDepartamento().Id, NuevoDepartamento().Id };
            Assert.All(api.CancelarDepartamentos(otros), x => Assert.Equal(Status.Cancelado, x.Status));
        }

        [Fact]
        public void Puestos_SaveLookUpListAndCancel()
        {
            Web.Request();
            var api = new RecursosHumanosController();
            var p = NuevoPuesto();
            Assert.Equal(p.Nombre, api.ObtenerPuesto(p.Id).Nombre);
            Assert.Contains(api.ObtenerPuestos(Status.Todos), x => x.Id == p.Id);
            Assert.Equal(Status.Cancelado, api.CancelarPuesto(p.Id).Status);
            Assert.Contains(api.ObtenerPuestos(Status.Cancelado), x => x.Id == p.Id);
            var otros = new[] { NuevoPuesto().Id, NuevoPuesto().Id };
            // RegistrosModificados holds the ids that were actually cancelled, compared here in
            // the order given.
            Assert.Equal(otros, api.CancelarPuestos(otros).RegistrosModificados);
        }

        [Fact]
        public void DepartamentosYPuestosPorPersonal_AndTheyCannotBeCancelledWhileAnActiveEmployeeHasThem()
        {
            Web.Request();
            var api = new RecursosHumanosController();
            var d = NuevoDepartamento();
            var p = NuevoPuesto();
            var libre = NuevoDepartamento();
            // The employee holds both d and p, and that is what blocks their cancellation below.
            var empleado = new PersonalController().GuardarEmpleado(new Empleado { Nombre = Web.Unico(), IdDepartamento = d.Id, IdPuesto = p.Id });
            Assert.Equal(d.Id, api.ObtenerDepartamentosPorPersonal(empleado.Id).Single().Id);
            Assert.Equal(p.Id, api.ObtenerPuestosPorPersonal(empleado.Id).Single().Id);

            // A single cancellation that is refused returns null rather than the record.
            Assert.Null(api.CancelarDepartamento(d.Id));
            Assert.Null(api.CancelarPuesto(p.Id));
            // The batch carries on past a refused id: d stays active in the result and only libre
            // appears in RegistrosModificados.
            var resultado = api.CancelarDepartamentos(new[] { d.Id, libre.Id });
            Assert.Equal(new[] { libre.Id }, resultado.RegistrosModificados);
            Assert.Equal(Status.Activo, resultado.Single(x => x.Id == d.Id).Status);
            Assert.Equal(Status.Cancelado, resultado.Single(x => x.Id == libre.Id).Status);

            // Cancelling the employee frees d and p, so the calls that were refused above now
            // succeed.
            new PersonalController().CancelarEmpleado(empleado.Id);
            Assert.Equal(Status.Cancelado, api.CancelarDepartamento(d.Id).Status);
            Assert.Equal(new[] { p.Id }, api.CancelarPuestos(new[] { p.Id }).RegistrosModificados);
        }

        [Fact]
        public void Sedes_ShowsTheSignedInUser()
        {
            var login = Web.NuevoEmpleado();
            Web.SignIn(login);
            // Controllers.RecursosHumanosController is the MVC controller, not the API controller
            // imported by the using directive.
            var result = (ViewResult)new Controllers.RecursosHumanosController().Sedes();
            Assert.Equal("Sedes", result.ViewName);
            Assert.Equal(login, Assert.IsType<UserProfile>(result.Model).NickName);
        }
    }
}
