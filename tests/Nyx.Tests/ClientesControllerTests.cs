using System.Linq;
using System.Net;
using Nyx.Controllers.API;
using Nyx.Entities;
using Nyx.Models;
using Xunit;
using static Nyx.Tests.Web;

namespace Nyx.Tests
{
    public class ClientesControllerTests
    {
        /// <summary>
        /// xUnit builds a new instance of the test class per test, so every test works with its own
        /// controller.
        /// </summary>
        readonly ClientesController api = new ClientesController();

        /// <summary>
        /// A null nombre gets a unique name, and the RFC is always unique, so an RFC search finds
        /// exactly this row.
        /// </summary>
        RazonSocial Razon(string nombre = null)
        {
            return api.GuardarRazon(new RazonSocial { Nombre = nombre ?? "Razon " + Unico(), Rfc = "R" + Unico() });
        }

        /// <summary>
        /// The customer is a natural person unless tipo says otherwise. Its unique cell number is
        /// what BuscarClientes matches later.
        /// </summary>
        ClienteAddColumns Cliente(string nombre = null, TipoCliente tipo = TipoCliente.Fisica)
        {
            return api.GuardarCliente(new ClienteAddColumns { Nombre = nombre ?? "Cliente " + Unico(), Tipo = tipo, Celular = "55" + Unico() });
        }

        /// <summary>
        /// A wholesale customer is always saved as a legal entity. prospecto decides whether it
        /// shows up among the prospects or among the customers.
        /// </summary>
        ClienteMayoreo Mayoreo(string nombre, bool prospecto)
        {
            return api.GuardarClienteMayoreo(new ClienteMayoreo { Nombre = nombre, Tipo = TipoCliente.Moral, Contacto = "Ana", Prospecto = prospecto });
        }

        /// <summary>
        /// Builds an unsaved address. Its description and postal code are later checked to come
        /// back unchanged.
        /// </summary>
        static Lugar Lugar(string descripcion)
        {
            return new Lugar { Descripcion = descripcion, Calle = "Reforma", NumeroExterior = "10", CodigoPostal = "06600" };
        }

        [Fact]
        public void Anonymous_IsRefused()
        {
            // Sets up a request with no signed-in user, so the authorization check on
            // ObtenerCliente must answer 401.
            Web.Request();
            Assert.Equal(HttpStatusCode.Unauthorized, Web.Authorize<ClientesController>("ObtenerCliente").StatusCode);
        }

        [Fact]
        public void LookUpCompanyNames()
        {
            var nombre = "Norte " + Unico();
            var razon = Razon(nombre);
            var cliente = Cliente();
            api.AsignarRazonSocial(cliente.Id, razon.Id);
            Assert.Equal(nombre, api.ObtenerRazon(razon.Id).Nombre);
            Assert.Contains(api.ObtenerRazones(Status.Activo), r => r.Id == razon.Id);
            Assert.Equal(razon.Id, api.ObtenerRazonesPorCliente(cliente.Id, Status.Todos).Single().Id);
            // The name is searched upper-cased and still found, so the search ignores case. The
            // unique RFC finds the row as well.
            Assert.Equal(razon.Id, api.BuscarRazonesSociales(nombre.ToUpper(), Status.Todos).Single().Id);
            Assert.Equal(razon.Id, api.BuscarRazonesSociales(razon.Rfc, Status.Activo).Single().Id);
        }

        [Fact]
        public void MaintainCompanyNames()
        {
            var razon = Razon();
            Assert.Equal(Status.Activo, razon.Status);
            razon.Nombre += " SA";
            // Saving an existing row returns the very instance that was passed in.
            Assert.Same(razon, api.GuardarRazon(razon));
            Assert.Equal(razon.Nombre, api.ObtenerRazon(razon.Id).Nombre);
            Assert.Equal(Status.Cancelado, api.CancelarRazon(razon.Id).Status);
            // An id that matches no row makes the save answer null instead of inserting a row.
            Assert.Null(api.GuardarRazon(new RazonSocial { Id = uint.MaxValue, Nombre = "x" }));

            // Several at once, the ids taken from the query string when binding leaves them null.
            var a = Razon();
            var b = Razon();
            // The query string carries both ids as one comma-separated list. Passing null below
            // makes the controller read the ids from there.
            Web.Request("http://localhost/api/Clientes/CancelarVariasRazones?ids=" + a.Id + "," + b.Id);
            var canceladas = api.CancelarVariasRazones(null);
            // The ids are sorted before comparing because the order of the returned rows is not
            // fixed by the call.
            Assert.Equal(new[] { a.Id, b.Id }, canceladas.Select(r => r.Id).OrderBy(i => i));
            Assert.All(canceladas, r => Assert.Equal(Status.Cancelado, r.Status));
            Assert.Empty(api.BuscarRazonesSociales(a.Nombre, Status.Activo));
            Assert.Single(api.BuscarRazonesSociales(a.Nombre, Status.Cancelado));
        }

        [Fact]
        public void LinkCompanyNamesToACustomer()
        {
            var razon = Razon();
            var cliente = Cliente();
            Assert.Equal(razon.Id, api.AsignarRazonSocial(cliente.Id, razon.Id).Id);
            Assert.True(api.DesasignarRazonSocial(cliente.Id, razon.Id));
            Assert.Empty(api.ObtenerRazonesPorCliente(cliente.Id, Status.Todos));
        }

        [Fact]
        public void Link_UnknownPartsFailAndRepeatsAreHarmless()
        {
            var razon = Razon();
            var cliente = Cliente();
            // An unknown customer or an unknown company name makes the link answer null.
            Assert.Null(api.AsignarRazonSocial(uint.MaxValue, razon.Id));
            Assert.Null(api.AsignarRazonSocial(cliente.Id, uint.MaxValue));
            Assert.NotNull(api.AsignarRazonSocial(cliente.Id, razon.Id));
            // Linking the same pair a second time still answers non-null, but only one link exists
            // afterwards.
            Assert.NotNull(api.AsignarRazonSocial(cliente.Id, razon.Id));
            Assert.Single(api.ObtenerRazonesPorCliente(cliente.Id, Status.Todos));
            Assert.True(api.DesasignarRazonSocial(cliente.Id, razon.Id));
            // After the first unlink there is nothing left to remove, so the second unlink answers
            // false.
            Assert.False(api.DesasignarRazonSocial(cliente.Id, razon.Id));

            // A cancelled company name stays linked but leaves the customer's active ones.
            api.AsignarRazonSocial(cliente.Id, razon.Id);
            api.CancelarRazon(razon.Id);
            Assert.Empty(api.ObtenerRazonesPorCliente(cliente.Id, Status.Activo));
            Assert.Single(api.ObtenerRazonesPorCliente(cliente.Id, Status.Cancelado));
        }

        [Fact]
        public void CompanyNameAddresses()
        {
            var razon = Razon();
            var lugar = api.GuardarDireccionRazon(new RazonSocialDireccionModel { Razon = razon, Lugar = Lugar("Fiscal") });
            // The saved address gets a nonzero id, which the removal below needs.
            Assert.NotEqual(0u, lugar.Id);
            var lista = api.ObtenerDireccionesPorRazonSocial(razon.Id, Status.Activo);
            Assert.Equal("Fiscal", lista.Single().Descripcion);
            Assert.Equal("06600", lista.Single().CodigoPostal);
            Assert.True(api.EliminarDireccionRazon(razon.Id, lugar.Id));
            Assert.Empty(api.ObtenerDireccionesPorRazonSocial(razon.Id, Status.Activo));
        }

        [Fact]
        public void CustomerAddresses()
        {
            var cliente = Cliente();
            var lugar = api.GuardarDireccionCliente(new ClienteDireccionModel { Cliente = cliente, Lugar = Lugar("Casa") });
            // The customer's active addresses hold exactly the one just saved.
            Assert.Equal(lugar.Id, api.ObtenerDireccionesPorCliente(cliente.Id, Status.Activo).Single().Id);
            Assert.True(api.EliminarDireccionCliente(cliente.Id, lugar.Id));
            Assert.Empty(api.ObtenerDireccionesPorCliente(cliente.Id, Status.Activo));
        }

        [Fact]
        public void Addresses_RemovedOnesStayAsCancelledAndLinkingNeedsAnOwner()
        {
            var cliente = Cliente();
            var lugar = api.GuardarDireccionCliente(new ClienteDireccionModel { Cliente = cliente, Lugar = Lugar("Casa") });
            Assert.True(api.EliminarDireccionCliente(cliente.Id, lugar.Id));
            Assert.False(api.EliminarDireccionCliente(cliente.Id, lugar.Id));
            Assert.Equal(Status.Cancelado, api.ObtenerDireccionesPorCliente(cliente.Id, Status.Todos).Single().Status);

            // Linked again under another description, it is active again.
            lugar.Descripcion = "Entrega";
            // The same lugar, still carrying its id, is linked again. Single below shows that the
            // existing row was reactivated with the new description and no second copy was made.
            api.GuardarDireccionCliente(new ClienteDireccionModel { Cliente = cliente, Lugar = lugar });
            var activa = api.ObtenerDireccionesPorCliente(cliente.Id, Status.Activo).Single();
            Assert.Equal("Entrega", activa.Descripcion);

            // For an unknown owner the link fails, and the save answers null.
            Assert.Null(api.GuardarDireccionRazon(new RazonSocialDireccionModel { Razon = new RazonSocial { Id = uint.MaxValue }, Lugar = Lugar("X") }));
            Assert.Empty(api.ObtenerDireccionesPorRazonSocial(uint.MaxValue, Status.Todos));
        }

        [Fact]
        public void LookUpCustomers()
        {
            var nombre = "Perez " + Unico();
            var cliente = Cliente(nombre);
            var razon = Razon();
            api.AsignarRazonSocial(cliente.Id, razon.Id);
            api.GuardarDireccionRazon(new RazonSocialDireccionModel { Razon = razon, Lugar = Lugar("Fiscal") });

            // ObtenerCliente hands back a base type. The cast works because the saved row comes
            // back as ClienteAddColumns.
            Assert.Equal(cliente.Celular, ((ClienteAddColumns)api.ObtenerCliente(cliente.Id)).Celular);
            var info = api.ObtenerInfoCliente(cliente.Id);
            Assert.Equal(nombre, info.Cliente.Nombre);
            // The info nests company names, each with its own addresses, so the fiscal address of
            // the linked company name shows up under the customer.
            Assert.Equal("Fiscal", info.Razones.Single().Direcciones.Single().Descripcion);
            // ObtenerClientes filters by the name set in a Cliente template, while BuscarClientes
            // below matches the cell number.
            Assert.Equal(cliente.Id, api.ObtenerClientes(new ClienteModel { Cliente = new Cliente { Nombre = nombre } }).Single().Id);
            Assert.Equal(cliente.Id, api.BuscarClientes(TipoCliente.Todos, cliente.Celular, Status.Activo).Single().Id);
        }

        [Fact]
        public void CustomerSearches_FilterByTypeTextStatusAndPage()
        {
            var marca = Unico();
            var fisica = Cliente("A " + marca);
            var moral = Cliente("B " + marca, TipoCliente.Moral);
            Mayoreo("C " + marca, true);
            // The wholesale prospect shares the marker but is left out. The two retail customers
            // come back in the order they were saved.
            Assert.Equal(new[] { fisica.Id, moral.Id }, api.BuscarClientes(TipoCliente.Todos, marca, Status.Todos).Select(c => c.Id));
            Assert.Equal(moral.Id, api.BuscarClientes(TipoCliente.Moral, marca, Status.Todos).Single().Id);
            // With one record per page, page 2 holds the second match, which is the legal-entity
            // customer.
            Assert.Equal(moral.Id, api.ObtenerClientes(new ClienteModel { Cliente = new Cliente { Nombre = marca }, Pagina = 2, Registros = 1 }).Single().Id);

            // A cancelled customer leaves the active lists.
            api.CancelarCliente(fisica.Id);
            Assert.Equal(moral.Id, api.BuscarClientes(TipoCliente.Todos, marca, Status.Activo).Single().Id);
            // The status set inside the Cliente template selects cancelled customers, so only the
            // one cancelled above comes back.
            Assert.Equal(fisica.Id, api.ObtenerClientes(new ClienteModel { Cliente = new Cliente { Nombre = marca, Status = Status.Cancelado } }).Single().Id);
        }

        [Fact]
        public void WholesaleCustomersAndProspects()
        {
            var marca = Unico();
            var cliente = Mayoreo("Abarrotes " + marca, false);
            var prospecto = Mayoreo("Tienda " + marca, true);
            Assert.Equal("Ana", api.ObtenerClienteMayoreo(cliente.Id).Contacto);
            var info = api.ObtenerInfoClienteMayoreo(prospecto.Id);
            Assert.True(info.Cliente.Prospecto);
            // Clientecel carries the base customer data, so it shows the prospect's own name.
            Assert.Equal(prospecto.Nombre, info.Clientecel.Nombre);
            // No company name was linked, so the list comes back empty rather than null.
            Assert.Empty(info.Razones);
            // The customer search leaves out the prospect, and the prospect search leaves out the
            // confirmed customer.
            Assert.Equal(cliente.Id, api.BuscarClientesMayoreo(TipoCliente.Todos, marca, Status.Activo).Single().Id);
            Assert.Equal(prospecto.Id, api.BuscarProspectosClienteMayoreo(TipoCliente.Moral, marca, Status.Activo).Single().Id);

            // Confirmed, the prospect becomes a customer: it leaves the prospects and joins the customer searches.
            prospecto.Prospecto = false;
            // Saving the row with Prospecto set to false turns the prospect into a customer.
            Assert.NotNull(api.GuardarClienteMayoreo(prospecto));
            Assert.Empty(api.BuscarProspectosClienteMayoreo(TipoCliente.Todos, marca, Status.Todos));
            // The plain customer search now returns both wholesale rows, since neither of them is
            // a prospect any more.
            Assert.Equal(2, api.BuscarClientes(TipoCliente.Todos, marca, Status.Activo).Count);
        }

        [Fact]
        public void Wholesale_ARetailCustomerReadsAsAProspect()
        {
            var cliente = Cliente();
            // A retail customer has no wholesale row, so the direct read is null. The info read
            // still answers, marked as a prospect and filled from the retail data.
            Assert.Null(api.ObtenerClienteMayoreo(cliente.Id));
            var info = api.ObtenerInfoClienteMayoreo(cliente.Id);
            Assert.True(info.Cliente.Prospecto);
            Assert.Equal(cliente.Celular, info.Clientecel.Celular);
            // An unknown id makes the wholesale save answer null.
            Assert.Null(api.GuardarClienteMayoreo(new ClienteMayoreo { Id = uint.MaxValue, Nombre = "x" }));
        }

        [Fact]
        public void MaintainCustomers()
        {
            var cliente = Cliente();
            Assert.Equal(Status.Activo, cliente.Status);
            cliente.Telefono = "5551234";
            // Updating the customer returns the same instance that was passed in.
            Assert.Same(cliente, api.GuardarCliente(cliente));
            Assert.Equal("5551234", api.ObtenerCliente(cliente.Id).Telefono);
            Assert.Equal(Status.Cancelado, api.CancelarCliente(cliente.Id).Status);

            var a = Cliente();
            var b = Cliente();
            // Sets up a fresh plain request. Unlike CancelarVariasRazones, the ids here are passed
            // directly as the argument.
            Web.Request();
            Assert.All(api.CancelarClientes(new[] { a.Id, b.Id }), c => Assert.Equal(Status.Cancelado, c.Status));
            // Once a is cancelled, a search among active customers by its name finds nothing.
            Assert.Empty(api.BuscarClientes(TipoCliente.Todos, a.Nombre, Status.Activo));
        }
    }
}
