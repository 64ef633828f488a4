using System.Collections.Generic;

namespace Nyx.Entities
{
    public class Articulo
    {
        public uint Id { get; set; }
        public uint IdMarca { get; set; }
        public uint IdLinea { get; set; }
        public uint IdExtension { get; set; }
        public uint IdProveedor { get; set; }
        public string Modelo { get; set; }
        public string Descripcion { get; set; }
        public string Resumen { get; set; }
        public decimal Costo { get; set; }
        public Logical Descontinuado { get; set; }
        public Logical Liquidacion { get; set; }
        /// <summary>The characteristic the web store shows it by, and its value.</summary>
        public uint IdCaracteristica { get; set; }
        public string Caracteristica { get; set; }
        public Status Status { get; set; }
        /// <summary>Its characteristics with their values (not a column).</summary>
        public Caracteristicas Caracteristicas { get; set; }
        /// <summary>Sale price for a branch and policy, when read priced (not a column).</summary>
        public decimal Precio { get; set; }
        /// <summary>Its prices per region and type, when read with prices (not a column).</summary>
        public ArticuloPrecios Importes { get; set; }
    }

    public class Articulos : List<Articulo>
    {
        public Articulos() { }

        public Articulos(int capacity) : base(capacity) { }

        public Articulos(IEnumerable<Articulo> list) : base(list) { }
    }
}
