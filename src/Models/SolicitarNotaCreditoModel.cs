/*
 * Wraps one array of unsigned ids, null until assigned.
 */
namespace Nyx.Models
{
    public class SolicitarNotaCreditoModel
    {
        public uint[] Ids { get; set; }
    }
}
