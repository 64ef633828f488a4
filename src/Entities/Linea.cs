using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>Kind of the articles of a line; Todos means "any" in a filter.</summary>
    public enum TipoArticulo
    {
        Todos = 0,
        Almacenable = 1
    }

    public class Linea
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        public Status Status { get; set; }
        /// <summary>The characteristics the articles of this line describe (not a column).</summary>
        public Caracteristicas Caracteristicas { get; set; }
    }

    public class Lineas : List<Linea>
    {
        public Lineas() { }

        public Lineas(int capacity) : base(capacity) { }

        public Lineas(IEnumerable<Linea> list) : base(list) { }
    }
}
