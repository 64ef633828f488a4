/*
 * Gathers a Venta and a VentaC entity with Pagos, Comprobantes, RazonesSociales, MetodosPago,
 * FormaCredito and PoliticaCredito entities, sharing its last four entity types with
 * InfoCompraModel.
 */
namespace Nyx.Models
{
    public class PagosVentaModel
    {
        public Entities.Venta Venta { get; set; }
        public Entities.VentaC Ventac { get; set; }
        public Entities.Pagos Pagos { get; set; }
        public Entities.Comprobantes Comprobantes { get; set; }
        public Entities.RazonesSociales RazonesSociales { get; set; }
        public Entities.MetodosPago MetodosPago { get; set; }
        public Entities.FormaCredito Forma { get; set; }
        public Entities.PoliticaCredito Politica { get; set; }
    }
}
