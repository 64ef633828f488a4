/*
 * Exercises the tax-document API against a sale set up by Venta(). The tests generate invoices
 * from a sale, emit them to XML and PDF, cancel them and build documents from commissions. They
 * also save free documents and their lines, process credit notes and settle payments against a
 * document. Venta() sets up the fields the tests share, so it must run first in each test. It
 * signs in, builds a store, opens a register with its own series and records a processed sale.
 * Then it links a new customer and company name to that sale.
 */
using System.IO;
using System.Linq;
using Nyx.Controllers.API;
using Nyx.DataLibrary.Common;
using Nyx.Entities;
using Nyx.Models;
using Telnotra.Helpers;
using Xunit;

namespace Nyx.Tests
{
    public class ComprobantesControllerTests
    {
        readonly ComprobantesController api = new ComprobantesController();
        readonly CajasController cajas = new CajasController();
        /// <summary>
        /// Filled by Venta(); holds the branch and articles the sale used.
        /// </summary>
        VentasControllerTests.Tienda tienda;
        MovimientoCaja sesion;
        uint cliente, razon;

        /// <summary>A sale of 100 to a customer's company name; a session at a register of its own series.</summary>
        Venta Venta()
        {
            Web.SignIn();
            tienda = new VentasControllerTests.Tienda();
            // The series "S" plus the branch id is unique per branch, which lets the tests assert
            // the series of generated documents.
            cajas.GuardarCaja(new Caja { IdSucursal = tienda.IdSucursal, Nombre = "c", Serie = "S" + tienda.IdSucursal });
            sesion = cajas.ObtenerSesion(tienda.IdSucursal);
            var v = tienda.Procesada(VentasControllerTests.Linea(tienda.Articulo(), 1));
            cliente = Web.Insertar("INSERT INTO Cliente (Nombre) VALUES ('c')");
            razon = Web.Insertar("INSERT INTO RazonSocial (Nombre, Rfc) VALUES ('Razón', 'AAA010101AAA')");
            // Links the customer to the company name and points the sale at both, so generated
            // invoices carry the company's RFC.
            Db.Execute("INSERT INTO ClienteRazonSocial VALUES (@cliente, @razon); UPDATE Venta SET IdCliente = @cliente, IdRazonSocial = @razon WHERE Id = @Id", new { cliente, razon, v.Id });
            return v;
        }

        /// <summary>
        /// A single concept of two units, so the document totals twice the price: Linea(10, 7)
        /// totals 20.
        /// </summary>
        static Conceptos Linea(decimal precio, uint articulo = 0) { return new Conceptos { new Concepto { IdArticulo = articulo, Cantidad = 2, Precio = precio } }; }

        [Fact]
        public void Generar_ForASale_LenderPartApart_LookUps()
        {
            var v = Venta();
            // Records a payment of 30 against the sale of 100, which GenerarComprobantes is
            // expected to split into its own document.
            Db.Execute("INSERT INTO Pago (IdVenta, Tipo, Importe, FechaPago, FechaProgramada) VALUES (@Id, 2, 30, NOW(), NOW())", v);
            var r = api.GenerarComprobantes(v.Id, sesion.Id);
            Assert.Equal(Logical.Si, r.Venta.Facturada);
            // The sale of 100 becomes two documents, 100 − 30 = 70 from Sistema and the 30 from
            // the other origin, both in the register's S series.
            Assert.Equal(new[] { "Sistema 70 S", "UltraCredito 30 S" }, r.Comprobantes.Select(c => c.Origen + " " + c.Importe.ToString("0") + " " + c.Serie[0]));
            var f = r.Comprobantes[0];
            Assert.Equal("AAA010101AAA Factura Pendiente", f.RFC + " " + f.Tipo + " " + f.Status);
            // Generating again, with session 0, still returns the same two documents rather than
            // adding more.
            Assert.Equal(2, api.GenerarComprobantes(v.Id, 0).Comprobantes.Count);
            Assert.Equal(70m, api.ObtenerComprobante(f.Id).Conceptos.Single().Precio);
            Assert.Equal(f.Id, api.ObtenerComprobantePorFolio(TipoComprobante.Factura, f.Serie, f.Folio).Id);
            Assert.Equal(f.Id, api.ObtenerComprobantes(new ComprobantesModel { IdVenta = v.Id, Origen = OrigenComprobante.Sistema, Status = StatusComprobante.Pendiente }).Single().Id);
            // Both documents count as invoices of this customer.
            Assert.Equal(2, api.ObtenerFacturasPorCliente(cliente, TipoComprobante.Factura).Count);
        }

        [Fact]
        public void Emitir_StampsWritesFilesOnce_CancelVerify()
        {
            var v = Venta();
            var c = api.GenerarComprobantes(v.Id, sesion.Id).Comprobantes.Single();
            Assert.Equal(v.Detalle[0].IdArticulo, api.ObtenerConceptos(c.Id).Single().IdArticulo);
            // With preview set nothing is stamped, so the document stays pending.
            Assert.Equal(StatusComprobante.Pendiente, api.EmitirComprobante(new EmitirComprobanteModel { comprobante = c, preview = true }).Status);
            var e = api.EmitirComprobante(new EmitirComprobanteModel { comprobante = c, t1 = "G03" });
            // Emission writes the stamped XML under the APL.XMLPath setting, and the file must
            // hold the stamp's UUID attribute.
            Assert.Contains("UUID=\"" + e.Timbre.UUID, File.ReadAllText(ResourceHelper.GetAppSetting("APL.XMLPath") + e.NombreXML));
            // The PDF uses the XML's file name with "xml" replaced by "pdf", under APL.PDFPath.
            Assert.True(File.Exists(ResourceHelper.GetAppSetting("APL.PDFPath") + e.NombreXML.Replace("xml", "pdf")));
            Assert.Equal(100m, new VentasController().ObtenerTotalfacturaxml(0, e.NombreXML));
            // A stamped document cannot be emitted again or take new concepts.
            Assert.Null(api.EmitirComprobante(new EmitirComprobanteModel { comprobante = c }));
            Assert.Null(api.GuardarConcepto(new Concepto { IdComprobante = c.Id, Cantidad = 1, Precio = 5 }));
            Assert.Equal(Status.Cancelado, api.CancelarComprobante(c.Id).Timbre.Status);
            // A second cancellation returns null.
            Assert.Null(api.CancelarComprobante(c.Id));
            Assert.Equal(new[] { "Cancelado", "Pendiente" }, api.VerificarComprobantesCanceladosPorVenta(v.Id).Select(s => s.Status + ""));
        }

        [Fact]
        public void Comisiones_InvoicedOnce_Linked()
        {
            Venta();
            var p = Web.Insertar("INSERT INTO Pago (IdVenta, IdMovimiento, Tipo, Importe, FechaPago, FechaProgramada) VALUES (0, @Id, 5, 20, NOW(), NOW())", sesion);
            var m = new ComprobanteComisionesModel { IdMovimiento = sesion.Id, IdSucursal = tienda.IdSucursal, Comisiones = new Pagos { new Pago { Id = p } } };
            var c = api.GenerarComprobantePorComisiones(m);
            // The document totals the 20 of the single commission payment.
            Assert.Equal(20m, c.Importe);
            Assert.Equal(p, cajas.ObtenerComisionesPorComprobante(c.Id).Single().Id);
            // The same commissions cannot be invoiced twice.
            Assert.Null(api.GenerarComprobantePorComisiones(m));
        }

        [Fact]
        public void Guardar_CustomersCompanyName_LinesTotalIt()
        {
            Venta();
            var c = api.GuardarComprobante(new GuardarComprobanteModel { IdCliente = cliente, Comprobante = new Comprobante { IdRazonSocial = razon, IdMovimiento = sesion.Id, Conceptos = Linea(10, 7) } });
            // Linea(10, 7) gives 2 × 10 = 20, in the register's series.
            Assert.Equal("20 S" + tienda.IdSucursal, c.Importe.ToString("0") + " " + c.Serie);
            var l = api.ObtenerConceptoPorArticulo(c.Id, 7);
            l.Cantidad = 3;
            // Raising the quantity to 3 gives 30; the extra 1 × 5 concept brings the document to
            // 35.
            api.GuardarConcepto(l);
            var otra = api.GuardarConcepto(new Concepto { IdComprobante = c.Id, Cantidad = 1, Precio = 5 });
            Assert.Equal(35m, api.ObtenerComprobante(c.Id).Importe);
            Assert.True(api.EliminarConcepto(otra.Id));
            // With the extra concept deleted, only the 3 × 10 = 30 line remains.
            Assert.Equal(30m, api.ObtenerConceptos(c.Id).Single().Importe);
            Assert.True(api.EliminarConceptos(c.Id));
            Assert.Empty(api.ObtenerConceptos(c.Id));
            // The company name is not linked to that customer id, so the document is refused.
            Assert.Null(api.GuardarComprobante(new GuardarComprobanteModel { IdCliente = cliente + 1, Comprobante = new Comprobante { IdRazonSocial = razon } }));
        }

        [Fact]
        public void NotaCredito_Processed_StampedCreditBalance()
        {
            var v = Venta();
            var n = api.GuardarNotaCredito(new GuardarComprobanteModel { Comprobante = new Comprobante { IdVenta = v.Id, IdRazonSocial = razon, Conceptos = Linea(20) } });
            Assert.NotNull(api.ProcesarNotaCredito(new GuardarComprobanteModel { Comprobante = n }));
            Assert.Equal(StatusComprobante.Timbrado, api.ObtenerComprobante(n.Id).Status);
            // Linea(20) gives 2 × 20 = 40, which becomes the customer's credit balance.
            Assert.Equal(40m, cajas.ObtenerSaldosAFavorPorCliente(cliente).Single().Saldo);
        }

        [Fact]
        public void FacturaYNotaDeCredito_DeUnaSerie_CadaUnaConSusArchivos()
        {
            var v = Venta();
            var f = api.EmitirComprobante(new EmitirComprobanteModel { comprobante = api.GenerarComprobantes(v.Id, sesion.Id).Comprobantes.Single(), t1 = "G03" });
            Assert.NotNull(api.ProcesarNotaCredito(new GuardarComprobanteModel { Comprobante = new Comprobante { IdVenta = v.Id, IdRazonSocial = razon, Serie = f.Serie, Conceptos = Linea(20) } }));
            // After a credit note is processed in the invoice's series, the invoice's XML must
            // still hold its own UUID, so the note does not overwrite it.
            Assert.Contains(f.Timbre.UUID, File.ReadAllText(ResourceHelper.GetAppSetting("APL.XMLPath") + f.NombreXML));
        }

        [Fact]
        public void ActualizarPago_SettlesThenReplaces()
        {
            var v = Venta();
            var c = api.GenerarComprobantes(v.Id, sesion.Id).Comprobantes.Single();
            // The sale's payments must exist before a document can settle them.
            cajas.GenerarPagos(v.Id);
            var m = new PagoSustitucionModel { Comprobante = c, MetodoPago = cajas.GuardarMetodoPago(new MetodoPago { Nombre = "e" }), IdMovimiento = sesion.Id };
            // The first update settles the single payment with the chosen method and links it to
            // the document.
            var p = api.ActualizarPagoComprobante(m).Pagos.Single();
            Assert.Equal(StatusPago.Pagado + " " + c.Id, p.Status + " " + p.IdComprobante);
            m.MetodoPago = cajas.GuardarMetodoPago(new MetodoPago { Nombre = "t" });
            m.Cheque = new Cheque { Folio = "ch" };
            // A second update replaces the method; the cheque given with it is then recorded
            // against the sale.
            Assert.Equal(m.MetodoPago.Id, api.ActualizarPagoComprobante(m).Pagos.Single().IdMetodoPago);
            Assert.Equal("ch", cajas.ObtenerChequesPorVenta(v.Id).Single().Folio);
            cajas.CerrarMovimiento(sesion.Id, sesion.IdCaja);
            // Once the register session is closed, payments can no longer be updated through it.
            Assert.Null(api.ActualizarPagoComprobante(m));
        }
    }
}
