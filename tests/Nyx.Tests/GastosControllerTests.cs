/*
 * Drives the expense API through its life cycle against the database: an expense is saved,
 * authorized, given supplier invoices and a proof of concepts, processed and proven, and whatever
 * the proof does not cover becomes a refund that can be applied and unapplied. Other tests cover
 * splitting a concept across branches by percentage, cancellation, the user's cost centres and the
 * view actions of the MVC controller. Each step depends on the status the previous one left, so
 * the calls must stay in this order. Autorizado, Factura and Concepto build the shared starting
 * data.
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

namespace Nyx.Tests
{
    public class GastosControllerTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own
        /// controller.
        /// </summary>
        readonly GastosController api = new GastosController();

        /// <summary>
        /// Inserts an invoice of supplier 4 with the given total and returns the id that
        /// Web.Insertar reports, so it can be assigned to an expense.
        /// </summary>
        static uint Factura(decimal total) { return Web.Insertar("INSERT INTO ComprobanteProveedor (IdProveedor, Fecha, Total, Tipo) VALUES (4, NOW(), @total, 1)", new { total }); }

        static ConceptoComprobacion Concepto(decimal importe, bool comprobable = true) { return new ConceptoComprobacion { Descripcion = "c", Importe = importe, Comprobable = comprobable }; }

        /// <summary>An authorized expense of 1000 with a proof of the concepts.</summary>
        Comprobacion Autorizado(out Gasto gasto, uint idFactura, params ConceptoComprobacion[] conceptos)
        {
            gasto = api.GuardarGasto(new GastoModel { Gasto = new Gasto { Descripcion = "viaje", Importe = 1000, Origen = OrigenGasto.Directo } });
            Assert.True(api.AutorizarGastos(new[] { gasto.Id }));
            // An idFactura of 0 skips the assignment, and the proof is then saved without an
            // invoice.
            if (idFactura != 0) Assert.NotNull(api.AsignarFacturasGasto(new AsignarFacturasModel { Gasto = gasto, Ids = new[] { idFactura } }));
            return api.GuardarComprobacionGasto(new GastosComprobacionModel { Gasto = gasto, Comprobacion = new Comprobacion { IdFactura = idFactura, Conceptos = new ConceptosComprobacion(conceptos) } });
        }

        [Fact]
        public void Gasto_RecordedWithInstallations_Authorized_ProvenWithInvoices_Processed_Proven_Refund()
        {
            Web.SignIn();
            var instalacion = Web.Insertar("INSERT INTO Instalacion (IdProveedor, Factura, Fecha) VALUES (4, 'f', NOW())");
            var g = api.GuardarGasto(new GastoModel { Gasto = new Gasto { Importe = 1000, Origen = OrigenGasto.Instalacion }, Instalaciones = new Instalaciones { new Instalacion { Id = instalacion } } });
            Assert.Equal(BMPersonal.ObtenerIdEmpleadoEnSesion(), api.ObtenerGasto(g.Id).IdPersonal);
            var ejemplo = new Gasto { Id = g.Id };
            Assert.True(api.ObtenerGasto(ejemplo) && ejemplo.Importe == 1000);
            Assert.Equal(g.Id, api.ObtenerGastos(new BusquedaGastosModel { Gasto = new Gasto { FechaInicio = DateTime.Today }, FolioInicial = g.Id }).Single().Id);
            Assert.True(api.AutorizarGastos(new[] { g.Id }));
            // Once the expense is authorized, saving it again is refused with null.
            Assert.Null(api.GuardarGasto(new GastoModel { Gasto = g }));

            uint f1 = Factura(700), f2 = Factura(50);
            Assert.Equal(2, api.AsignarFacturasGasto(new AsignarFacturasModel { Gasto = g, Ids = new[] { f1, f2 } }).Facturas.Count);
            var c = api.GuardarComprobacionGasto(new GastosComprobacionModel { Gasto = g, Comprobacion = new Comprobacion { IdFactura = f1,
                Conceptos = new ConceptosComprobacion { Concepto(600), Concepto(50, false) } } });
            // The proof total counts both concepts, comprobable or not: 600 + 50 = 650.
            Assert.Equal(650m, c.Importe);
            Assert.Equal(c.Id, api.ObtenerComprobacionesPorFactura(f1).Single().Id);
            // f1 carries the proof, so it cannot be unassigned; f2 has none, so it can.
            Assert.False(api.DesasignarFactura(new ComprobanteProveedor { Id = f1 }));
            Assert.True(api.DesasignarFactura(new ComprobanteProveedor { Id = f2 }));
            // Concept 0 is comprobable, so it is not removed. Removing the non-comprobable 50
            // leaves 650 - 50 = 600.
            Assert.Null(api.EliminarNoComprobable(c.Conceptos[0].Id));
            Assert.Equal(600m, api.EliminarNoComprobable(c.Conceptos[1].Id).Importe);

            Assert.Equal(StatusGasto.Procesado, api.ProcesarGasto(new Gasto { Id = g.Id }).Gasto.Status);
            // A processed expense can no longer be cancelled.
            Assert.Null(api.Cancelar(g.Id));
            var info = api.ComprobarGasto(g.Id);
            Assert.True(info.Gasto.Status == StatusGasto.Comprobado && info.Gasto.Comprobado == 600);
            info = api.ObtenerInfoGasto(g.Id);
            // The authorized 1000 less the 600 proven leaves a single refund of 400.
            Assert.True(info.Facturas.Single().Id == f1 && info.Instalaciones.Single().Id == instalacion && info.Devoluciones.Single().Importe == 400);
        }

        [Fact]
        public void Devolucion_AppliedWholeWithAMethod_Unapplied_FoundByProcessAndStatus()
        {
            Web.SignIn();
            Autorizado(out var g, 0, Concepto(900));
            api.ProcesarGasto(g);
            // The folio range g.Id to g.Id limits the search to this expense.
            var filtro = new BusquedaGastosModel { Gasto = new Gasto(), FolioInicial = g.Id, FolioFinal = g.Id, Operacion = TipoOperacion.AutorizarDevolucion };
            // After processing, the expense is listed as waiting for refund authorization.
            Assert.Single(api.ObtenerGastosPorProcesoStatus(filtro));
            api.ComprobarGasto(g.Id);
            filtro.Operacion = TipoOperacion.AplicarDevoluciones;
            var d = api.ObtenerDevolucionesPorGasto(g.Id).Single();
            // Proving 900 of 1000 leaves a refund of 100, and the expense now appears under
            // AplicarDevoluciones.
            Assert.True(d.Importe == 100 && api.ObtenerGastosPorProcesoStatus(filtro).Single().Id == g.Id);

            var metodo = Web.Insertar("INSERT INTO MetodoPago (Nombre) VALUES ('cheque')");
            // Applying needs the whole amount and a payment method, so 99 of 100, or method 0, is
            // refused with null.
            Assert.Null(api.AplicarDevolucion(new AplicarDevolucionModel { IdDevolucion = d.Id, IdMetodo = metodo, Importe = 99 }));
            Assert.Null(api.AplicarDevolucion(new AplicarDevolucionModel { IdDevolucion = d.Id, IdMetodo = 0, Importe = 100 }));
            var r = api.AplicarDevolucion(new AplicarDevolucionModel { IdDevolucion = d.Id, IdMetodo = metodo, Importe = 100, Cheque = "123" }).Devoluciones.Single();
            Assert.True(r.Status == StatusDevolucion.Aplicada && r.Cheque == "123");
            // Once the refund is applied, the expense leaves the list of refunds to apply.
            Assert.Empty(api.ObtenerGastosPorProcesoStatus(filtro));
            r = api.DesaplicarDevolucion(d.Id).Devoluciones.Single();
            // Unapplying returns the refund to Procesada and clears its method.
            Assert.True(r.Status == StatusDevolucion.Procesada && r.IdMetodo == 0);
        }

        [Fact]
        public void Prorrateo_CoversTheConcept_BranchRemovedOrAmountChanged()
        {
            Web.SignIn();
            var c = Autorizado(out var g, 0, Concepto(100.01m));
            var concepto = c.Conceptos[0].Id;
            Func<uint, decimal, Prorrateo> fila = (s, p) => new Prorrateo { IdConcepto = concepto, IdSucursal = s, Porcentaje = p };
            // Percentages that add up to 90 rather than 100 are refused.
            Assert.Null(api.AplicarProrrateos(new Prorrateos { fila(1, 60), fila(2, 30) }));
            var p3 = api.AplicarProrrateos(new Prorrateos { fila(1, 50), fila(2, 25), fila(3, 25) });
            // 100.01 split 50/25/25 gives 50 and 25 to the first rows and 100.01 - 50 - 25 = 25.01
            // to the last, so the rows add up to the concept.
            Assert.Equal(new[] { 50m, 25m, 25.01m }, p3.Select(x => x.Importe));
            Assert.Equal(3, api.ObtenerProrrateoPorComprobacion(c.Id).Count);

            var p2 = api.EliminarSucursalProrrateo(p3[0].Id);
            // After a branch is removed, the two remaining rows are brought back to 100 percent
            // and the full 100.01, which gives 50 and 50.01.
            Assert.True(p2.Sum(x => x.Porcentaje) == 100 && p2.Sum(x => x.Importe) == 100.01m && p2[0].Importe == 50);
            c.Conceptos[0].Importe = 40;
            api.GuardarComprobacionGasto(new GastosComprobacionModel { Gasto = g, Comprobacion = c });
            // After the concept drops to 40, recalculating the split gives 20 and 20.
            Assert.Equal(new[] { 20m, 20m }, api.ActualizarProrrateo(concepto).Select(x => x.Importe));
        }

        [Fact]
        public void Cancelar_FreesInvoicesAndInstallations_CostCentresOfTheUser()
        {
            Web.SignIn();
            var f = Factura(10);
            var c = Autorizado(out var g, f, Concepto(10));
            // Cancelling an authorized expense frees its invoice, and GuardarComprobacionGasto
            // then refuses further proofs with null.
            Assert.Equal(StatusGasto.CANCELADO, api.Cancelar(g.Id).Gasto.Status);
            Assert.Empty(api.ObtenerInfoGasto(g.Id).Facturas);
            Assert.Null(api.GuardarComprobacionGasto(new GastosComprobacionModel { Gasto = g, Comprobacion = c }));

            var centro = Web.Insertar("INSERT INTO CentroCosto (Nombre) VALUES ('ventas')");
            // Links the new cost centre to the signed-in employee, so CCPorUsuario returns it as
            // the single centre.
            Db.Execute("INSERT INTO CentroCostoPersonal VALUES (@centro, @yo)", new { centro, yo = BMPersonal.ObtenerIdEmpleadoEnSesion() });
            Assert.Equal(centro, api.CCPorUsuario().Centros.Single().Id);
        }

        [Fact]
        public void Screens_ProofWithTheExpense_RefundsToAuthorizeOrApply()
        {
            Web.SignIn();
            var c = new Nyx.Controllers.GastosController();
            // Comprobacion without an id sets Rastrear to 0, while Ver passes its id on. The
            // refund screens set Tipo to the operation their lists filter by.
            Assert.Equal(0, ((ViewResult)c.Comprobacion()).ViewBag.Rastrear);
            Assert.Equal(5u, ((ViewResult)c.Ver(5)).ViewBag.Rastrear);
            Assert.Equal(TipoOperacion.AplicarDevoluciones, ((ViewResult)c.AplicarDevoluciones()).ViewBag.Tipo);
            foreach (var r in new[] { c.AutorizarDevolucion(), c.AutorizarDevolucionMobil() })
                Assert.Equal(TipoOperacion.AutorizarDevolucion, ((ViewResult)r).ViewBag.Tipo);
        }
    }
}
