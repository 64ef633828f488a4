using System.Linq;
using Nyx.Controllers.API;
using Nyx.Entities;
using Xunit;

namespace Nyx.Tests
{
    public class DireccionesControllerTests
    {
        /// <summary>
        /// Static helpers: each builds a new controller and returns the saved entity, Id included,
        /// for use as the parent of the next level.
        /// </summary>
        internal static Pais NuevoPais() { return new DireccionesController().GuardarPais(new Pais { Nombre = Web.Unico() }); }

        internal static Estado NuevoEstado(uint idPais) { return new DireccionesController().GuardarEstado(new Estado { IdPais = idPais, Nombre = Web.Unico() }); }

        internal static Ciudad NuevaCiudad(uint idEstado) { return new DireccionesController().GuardarCiudad(new Ciudad { IdEstado = idEstado, Nombre = Web.Unico() }); }

        [Fact]
        public void Paises_SaveLookUpListAndCancel()
        {
            Web.Request();
            var api = new DireccionesController();
            var pais = NuevoPais();
            Assert.Equal(Status.Activo, pais.Status);
            pais.Nombre += "x";
            // The country already has an Id, so this save updates it; the lookup that follows
            // confirms the new name.
            Assert.NotNull(api.GuardarPais(pais));
            Assert.Equal(pais.Nombre, api.ObtenerPais(pais.Id).Nombre);
            Assert.Contains(api.ObtenerPaises(Status.Activo), p => p.Id == pais.Id);

            Assert.Equal(Status.Cancelado, api.CancelarPais(pais.Id).Status);
            Assert.DoesNotContain(api.ObtenerPaises(Status.Activo), p => p.Id == pais.Id);
            Assert.Contains(api.ObtenerPaises(Status.Todos), p => p.Id == pais.Id);
            Assert.Contains(api.ObtenerPaises(Status.Cancelado), p => p.Id == pais.Id);

            var otros = new[] { NuevoPais().Id, NuevoPais().Id };
            Assert.All(api.CancelarPaises(otros), p => Assert.Equal(Status.Cancelado, p.Status));
        }

        [Fact]
        public void Estados_ByCountryAndStatus()
        {
            Web.Request();
            var api = new DireccionesController();
            var pais = NuevoPais();
            var estado = NuevoEstado(pais.Id);
            // otro belongs to a different country, so the per-country listing holds only estado,
            // while the overload without a country still finds otro.
            var otro = NuevoEstado(NuevoPais().Id);
            Assert.Equal(estado.Nombre, api.ObtenerEstado(estado.Id).Nombre);
            Assert.Equal(new[] { estado.Id }, api.ObtenerEstados(pais.Id, Status.Todos).Select(e => e.Id));
            Assert.Contains(api.ObtenerEstados(Status.Activo), e => e.Id == otro.Id);

            Assert.Equal(Status.Cancelado, api.Cancelar(estado.Id).Status);
            // pais has just the one state, so once it is cancelled nothing active remains for that
            // country.
            Assert.Empty(api.ObtenerEstados(pais.Id, Status.Activo));
            Assert.Equal(Status.Cancelado, api.CancelarEstados(new[] { otro.Id }).Single().Status);
            Assert.DoesNotContain(api.ObtenerEstados(Status.Activo), e => e.Id == otro.Id);
        }

        [Fact]
        public void Ciudades_ByCountryStateAndBranch()
        {
            Web.Request();
            var api = new DireccionesController();
            var pais = NuevoPais();
            var estado = NuevoEstado(pais.Id);
            var ciudad = NuevaCiudad(estado.Id);
            var otra = NuevaCiudad(estado.Id);
            // Only ciudad gets a branch, so the with-branch listing returns it and not otra.
            new SucursalesController().Guardar(new Sucursal { Nombre = Web.Unico(), IdCiudad = ciudad.Id });

            Assert.Equal(ciudad.Nombre, api.ObtenerCiudad(ciudad.Id).Nombre);
            // A 0 country or state Id leaves that filter off: filtering by country alone or by
            // state alone both find the two cities.
            Assert.Equal(2, api.ObtenerCiudades(pais.Id, 0, Status.Activo).Count);
            Assert.Equal(2, api.ObtenerCiudades(0, estado.Id, Status.Activo).Count);
            Assert.Equal(2, api.ObtenerCiudadesPorEstado(estado.Id, Status.Todos).Count);
            Assert.Equal(new[] { ciudad.Id }, api.ObtenerCiudadesConSucursal(estado.Id, Status.Activo).Select(c => c.Id));

            Assert.Equal(Status.Cancelado, api.CancelarCiudad(ciudad.Id).Status);
            Assert.DoesNotContain(api.ObtenerCiudades(Status.Activo), c => c.Id == ciudad.Id);
            // A cancelled city drops out of the with-branch listing, even though its branch still
            // exists.
            Assert.Empty(api.ObtenerCiudadesConSucursal(estado.Id, Status.Activo));
            api.CancelarCiudades(new[] { otra.Id });
            Assert.Empty(api.ObtenerCiudadesPorEstado(estado.Id, Status.Activo));
        }

        [Fact]
        public void Colonias_OfACity()
        {
            Web.Request();
            var pais = NuevoPais();
            var ciudad = NuevaCiudad(NuevoEstado(pais.Id).Id);
            DataLibrary.Common.Db.Execute("INSERT INTO Localidad (IdCiudad, Nombre, Status) VALUES (@Id, 'Centro', 1), (@Id, 'Vieja', 2)", ciudad);
            var api = new DireccionesController();
            Assert.Equal(new[] { "Centro" }, api.ObtenerColonias(pais.Id, ciudad.Id, Status.Activo).Select(l => l.Nombre));
            Assert.Equal(2, api.ObtenerColonias(0, ciudad.Id, Status.Todos).Count);
            // A new country that does not contain the city yields nothing, while a country Id of 0
            // skips that check.
            Assert.Empty(api.ObtenerColonias(NuevoPais().Id, ciudad.Id, Status.Todos));
        }

        [Fact]
        public void InfoCiudades_ListsCountriesStatesAndCitiesOfTheStatus()
        {
            Web.Request();
            var pais = NuevoPais();
            var estado = NuevoEstado(pais.Id);
            var ciudad = NuevaCiudad(estado.Id);
            // One call gathers the countries, states and cities having the given status.
            var info = new DireccionesController().ObtenerInfoCiudades(Status.Activo);
            Assert.Contains(info.Paises, p => p.Id == pais.Id);
            Assert.Contains(info.Estados, e => e.Id == estado.Id);
            Assert.Contains(info.Ciudades, c => c.Id == ciudad.Id);
            Assert.DoesNotContain(new DireccionesController().ObtenerInfoCiudades(Status.Cancelado).Paises, p => p.Id == pais.Id);
        }

        [Fact]
        public void CancelarVarios_ReadsTheIdListFromTheQueryString()
        {
            Web.SignIn();
            var ids = new[] { NuevoPais().Id, NuevoPais().Id };
            // The ids go in one comma-joined query value, for example ids=12,13.
            Web.Request("http://localhost/api/Direcciones/CancelarPaises?ids=" + string.Join(",", ids));
            // CancelarPaises receives null, so it reads the ids from the request; both sides are
            // sorted because the order is not asserted.
            Assert.Equal(ids.OrderBy(i => i), new DireccionesController().CancelarPaises(null).Select(p => p.Id).OrderBy(i => i));
            Assert.Equal(Status.Cancelado, new DireccionesController().ObtenerPais(ids[1]).Status);
        }
    }
}
