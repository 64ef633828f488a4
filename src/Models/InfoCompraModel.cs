/*
 * Gathers a Compra with OrdenCompra, PagosProveedor, ComprobantesProveedor, RazonesSociales,
 * MetodosPago, FormaCredito and PoliticaCredito entities in one object; no field is derived from
 * another.
 */
namespace Nyx.Models
{
    public class InfoCompraModel
    {
        public Entities.Compra Compra { get; set; }
        public Entities.OrdenCompra Orden { get; set; }
        public Entities.PagosProveedor Pagos { get; set; }
        public Entities.ComprobantesProveedor Comprobantes { get; set; }
        public Entities.RazonesSociales RazonesSociales { get; set; }
        public Entities.MetodosPago MetodosPago { get; set; }
        public Entities.FormaCredito Forma { get; set; }
        public Entities.PoliticaCredito Politica { get; set; }
    }
}
