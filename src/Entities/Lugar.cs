using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>
    /// An address as one customer or company name holds it (tables ClienteLugar and RazonSocialLugar): its
    /// description there ("Oficina", "Entrega", ...) and the status of that link (Cancelado once removed).
    /// </summary>
    public class Lugar : Direccion
    {
        public string Descripcion { get; set; }
        public Status Status { get; set; }
    }

    public class Lugares : List<Lugar>
    {
        public Lugares() { }

        public Lugares(int capacity) : base(capacity) { }

        public Lugares(IEnumerable<Lugar> list) : base(list) { }
    }
}
