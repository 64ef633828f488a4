/*
 * Pairs a service order id with the supplier credit notes sent with it.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class FinalizarServiciototalModel
    {
        public uint idServicio { get; set; }
        public ComprobantesProveedor notasdecredito { get; set; }
    }
}
