/*
 * Exercises the personnel API: saving employees, finding them by name, position, branch or
 * expense-authorization flag, cancelling them, changing a password and signing in with it, and
 * recording clock-in and clock-out for the signed-in employee. Cancelled employees drop out of the
 * active listings, which several tests check after a cancel.
 */
using System.Linq;
using System.Web;
using Nyx.Controllers.API;
using Nyx.DataLibrary;
using Nyx.Entities;
using Nyx.Models;
using Xunit;
using static Nyx.Tests.Web;

namespace Nyx.Tests
{
    public class PersonalControllerTests
    {
        [Fact]
        public void Empleados_SaveLookUpFilterAndCancel()
        {
            Web.Request();
            var api = new PersonalController();
            var puesto = RecursosHumanosControllerTests.NuevoPuesto();
            var empleado = api.GuardarEmpleado(new Empleado { Nombre = Unico(), Login = Unico(), IdPuesto = puesto.Id });
            Assert.Equal(puesto.Nombre, api.Obtener(empleado.Id).Puesto.Nombre);
            // Filtering by the unique name and Activo must return exactly this employee.
            Assert.Equal(new[] { empleado.Id }, api.ObtenerEmpleados(new Empleado { Nombre = empleado.Nombre, Status = Status.Activo }).Select(e => e.Id));
            Assert.Equal(new[] { empleado.Id }, api.ObtenerEmpleados(new Empleado { IdPuesto = puesto.Id }).Select(e => e.Id));

            Assert.Equal(Status.Cancelado, api.CancelarEmpleado(empleado.Id).Status);
            Assert.Empty(api.ObtenerEmpleados(new Empleado { Nombre = empleado.Nombre, Status = Status.Activo }));
            var otro = api.GuardarEmpleado(new Empleado { Nombre = Unico() });
            Assert.Equal(Status.Cancelado, api.CancelarEmpleados(new[] { otro.Id }).Single().Status);
        }

        [Fact]
        public void ObtenerPorSucursal_ActiveEmployeesOfTheBranch()
        {
            Web.Request();
            var api = new PersonalController();
            var sucursal = SucursalesControllerTests.NuevaSucursal();
            var a = api.GuardarEmpleado(new Empleado { Nombre = Unico() });
            var b = api.GuardarEmpleado(new Empleado { Nombre = Unico() });
            // A third employee with no branch must not appear in the branch's list.
            api.GuardarEmpleado(new Empleado { Nombre = Unico() });
            new SucursalesController().AsignarSucursalesAPersonal(new[] { sucursal.Id }, a.Id);
            new SucursalesController().AsignarSucursalesAPersonal(new[] { sucursal.Id }, b.Id);
            Assert.Equal(2, api.ObtenerPorSucursal(sucursal.Id).Count);
            api.CancelarEmpleado(b.Id);
            // Cancelling b leaves only a among the branch's active employees.
            Assert.Equal(new[] { a.Id }, api.ObtenerPorSucursal(sucursal.Id).Select(e => e.Id));
        }

        [Fact]
        public void ObtenerPersonalAutorizaGasto_ActiveEmployeesWhoAuthorizeExpenses()
        {
            Web.Request();
            var api = new PersonalController();
            var autoriza = api.GuardarEmpleado(new Empleado { Nombre = Unico(), AutorizaGasto = true });
            var no = api.GuardarEmpleado(new Empleado { Nombre = Unico() });
            var cancelado = api.GuardarEmpleado(new Empleado { Nombre = Unico(), AutorizaGasto = true });
            api.CancelarEmpleado(cancelado.Id);
            var lista = api.ObtenerPersonalAutorizaGasto();
            Assert.Contains(lista, e => e.Id == autoriza.Id);
            // Neither an employee without the flag nor a cancelled employee with it is listed.
            Assert.DoesNotContain(lista, e => e.Id == no.Id || e.Id == cancelado.Id);
        }

        [Fact]
        public void CambiarPassword_TheNewPasswordSignsIn()
        {
            var login = Web.NuevoEmpleado();
            Web.SignIn();
            Assert.True(new PersonalController().CambiarPassword(new LoginModel { UserName = login, Password = "nueva" }));
            // An unknown login returns false.
            Assert.False(new PersonalController().CambiarPassword(new LoginModel { UserName = "nadie" + login, Password = "nueva" }));
            // Starts a fresh request before signing in through AccountController; after the
            // change, secreto is refused and nueva is accepted.
            Web.Request();
            Assert.False(new AccountController().SignIn(new LoginModel { UserName = login, Password = "secreto", Device = Web.Dispositivo }));
            Assert.True(new AccountController().SignIn(new LoginModel { UserName = login, Password = "nueva", Device = Web.Dispositivo }));
        }

        [Fact]
        public void Asistencia_ClockInAndOutOfTheSignedInEmployee()
        {
            Web.SignIn();
            var api = new PersonalController();
            // With no clock-in yet there is no entry, and clocking out is refused.
            Assert.Null(api.ObtenerEntrada());
            Assert.False(api.GuardarAsistenciaSalida(MotivoAsistencia.FinJornada, "sin entrada"));
            Assert.True(api.GuardarAsistenciaEntrada("llego"));
            // A second clock-in while one is open is refused.
            Assert.False(api.GuardarAsistenciaEntrada("otra vez"));
            var entrada = api.ObtenerEntrada();
            Assert.Equal(BMPersonal.ObtenerIdEmpleadoEnSesion(), entrada.IdEmpleado);
            Assert.Equal("llego", entrada.ObservacionesEntrada);
            Assert.Null(entrada.Salida);

            Assert.True(api.GuardarAsistenciaSalida(MotivoAsistencia.Comida, "comer"));
            entrada = api.ObtenerEntrada();
            Assert.Equal(MotivoAsistencia.Comida, entrada.Motivo);
            Assert.NotNull(entrada.Salida);
            // An entry that is already closed cannot be closed again, but a new clock-in then
            // becomes the current entry.
            Assert.False(api.GuardarAsistenciaSalida(MotivoAsistencia.FinJornada, "ya salió"));
            Assert.True(api.GuardarAsistenciaEntrada("regreso"));
            Assert.Equal("regreso", api.ObtenerEntrada().ObservacionesEntrada);

            Web.Request();
            // The same controller instance fails once the request has no signed-in session, so the
            // outcome depends on the current request and not on the controller.
            Assert.False(api.GuardarAsistenciaEntrada("sin sesión"));
        }
    }
}
