using System;

namespace Nyx.Entities
{
    /// <summary>A request to a supplier for a credit note, generated from stock movements (the supplier-CFDI module extends it).</summary>
    public class SolicitudNotaCredito
    {
        public uint Id { get; set; }
        public uint IdProveedor { get; set; }
        /// <summary>The document of the movements (e.g. the purchase).</summary>
        public uint IdOrigen { get; set; }
        public DateTime Fecha { get; set; }
    }
}
