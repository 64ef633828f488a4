/*
 * Tests the branch API: saving, looking up by name, city, state, group and region, cancelling, and
 * the branches assigned to an employee, including which one is the default. Branches come from
 * NuevaSucursal with unique names and, where a place is needed, from the address helpers of
 * DireccionesControllerTests. This lets each test assert exact id lists without seeing rows from
 * other tests.
 */
using System;
using System.Linq;
using Nyx.Controllers.API;
using Nyx.DataLibrary;
using Nyx.DataLibrary.Common;
using Nyx.Entities;
using Xunit;

namespace Nyx.Tests
{
    public class SucursalesControllerTests
    {
        /// <summary>
        /// Saves a branch through the controller with a name made unique by Web.Unico. City, group
        /// and region stay 0, and Servicios stays false, unless given.
        /// </summary>
        internal static Sucursal NuevaSucursal(uint idCiudad = 0, uint grupo = 0, uint idRegion = 0, bool servicios = false)
        {
            return new SucursalesController().Guardar(new Sucursal
            {
                Nombre = "s" + Web.Unico(), IdCiudad = idCiudad, Grupo = grupo, IdRegion = idRegion, Servicios = servicios
            });
        }

        [Fact]
        public void Sucursales_SaveLookUpAndCancel()
        {
            Web.Request();
            var api = new SucursalesController();
            // A new country, state and city chain, so lookups by city or state return only the
            // branches made here.
            var estado = DireccionesControllerTests.NuevoEstado(DireccionesControllerTests.NuevoPais().Id);
            var ciudad = DireccionesControllerTests.NuevaCiudad(estado.Id);
            var sucursal = NuevaSucursal(ciudad.Id);
            Assert.Equal(Status.Activo, api.Obtener(sucursal.Id).Status);
            Assert.Equal(new[] { sucursal.Id }, api.Obtener(new Sucursal { Nombre = sucursal.Nombre, Status = Status.Activo }).Select(s => s.Id));
            Assert.Equal(new[] { sucursal.Id }, api.ObtenerPorCiudad(ciudad.Id, Status.Activo).Select(s => s.Id));
            Assert.Equal(new[] { sucursal.Id }, api.ObtenerPorEstado(estado.Id, Status.Todos).Select(s => s.Id));

            Assert.Equal(Status.Cancelado, api.Cancelar(sucursal.Id).Status);
            // A cancelled branch drops out of the active lookups but stays in its city. With the
            // second one cancelled through CancelarVarios, the cancelled count for the city is 2.
            Assert.Empty(api.Obtener(new Sucursal { Nombre = sucursal.Nombre, Status = Status.Activo }));
            Assert.Empty(api.ObtenerPorCiudad(ciudad.Id, Status.Activo));
            var otra = NuevaSucursal(ciudad.Id);
            Assert.Equal(Status.Cancelado, api.CancelarVarios(new[] { otra.Id }).Single().Status);
            Assert.Equal(2, api.ObtenerPorCiudad(ciudad.Id, Status.Cancelado).Count);
        }

        [Fact]
        public void ObtenerPorGrupo_BranchesOfTheSameGroupOrRegion()
        {
            Web.Request();
            // The random number is the group of both branches and the region only of a. So the
            // group lookup returns both, while the region lookup returns only a.
            var grupo = Web.Aleatorio();
            var a = NuevaSucursal(grupo: grupo, idRegion: grupo);
            var b = NuevaSucursal(grupo: grupo);
            var api = new SucursalesController();
            Assert.Equal(new[] { a.Id, b.Id }.OrderBy(i => i), api.ObtenerPorGrupo(a.Id, TipoGrupo.Grupo, Status.Activo).Select(s => s.Id).OrderBy(i => i));
            Assert.Equal(new[] { a.Id }, api.ObtenerPorGrupo(a.Id, TipoGrupo.Region, Status.Todos).Select(s => s.Id));
            // Cancelling b leaves only a in the active group list.
            api.Cancelar(b.Id);
            Assert.Equal(new[] { a.Id }, api.ObtenerPorGrupo(a.Id, TipoGrupo.Grupo, Status.Activo).Select(s => s.Id));
        }

        [Fact]
        public void SucursalesDePersonal_AssignListAndRemove()
        {
            var login = Web.NuevoEmpleado();
            var token = Web.SignIn(login);
            var id = BMPersonal.ObtenerIdEmpleadoEnSesion();
            var api = new SucursalesController();
            var a = NuevaSucursal();
            var b = NuevaSucursal();
            var c = NuevaSucursal();
            Assert.True(api.AsignarSucursalAPersonal(a.Id, id, true));
            // A second request whose query string carries the employee and the ids in another
            // order. Given null, AsignarSucursalesAPersonal still answers for all three ids, and
            // a, already assigned above, comes back once.
            Web.Request($"http://localhost/?idPersonal={id}&ids={b.Id},{c.Id},{a.Id}", token); // the list as the screen sends it, after the employee
            Assert.Equal(new[] { a.Id, b.Id, c.Id }.OrderBy(i => i), api.AsignarSucursalesAPersonal(null, id).Select(s => s.IdSucursal).OrderBy(i => i));
            // Assigning b with the flag set makes it the default. Exactly one default remains, and
            // it is the first entry listed.
            Assert.True(api.AsignarSucursalAPersonal(b.Id, id, true));
            var mias = api.ObtenerPorPersonal(Status.Activo);
            Assert.Equal(b.Id, mias.Single(s => s.Predeterminada).IdSucursal);
            Assert.Equal(b.Nombre, mias[0].Nombre);

            api.Cancelar(c.Id);
            Assert.Equal(2, api.ObtenerPorIdPersonal(id, Status.Activo).Count);
            Assert.Equal(3, api.ObtenerPorIdPersonal(id, Status.Todos).Count);
            // Removing an assignment answers true once, and false when there is nothing left to
            // remove.
            Assert.True(api.EliminarSucursalDePersonal(a.Id, id));
            Assert.False(api.EliminarSucursalDePersonal(a.Id, id));
            // The remaining assignments come back in the order b, c.
            Assert.Equal(new[] { b.Id, c.Id }, api.ObtenerPorIdPersonal(id, Status.Todos).Select(s => s.IdSucursal));
        }

        [Fact]
        public void AsignarSucursales_UnknownEmployeeOrBranch_AssignsNothing()
        {
            Web.Request();
            var api = new SucursalesController();
            var sucursal = NuevaSucursal();
            // With uint.MaxValue as the employee or branch id, single assignment answers false and
            // list assignment returns nothing, both before and after signing in.
            Assert.False(api.AsignarSucursalAPersonal(sucursal.Id, uint.MaxValue, false));
            Assert.Empty(api.AsignarSucursalesAPersonal(new[] { sucursal.Id }, uint.MaxValue));
            Web.SignIn();
            var id = BMPersonal.ObtenerIdEmpleadoEnSesion();
            Assert.False(api.AsignarSucursalAPersonal(uint.MaxValue, id, true));
            Assert.Empty(api.AsignarSucursalesAPersonal(new[] { uint.MaxValue }, id));
        }

        [Fact]
        public void SucursalesPorPersonalCompleta_CarryTheBranch_ServicesOnlyServiceBranches()
        {
            Web.SignIn();
            var id = BMPersonal.ObtenerIdEmpleadoEnSesion();
            var venta = NuevaSucursal(grupo: 7);
            var taller = NuevaSucursal(servicios: true);
            new SucursalesController().AsignarSucursalesAPersonal(new[] { venta.Id, taller.Id }, id);
            // The complete list carries the branch record itself, so its group 7 can be read. The
            // services variant keeps only the branch saved with Servicios set.
            var completa = new SucursalesController().ObtenerSucursalesPorPersonalCompleta(Status.Activo);
            Assert.Equal(2, completa.Count);
            Assert.Equal(7u, completa.Single(s => s.IdSucursal == venta.Id).Sucursal.Grupo);
            var servicios = new SucursalesController().ObtenerSucursalesPorPersonalCompletaServices(Status.Activo);
            Assert.Equal(taller.Nombre, servicios.Single().Sucursal.Nombre);
        }

        [Fact]
        public void Obtenercategorias_ActiveCategoriesInADataSet()
        {
            Web.Request();
            var nombre = "c" + Guid.NewGuid().ToString("N");
            // One category with status 1 and one with status 2, both with unique names. The
            // Categorias table of the DataSet lists only the first.
            Db.Execute("INSERT INTO Categoria (Nombre, Status) VALUES (@nombre, 1), (@cancelada, 2)", new { nombre, cancelada = nombre + "x" });
            var filas = new SucursalesController().Obtenercategorias().Tables["Categorias"].Rows.Cast<System.Data.DataRow>().Select(r => (string)r["Nombre"]).ToList();
            Assert.Contains(nombre, filas);
            Assert.DoesNotContain(nombre + "x", filas);
        }
    }
}
