/*
 * Groups numserie, numfolio and idcomprobante with an OrdenServicio; it carries no logic.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class obtenernotasdecreditoModel
    {
        public string numserie { get; set; }
        public string numfolio { get; set; }
        public uint idcomprobante { get; set; }
        public OrdenServicio Servicio { get; set; }
    }
}
