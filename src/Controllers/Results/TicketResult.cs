/*
 * Renders a fixed-width plain-text ticket for one payment and sends it as a file download.
 * ExecuteResult picks a text layout by ticket type, gathers every bracketed placeholder in it, and
 * loads the payment, its sale, the sale's other payments, the cashier, the branch and the credit
 * policy. It then works out the payment number, previous balance and remaining balance, and
 * replaces each placeholder with a value padded or cut to the placeholder's own width. The id of
 * the payment and the ticket type are fixed at construction; CalcularDigitoVerificador adds a
 * check digit to the output.
 */
using Nyx.DataLibrary;
using Nyx.Entities;
using Telnotra.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using System.Text.RegularExpressions;
using System.Globalization;
using System.IO;
using Telnotra.Log;

namespace Nyx.Controllers.Results
{
    public class TicketResult : ActionResult
    {
        private uint IdPago { get; set; }
        private TipoTicket Tipo { get; set; }

        public enum TipoTicket
        {
            VENTA = 0, APARTADO = 1, COMISION = 2, ULTRACREDITO = 3
        }

        public TicketResult(uint idPago, TipoTicket tipo)
        {
            this.IdPago = idPago;
            this.Tipo = tipo;
        }

        public override void ExecuteResult(ControllerContext context)
        {
            try
            {
                if (context == null)
                    throw new ArgumentNullException("context");

                var response = context.HttpContext.Response;
                response.ContentType = "text/plain";
                // The file name carries the payment id, so payment 57 downloads as
                // NyxTicket_57.ntk.
                response.AddHeader("Content-Disposition", string.Format("attachment; filename=NyxTicket_{0}.ntk", IdPago));

                var layout = string.Empty;
                switch (Tipo)
                {
                    case TipoTicket.APARTADO:
                        layout = LayoutHelper.GetLayout("Tickets/TicketApartado.txt");
                        break;
                    case TipoTicket.VENTA:
                        layout = LayoutHelper.GetLayout("Tickets/TicketVenta.txt");
                        break;
                    case TipoTicket.COMISION:
                        layout = LayoutHelper.GetLayout("Tickets/Comision.txt");
                        break;
                    case TipoTicket.ULTRACREDITO:
                        layout = LayoutHelper.GetLayout("Tickets/Ultracredito.txt");
                        break;
                }

                // An unknown type or an empty layout ends the result without writing anything.
                if (string.IsNullOrWhiteSpace(layout)) return;

                // Captures the text between a pair of square brackets, spaces included, so the
                // bracketed token is both the key and the field width.
                var regex = @"\[(?<dato>[^\]]*)\]";

                Match match = Regex.Match(layout, regex, RegexOptions.IgnoreCase | RegexOptions.Multiline);
                if (!match.Success) return;

                var matches = new Dictionary<string, string>();

                // Each distinct token is kept once; its value is the full token with brackets,
                // whose length later sets the width of the printed field. Repeated tokens are all
                // replaced by the single Replace call further down.
                while (match.Success)
                {
                    string key = match.Groups["dato"].Value;
                    if (!matches.ContainsKey(key))
                        matches.Add(key, string.Format("[{0}]", key));
                    match = match.NextMatch();
                }

                #region Obtener datos para la lista de valores

                var idPago = IdPago;
                var pago = BMCajas.ObtenerPago(idPago);
                var idVenta = pago.IdVenta;
                var venta = BMVentas.ObtenerVenta(idVenta);
                var pagos = BMCajas.ObtenerPagosPorVenta(idVenta);
                var empleado = BMPersonal.ObtenerEmpleado(pago.ModificadoPor);
                var sucursal = BMSucursales.ObtenerSucursalPorPago(idPago);
                var politica = BMPoliticas.ObtenerPoliticaCredito(venta.IdPolitica);
                var forma = BMPoliticas.ObtenerFormaCredito(politica.IdFormaCredito);
                // When the credit form bills freight apart and this payment is an account credit,
                // the ticket is computed only against ABONO_CUENTA payments and the UltraCredito
                // receipt.
                var descuentaPrimeraMC = forma.FleteAparte == Logical.SI;
                var descontarADeuda = pago.Tipo == TipoPago.ABONO_CUENTA && descuentaPrimeraMC;
                DetalleCesion detalleCesion = null;

                if (pago.Tipo == TipoPago.CREDITOREAL)
                {
                    detalleCesion = BMCreditoReal.ObtenerDetallePorVenta(pago.IdVenta);
                }

                string folioComp = string.Empty;

                Comprobante comprobanteSistema = null, comprobanteUltraCredito = null;

                // Receipts are only looked up for sale tickets; for other types folioComp stays
                // empty and the sale amount comes from the sale.
                if (Tipo == TipoTicket.VENTA)
                {
                    var comprobantes = BMCajas.ObtenerComprobantes(TipoComprobante.TICKET, 0, idVenta);

                    if (comprobantes != null && comprobantes.Count > 0)
                    {
                        foreach (Comprobante comprobante in comprobantes)
                        {
                            // A stamped receipt always replaces the one held for its origin, so
                            // the last stamped one wins. Cancelled receipts are ignored, and
                            // receipts in any other status fill an origin only while it is still
                            // empty.
                            if (comprobante.Status == StatusComprobante.TIMBRADO)
                            {
                                if (comprobante.Origen == OrigenComprobante.UltraCredito)
                                    comprobanteUltraCredito = comprobante;
                                else if (comprobante.Origen == OrigenComprobante.Sistema)
                                    comprobanteSistema = comprobante;
                            }
                            else if (comprobante.Status == StatusComprobante.CANCELADO)
                                continue;
                            else
                            {
                                if (comprobanteSistema == null && comprobante.Origen == OrigenComprobante.Sistema)
                                    comprobanteSistema = comprobante;
                                else if (comprobanteUltraCredito == null && comprobante.Origen == OrigenComprobante.UltraCredito)
                                    comprobanteUltraCredito = comprobante;
                            }
                        }
                    }

                    // The printed folio has the form Serie-Folio.
                    if (descontarADeuda && comprobanteUltraCredito != null)
                        folioComp = string.Format("{0}-{1}", comprobanteUltraCredito.Serie, comprobanteUltraCredito.Folio);
                    else if (comprobanteSistema != null)
                        folioComp = string.Format("{0}-{1}", comprobanteSistema.Serie, comprobanteSistema.Folio);
                }

                var pagosRealizados = pagos.OrderBy(t => t.FechaPago);
                decimal importeVenta = venta.Importe;

                // The amount of the chosen receipt takes precedence over the sale amount, with the
                // same preference order as the folio.
                if (descontarADeuda && comprobanteUltraCredito != null)
                    importeVenta = comprobanteUltraCredito.Importe;
                else if (comprobanteSistema != null)
                    importeVenta = comprobanteSistema.Importe;

                decimal importePago = pago.Importe, importePagos = 0, saldoAnterior = importeVenta;
                uint indice = 0, numPago = 0;

                // Payments are walked in payment-date order, so the payment number and the sums
                // only cover payments made before this one.
                foreach (Pago p in pagosRealizados)
                {
                    TipoPago tipoPago = p.Tipo;

                    if (descontarADeuda && tipoPago != TipoPago.ABONO_CUENTA)
                        continue;

                    // Normal interest, late interest and commission payments count neither toward
                    // the payment number nor toward the amount already paid.
                    switch (tipoPago)
                    {
                        case TipoPago.INTERESNORMAL:
                        case TipoPago.INTERESMORA:
                        case TipoPago.COMISION:
                            continue;
                        default:
                            break;
                    }

                    // Only active payments are counted. For example, with a sale of 1000 and
                    // earlier active payments of 200 and 300, this payment gets indice 3 and
                    // saldoAnterior 500. If the payment is never reached, indice stays 0 and
                    // saldoAnterior stays the full sale amount.
                    if (p.Status == StatusPago.ACTIVO)
                    {
                        var idx = p.Id;
                        if (idx == idPago)
                        {
                            indice = ++numPago;
                            saldoAnterior -= importePagos;
                            break;
                        }
                        else
                        {
                            numPago++;
                            importePagos += p.Importe;
                        }
                    }
                }

                // The remaining balance is floored at zero; in the example above, a payment of 250
                // leaves max(1000 - 500 - 250, 0) = 250.
                var saldo = Math.Max((importeVenta - importePagos - importePago), 0);

                #endregion

                #region Cargar Datos a Lista de Valores

                response.Clear();

                using (StreamWriter streamWriter = new StreamWriter(response.OutputStream, Encoding.UTF8))
                {
                    bool alignRight;
                    string valor;
                    string tmpLayout = layout;
                    var cultureES = new CultureInfo("es-MX");

                    // Every collected token is replaced, even an unknown one: valor stays empty
                    // and the token becomes blanks of the same width.
                    foreach (KeyValuePair<string, string> mt in matches)
                    {
                        // A space right after the opening bracket marks the field as
                        // right-aligned; the key is trimmed before matching, so "[ Saldo     ]"
                        // and "[Saldo]" select the same value.
                        alignRight = mt.Value.StartsWith("[ ");
                        valor = string.Empty;

                        switch (mt.Key.Trim())
                        {
                            case "Cliente":
                                valor = venta.NombreCliente;
                                break;
                            case "IdCliente":
                                valor = venta.IdCliente.ToString();
                                break;
                            case "IdPago":
                                valor = idPago.ToString();
                                break;
                            case "IdVenta":
                                valor = idVenta.ToString();
                                break;
                            case "Cajero":
                                valor = empleado.Nombre;
                                break;
                            case "NumPago":
                                valor = indice.ToString();
                                break;
                            case "FechaPago":
                                valor = pago.FechaPago.ToString("d", cultureES);
                                break;
                            case "FechaProg":
                                valor = pago.FechaProgramada.ToString("d", cultureES);
                                break;
                            case "Formapago":
                                // Maps the payment method id to a printed label; any id not listed
                                // prints "Varios".
                                if (pago.IdMetodoPago == 1)
                                    valor = "Efectivo";
                                else if (pago.IdMetodoPago == 2)
                                    valor = "Tarjeta";
                                else if (pago.IdMetodoPago == 9)
                                    valor = "Cheque";
                                else if (pago.IdMetodoPago == 19)
                                    valor = "Transferencia";
                                else if (pago.IdMetodoPago == 3)
                                    valor = "Tarjeta";
                                else if (pago.IdMetodoPago == 12)
                                    valor = "Vales Sivale";
                                else if (pago.IdMetodoPago == 13)
                                    valor = "Vales Sodejo";
                                else if (pago.IdMetodoPago == 14)
                                    valor = "Vales TicketVale";
                                else if (pago.IdMetodoPago == 15)
                                    valor = "Vales sivVale";
                                else if (pago.IdMetodoPago == 16)
                                    valor = "Vales Sodejo";
                                else if (pago.IdMetodoPago == 17)
                                    valor = "Vales TicketVale";
                                else if (pago.IdMetodoPago == 18)
                                    valor = "Vales Canaco";
                                else
                                    valor = "Varios";
                                break;
                            case "ImporteVta":
                                valor = importeVenta.ToString("N2", cultureES);
                                break;
                            case "ImportePago":
                                valor = importePago.ToString("N2", cultureES);
                                break;
                            case "ImportePagos":
                                valor = importePagos.ToString("N2", cultureES);
                                break;
                            case "SaldoAnterior":
                                valor = saldoAnterior.ToString("N2", cultureES);
                                break;
                            case "Saldo":
                                valor = saldo.ToString("N2", cultureES);
                                break;
                            // Dates and amounts use the es-MX culture; the check digit is computed
                            // from the payment id.
                            case "DV":
                                valor = CalcularDigitoVerificador(idPago);
                                break;
                            case "FechaVta":
                                valor = venta.FechaVenta.ToString("d", cultureES);
                                break;
                            case "Sucursal":
                                valor = sucursal.Nombre;
                                break;
                            case "Factura":
                                valor = folioComp;
                                break;
                            // The CR fields stay blank unless the payment is of type CREDITOREAL
                            // and a cession detail was found.
                            case "CRCliente":
                                if (detalleCesion != null)
                                    valor = detalleCesion.NombreCliente;
                                break;
                            case "CRIdCliente":
                                if (detalleCesion != null)
                                    valor = detalleCesion.IdCliente.ToString();
                                break;
                            case "CRReferencia":
                                if (detalleCesion != null)
                                    valor = detalleCesion.Operacion;
                                break;
                            default:
                                break;

                        }

                        // Values longer than the token, brackets included, are cut so that the
                        // layout's columns do not shift.
                        if (!string.IsNullOrWhiteSpace(valor))
                            if (valor.Length > mt.Value.Length)
                                valor = valor.Substring(0, mt.Value.Length);

                        // Padding to the token length keeps every line the same width; for "[
                        // Saldo     ]" (13 characters) the value 250.00 becomes seven spaces
                        // followed by 250.00.
                        tmpLayout = tmpLayout.Replace(mt.Value, (alignRight) ? valor.PadLeft(mt.Value.Length) : valor.PadRight(mt.Value.Length));
                    }

                    streamWriter.Write(tmpLayout);
                }

                response.End();

                #endregion

            }
            catch (Exception ex) when (!(ex is System.Threading.ThreadAbortException)) // ending the response is no error
            {
                LogManager.Log(ex);
                throw;
            }
        }

        /// <summary>
        /// Computes a one-digit check value from the payment id. Digits at even positions are
        /// summed and tripled, digits at odd positions are added, and the sum is reduced to the
        /// complement of its last digit.
        /// </summary>
        private string CalcularDigitoVerificador(uint idPago)
        {
            var suma = 0;
            // The id is zero-padded to 11 digits; a uint has at most 10 digits, so the string is
            // always 11 characters and the positions are fixed.
            var strPago = string.Format("{0:00000000000}", idPago);
            var longitud = strPago.Length;

            if (longitud < 2) return string.Empty;

            int numero;

            for (int i = 0; i < longitud; i += 2)
            {
                if (!int.TryParse(strPago[i].ToString(), out numero)) return string.Empty;
                suma += numero;
            }

            // For 123 the padded string is 00000000123: the even positions give 0+0+0+0+1+3 = 4,
            // tripled to 12, and the odd positions add 2 for a total of 14.
            suma *= 3;

            for (int i = 1; i < longitud; i += 2)
            {
                if (!int.TryParse(strPago[i].ToString(), out numero)) return string.Empty;
                suma += numero;
            }

            suma %= 10;

            // A last digit of 0 gives check digit 0; otherwise the complement is taken, so 14
            // leaves 4 and the ticket prints 6.
            if (suma > 0) suma = 10 - suma;

            return suma.ToString();

        }
    }
}
