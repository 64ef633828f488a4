/*
 * Gathers an expense with its supplier invoices, installations and refunds for display.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class InfoGastoModel
    {
        public Gasto Gasto { get; set; }
        /// <summary>
        /// Each collection is null unless the sender fills it.
        /// </summary>
        public ComprobantesProveedor Facturas { get; set; }
        public Instalaciones Instalaciones { get; set; }
        public Devoluciones Devoluciones { get; set; }
    }
}
