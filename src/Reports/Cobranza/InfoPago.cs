/*
 * Payment entity extended with payment method and branch as plain text.
 */
namespace Nyx.Reports.Cobranza
{
  public class InfoPago : Entities.Pago
  {
    public string MetodoPago { get; set; }
    public string Sucursal { get; set; }
  }
}
