/*
 * Exposes the cash-desk operations as Web API actions, and nearly every action passes its
 * arguments straight to a static method on BMCajas (sometimes BMVentas, BMCommon, BMPoliticas or
 * BMSucursales) and returns the result unchanged. The controller keeps no state between requests,
 * so its actions can be called in any order. A few actions do more: they build composite models
 * from several lookups, or re-read the sale after a payment changes state to confirm the new
 * status. Two actions accept multipart uploads, which are written to a temporary folder, parsed as
 * CSV or XML, and deleted in a finally block whatever the outcome.
 */
namespace Nyx.Controllers.API
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;
    using System.Web;
    using System.Web.Hosting;
    using System.Web.Http;
    using System.Web.UI;
    using CrystalDecisions.CrystalReports.Engine;
    using Microsoft.VisualBasic.FileIO;
    using Models;
    using Nyx.DataLibrary;
    using Nyx.Entities;
    using System.Xml;
    using Zeion;
    using Zeion.Configuration;
    using Zeion.Data;
    using Zeion.Extensors;
    using Zeion.Helpers;
    using Zeion.Security;

    /// <summary>
    /// Applied at class level, so every action below passes through this attribute first; the two
    /// upload actions also check the current passport themselves before touching the request body.
    /// </summary>
    [ZeionAuthorizeAPI]
    public class CajasController : ApiController
    {
        /// <summary>
        /// Returns whatever BMCajas.ObtenerMetodoPago yields for the id, including null when it
        /// finds nothing.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerMetodoPago")]
        public MetodoPago ObtenerMetodoPago(UInt32 id)
        {
            return BMCajas.ObtenerMetodoPago(id);
        }

        /// <summary>
        /// The paging model comes from the POST body; a missing body leaves opciones null, and
        /// reading its properties then throws NullReferenceException.
        /// </summary>
        [HttpPost]
        [ActionName("ObtenerMetodosPago")]
        public MetodosPago ObtenerMetodosPago(MetodosPagoModel opciones)
        {
            return BMCajas.ObtenerMetodosPago(opciones.Status, opciones.Pagina, opciones.Registros);
        }

        /// <summary>
        /// Same object in, same object out: on success the caller gets back the posted instance as
        /// BMCajas.GuardarMetodoPago left it, and a false result becomes a null response.
        /// </summary>
        [HttpPost]
        [ActionName("GuardarMetodoPago")]
        public MetodoPago GuardarMetodoPago(MetodoPago registro)
        {
            if (BMCajas.GuardarMetodoPago(registro))
                return registro;
            else
                return null;
        }

        /// <summary>
        /// Cancels a single payment method by id and returns BMCajas' result without further
        /// checks.
        /// </summary>
        [HttpGet]
        [ActionName("CancelarMetodoPago")]
        public MetodoPago CancelarMetodoPago(UInt32 id)
        {
            return BMCajas.CancelarMetodoPago(id);
        }

        /// <summary>
        /// Bulk variant of CancelarMetodoPago that takes the ids as a GET parameter.
        /// </summary>
        [HttpGet]
        [ActionName("CancelarMetodosPago")]
        public MetodosPago CancelarMetodosPago(UInt32[] ids)
        {
            // When model binding leaves ids null, the first query-string value is parsed instead,
            // whatever its key, by Utilities.FromStringToUIntArray. With an empty query string,
            // ids stays null and is passed on as null.
            if (ids == null && System.Web.HttpContext.Current.Request.QueryString.Count > 0)
                ids = Utilities.FromStringToUIntArray(System.Web.HttpContext.Current.Request.QueryString[0]);

            return BMCajas.CancelarMetodosPago(ids);
        }

        /// <summary>
        /// Single payment lookup by id, passed through unchanged.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerPago")]
        public Pago ObtenerPago(uint id)
        {
            return BMCajas.ObtenerPago(id);
        }

        /// <summary>
        /// Builds everything a payment screen needs for one sale: the sale and its Ventac record,
        /// the client's active business names with addresses, the sale's payments, its vouchers,
        /// its credit policy and form, and the payment methods that form allows. The idMovimiento
        /// parameter is accepted but not read by this method.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerInfoPagos")]
        public PagosVentaModel ObtenerInfoPagos(UInt32 idVenta, UInt32 idMovimiento)
        {
            // Both sale lookups run before the null check, so ObtenerVentac is called even when
            // the sale does not exist.
            Venta venta = BMVentas.ObtenerVenta(idVenta);
            VentaC ventac = BMVentas.ObtenerVentac(idVenta);

            // The rest of the method dereferences venta, so this check must stay before any use of
            // it; a missing sale yields a null response.
            if (venta == null)
                return null;

            // RAZONES SOCIALES
            RazonesSociales razones = BMCommon.ObtenerRazonesSocialesPorCliente(venta.IdCliente, Status.Activo);
            // Fills in addresses only for business names that came back with none, so names that
            // already carry addresses are not queried again. The loop expects a non-null
            // collection from ObtenerRazonesSocialesPorCliente.
            foreach (RazonSocial razon in razones)
                if (razon.Direcciones == null || razon.Direcciones.Count < 1)
                    razon.Direcciones = BMCommon.ObtenerLugaresPorRazonSocial(razon.Id, Status.Activo);

            // PAGOS
            Pagos pagos = BMCajas.ObtenerPagosPorVenta(idVenta);

            // COMPROBANTES
            Comprobantes comprobantes = null;
            // The credit form lookup depends on politica.IdFormaCredito, so the policy must be
            // read first; the same id is reused below to filter payment methods.
            PoliticaCredito politica = BMPoliticas.ObtenerPoliticaCredito(venta.IdPolitica);
            FormaCredito forma = BMPoliticas.ObtenerFormaCredito(politica.IdFormaCredito);

            // Vouchers are loaded only for invoiced sales or orders; in every other case
            // Comprobantes stays null in the response. venta.Id is the only concrete filter, and
            // every other argument is zero, empty, DateTime.MinValue, or a Ninguno/NoEspecificado
            // value.
            if (venta.Facturada == Logical.Si || venta.Tipo == TipoVenta.Pedido)
                comprobantes = BMCajas.ObtenerComprobantes(TipoComprobante.Ninguno, 0, venta.Id, 0, 0, String.Empty, 0, DateTime.MinValue, DateTime.MinValue, OrigenComprobante.NoEspecificado, StatusComprobante.NoEspecificado, 0, 0);

            // EXTRAEMOS EL LUGAR GENERICO DE TIPO DIRECCION
            if (comprobantes != null)
                foreach (Comprobante comprobante in comprobantes)
                    if (comprobante.Direccion == null)
                        comprobante.Direccion = BMCommon.ObtenerLugarPorRazonSocial(comprobante.IdRazonSocial, comprobante.IdDireccion);

            // MetodosPago is limited to active methods of the policy's credit form, so a sale
            // under a different policy gets a different list; the two trailing zeros are the same
            // paging arguments used elsewhere in this controller.
            return new PagosVentaModel
            {
                Venta = venta,
                Ventac = ventac,
                Pagos = pagos,
                Comprobantes = comprobantes,
                RazonesSociales = razones,
                MetodosPago = BMCajas.ObtenerMetodosPagoPorFormaCredito(politica.IdFormaCredito, Status.Activo, 0, 0),
                Forma = forma,
                Politica = politica
            };
        }

        /// <summary>
        /// Paged payment listing driven by the POST body; a null body throws, as in
        /// ObtenerMetodosPago.
        /// </summary>
        [HttpPost]
        [ActionName("ObtenerPagos")]
        public Pagos ObtenerPagos(PagosModel opciones)
        {
            return BMCajas.ObtenerPagos(opciones.Status, opciones.Pagina, opciones.Registros);
        }

        /// <summary>
        /// All payments of one sale, the same list the apply and reverse actions return after a
        /// change.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerPagosPorVenta")]
        public Pagos ObtenerPagosPorVenta(uint idVenta)
        {
            return BMCajas.ObtenerPagosPorVenta(idVenta);
        }

        /// <summary>
        /// Forwards the date unchanged to BMCajas.ObtenerPagosParaContrareciboTaltavel.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerPagosParaContrareciboTaltavel")]
        public Pagos ObtenerPagosParaContrareciboTaltavel(DateTime fecha)
        {
            return BMCajas.ObtenerPagosParaContrareciboTaltavel(fecha);
        }

        /// <summary>
        /// Pending payments tied to one transport order, looked up by its id.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerPagosPorCobrarParaOrdenTransporte")]
        public Pagos ObtenerPagosPorCobrarParaOrdenTransporte(UInt32 idOrden)
        {
            return BMCajas.ObtenerPagosPorCobrarParaOrdenTransporte(idOrden);
        }

        /// <summary>
        /// Takes the solicitud key as a raw string from the query and does not validate it here.
        /// </summary>
        [HttpGet]
        [ActionName("Obtenerordennuevocredito")]
        public Ordennuevocredito Obtenerordennuevocredito(string solicitud)
        {
            return BMCajas.Obtenerordennuevocredito(solicitud);
        }

        /// <summary>
        /// Same lookup as Obtenerordennuevocredito, keyed by client id instead of solicitud.
        /// </summary>
        [HttpGet]
        [ActionName("Obtenerordennuevocreditoporcliente")]
        public Ordennuevocredito Obtenerordennuevocreditoporcliente(uint idcliente)
        {
            return BMCajas.Obtenerordennuevocreditoporcliente(idcliente);
        }

        /// <summary>
        /// Forwards the phone and amount to BMCajas.mandarsms and returns its boolean as the whole
        /// response.
        /// </summary>
        [HttpGet]
        [ActionName("Mandarsms")]
        public bool Mandarsms(string telefono, decimal importe)
        {
            return BMCajas.mandarsms(telefono, importe);
        }

        /// <summary>
        /// Unbilled commissions for one branch, passed through unchanged.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerComisionesSinFacturar")]
        public Pagos ObtenerComisionesSinFacturar(uint idSucursal)
        {
            return BMCajas.ObtenerComisionesSinFacturar(idSucursal);
        }

        /// <summary>
        /// Commissions linked to one voucher id.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerComisionesPorComprobante")]
        public Pagos ObtenerComisionesPorComprobante(uint idComprobante)
        {
            return BMCajas.ObtenerComisionesPorComprobante(idComprobante);
        }

        /// <summary>
        /// The cash-cut actions from here down return the DataSet built by BMCajas untouched, so
        /// the table layout the client sees is whatever that method produces.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerCorteportiposdepagos")]
        public DataSet ObtenerCorteportiposdepagos(int idsucursal, DateTime fecha)
        {
            return BMCajas.ObtenerCorteportiposdepagos(idsucursal, fecha);
        }

        /// <summary>
        /// xgenera is forwarded as is; any meaning of its values is decided inside
        /// BMCajas.Obtenervisualizarpoliza.
        /// </summary>
        [HttpGet]
        [ActionName("Obtenervisualizarpoliza")]
        public DataSet Obtenervisualizarpoliza(int idsucursal, DateTime fecha, int xgenera)
        {
            return BMCajas.Obtenervisualizarpoliza(idsucursal, fecha, xgenera);
        }

        /// <summary>
        /// Detail of one payment method within a branch's cut for the given day.
        /// </summary>
        [HttpGet]
        [ActionName("Obtenerdetallepormetodopago")]
        public DataSet Obtenerdetallepormetodopago(int idsucursal, DateTime fecha, int idmetodopago)
        {
            return BMCajas.Obtenerdetallepormetodopago(idsucursal, fecha, idmetodopago);
        }

        /// <summary>
        /// Deposit slips recorded for the branch and day.
        /// </summary>
        [HttpGet]
        [ActionName("Obtenerfichasporcorte")]
        public DataSet Obtenerfichasporcorte(int idsucursal, DateTime fecha)
        {
            return BMCajas.Obtenerfichasporcorte(idsucursal, fecha);
        }

        /// <summary>
        /// Vouchers recorded for the branch and day, the counterpart of Obtenerfichasporcorte.
        /// </summary>
        [HttpGet]
        [ActionName("Obtenervauchersporcorte")]
        public DataSet Obtenervauchersporcorte(int idsucursal, DateTime fecha)
        {
            return BMCajas.Obtenervauchersporcorte(idsucursal, fecha);
        }

        /// <summary>
        /// Exposed over GET like the read-only cut queries, with the same branch-and-date
        /// arguments.
        /// </summary>
        [HttpGet]
        [ActionName("Realizarcorte")]        
        public DataSet Realizarcorte(int idsucursal, DateTime fecha)
        {
            return BMCajas.Realizarcorte(idsucursal, fecha);
        }

        /// <summary>
        /// Same signature as Realizarcorte, forwarding to BMCajas.Autorizarcorte.
        /// </summary>
        [HttpGet]
        [ActionName("Autorizarcorte")]
        public DataSet Autorizarcorte(int idsucursal, DateTime fecha)
        {
            return BMCajas.Autorizarcorte(idsucursal, fecha);
        }

        /// <summary>
        /// Query counterpart of Realizarcorte, with identical arguments.
        /// </summary>
        [HttpGet]
        [ActionName("consultarRealizarcorte")]
        public DataSet consultarRealizarcorte(int idsucursal, DateTime fecha)
        {
            return BMCajas.consultarRealizarcorte(idsucursal, fecha);
        }


        /// <summary>
        /// Query counterpart of Autorizarcorte.
        /// </summary>
        [HttpGet]
        [ActionName("consultarAutorizarcorte")]
        public DataSet consultarAutorizarcorte(int idsucursal, DateTime fecha)
        {
            return BMCajas.consultarAutorizarcorte(idsucursal, fecha);
        }

        /// <summary>
        /// Takes no arguments; the selection is made entirely inside BMCajas.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerUltracreditosSinContrarecibo")]
        public Pagos ObtenerUltracreditosSinContrarecibo()
        {
            return BMCajas.ObtenerUltracreditosSinContrarecibo();
        }

        /// <summary>
        /// Returns PagosEx rather than Pagos, the only payment list in this controller with that
        /// type.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerPagosPorContrarecibo")]
        public PagosEx ObtenerPagosPorContrarecibo(UInt32 idContrarecibo)
        {
            return BMCajas.ObtenerPagosPorContrarecibo(idContrarecibo);
        }

        /// <summary>
        /// Builds the payments for a sale by id and returns the resulting list.
        /// </summary>
        [HttpGet]
        [ActionName("GenerarPagos")]
        public Pagos GenerarPagos(UInt32 idVenta)
        {
            return BMCajas.GenerarPagos(idVenta);
        }

        /// <summary>
        /// Applies one payment, and on success answers with the sale and its full payment list
        /// instead of just the single payment.
        /// </summary>
        [HttpPost]
        [ActionName("AplicarPago")]
        public PagosComprobantesModel AplicarPago(PagoCajaModel opciones)
        {
            Pago pagot = BMCajas.AplicarPago(opciones.IdMovimiento, opciones.IdPago, opciones.IdMetodoPago, opciones.IdSaldoFavor, opciones.Importe, opciones.Cheque);

            // Only a payment that comes back with status Pagado counts as success; a null result
            // or any other status gives a null response, so the client cannot tell the two apart.
            if (pagot != null && pagot.Status == StatusPago.Pagado)
            {
                UInt32 idVenta = pagot.IdVenta;
                // The sale and its payments are re-read after the apply, so the returned list
                // already shows the updated payment.
                Venta venta = BMVentas.ObtenerVenta(idVenta);

                return new PagosComprobantesModel
                {
                    Venta = venta,
                    Pagos = BMCajas.ObtenerPagosPorVenta(idVenta)
                };
            }
            else
                return null;
        }

        /// <summary>
        /// Every argument arrives through the query string and is passed in the same order to
        /// BMCajas.AltaFicha.
        /// </summary>
        [HttpGet]
        [ActionName("AltaFicha")]
        public DataSet AltaFicha(int Idsucursal, DateTime FechaInicial, int idBanco, DateTime Fechadep, string tipoficha, decimal Importe, string xrefere, decimal Importec)
        {

            return BMCajas.AltaFicha(Idsucursal, FechaInicial, idBanco, Fechadep, tipoficha, Importe, xrefere, Importec);
        }


        /// <summary>
        /// The route name Obtenercuentascontables comes from ActionName, not from the method name
        /// ObtenerClientesCredito, so the URL and the C# name differ.
        /// </summary>
        [HttpGet]
        [ActionName("Obtenercuentascontables")]
        public DataSet ObtenerClientesCredito(string solicitud, string nombre)
        {
            return BMCajas.Obtenercuentascontables(solicitud, nombre);
        }

        /// <summary>
        /// Creates an accounting entry for the branch and date; tipoasiento is forwarded as a free
        /// string.
        /// </summary>
        [HttpGet]
        [ActionName("Altapartida")]
        public DataSet Altapartida(int Idsucursal, DateTime FechaInicial, string xrefere, string concepto, decimal Importe, string tipoasiento)
        {

            return BMCajas.Altapartida(Idsucursal, FechaInicial, xrefere, concepto, Importe, tipoasiento);
        }


        /// <summary>
        /// Same arguments as Altapartida plus the id of the entry to modify.
        /// </summary>
        [HttpGet]
        [ActionName("modpartida")]
        public DataSet modpartida(int idpartida, int Idsucursal, DateTime FechaInicial, string xrefere, string concepto, decimal Importe, string tipoasiento)
        {

            return BMCajas.modpartida(idpartida, Idsucursal, FechaInicial, xrefere, concepto, Importe, tipoasiento);
        }


        /// <summary>
        /// Same shape as AltaFicha, without the Importec argument.
        /// </summary>
        [HttpGet]
        [ActionName("Altavaucher")]
        public DataSet Altavaucher(int Idsucursal, DateTime FechaInicial, int idBanco, DateTime Fechadep, string tipoficha, decimal Importe, string xrefere)
        {

            return BMCajas.Altavaucher(Idsucursal, FechaInicial, idBanco, Fechadep, tipoficha, Importe, xrefere);
        }


        /// <summary>
        /// AltaFicha's arguments plus the id of the slip to modify.
        /// </summary>
        [HttpGet]
        [ActionName("ModFicha")]
        public DataSet ModFicha(int idficha, int Idsucursal, DateTime FechaInicial, int idBanco, DateTime Fechadep, string tipoficha, decimal Importe, string xrefere, decimal Importec)
        {   
            return BMCajas.ModFicha(idficha, Idsucursal, FechaInicial, idBanco, Fechadep, tipoficha, Importe,xrefere, Importec);   
        }


        /// <summary>
        /// Modvaucher reuses the parameter name idficha for the voucher id.
        /// </summary>
        [HttpGet]
        [ActionName("Modvaucher")]
        public DataSet Modvaucher(int idficha, int Idsucursal, DateTime FechaInicial, int idBanco, DateTime Fechadep, string tipoficha, decimal Importe, string xrefere)
        {
            return BMCajas.Modvaucher(idficha, Idsucursal, FechaInicial, idBanco, Fechadep, tipoficha, Importe, xrefere);
        }


        /// <summary>
        /// Returns BMCajas' boolean directly; branch and date go along with the id.
        /// </summary>
        [HttpGet]
        [ActionName("CancelarDetalleFicha")]
        public bool CancelarDetalleFicha(uint id, int Idsucursal, DateTime FechaInicial)
        {
            return BMCajas.CancelarDetalleFicha(id, Idsucursal, FechaInicial);
        }


        /// <summary>
        /// Same pattern as CancelarDetalleFicha, for accounting entries.
        /// </summary>
        [HttpGet]
        [ActionName("Cancelarpartida")]
        public bool Cancelarpartida(uint id, int Idsucursal, DateTime FechaInicial)
        {
            return BMCajas.Cancelarpartida(id, Idsucursal, FechaInicial);
        }


        /// <summary>
        /// Same pattern as CancelarDetalleFicha, for voucher details.
        /// </summary>
        [HttpGet]
        [ActionName("CancelarDetallevaucher")]
        public bool CancelarDetallevaucher(uint id, int Idsucursal, DateTime FechaInicial)
        {
            return BMCajas.CancelarDetallevaucher(id, Idsucursal, FechaInicial);
        }


        /// <summary>
        /// Changes the method and bank of an existing payment, identified by id, within the branch
        /// and date given.
        /// </summary>
        [HttpGet]
        [ActionName("Modificartipopago")]
        public bool Modificartipopago(UInt32 id, UInt32 idmetodopago,UInt32 idbanco,int Idsucursal, DateTime FechaInicial)
        {
            return BMCajas.Modificartipopago(id, idmetodopago, idbanco, Idsucursal, FechaInicial);
        }

        /// <summary>
        /// Uses the payment object inside the POST body together with the session and
        /// credit-balance ids.
        /// </summary>
        [HttpPost]
        [ActionName("GenerarPagoApartado")]
        public Pago GenerarPagoApartado(PagoApartadoModel opciones)
        {
            return BMCajas.GenerarPagoApartado(opciones.IdMovimiento, opciones.IdSaldoFavor, opciones.Pago);
        }

        /// <summary>
        /// Forwards eight values from the body, including three separate method ids for the base
        /// amount, the commission and the charge.
        /// </summary>
        [HttpPost]
        [ActionName("GenerarPagoUltracredito")]
        public Pagos GenerarPagoUltracredito(PagoUltracreditoModel opciones)
        {
            return BMCajas.GenerarPagoUltracredito(opciones.IdMovimiento, opciones.IdMetodoPago, opciones.IdMetodoPagoComision, opciones.IdMetodoPagoCargo, opciones.IdCliente, opciones.Importe, opciones.ImporteCargo, opciones.ImporteComision);
        }

        /// <summary>
        /// Shares PagoUltracreditoModel with the other two ultracredit actions but reads only
        /// IdMovimiento and Pago.
        /// </summary>
        [HttpPost]
        [ActionName("AplicarPagoUltracredito")]
        public Pagos AplicarPagoUltracredito(PagoUltracreditoModel opciones)
        {
            return BMCajas.AplicarPagoUltracredito(opciones.IdMovimiento, opciones.Pago);
        }

        /// <summary>
        /// Reads a different subset of the same model: credit id, amount, method and bank.
        /// </summary>
        [HttpPost]
        [ActionName("AplicarPagoUltracreditoImporte")]
        public Pagos AplicarPagoUltracreditoImporte(PagoUltracreditoModel opciones)
        {
            return BMCajas.AplicarPagoUltracreditoPorImporte(opciones.IdMovimiento, opciones.IdCredito, opciones.Importe, opciones.IdMetodoPago, opciones.IdBanco);
        }

        /// <summary>
        /// Mirror of AplicarPago: success here means the payment came back with status EnEspera.
        /// </summary>
        [HttpGet]    
        [ActionName("DesaplicarPago")]
        public PagosComprobantesModel DesaplicarPago(UInt32 idPago, UInt32 idMovimiento)
        {
            Pago pagot = BMCajas.DesaplicarPago(idPago, idMovimiento);

            // Any other status or a null result gives a null response, with no message explaining
            // which.
            if (pagot != null && pagot.Status == StatusPago.EnEspera)
            {
                UInt32 idVenta = pagot.IdVenta;
                // The sale and its payment list are re-read after the reversal so the client sees
                // the reverted state.
                Venta venta = BMVentas.ObtenerVenta(idVenta);

                return new PagosComprobantesModel
                {
                    Venta = venta,
                    Pagos = BMCajas.ObtenerPagosPorVenta(idVenta)
                };
            }
            else
                return null;
        }

        /// <summary>
        /// The response is always null, whatever BMCajas.DesaplicarPagosCheques did with the folio.
        /// </summary>
        [HttpGet]
        [ActionName("DesaplicarPagosCheques")]
        public ChequesPagarDesaplicarModel DesaplicarPagosCheques(String folio)
        {
            BMCajas.DesaplicarPagosCheques(folio);

            return null;
        }

        /// <summary>
        /// Forwards the two payment ids to BMCajas.Intercambiar, in the order received, and returns
        /// the resulting list.
        /// </summary>
        [HttpGet]
        [ActionName("IntercambiarPago")]
        public Pagos IntercambiarPago(UInt32 idPagoOrigen, UInt32 idPagoDestino)
        {
            return BMCajas.Intercambiar(idPagoOrigen, idPagoDestino);
        }

        /// <summary>
        /// Same result pattern as AplicarPago, but success requires status Cobrado.
        /// </summary>
        [HttpGet]
        [ActionName("CobrarAlEntregar")]
        public PagosComprobantesModel CobrarAlEntregar(uint idMovimiento, uint idPago, uint idMetodoPago, decimal importe)
        {
            Pago pagot = BMCajas.CobrarAlEntregar(idMovimiento, idPago, idMetodoPago, importe);

            // A null payment or any status other than Cobrado yields a null response.
            if (pagot != null && pagot.Status == StatusPago.Cobrado)
            {
                UInt32 idVenta = pagot.IdVenta;
                // The sale and payments are re-read after collecting so the returned list includes
                // the change.
                Venta venta = BMVentas.ObtenerVenta(idVenta);

                return new PagosComprobantesModel
                {
                    Venta = venta,
                    Pagos = BMCajas.ObtenerPagosPorVenta(idVenta)
                };
            }
            else
                return null;
        }

        /// <summary>
        /// observaciones arrives through the query string and is forwarded unchanged.
        /// </summary>
        [HttpGet]
        [ActionName("CancelarPago")]
        public Pago CancelarPago(uint id, string observaciones)
        {
            return BMCajas.CancelarPago(id, observaciones);
        }

        /// <summary>
        /// vparam is forwarded as is; any meaning of its values is decided inside BMCajas.
        /// </summary>
        [HttpGet]
        [ActionName("Obtenervisualizarpolizaprov")]
        public DataSet Obtenervisualizarpolizaprov(DateTime fecha, string cuenta, string referencia, int vparam)
        {
            return BMCajas.Obtenervisualizarpolizaprov(fecha, cuenta, referencia, vparam);
        }

        /// <summary>
        /// Variant of Obtenervisualizarpolizaprov keyed by voucher id and date.
        /// </summary>
        [HttpGet]
        [ActionName("Obtenervisualizarpolizaprovnc")]
        public DataSet Obtenervisualizarpolizaprovnc(int idcomprobante, DateTime Fecha, int vparam)
        {
            return BMCajas.Obtenervisualizarpolizaprovnc(idcomprobante, Fecha, vparam);
        }

        /// <summary>
        /// The route name lacks the "r" that the method name has; clients must use the ActionName
        /// spelling.
        /// </summary>
        [HttpGet]
        [ActionName("autorizapolizaprovegresos")]
        public DataSet autorizarpolizaprovegresos(DateTime fecha, string cuenta, string referencia, int vparam)
        {
            return BMCajas.autorizapolizaprovegresos(fecha, cuenta, referencia, vparam);
        }

        /// <summary>
        /// Variant keyed by voucher id, with the same naming difference between route and method.
        /// </summary>
        [HttpGet]
        [ActionName("autorizapolizaprovegresosnc")]
        public DataSet autorizarpolizaprovegresosnc(int idcomprobante, int vparam)
        {
            return BMCajas.autorizapolizaprovegresosnc(idcomprobante, vparam);
        }
        

        /// <summary>
        /// Updates a provider entry, including the cuentaclave and referenciaclave values.
        /// </summary>
        [HttpGet]
        [ActionName("modpartidaprov")]
        public DataSet modpartidaprov(int idpartida, string xrefere, string concepto, decimal Importe, string tipoasiento, string cuentaclave, string referenciaclave)
        {
            return BMCajas.modpartidaprov(idpartida, xrefere, concepto, Importe, tipoasiento, cuentaclave, referenciaclave);
        }

        /// <summary>
        /// The nc variant takes no account or reference keys.
        /// </summary>
        [HttpGet]
        [ActionName("modpartidaprovnc")]
        public DataSet modpartidaprovnc(int idpartida, string xrefere, string concepto, decimal Importe, string tipoasiento)
        {
            return BMCajas.modpartidaprovnc(idpartida, xrefere, concepto, Importe, tipoasiento);
        }

        /// <summary>
        /// Cancels a provider entry by id and returns the DataSet from BMCajas.
        /// </summary>
        [HttpGet]
        [ActionName("cancelarpartidaprov")]
        public DataSet cancelarpartidaprov(uint id)
        {
            return BMCajas.cancelarpartidaprov(id);
        }

        /// <summary>
        /// Cancels an nc entry by id.
        /// </summary>
        [HttpGet]
        [ActionName("cancelarpartidaprovnc")]
        public DataSet cancelarpartidaprovnc(uint id)
        {
            return BMCajas.cancelarpartidaprovnc(id);
        }

        /// <summary>
        /// Creates a provider entry dated tenerfecha.
        /// </summary>
        [HttpGet]
        [ActionName("Altapartidaprov")]
        public DataSet Altapartidaprov(DateTime tenerfecha, string xrefere, string referencia, string concepto, decimal Importe, string tipoasiento, string cuentaclave, string referenciaclave)
        {
            return BMCajas.Altapartidaprov(tenerfecha, xrefere, referencia, concepto, Importe, tipoasiento, cuentaclave, referenciaclave);
        }

        /// <summary>
        /// Creates an nc entry tied to idsolicitud; no date is passed.
        /// </summary>
        [HttpGet]
        [ActionName("Altapartidaprovnc")]
        public DataSet Altapartidaprovnc(string xrefere, string referencia, string concepto, decimal Importe, string tipoasiento, int idsolicitud)
        {
            return BMCajas.Altapartidaprovnc(xrefere, referencia, concepto, Importe, tipoasiento, idsolicitud);
        }

        /// <summary>
        /// Accepts an uploaded CSV of credit payments, parses it into PagosCreditos and validates
        /// the rows through BMCajas. Returns null when nothing usable was parsed.
        /// </summary>
        [HttpPost]
        [ActionName("ValidarPagosCreditos")]
        public async Task<InfoPagoCredito> ValidarPagosCreditos()
        {
            // CHECAMOS QUE LA PETICION INCLUYA UN CONTENIDO MIME MULTIPART DE TIPO
            // MULTIPART/FORM-DATA; SI NO ES ASI, RETORNAMOS UNSUPPORTED MEDIA TYPE
            // (415)
            if (!Request.Content.IsMimeMultipartContent())
            {
                // Rejects non-multipart requests before anything is written to disk, so no
                // temporary file needs cleanup on this path.
                throw new HttpResponseException(System.Net.HttpStatusCode.UnsupportedMediaType);
            }

            // OBTENEMOS PASAPORTE DEL USUARIO ACTUAL; SI NO SE PUEDE RECUPERAR EL
            // PASAPORTE, RETORNAMOS UNAUTHORIZED (401)
            ZeionPassport passport = ZeionMembershipManager.GetCurrentPassport();

            // Checked before the body is read, so an unauthenticated request never stores its
            // upload.
            if (passport == null || !passport.IsValid)
                throw new HttpResponseException(System.Net.HttpStatusCode.Unauthorized);

            uint idUsuario = passport.UserId;
            string root = MVCGlobals.PathTemporal;
            // The provider streams every file part of the body to disk under
            // MVCGlobals.PathTemporal, and the finally block relies on its FileData list to find
            // those files.
            var provider = new MultipartFormDataStreamProvider(root);

            try
            {
                // Reading the body is what writes the files; FileData is empty until this
                // completes.
                await Request.Content.ReadAsMultipartAsync(provider);

                string filename = String.Empty;
                string localname = String.Empty;

                // Only the first file part is used: both branches of the body end in break.
                foreach (MultipartFileData file in provider.FileData)
                {
                    localname = file.LocalFileName;
                    filename = file.Headers.ContentDisposition.FileName;

                    // A name without a leading quote is left as it arrived.
                    if (!filename.StartsWith("\""))
                        break;

                    // Strips the quotes the Content-Disposition header may carry; a header value
                    // of "pagos.csv" wrapped in double quotes becomes pagos.csv, and a name with
                    // only an opening quote loses just that quote.
                    if (filename.EndsWith("\""))
                        filename = filename.Substring(1, filename.Length - 2);
                    else
                        filename = filename.Substring(1);

                    break;
                }

                // Parses the stored copy by its local path, not by the client's file name. With no
                // file part, localname is still the empty string here.
                var creditos = ProcesarArchivoPagosCreditos(localname, idUsuario);

                // Validation is skipped when the file produced no rows, which includes a file
                // holding only its header line.
                if (creditos != null && creditos.Count > 0)
                    return BMCajas.ValidarPagosCreditos(creditos);
            }
            catch (Exception e)
            {
                // Any failure, parse errors included, is logged and then rethrown with its
                // original stack; the finally block still removes the temporary files.
                Zeion.Log.LogManager.Log(e);
                throw;
            }
            finally
            {
                // The uploaded file is only read here.
                foreach (MultipartFileData file in provider.FileData)
                    System.IO.File.Delete(file.LocalFileName);
            }

            // Reached only when parsing produced no rows.
            return null;
        }

        [HttpPost]
        [ActionName("ValidarPagosCreditosProcesados")]
        public InfoPagoCredito ValidarPagosCreditosProcesados(PagosCreditos pagos)
        {
            // Same validation as ValidarPagosCreditos for rows the client has already parsed, with
            // no upload involved.
            return BMCajas.ValidarPagosCreditos(pagos);
        }

        /// <summary>
        /// Reads a comma-delimited file with one header row and turns each data row of at least ten
        /// fields into a PagoCredito. Any Parse or ParseExact failure throws out of the method and
        /// ends the whole import.
        /// </summary>
        private static PagosCreditos ProcesarArchivoPagosCreditos(String filename, uint idUsuario)
        {
            PagosCreditos pagos = new PagosCreditos();

            using (TextFieldParser parser = new TextFieldParser(filename))
            {
                // Row counter used only to skip the first row as a header.
                int cabecera = 0;
                // Folios and amounts are parsed with es-MX rules, which use a period as the
                // decimal separator.
                System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("es-MX");

                // Fields are trimmed and split on commas; TextFieldParser also honours fields
                // enclosed in quotes by default, so a quoted amount such as "1,250.50" stays a
                // single field.
                parser.TrimWhiteSpace = true;
                parser.TextFieldType = FieldType.Delimited;
                parser.SetDelimiters(new string[]{","});

                while (!parser.EndOfData)
                {
                    string[] fields = parser.ReadFields();

                    // The post-increment means the first row is compared while the counter is 0
                    // and then skipped; null rows and rows with fewer than ten fields are also
                    // dropped.
                    if (cabecera++ == 0 || fields == null || fields.Length < 10)
                        continue;

                    // Columns 1, 4 and 7 are not read. The date in column 5 must match dd/MM/yyyy
                    // exactly. Column 8 loses its thousands commas before parsing, so 1,250.50
                    // becomes 1250.50. Column 9 maps both CANCELACION and CANCELADO to Cancelado,
                    // and any other value goes through TipoPagoCreditoHelper.FromString.
                    pagos.Add(new PagoCredito
                                  {
                                      Referencia = fields[0],
                                      Serie = fields[2],
                                      Folio = UInt32.Parse(fields[3], culture),
                                      FechaVencimiento =
                                          DateTime.ParseExact(fields[5], "dd/MM/yyyy", culture),
                                      ReferenciaCredito = fields[6],
                                      Parcialidad =
                                          Decimal.Parse(fields[8].Replace(",", ""), culture),
                                      TipoCredito = fields[9] == "CANCELACION" || fields[9] == "CANCELADO" ? TipoPagoCredito.Cancelado : TipoPagoCreditoHelper.FromString(fields[9])
                                  });
                }
            }

            // An input that is only a header, or has only short rows, returns an empty collection
            // rather than null.
            return pagos;
        }

        /// <summary>
        /// Accepts an uploaded SPEI XML receipt and returns its fields as a
        /// PagosTransferenciaModel. Guards and cleanup follow the same pattern as
        /// ValidarPagosCreditos.
        /// </summary>
        [HttpPost]
        [ActionName("ProcesarSPEI")]
        public async Task<PagosTransferenciaModel> ProcesarSPEI()
        {
            // CHECAMOS QUE LA PETICION INCLUYA UN CONTENIDO MIME MULTIPART DE TIPO
            // MULTIPART/FORM-DATA; SI NO ES ASI, RETORNAMOS UNSUPPORTED MEDIA TYPE
            // (415)
            if (!Request.Content.IsMimeMultipartContent())
            {
                // Non-multipart requests are refused before anything is stored.
                throw new HttpResponseException(System.Net.HttpStatusCode.UnsupportedMediaType);
            }

            // OBTENEMOS PASAPORTE DEL USUARIO ACTUAL; SI NO SE PUEDE RECUPERAR EL
            // PASAPORTE, RETORNAMOS UNAUTHORIZED (401)
            ZeionPassport passport = ZeionMembershipManager.GetCurrentPassport();

            // The passport is checked before the body is read; the user id is not needed by this
            // action.
            if (passport == null || !passport.IsValid)
                throw new HttpResponseException(System.Net.HttpStatusCode.Unauthorized);

            string root = MVCGlobals.PathTemporal;
            // File parts are stored under the temporary path and listed in provider.FileData for
            // later deletion.
            var provider = new MultipartFormDataStreamProvider(root);

            try
            {
                // Reading the body is what writes the uploaded files to disk.
                await Request.Content.ReadAsMultipartAsync(provider);

                string filename = String.Empty;
                string localname = String.Empty;

                // Only the first file part is considered; both paths through the body end in
                // break.
                foreach (MultipartFileData file in provider.FileData)
                {
                    localname = file.LocalFileName;
                    filename = file.Headers.ContentDisposition.FileName;

                    // A name without a leading quote is left unchanged.
                    if (!filename.StartsWith("\""))
                        break;

                    // Removes the quotes around the Content-Disposition file name, or only the
                    // leading one if no closing quote exists.
                    if (filename.EndsWith("\""))
                        filename = filename.Substring(1, filename.Length - 2);
                    else
                        filename = filename.Substring(1);

                    break;
                }

                // The stored copy is parsed by its local path; the temporary file is deleted in
                // the finally block after this returns or throws.
                return ProcesarXmlSPEI(localname);
            }
            catch (Exception e)
            {
                // Logged and rethrown unchanged, so the client sees the original exception while
                // the temp file is still removed.
                Zeion.Log.LogManager.Log(e);
                throw;
            }
            finally
            {
                // The uploaded file is only read here.
                foreach (MultipartFileData file in provider.FileData)
                    System.IO.File.Delete(file.LocalFileName);
            }

        }

        /// <summary>
        /// Reads one SPEI XML file from disk and copies the attributes of its SPEI_Tercero element
        /// and of that element's Beneficiario and Ordenante children into a
        /// PagosTransferenciaModel.
        /// </summary>
        public PagosTransferenciaModel ProcesarXmlSPEI(string ruta)
        {
            XmlDocument xmldocLeeSPEImsg = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched
            // while it loads.
            xmldocLeeSPEImsg.XmlResolver = null;
            xmldocLeeSPEImsg.Load(ruta);

            // Finds SPEI_Tercero elements at any depth in the document, not just at the root.
            XmlNodeList organization = xmldocLeeSPEImsg.GetElementsByTagName("SPEI_Tercero");
            String FechaOperacion = "";
            String ClaveSPEI = "";
            String sello = "";
            String numeroCertificado = "";
            String cadenaCDA = "";
            String BancoReceptor = "";
            String receptorCuenta = "";
            String montoPago = "";
            String BancoEmisor = "";
            String emisorCuenta = "";
            if (organization.Count > 0)
            {
                // If several SPEI_Tercero elements exist, the values of the last one win for these
                // five fields.
                foreach (XmlElement node in organization)
                {
                    FechaOperacion = VarXml(node, "FechaOperacion");
                    ClaveSPEI = VarXml(node, "ClaveSPEI");
                    sello = VarXml(node, "sello");
                    numeroCertificado = VarXml(node, "numeroCertificado");
                    cadenaCDA = VarXml(node, "cadenaCDA");

                    // Reorders a yyyy-MM-dd value into dd/MM/yyyy by position: characters 0-3
                    // become the year, 5-6 the month, and everything from index 8 on the day, so
                    // any text after the day is kept. Values shorter than eight characters,
                    // including an absent attribute, make Substring throw.
                    FechaOperacion = (FechaOperacion.Substring(8) + "/" + FechaOperacion.Substring(5, 2) + "/" + FechaOperacion.Substring(0, 4));
                }

                // Walks the children of the first SPEI_Tercero only, casting each to XmlElement,
                // so the element is expected to hold only element children. The last Beneficiario
                // found wins.
                foreach (XmlElement node in organization.Item(0))
                {
                    if (node.LocalName != "Beneficiario")
                        continue;

                    // Both the Beneficiario and Ordenante blocks read an attribute named Cuenta;
                    // they are told apart only by which child element they come from.
                    BancoReceptor = VarXml(node, "BancoReceptor");
                    receptorCuenta = VarXml(node, "Cuenta");
                    montoPago = VarXml(node, "MontoPago");
                }

                // Second pass over the same children, this time for Ordenante; the last one found
                // wins.
                foreach (XmlElement node in organization.Item(0))
                {
                    if (node.LocalName != "Ordenante")
                        continue;

                    BancoEmisor = VarXml(node, "BancoEmisor");
                    emisorCuenta = VarXml(node, "Cuenta");
                }
            }

            return new PagosTransferenciaModel
            {
                FechaOperacion = FechaOperacion,
                ClaveSPEI = ClaveSPEI,
                Sello = sello,
                NumeroCertificado = numeroCertificado,
                CadenaCDA = cadenaCDA,
                BancoReceptor = BancoReceptor,
                ReceptorCuenta = receptorCuenta,
                MontoPago = Convert.ToDouble(montoPago),
                BancoEmisor = BancoEmisor,
                EmisorCuenta = emisorCuenta,
            };
        }

        /// <summary>
        /// GetAttribute returns an empty string for an absent attribute, so callers always receive
        /// a non-null string.
        /// </summary>
        private static string VarXml(XmlElement xAtt, string strVar)
        {
            return xAtt.GetAttribute(strVar) ?? "";
        }

        /// <summary>
        /// Links a collection payment to a credit; the posted credit is echoed back only when
        /// BMCajas reports success, and a false result becomes a null response.
        /// </summary>
        [HttpPost]
        [ActionName("AsignarPagoCobranzaACredito")]
        public PagoCredito AsignarPagoCobranzaACredito(PagoCreditoModel opciones)
        {
            PagoCredito credito = opciones.Credito;

            // AjustarSaldo is passed through as given, and the credit object is handed to BMCajas
            // before being returned.
            if (BMCajas.AsignarPagoCobranzaACredito(opciones.IdPago, credito, opciones.AjustarSaldo))
                return credito;
            else
                return null;
        }

        [HttpPost]
        [ActionName("EliminarPagoCobranzaDeCredito")]
        public PagoCredito EliminarPagoCobranzaDeCredito(PagoCreditoModel opciones)
        {
            // The id is read before the call so the same value can be used to re-read the credit
            // afterwards.
            uint idPagoCredito = opciones.IdPagoCredito;

            // The result of the removal call is not checked; the response is the credit as re-read
            // after the removal.
            BMCajas.EliminarPagoCobranzaDeCredito(opciones.IdPago, idPagoCredito);
            return BMCajas.ObtenerCredito(idPagoCredito);
        }

        [HttpGet]
        [ActionName("CancelarPagoCredito")]
        public PagoCredito CancelarPagoCredito(uint id, string observaciones)
        {
            // Cancels a credit payment by id, with free-text observations from the query string.
            return BMCajas.CancelarPagoCredito(id, observaciones);
        }

        [HttpGet]
        [ActionName("ObtenerCaja")]
        public Caja ObtenerCaja(UInt32 id)
        {
            // Single cash-register lookup by id.
            return BMCajas.ObtenerCaja(id);
        }

        /// <summary>
        /// Bundles the four catalogues a register form needs, each filtered to active status; the
        /// zero paging arguments on methods and banks match those used in ObtenerInfoPagos.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerInfoCaja")]
        public InfoCajaModel ObtenerInfoCaja()
        {
            return new InfoCajaModel
            {
                Sucursales = BMSucursales.ObtenerSucursales(Status.Activo),
                Paises = BMCommon.ObtenerPaises(Status.Activo),
                Metodos = BMCajas.ObtenerMetodosPago(Status.Activo, 0, 0),
                Bancos = BMCajas.ObtenerBancos(Status.Activo, 0, 0)
            };
        }

        /// <summary>
        /// Filters by branch, series and status, with paging from the body; a null body throws.
        /// </summary>
        [HttpPost]
        [ActionName("ObtenerCajas")]
        public Cajas ObtenerCajas(CajasModel opciones)
        {
            return BMCajas.ObtenerCajas(opciones.IdSucursal, opciones.Serie, opciones.Status, opciones.Pagina, opciones.Registros);
        }

        /// <summary>
        /// Echoes back the posted register on success and returns null on failure.
        /// </summary>
        [HttpPost]
        [ActionName("GuardarCaja")]
        public Caja GuardarCaja(Caja registro)
        {
            if (BMCajas.GuardarCaja(registro))
                return registro;
            else
                return null;
        }

        /// <summary>
        /// Cancels one register by id.
        /// </summary>
        [HttpGet]
        [ActionName("CancelarCaja")]
        public Caja CancelarCaja(UInt32 id)
        {
            return BMCajas.CancelarCaja(id);
        }

        /// <summary>
        /// Bulk cancel with the same query-string fallback used by CancelarMetodosPago.
        /// </summary>
        [HttpGet]
        [ActionName("CancelarCajas")]
        public Cajas CancelarCajas(UInt32[] ids)
        {
            // Only the first query-string value is parsed, whatever its key, when ids does not
            // bind.
            if (ids == null && System.Web.HttpContext.Current.Request.QueryString.Count > 0)
                ids = Utilities.FromStringToUIntArray(System.Web.HttpContext.Current.Request.QueryString[0]);

            return BMCajas.CancelarCajas(ids);
        }

        [HttpGet]
        [ActionName("ObtenerSesion")]
        public MovimientoCaja ObtenerSesion(UInt32 idSucursal)
        {
            // Looks up the session for a branch id and returns BMCajas' result unchanged.
            return BMCajas.ObtenerSesion(idSucursal);
            
        }

        [HttpGet]
        [ActionName("ObtenerMovimiento")]
        public MovimientoCaja ObtenerMovimiento(UInt32 id)
        {
            // One register movement by its id.
            return BMCajas.ObtenerMovimiento(id);
        }

        /// <summary>
        /// Date range, register, branch, status and paging are all taken from the body model.
        /// </summary>
        [HttpPost]
        [ActionName("ObtenerMovimientos")]
        public MovimientosCaja ObtenerMovimientos(MovimientosCajaModel opciones)
        {
            return BMCajas.ObtenerMovimientos(opciones.FechaInicial, opciones.FechaFinal, opciones.IdCaja, opciones.IdSucursal, opciones.Status, opciones.Pagina, opciones.Registros);
        }

        [HttpGet]
        [ActionName("ValidarMovimiento")]
        public bool ValidarMovimiento(UInt32 idMovimiento)
        {
            // Returns BMCajas' boolean for the movement id.
            return BMCajas.ValidarMovimiento(idMovimiento);
        }

        [HttpGet]
        [ActionName("CerrarMovimiento")]
        public bool CerrarMovimiento(UInt32 idMovimiento, UInt32 idCaja)
        {
            // Needs both the movement id and the register id.
            return BMCajas.CerrarMovimiento(idMovimiento, idCaja);
        }

        [HttpGet]
        [ActionName("ObtenerPolizaSeguro")]
        public PolizaSeguro ObtenerPolizaSeguro(uint id)
        {
            // Insurance policy by its own id.
            return BMCajas.ObtenerPolizaSeguro(id);
        }

        [HttpGet]
        [ActionName("ObtenerPolizaSeguroPorVenta")]
        public PolizaSeguro ObtenerPolizaSeguroPorVenta(uint idVenta)
        {
            // Insurance policy found through the sale id instead of the policy id.
            return BMCajas.ObtenerPolizaSeguroPorVenta(idVenta);
        }

        [HttpPost]
        [ActionName("ObtenerPolizasSeguro")]
        public PolizasSeguro ObtenerPolizasSeguro(PolizaSeguro opciones)
        {
            // The posted PolizaSeguro acts as the search filter; paging is always passed as zeros
            // here, whatever the client sends.
            return BMCajas.ObtenerPolizasSeguro(opciones.IdVenta, opciones.IdFactura, opciones.Beneficiario, opciones.Status, 0, 0);
        }

        [HttpPost]
        [ActionName("GuardarPolizaSeguro")]
        public PolizaSeguro GuardarPolizaSeguro(PolizaSeguro registro)
        {
            // Echoes back the posted policy on success and returns null on failure.
            if (BMCajas.GuardarPolizaSeguro(registro))
                return registro;
            else
                return null;
        }

        [HttpGet]
        [ActionName("CancelarPolizaSeguro")]
        public PolizaSeguro CancelarPolizaSeguro(uint id)
        {
            // Cancels a policy by id and returns BMCajas' result.
            return BMCajas.CancelarPolizaSeguro(id);
        }

        [HttpGet]
        [ActionName("ObtenerSaldoAFavor")]
        public SaldoAFavor ObtenerSaldoAFavor(uint id)
        {
            // Single credit balance by id.
            return BMCajas.ObtenerSaldoAFavor(id);
        }

        [HttpPost]
        [ActionName("ObtenerSaldosAFavor")]
        public SaldosAFavor ObtenerSaldosAFavor(PagosModel opciones)
        {
            // Reuses PagosModel for status and paging of credit balances.
            return BMCajas.ObtenerSaldosAFavor(opciones.Status, opciones.Pagina, opciones.Registros);
        }

        [HttpGet]
        [ActionName("ObtenerSaldosAFavorPorCliente")]
        public SaldosAFavor ObtenerSaldosAFavorPorCliente(uint idCliente)
        {
            // All credit balances of one client.
            return BMCajas.ObtenerSaldosAFavorPorCliente(idCliente);
        }

        [HttpGet]
        [ActionName("ObtenerSaldosAFavorParaDevolucion")]
        public SaldosAFavor ObtenerSaldosAFavorParaDevolucion(uint idCliente)
        {
            // Balances of one client that BMCajas selects for refund.
            return BMCajas.ObtenerSaldosAFavorParaDevolucion(idCliente);
        }

        [HttpPost]
        [ActionName("GuardarSaldoAFavor")]
        public SaldoAFavor GuardarSaldoAFavor(SaldoAFavor registro)
        {
            // Echoes back the posted balance on success and returns null on failure.
            if (BMCajas.GuardarSaldoAFavor(registro))
                return registro;
            else
                return null;
        }       

        [HttpGet]
        [ActionName("CancelarSaldoAFavor")]
        public bool CancelarSaldoAFavor(uint id)
        {
            // Returns BMCajas' boolean directly, unlike the other cancel actions that return the
            // entity.
            return BMCajas.CancelarSaldoAFavor(id);
        }

        [HttpGet]
        [ActionName("AutorizarDevolucionSaldoFavor")]
        public bool AutorizarDevolucionSaldoFavor(uint id, decimal importe)
        {
            // The amount comes from the query string as a decimal and is forwarded unchanged.
            return BMCajas.AutorizarDevolucionSaldoFavor(id, importe);
        }

        [HttpGet]
        [ActionName("DevolverSaldoAFavor")]
        public bool DevolverSaldoAFavor(uint id, uint idMovimiento)
        {
            // Ties the refund to a register movement through idMovimiento.
            return BMCajas.DevolverSaldoAFavor(id, idMovimiento);
        }

        [HttpGet]
        [ActionName("ObtenerBanco")]
        public Banco ObtenerBanco(uint id)
        {
            // Single bank by id; also used below to re-read a bank after cancelling it.
            return BMCajas.ObtenerBanco(id);
        }

        [HttpGet]
        [ActionName("ObtenerBancos")]
        public Bancos ObtenerBancos(Status status, uint pagina, uint registros)
        {
            // Unlike most list actions, status and paging come from the query string rather than a
            // body model.
            return BMCajas.ObtenerBancos(status, pagina, registros);
        }

        [HttpPost]
        [ActionName("GuardarBanco")]
        public Banco GuardarBanco(Banco registro)
        {
            // Echoes back the posted bank on success and returns null on failure.
            if (BMCajas.GuardarBanco(registro))
                return registro;
            else
                return null;
        }

        [HttpGet]
        [ActionName("CancelarBanco")]
        public Banco CancelarBanco(uint id)
        {
            // On success the bank is read again so the response shows its state after cancelling;
            // a false result gives null.
            if (BMCajas.CancelarBanco(id))
                return BMCajas.ObtenerBanco(id);
            else
                return null; 
        }

        [HttpGet]
        [ActionName("CancelarBancos")]
        public Bancos CancelarBancos(uint[] ids)
        {
            // Same query-string fallback as the other bulk cancel actions.
            if (ids == null && System.Web.HttpContext.Current.Request.QueryString.Count > 0)
                ids = Utilities.FromStringToUIntArray(System.Web.HttpContext.Current.Request.QueryString[0]);

            return BMCajas.CancelarBancos(ids);
        }

        [HttpGet]
        [ActionName("ObtenerCheque")]
        public Cheque ObtenerCheque(uint id)
        {
            // Single cheque by id.
            return BMCajas.ObtenerCheque(id);
        }

        [HttpGet]
        [ActionName("ObtenerChequesPorVenta")]
        public Cheques ObtenerChequesPorVenta(uint idVenta)
        {
            // Cheques attached to one sale.
            return BMCajas.ObtenerChequesPorVenta(idVenta);
        }

        [HttpPost]
        [ActionName("ObtenerChequesPorproveedor")]
        public Cheques ObtenerChequesPorproveedor(uint idVenta)
        {
            // A simple-type parameter on a POST action is bound from the URI by default in Web
            // API, so idVenta must be sent in the query string; it is passed on as the provider
            // key.
            return BMCajas.ObtenerChequesPorproveedor(idVenta);
        }

        [HttpPost]
        [ActionName("ObtenerCheques")]
        public Cheques ObtenerCheques(BuscarChequesModel opciones)
        {
            // Filters by payment, bank, date range and status, with paging from the body.
            return BMCajas.ObtenerCheques(opciones.IdPago, opciones.IdBanco, opciones.FechaInicial, opciones.FechaFinal, opciones.Status, opciones.Pagina, opciones.Registros);
        }

        [HttpPost]
        [ActionName("GuardarCheque")]
        public Cheque GuardarCheque(Cheque registro)
        {
            // Echoes back the posted cheque on success and returns null on failure.
            if (BMCajas.GuardarCheque(registro))
                return registro;
            else
                return null;
        }

        [HttpGet]
        [ActionName("EliminarCheque")]
        public bool EliminarCheque(uint id)
        {
            // Deletes a cheque by id over GET and returns BMCajas' boolean.
            return BMCajas.EliminarCheque(id);
        }

        [HttpGet]
        [ActionName("ObtenerContrarecibo")]
        public Contrarecibo ObtenerContrarecibo(uint id)
        {
            // Single contrarecibo by id.
            return BMCajas.ObtenerContrarecibo(id);
        }

        [HttpPost]
        [ActionName("ObtenerContrarecibos")]
        public Contrarecibos ObtenerContrarecibos(BuscarContrarecibosModel opciones)
        {
            // Date range, type, status and paging from the body model.
            return BMCajas.ObtenerContrarecibos(opciones.FechaInicial, opciones.FechaFinal, opciones.Tipo, opciones.Status, opciones.Pagina, opciones.Registros);
        }

        [HttpPost]
        [ActionName("GuardarContrarecibo")]
        public Contrarecibo GuardarContrarecibo(Contrarecibo registro)
        {
            // Echoes back the posted contrarecibo on success and returns null on failure.
            if (BMCajas.GuardarContrarecibo(registro))
                return registro;
            else
                return null;
        }
        
        [HttpGet]
        [ActionName("CancelarContrarecibo")]
        public bool CancelarContrarecibo(uint id)
        {
            // Returns BMCajas' boolean directly rather than the updated record.
            return BMCajas.CancelarContrarecibo(id);
        }


    }
}
