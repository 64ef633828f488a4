/*
 * Exercises the credit-policy API: the catalogues of terms, periods and credit forms, the policies
 * themselves, and the links from a policy to suppliers, branches, customers, employees, articles,
 * wallet brackets and promotions. Each link test saves a policy with NuevaPolitica, links it,
 * lists it back and unlinks it, and checks that a missing policy or target id is refused with
 * null. Cancel and bulk operations are checked by the status they return.
 * ObtenerPoliticasVigentesPorSucursal is called on BMPoliticas directly to see which linked
 * policies are still current.
 */
using System;
using System.Linq;
using Nyx.Controllers.API;
using Nyx.DataLibrary;
using Nyx.Entities;
using Nyx.Models;
using Xunit;

namespace Nyx.Tests
{
    public class PoliticasControllerTests
    {
        readonly PoliticasController api = new PoliticasController();

        /// <summary>
        /// Saves and returns a policy with a unique name; tipo defaults to Credito and
        /// idFormaCredito to 0.
        /// </summary>
        internal static PoliticaCredito NuevaPolitica(TipoPolitica tipo = TipoPolitica.Credito, uint idFormaCredito = 0)
        {
            return new PoliticasController().GuardarPoliticaCredito(new PoliticaCredito { Nombre = Web.Unico(), Tipo = tipo, IdFormaCredito = idFormaCredito });
        }

        [Fact]
        public void PlazosPeriodosYFormas_SaveLookUpListCancel()
        {
            var nombre = Web.Unico();
            var plazo = api.GuardarPlazo(new Plazo { Nombre = nombre, Pagos = 12 });
            // The plazo keeps its 12 payments and is found by its unique name.
            Assert.Equal(12u, api.ObtenerPlazo(plazo.Id).Pagos);
            Assert.Equal(plazo.Id, api.ObtenerPlazos(new PlazoModel { Plazo = new Plazo { Nombre = nombre } }).Single().Id);
            Assert.Equal(Status.Cancelado, api.CancelarPlazo(plazo.Id).Status);

            var periodo = api.GuardarPeriodo(new Periodo { Nombre = nombre, Dias = 14 });
            Assert.Equal(14u, api.ObtenerPeriodos(new PeriodoModel { Periodo = new Periodo { Nombre = nombre } }).Single().Dias);
            Assert.Equal(Status.Cancelado, api.CancelarPeriodos(new[] { periodo.Id }).Single().Status);

            var forma = api.GuardarFormaCredito(new FormaCredito { Nombre = nombre, FleteAparte = Logical.SI });
            // The two forms share a name and differ only in FleteAparte, so the filter below must
            // tell them apart.
            api.GuardarFormaCredito(new FormaCredito { Nombre = nombre, FleteAparte = Logical.No });
            var conFlete = new FormaCreditoModel { Forma = new FormaCredito { Nombre = nombre, FleteAparte = Logical.Yes } };
            // Filtering with Logical.Yes finds the form saved with Logical.SI and not the one
            // saved with Logical.No.
            Assert.Equal(forma.Id, api.ObtenerFormasCredito(conFlete).Single().Id);
            Assert.Equal(Status.Cancelado, api.CancelarFormaCredito(forma.Id).Status);
            // Cancelling the already cancelled form again through the bulk call still reports
            // Cancelado.
            Assert.Equal(Status.Cancelado, api.CancelarFormasCredito(new[] { forma.Id }).Single().Status);
        }

        [Fact]
        public void PoliticasCredito_SaveLookUpInfoListCancel()
        {
            var plazo = api.GuardarPlazo(new Plazo { Nombre = "p" });
            var periodo = api.GuardarPeriodo(new Periodo { Nombre = "p" });
            var forma = api.GuardarFormaCredito(new FormaCredito { Nombre = "f" });
            var nombre = Web.Unico();
            var politica = api.GuardarPoliticaCredito(new PoliticaCredito { Nombre = nombre, Clase = "P", IdPlazo = plazo.Id, IdPeriodo = periodo.Id, IdFormaCredito = forma.Id });
            // The policy was saved without a Fecha, and it comes back dated today.
            Assert.Equal(DateTime.Today, api.ObtenerPoliticaCredito(politica.Id).Fecha.Date);
            var info = api.ObtenerInfoPoliticaCredito(politica.Id);
            // The info view resolves the plazo, periodo and forma ids into their records.
            Assert.Equal(new[] { plazo.Id, periodo.Id, forma.Id }, new[] { info.Plazo.Id, info.Periodo.Id, info.FormaCredito.Id });

            var compra = new PoliticaCreditoModel { Politica = new PoliticaCredito { Nombre = nombre, Clase = "P", Status = Status.Activo } };
            Assert.Equal(politica.Id, api.ObtenerPoliticasCredito(compra).Single().Id);
            // The same name with Clase C finds nothing, so Clase is filtered on too.
            Assert.Empty(api.ObtenerPoliticasCredito(new PoliticaCreditoModel { Politica = new PoliticaCredito { Nombre = nombre, Clase = "C" } }));

            Assert.Equal(Status.Cancelado, api.CancelarPoliticaCredito(politica.Id).Status);
            // The search asks for Activo, so the cancelled policy no longer matches.
            Assert.Empty(api.ObtenerPoliticasCredito(compra));
            // With a null argument, CancelarPoliticasCredito takes its ids from the request's ids
            // query parameter, which here holds a freshly saved policy.
            Web.Request("http://localhost/?ids=" + NuevaPolitica().Id);
            Assert.Equal(Status.Cancelado, api.CancelarPoliticasCredito(null).Single().Status);
        }

        [Fact]
        public void InfoClasificaciones_ActiveClassifierFormsAndPolicies()
        {
            var forma = api.GuardarFormaCredito(new FormaCredito { Nombre = "c", Tipo = TipoFormaCredito.Clasificador });
            var normal = api.GuardarFormaCredito(new FormaCredito { Nombre = "n", Tipo = TipoFormaCredito.Credito });
            var politica = NuevaPolitica(TipoPolitica.Clasificador);
            var cancelada = api.CancelarPoliticaCredito(NuevaPolitica(TipoPolitica.Clasificador).Id);
            var info = api.ObtenerInfoClasificaciones();
            // Only the Clasificador form appears in the info.
            Assert.Equal(new[] { true, false }, new[] { forma.Id, normal.Id }.Select(id => info.Formas.Any(f => f.Id == id)));
            // Only the active Clasificador policy appears, and the cancelled one is left out.
            Assert.Equal(new[] { true, false }, new[] { politica.Id, cancelada.Id }.Select(id => info.Politicas.Any(p => p.Id == id)));
        }

        [Fact]
        public void ProveedoresYSucursales_LinkListUnlink_VigentesPorSucursal()
        {
            var politica = NuevaPolitica();
            var proveedor = ProveedoresControllerTests.NuevoProveedor();
            Assert.Equal(proveedor.Nombre, api.AsociarPoliticaConProveedor(politica.Id, proveedor.Id).Nombre);
            // A supplier id of 0 is refused with null.
            Assert.Null(api.AsociarPoliticaConProveedor(politica.Id, 0));
            Assert.Equal(proveedor.Id, api.ObtenerProveedoresPorPolitica(politica.Id).Single().Id);
            Assert.Equal(politica.Id, api.ObtenerPoliticasCreditoPorProveedor(proveedor.Id, Status.Activo).Single().Id);
            Assert.True(api.BorrarProveedorPorPolitica(politica.Id, proveedor.Id));
            Assert.Empty(api.ObtenerPoliticasCreditoPorProveedor(proveedor.Id, Status.Todos));

            var sucursal = SucursalesControllerTests.NuevaSucursal();
            var otra = NuevaPolitica(TipoPolitica.Apartado);
            Assert.Equal(sucursal.Id, api.AsociarPoliticaConSucursal(politica.Id, sucursal.Id).Id);
            api.AsociarPoliticaConSucursal(otra.Id, sucursal.Id);
            // The Credito filter returns only the credit policy, while TipoPolitica.Ninguna
            // returns both linked policies.
            Assert.Equal(new[] { politica.Id }, BMPoliticas.ObtenerPoliticasVigentesPorSucursal(sucursal.Id, 0, TipoPolitica.Credito).Select(p => p.Id));
            Assert.Equal(2, BMPoliticas.ObtenerPoliticasVigentesPorSucursal(sucursal.Id, 0, TipoPolitica.Ninguna).Count);
            api.CancelarPoliticaCredito(otra.Id);
            // Cancelling otra removes it from the branch's current policies.
            Assert.Equal(politica.Id, BMPoliticas.ObtenerPoliticasVigentesPorSucursal(sucursal.Id, 0, TipoPolitica.Ninguna).Single().Id);
            Assert.True(api.BorrarSucursalPorPolitica(politica.Id, sucursal.Id));
            Assert.Empty(BMPoliticas.ObtenerPoliticasVigentesPorSucursal(sucursal.Id, 0, TipoPolitica.Ninguna));
            Assert.True(api.BorrarSucursalesPorPolitica(otra.Id));
            Assert.Empty(api.ObtenerSucursalesPorPolitica(otra.Id));
        }

        [Fact]
        public void ClientesYEmpleados_LinkListUnlink()
        {
            var politica = NuevaPolitica();
            var idCliente = Web.Insertar("INSERT INTO Cliente (Nombre) VALUES ('c')");
            Assert.Equal(idCliente, api.AsociarPoliticaConCliente(politica.Id, idCliente).Id);
            Assert.Equal(idCliente, api.ObtenerClientesPorPolitica(politica.Id).Single().Id);
            Assert.True(api.BorrarClientePorPolitica(politica.Id, idCliente));
            Assert.True(api.BorrarClientesPorPolitica(politica.Id));

            var empleado = BMPersonal.ObtenerEmpleadoPorLogin(Web.NuevoEmpleado());
            Assert.Equal(empleado.Id, api.AsociarPoliticaConEmpleado(politica.Id, empleado.Id).Id);
            // A policy id of 0 is refused with null.
            Assert.Null(api.AsociarPoliticaConEmpleado(0, empleado.Id));
            Assert.Equal(empleado.Id, api.ObtenerEmpleadosPorPolitica(politica.Id).Single().Id);
            Assert.True(api.BorrarEmpleadoPorPolitica(politica.Id, empleado.Id));
            Assert.Empty(api.ObtenerEmpleadosPorPolitica(politica.Id));
        }

        [Fact]
        public void Articulos_LinkListUnlink()
        {
            var politica = NuevaPolitica();
            var articulo = new ArticulosController().GuardarArticulo(new Articulo { Descripcion = "a" });
            var porMarca = new Clasificacion { IdPolitica = politica.Id, IdMarca = 7 };
            // Links by brand 7 rather than by article. The call fills porMarca.Id, which
            // BorrarArticuloPorPolitica uses below.
            Assert.True(api.AsociarPoliticaConArticulo(porMarca));
            api.AsociarPoliticaConArticulos(new Clasificaciones { new Clasificacion { IdPolitica = politica.Id, IdArticulo = articulo.Id } });
            // A classification without IdPolitica is refused with null.
            Assert.Null(api.AsociarPoliticaConArticulos(new Clasificaciones { new Clasificacion { IdArticulo = articulo.Id } }));
            var info = api.ObtenerInfoArticulosPorPolitica(politica.Id);
            // Both the brand and the article classifications are listed, but Articulos holds only
            // the one linked article.
            Assert.Equal(2, info.Clasificaciones.Count);
            Assert.Equal(articulo.Id, info.Articulos.Single().Id);
            Assert.True(api.BorrarArticuloPorPolitica(porMarca.Id));
            Assert.True(api.BorrarArticulosPorPolitica(politica.Id));
            Assert.Empty(api.ObtenerArticulosPorPolitica(politica.Id));
        }

        [Fact]
        public void Monederos_AddRemoveOneRemoveAll()
        {
            var politica = NuevaPolitica();
            // Two brackets share the lower limit 1000, and the listing below shows 1 and 3, so a
            // second save for the same limit replaces the first.
            foreach (var t in new[] { Tuple.Create(0m, 1m), Tuple.Create(1000m, 2m), Tuple.Create(1000m, 3m) })
                Assert.NotNull(api.AsociarPoliticaConMonedero(new Tabulador { IdPolitica = politica.Id, LimiteInferior = t.Item1, Porcentaje = t.Item2 }));
            // A bracket without IdPolitica is refused with null.
            Assert.Null(api.AsociarPoliticaConMonedero(new Tabulador { LimiteInferior = 1 }));
            Assert.Equal(new[] { 1m, 3m }, api.ObtenerTabuladoresPorPolitica(politica.Id).Select(t => t.Porcentaje));
            Assert.True(api.BorrarMonederoPorPolitica(politica.Id, 1000));
            // The 1000 bracket is already gone, so removing it again returns false, and only the 0
            // bracket remains.
            Assert.False(api.BorrarMonederoPorPolitica(politica.Id, 1000));
            Assert.Equal(0m, api.ObtenerTabuladoresPorPolitica(politica.Id).Single().LimiteInferior);
            Assert.True(api.BorrarMonederosPorPolitica(politica.Id));
            Assert.Empty(api.ObtenerTabuladoresPorPolitica(politica.Id));
        }

        [Fact]
        public void Promociones_AttachActivateCancel()
        {
            var politica = NuevaPolitica();
            var a = api.AsociarPoliticaConPromocion(new Promocion { IdPolitica = politica.Id, Descripcion = "MSI" });
            var b = api.AsociarPoliticaConPromocion(new Promocion { IdPolitica = politica.Id, Descripcion = "Regalo" });
            Assert.Null(api.AsociarPoliticaConPromocion(new Promocion { Descripcion = "x" }));
            // Reads the statuses of the policy's promotions in listing order, a first and then b.
            Func<Status[]> estados = () => api.ObtenerPromocionesPorPolitica(politica.Id).Select(p => p.Status).ToArray();
            Assert.Equal(new[] { Status.Activo, Status.Activo }, estados());
            Assert.True(api.CancelarPromocionPorId(a.Id));
            // Id 0 matches no promotion and returns false.
            Assert.False(api.CancelarPromocionPorId(0));
            Assert.Equal(new[] { Status.Cancelado, Status.Activo }, estados());
            Assert.True(api.ActivarPromocionPorId(a.Id));
            // CancelarPromociones(null) reads both ids from the query string, as
            // CancelarPoliticasCredito does.
            Web.Request("http://localhost/?ids=" + a.Id + "," + b.Id);
            Assert.All(api.CancelarPromociones(null), p => Assert.Equal(Status.Cancelado, p.Status));
            Assert.Equal(Status.Activo, api.ActivarPromociones(new[] { b.Id }).Single().Status);
            Assert.True(api.ActivarPromocionesPorPolitica(politica.Id));
            Assert.True(api.CancelarPromocionesPorPolitica(politica.Id));
            // CancelarPromocionesPorPolitica leaves both promotions cancelled, whatever
            // ActivarPromocionesPorPolitica set just before.
            Assert.Equal(new[] { Status.Cancelado, Status.Cancelado }, estados());
        }
    }
}
