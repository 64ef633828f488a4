using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>State of a price change; Cancelado has the value of Status.Cancelado.</summary>
    public enum StatusCambioPrecio
    {
        Todos = 0,
        Pendiente = 1,
        Cancelado = 2,
        Aplicado = 3
    }

    /// <summary>A new amount for an article's price type in a region, written to its price when applied.</summary>
    public class CambioPrecio
    {
        public uint Id { get; set; }
        public uint IdArticulo { get; set; }
        public uint IdRegion { get; set; }
        public uint IdPrecio { get; set; }
        /// <summary>The amount in force when the change was saved.</summary>
        public decimal ImporteAnterior { get; set; }
        public decimal Importe { get; set; }
        public System.DateTime Fecha { get; set; }
        public uint IdEmpleado { get; set; }
        public StatusCambioPrecio Status { get; set; }
    }

    public class CambiosPrecio : List<CambioPrecio>
    {
        public CambiosPrecio() { }

        public CambiosPrecio(int capacity) : base(capacity) { }

        public CambiosPrecio(IEnumerable<CambioPrecio> list) : base(list) { }
    }
}
