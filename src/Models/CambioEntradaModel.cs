/*
 * Pairs a TipoMovimiento with a Status; each is set independently of the other.
 */
namespace Nyx.Models
{
    public class CambioEntradaModel
    {
        public Entities.TipoMovimiento Tipo { get; set; }
        public Entities.Status Status { get; set; }
    }
}
