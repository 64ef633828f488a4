/*
 * Drives the distribution API: postal codes, zones and vehicles; requests between branches and the
 * deliveries made from them; and transport orders that move stock for a transfer or deliver a
 * sale. Rows with no API here are inserted straight into the database. Stock enters through
 * BMAlmacenes, and Stock reads it back as a physical and available pair, so each order step can be
 * checked against worked quantities. Branches made with the same random group can supply each
 * other's requests. The static import of Web lets Insertar, Aleatorio and SignIn be called
 * unqualified.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Nyx.Controllers.API;
using Nyx.DataLibrary;
using Nyx.DataLibrary.Common;
using Nyx.Entities;
using Nyx.Models;
using Xunit;
using static Nyx.Tests.Web;

namespace Nyx.Tests
{
    public class DistribucionControllerTests
    {
        readonly DistribucionController api = new DistribucionController();

        /// <summary>
        /// Branches created with the same grupo value share a group, which the request and order
        /// tests need; the default of 0 is passed as it stands.
        /// </summary>
        static uint Sucursal(uint grupo = 0) { return SucursalesControllerTests.NuevaSucursal(grupo: grupo).Id; }

        /// <summary>Physical and available stock that enters the branch.</summary>
        static void Existencia(uint suc, uint art, uint cantidad)
        {
            // The physical entry must be saved and then applied, and both calls must return true.
            // Available stock is saved separately without an apply step, so both counts rise by
            // cantidad.
            var f = new ExistenciaFisica { IdSucursal = suc, IdArticulo = art, Movimiento = TipoMovimiento.Entrada, Cantidad = cantidad };
            Assert.True(BMAlmacenes.GuardarExistenciaFisica(f) && BMAlmacenes.AplicarExistenciaFisica(f.Id));
            BMAlmacenes.GuardarExistenciaDisponible(new ExistenciaDisponible { IdSucursal = suc, IdArticulo = art, Movimiento = TipoMovimiento.Entrada, Cantidad = cantidad });
        }

        static uint Articulo(uint suc, uint cantidad)
        {
            // Every article is described as art, which the detail-line lookup in the request test
            // compares against.
            var art = Insertar("INSERT INTO Articulo (Descripcion) VALUES ('art')");
            Existencia(suc, art, cantidad);
            return art;
        }

        /// <summary>
        /// Returns physical stock first and available second, the order used by the expected arrays
        /// such as {2, 2}.
        /// </summary>
        static uint[] Stock(uint suc, uint art) { return new[] { BMAlmacenes.ObtenerExistenciaFisica(suc, art), BMAlmacenes.ObtenerExistenciaDisponible(suc, art) }; }

        /// <summary>
        /// params lets a test pass either a single delivery or a whole array.
        /// </summary>
        static OrdenTransporteEntregasModel Carga(OrdenTransporte orden, params Entrega[] entregas) { return new OrdenTransporteEntregasModel { Orden = orden, Entregas = new Entregas(entregas) }; }

        /// <summary>
        /// surte is the branch that supplies the line. The peticion may be new or already saved,
        /// and the result holds the request and its deliveries.
        /// </summary>
        PeticionEntregasModel Pedir(uint surte, Peticion peticion, uint articulo, uint cantidad)
        {
            return api.AgregarDetallePeticion(new PeticionDetalleModel { IdSucursal = surte, Peticion = peticion, Detalle = new DetallePeticion { IdArticulo = articulo, Cantidad = cantidad } });
        }

        [Fact]
        public void PostalCodesZonesVehicles_SaveLookUpCancel()
        {
            Web.SignIn();
            // The city row gets IdEstado 0, and codigo is random, so codigo + 1 is also expected
            // to be free.
            uint ciudad = Insertar("INSERT INTO Ciudad (IdEstado, Nombre) VALUES (0, 'c')"), codigo = Aleatorio();
            var cp = api.GuardarCodigoPostal(new CodigoPostal { Codigo = codigo, Colonia = "Centro", IdCiudad = ciudad });
            var otro = api.GuardarCodigoPostal(new CodigoPostal { Codigo = codigo + 1, IdCiudad = ciudad });
            Assert.Equal("Centro", api.ObtenerCodigoPostalPorCodigo(codigo).Colonia);
            Assert.Equal(new[] { cp.Id, otro.Id }, api.ObtenerCodigosPostalesPorCiudad(ciudad, Status.Activo).Select(c => c.Id));
            Assert.Equal(Status.Cancelado, api.CancelarCodigoPostal(otro.Id).Status);
            // A cancelled code is no longer found by its code; the lookup returns null.
            Assert.Null(api.ObtenerCodigoPostalPorCodigo(codigo + 1));
            Assert.Contains(api.ObtenerCodigosPostales(Status.Activo), c => c.Id == cp.Id);
            Assert.Equal(Status.Cancelado, api.CancelarCodigosPostales(new[] { cp.Id }).Single().Status);

            var nombre = "z" + Aleatorio();
            var zona = api.GuardarZona(new Zona { Nombre = nombre });
            // Searching with the name minus its first two characters still finds the zone, so the
            // lookup matches part of the text.
            Assert.Equal(zona.Id, api.ObtenerZonasPorCiudad(nombre.Substring(2), Status.Activo, 1, 10).Single().Id);
            Assert.Contains(api.ObtenerZonas(Status.Todos, 0, 0), z => z.Id == zona.Id);
            Assert.Equal(Status.Cancelado, api.CancelarZonas(new[] { zona.Id }).Single().Status);
            Assert.Empty(api.ObtenerZonasPorCiudad(nombre, Status.Activo, 0, 0));
            // Cancelling Id 0 returns null.
            Assert.Null(api.CancelarZona(0));

            var v = api.GuardarVehiculo(new Vehiculo { Descripcion = "camión", Placas = "ABC" });
            Assert.Equal("ABC", api.ObtenerVehiculo(v.Id).Placas);
            Assert.Contains(api.ObtenerVehiculos(Status.Activo, 0, 0), x => x.Id == v.Id);
            Assert.Equal(Status.Cancelado, api.CancelarVehiculo(v.Id).Status);
            // The bulk cancel still returns a vehicle that is already cancelled.
            Assert.Equal(v.Id, api.CancelarVehiculos(new[] { v.Id }).Single().Id);
        }

        [Fact]
        public void Peticion_LinesSuppliedByBranches_ChangeProcessCancel()
        {
            Web.SignIn();
            var g = Aleatorio();
            // All three branches share a group. Article a has 5 units at surte and b has 5 at
            // otra.
            uint pide = Sucursal(g), surte = Sucursal(g), otra = Sucursal(g), a = Articulo(surte, 5), b = Articulo(otra, 5);
            var r = Pedir(surte, new Peticion { IdSucursal = pide, FechaRequerida = DateTime.Today }, a, 2);
            var p = r.Peticion;
            var e = r.Entregas.Single();
            // The first line makes one transfer delivery of 2 units from the supplying branch to
            // the requesting one.
            Assert.Equal(new[] { surte, pide, 2u }, new[] { e.IdSucursal, e.IdSucursalSolicita, e.Cantidad });
            Assert.Equal(TipoEntrega.Traspaso, e.Tipo);
            // A line supplied by another branch adds a second delivery to the same request.
            Assert.Equal(2, Pedir(otra, p, b, 1).Entregas.Count);
            var lineas = api.ObtenerDetallesPeticion(p.Id);
            Assert.Equal("art", api.ObtenerDetallePeticion(lineas[1].Id).Descripcion);
            lineas[0].Cantidad = 3;
            Assert.NotNull(api.GuardarDetallePeticion(lineas[0]));
            // With the second line deleted and the first raised to 3, only article a keeps
            // deliveries.
            Assert.True(api.EliminarDetallePeticion(lineas[1].Id));
            Assert.Equal(new[] { a }, api.ObtenerEntregasPorPeticiones(new[] { p.Id }).Select(x => x.IdArticulo));

            // Replacing the deliveries splits article a into 2 from surte and 1 from otra, and
            // they come back in the order given.
            var nuevas = api.CambiarEntregasPeticion(new PeticionEntregasModel { Peticion = p, Entregas = new Entregas {
                new Entrega { IdSucursal = surte, IdArticulo = a, Cantidad = 2 }, new Entrega { IdSucursal = otra, IdArticulo = a, Cantidad = 1 } } });
            Assert.Equal(new[] { surte, otra }, nuevas.Select(x => x.IdSucursal));
            // With true and otra the request comes back carrying only otra's delivery of 1; with
            // false it comes back with its single detail line.
            Assert.Equal(1u, api.ObtenerPeticion(p.Id, true, otra).Entregas.Single().Cantidad);
            Assert.Equal(a, api.ObtenerPeticion(p.Id, false, 0).Detalle.Single().IdArticulo);
            var sinEntregas = api.GuardarPeticion(new Peticion { IdSucursal = pide, Detalle = new DetallesPeticion { new DetallePeticion { IdArticulo = a, Cantidad = 1 } } });
            Assert.Single(api.ObtenerDetallesPeticion(sinEntregas.Id));
            // A request that has detail lines but no deliveries cannot be processed; the call
            // returns null.
            Assert.Null(api.ProcesarPeticion(sinEntregas));
            // sinEntregas has no required date, so the date filter leaves only p for the
            // requesting branch.
            Assert.Equal(p.Id, api.ObtenerPeticiones(new PeticionesModel { IdSucursal = pide, FechaRequeridaInicial = DateTime.Today }).Single().Id);
            // Queried from otra, the group listing includes both requests made by pide.
            Assert.Equal(2, api.ObtenerPeticionesPorGrupo(new PeticionesModel { IdSucursal = otra }).Count);
            Assert.Equal(otra, api.ObtenerPeticionesConEntregas(new PeticionesModel { IdSucursal = otra }).Single().Entregas.Single().IdSucursal);

            Assert.Equal(StatusPeticion.Procesada, api.ProcesarPeticion(p).Status);
            // Once processed, lines can no longer be saved and the request cannot be processed
            // again, but it can still be cancelled, which clears its deliveries.
            Assert.Null(api.GuardarDetallePeticion(lineas[0]));
            Assert.Null(api.ProcesarPeticion(p));
            Assert.Equal(StatusPeticion.Cancelada, api.CancelarPeticion(p.Id).Status);
            Assert.Empty(api.ObtenerEntregasPorPeticiones(new[] { p.Id }));
        }

        [Fact]
        public void OrdenTransporte_Transfer_DispatchTakesTheStockOut_FinishPutsItIn()
        {
            // The token is kept so the later Web.Request stays in the same signed-in session.
            var token = Web.SignIn();
            var g = Aleatorio();
            uint pide = Sucursal(g), surte = Sucursal(g), art = Articulo(surte, 5), chofer = Insertar("INSERT INTO Empleado (Nombre) VALUES ('chofer')");
            // Linking the employee to surte's staff is what makes it show up as surte's only
            // driver.
            Db.Execute("INSERT INTO SucursalPersonal (IdSucursal, IdPersonal) VALUES (@surte, @chofer)", new { surte, chofer });
            var vehiculo = api.GuardarVehiculo(new Vehiculo { Descripcion = "v" });
            var info = api.ObtenerInfoOrdenesTransporte(surte);
            Assert.Equal(chofer, info.Choferes.Single().Id);
            Assert.Contains(info.Vehiculos, x => x.Id == vehiculo.Id);
            // The group holds just the two branches created here.
            Assert.Equal(2, info.SucursalesDelGrupo.Count);

            var p = api.ProcesarPeticion(Pedir(surte, new Peticion { IdSucursal = pide }, art, 3).Peticion);
            Web.Request($"http://localhost/?ids={p.Id}&origen=TrasladoSinCosto", token); // the list as one value, before the origin
            // The ids argument is null, so the ids come from the query string set just above.
            var entregas = api.ObtenerEntregasPorOrigenes(TipoOrigenEntrega.TrasladoSinCosto, null).ToArray();
            var orden = api.AsignarEntregasOrdenTransporte(Carga(new OrdenTransporte { IdSucursal = surte, IdVehiculo = vehiculo.Id, IdChofer = chofer }, entregas));
            Assert.Equal(StatusOrdenTransporte.Pendiente, orden.Status);
            // Deliveries already on an order cannot go on a second one, and their request can no
            // longer be cancelled.
            Assert.Null(api.AsignarEntregasOrdenTransporte(Carga(new OrdenTransporte { IdSucursal = surte }, entregas)));
            Assert.Null(api.CancelarPeticion(p.Id));
            Assert.Equal(orden.Id, api.ObtenerOrdenesTransporte(new OrdenesTransporteModel { IdVehiculo = vehiculo.Id, Status = StatusOrdenTransporte.Pendiente }).Single().Id);
            // A pending order cannot be finalised; it has to be processed first.
            Assert.Null(api.FinalizarOrdenTransporte(orden));

            // Processing takes the 3 requested units out of surte: 5 - 3 = 2, both physical and
            // available.
            Assert.Equal(StatusOrdenTransporte.Procesada, api.ProcesarOrdenTransporte(new OrdenTransporte { Id = orden.Id, KmInicial = 100 }).Status);
            Assert.Equal(new uint[] { 2, 2 }, Stock(surte, art));
            // A processed order can be neither cancelled nor have its deliveries removed.
            Assert.Null(api.CancelarOrdenTransporte(orden.Id));
            Assert.False(api.DesasignarEntregasOrdenTransporte(Carga(orden, entregas)));
            // Finishing puts the 3 units into pide, which had none, so its stock becomes {3, 3}.
            Assert.Equal(StatusOrdenTransporte.Finalizada, api.FinalizarOrdenTransporte(new OrdenTransporte { Id = orden.Id, KmFinal = 180 }).Status);
            Assert.Equal(new uint[] { 3, 3 }, Stock(pide, art));
            var o = api.ObtenerOrdenTransporte(orden.Id);
            // Both kilometre readings are stored, and the delivery's origin is the request Id.
            Assert.Equal(new[] { 100u, 180u, p.Id }, new[] { o.KmInicial, o.KmFinal, o.Entregas.Single().IdOrigen });
            // An order that is already finished cannot be finished again.
            Assert.Null(api.FinalizarOrdenTransporte(o));
        }

        [Fact]
        public void OrdenTransporte_Sale_AssignSplitUnassignCancel_FinishDeliversTheSale()
        {
            Web.SignIn();
            var t = new VentasControllerTests.Tienda();
            uint a = t.Articulo(), otra = Sucursal();
            var v = t.Procesada(VentasControllerTests.Linea(a, 3));
            // The sale's pending delivery is not saved yet (Id 0) and covers all 3 units from the
            // store's branch.
            var falta = api.ObtenerEntregasPorOrigen(TipoOrigenEntrega.VentaAEntregar, v.Id).Single();
            Assert.Equal(new[] { 0u, 3u, t.IdSucursal }, new[] { falta.Id, falta.Cantidad, falta.IdSucursal });
            // Asking for 4 units when the sale has only 3 is refused.
            falta.Cantidad = 4;
            Assert.Null(api.AsignarEntregasOrdenTransporte(Carga(new OrdenTransporte { IdSucursal = t.IdSucursal }, falta)));
            falta.Cantidad = 3;
            var orden = api.AsignarEntregasOrdenTransporte(Carga(new OrdenTransporte { IdSucursal = t.IdSucursal }, falta));
            var entrega = orden.Entregas.Single();
            // Once assigned, the saved delivery is listed under the Venta origin, and sale
            // tracking shows the order.
            Assert.Equal(entrega.Id, api.ObtenerEntregasPorOrigen(TipoOrigenEntrega.Venta, v.Id).Single().Id);
            Assert.Equal(orden.Id, new VentasController().ObtenerRastreoVenta(v.Id).OrdenesTransporte.Single().Id);

            // Splits the order's delivery between the store branch and otra. The parts must add up
            // to the delivery: 2 + 2 = 4 is refused, and 1 + 2 = 3 is accepted.
            Func<uint, uint, EntregasOrigen> cambiar = (aqui, alla) => api.CambiarOrigenEntrega(new OrdenTransporteEntregasModel { IdOrden = orden.Id, IdEntrega = entrega.Id,
                Entregas = new Entregas { new Entrega { IdSucursal = t.IdSucursal, Cantidad = aqui }, new Entrega { IdSucursal = otra, Cantidad = alla } } });
            Assert.Null(cambiar(2, 2));
            var partes = cambiar(1, 2);
            Assert.Equal(new[] { t.IdSucursal, otra }, partes.Select(e => e.IdSucursal));
            // Processing is refused at this point. The later run succeeds after Existencia adds 1
            // unit at the store and 2 at otra, exactly the split.
            Assert.Null(api.ProcesarOrdenTransporte(orden));
            Assert.True(api.DesasignarEntregasOrdenTransporte(Carga(orden, partes[1])));
            Assert.Equal(StatusOrdenTransporte.Cancelada, api.CancelarOrdenTransporte(orden.Id).Status);
            // Cancelling the order keeps both split parts as deliveries of the sale, including the
            // part removed from the order.
            Assert.Equal(partes.Select(e => e.Id), api.ObtenerEntregasPorOrigen(TipoOrigenEntrega.Venta, v.Id).Select(e => e.Id));

            Existencia(t.IdSucursal, a, 1);
            Existencia(otra, a, 2);
            var nueva = api.AsignarEntregasOrdenTransporte(Carga(new OrdenTransporte { IdSucursal = t.IdSucursal }, partes.ToArray()));
            Assert.NotNull(api.ProcesarOrdenTransporte(nueva));
            // Processing takes otra's 2 units out, leaving 0 there.
            Assert.Equal(0u, BMAlmacenes.ObtenerExistenciaFisica(otra, a));
            // The sale stays PorEntregar after processing and becomes Entregada only when the
            // order is finished, with all 3 units recorded across two deliveries.
            Assert.Equal(StatusVenta.PorEntregar, new VentasController().ObtenerVenta(v.Id).Status);
            Assert.NotNull(api.FinalizarOrdenTransporte(nueva));
            Assert.Equal(StatusVenta.Entregada, new VentasController().ObtenerVenta(v.Id).Status);
            Assert.Equal(3u, new VentasController().ObtenerDetalleVentaPorArticulo(v.Id, a).Entregados);
            Assert.Equal(2, BMVentas.ObtenerEntregasPorVenta(v.Id).Count);
        }

        [Fact]
        public void EntregasScreen_OpensForExits()
        {
            var login = Web.NuevoEmpleado();
            Web.SignIn(login);
            // Calls the MVC screen controller, whose Entregas action has to set ViewBag.Tipo to
            // Salida alongside the signed-in user's profile.
            var r = (ViewResult)new Nyx.Controllers.DistribucionController().Entregas();
            Assert.Equal(login, Assert.IsType<UserProfile>(r.Model).NickName);
            Assert.Equal(TipoMovimiento.Salida, (TipoMovimiento)r.ViewBag.Tipo);
        }
    }
}
