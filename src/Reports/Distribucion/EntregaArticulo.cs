/*
 * Plain data record for one delivered item: origin type and id, description, quantity, Sucursal
 * reference.
 */
using Nyx.Entities;

namespace Nyx.Reports.Distribucion
{
    public class EntregaArticulo
    {
        public TipoOrigenEntrega Origen { get; set; }

        public uint IdOrigen { get; set; }

        public string Descripcion { get; set; }
        /// <summary>
        /// Unsigned, so a quantity cannot be negative.
        /// </summary>
        public uint Cantidad { get; set; }

        public Nyx.Entities.Sucursal Sucursal { get; set; }
    }
}
