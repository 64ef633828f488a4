using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>The serial number of one article unit moved by a physical movement.</summary>
    public class SerieArticulo
    {
        public uint Id { get; set; }
        public uint IdExistenciaFisica { get; set; }
        public string Serie { get; set; }
    }

    public class SeriesArticulos : List<SerieArticulo>
    {
        public SeriesArticulos() { }

        public SeriesArticulos(int capacity) : base(capacity) { }

        public SeriesArticulos(IEnumerable<SerieArticulo> list) : base(list) { }
    }
}
