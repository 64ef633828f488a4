/*
 * Exercises the technical-service API end to end against the database. Each test instance inserts
 * its own workshop, creates orders tied to it and walks them through saving, processing, follow-up
 * notes, hand-back, finishing, cancelling and settling with supplier credit notes. The assertions
 * pin the status each step leaves and which calls answer null once an order has left the state
 * they accept. The last test also reads the Excel export back from the response.
 */
using System;
using System.Linq;
using System.Web;
using Nyx.Controllers.API;
using Nyx.Entities;
using Nyx.Models;
using Xunit;
using static Nyx.Entities.StatusOrdenServicio;

namespace Nyx.Tests
{
    public class ServicioTecnicoControllerTests
    {
        readonly ServicioTecnicoController api = new ServicioTecnicoController();

        /// <summary>
        /// xUnit builds a new instance for every test, so every test gets a workshop of its own.
        /// The random name keeps the inserts from colliding, and filtering by this id keeps other
        /// tests' orders out of the counts.
        /// </summary>
        readonly uint taller = Web.Insertar("INSERT INTO Taller (Nombre) VALUES (@n)", new { n = Guid.NewGuid().ToString("N") });

        /// <summary>A customer's order sent to the new workshop.</summary>
        OrdenServicio EnTaller()
        {
            // Processing is what moves an order with a workshop from Pendiente to Procesada. The
            // symptom and branch 3 reappear in the spreadsheet that the export test reads.
            var o = api.GuardarOrdenServicio(new OrdenServicio { Origen = OrigenServicio.Directo, IdSucursal = 3, IdTaller = taller, NombreCliente = "c", Sintoma = "no enciende" });
            return api.ProcesarOrdenServicio(o);
        }

        [Fact]
        public void Talleres_LookUpListAndScreenData()
        {
            Web.SignIn();
            Assert.Equal(Status.Activo, api.ObtenerTaller(taller).Status);
            Assert.Contains(api.ObtenerTalleres(Status.Activo, 0, 0), t => t.Id == taller);
            Assert.Contains(api.ObtenerInfoOrdenesServicio().Talleres, t => t.Id == taller);
        }

        [Fact]
        public void Orden_SavedProcessedHandedBackWithLetterAndFinished_FollowUp_Search()
        {
            Web.SignIn();
            var o = api.GuardarOrdenServicio(new OrdenServicio { IdTaller = taller, Sintoma = "s" });
            Assert.Equal(Pendiente, api.ObtenerOrdenServicio(o.Id).Status);
            o.Observaciones = "cambiada";
            Assert.Equal("cambiada", api.ProcesarOrdenServicio(o).Observaciones);
            Assert.Equal(Procesada, api.ObtenerOrdenServicio(o.Id).Status);
            // Once processed, the order can no longer go through GuardarOrdenServicio, which
            // answers null.
            Assert.Null(api.GuardarOrdenServicio(o));

            var nota = api.GuardarSeguimiento(new SeguimientoServicio { IdOrden = o.Id, Caso = "en revisión" });
            Assert.Equal("en revisión", api.ObtenerSeguimiento(nota.Id).Caso);
            Assert.Equal(nota.Id, api.ObtenerInfoOrdenServicio(o.Id).Seguimientos.Single().Id);
            Assert.Single(api.ObtenerSeguimientos(new SeguimientoServicioModel { IdOrden = o.Id, FechaInicial = DateTime.Today, FechaFinal = DateTime.Today }));

            var filtro = new OrdenesServicioModel { IdTaller = taller, FechaInicial = DateTime.Today, FechaFinal = DateTime.Today };
            // No hand-back has been recorded yet, so the filter for orders with deliveries finds
            // nothing.
            Assert.Empty(api.ObtenerOrdenesServicioConEntregas(filtro));
            var entrega = new FinalizarServicioModel { Servicio = o, IdSucursalEntrega = 9, Devolucion = true, IdProveedor = 4, Autorizacion = "A-1" };
            // With Finalizar unset, the hand-back is stored with its supplier and authorisation
            // but the order stays Procesada. The letter and credit-note lookups below read those
            // values.
            Assert.Equal(Procesada, api.FinalizarOrdenServicio(entrega).Status);
            Assert.Equal(o.Id, api.ObtenerOrdenesServicioConEntregas(filtro).Single().Id);
            Assert.Equal("A-1", api.Traercartacambio2x(o.Id).Autorizacion);
            Assert.Equal(4u, api.Obtenernotasdecredito2(new obtenernotasdecreditoModel { Servicio = o }).IdProveedor);

            // Sending the same model again with Finalizar set closes the order, marks it with the
            // exchange letter and keeps branch 9 as the delivery branch.
            entrega.Finalizar = true;
            entrega.Devolucion = false;
            var fin = api.FinalizarOrdenServicio(entrega);
            Assert.True(fin.Status == Finalizada && fin.CartaCambio && fin.IdSucursalEntrega == 9);
            // A finished order can no longer be cancelled, and the search still reports it as
            // Finalizada.
            Assert.Null(api.CancelarOrdenServicio(o.Id));
            Assert.Equal(Finalizada, api.ObtenerOrdenesServicio(filtro).Single().Status);
        }

        [Fact]
        public void Cancelar_OnlyOpenOrders_NoMoreFollowUpOrProcessing()
        {
            Web.SignIn();
            var sinTaller = api.GuardarOrdenServicio(new OrdenServicio { Sintoma = "s" });
            // Without a workshop, processing leaves the order Pendiente.
            Assert.Equal(Pendiente, api.ProcesarOrdenServicio(sinTaller).Status);
            var o = EnTaller();
            Assert.Equal(Cancelada, api.CancelarOrdenServicio(o.Id).Status);
            // After cancelling, adding a follow-up note answers null and finishing leaves the
            // status Cancelada.
            Assert.Null(api.GuardarSeguimiento(new SeguimientoServicio { IdOrden = o.Id, Caso = "c" }));
            Assert.Equal(Cancelada, api.FinalizarOrdenServicio(new FinalizarServicioModel { Servicio = o, IdSucursalEntrega = 1, Finalizar = true }).Status);
        }

        [Fact]
        public void FinalizarTotal_WithCreditNotesThatSettleNoOtherOrder()
        {
            Web.SignIn();
            var folio = Web.Unico();
            // A supplier credit note of 300 with a unique folio, so the lookup by series and folio
            // below finds exactly this one.
            var nc = Web.Insertar("INSERT INTO ComprobanteProveedor (IdProveedor, Fecha, Serie, Folio, Total, Tipo) VALUES (4, NOW(), 'NC', @folio, 300, 2)", new { folio });
            var nota = api.obtenernotasdecredito(new obtenernotasdecreditoModel { numserie = "NC", numfolio = folio }).Single();
            Assert.Equal(nc, nota.Id);
            var o = EnTaller();
            var notas = new ComprobantesProveedor { nota };
            Assert.Equal(Finalizada, api.FinalizarOrdenServiciototal(new FinalizarServiciototalModel { idServicio = o.Id, notasdecredito = notas }).Status);
            // Settling ties the credit note to this order, as the lookup by voucher id shows.
            Assert.Equal(o.Id, api.obtenernotasdecreditoservicio(new obtenernotasdecreditoModel { idcomprobante = nc }).Single().IdServicio);
            var otra = EnTaller();
            // The same note is not accepted for a second order, so that order stays Procesada.
            Assert.Equal(Procesada, api.FinalizarOrdenServiciototal(new FinalizarServiciototalModel { idServicio = otra.Id, notasdecredito = notas }).Status);
        }

        [Fact]
        public void ExportarExcel_WritesAWorkbookOfTheOrdersFound()
        {
            Web.Request();
            // Before signing in, authorisation for the export action answers Unauthorized.
            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, Web.Authorize<ServicioTecnicoController>("ObtenerOrdenesServicioExcell2").StatusCode);
            Web.SignIn();
            EnTaller();
            var salida = new System.IO.MemoryStream();
            // The action writes the workbook to the current response and returns null. The test
            // therefore captures the response through its filter and opens the bytes as an Excel
            // package.
            HttpContext.Current.Response.Filter = salida;
            Assert.Null(api.ObtenerOrdenesServicioExcell2(new OrdenesServicioModel { IdTaller = taller }));
            using (var libro = new OfficeOpenXml.ExcelPackage(new System.IO.MemoryStream(salida.ToArray())))
            {
                var hoja = libro.Workbook.Worksheets["Rec"];
                // Row 3 holds the headers and row 4 the single order of this workshop, so the
                // table spans A3:Z4. Column 18 is the symptom, and column 21 is the branch, read
                // as text.
                Assert.Equal(new object[] { "SINTOMA", "no enciende", "SUCURSAL", "3", "A3:Z4" },
                    new[] { hoja.Cells[3, 18].Value, hoja.Cells[4, 18].Value, hoja.Cells[3, 21].Value, hoja.Cells[4, 21].Text, hoja.Tables[0].Address.Address });
            }
        }
    }
}
