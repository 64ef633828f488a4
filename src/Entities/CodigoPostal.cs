/*
 * Holds a postal code tied to a city through IdCiudad, plus a list type.
 */
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>A postal code of a city, with the neighbourhood it names.</summary>
    public class CodigoPostal
    {
        public uint Id { get; set; }
        /// <summary>
        /// Stored as a number, so a code with leading zeros loses them and needs padding when
        /// shown.
        /// </summary>
        public uint Codigo { get; set; }
        public string Colonia { get; set; }
        public uint IdCiudad { get; set; }
        public Status Status { get; set; }
    }

    public class CodigosPostales : List<CodigoPostal>
    {
        public CodigosPostales() { }

        public CodigosPostales(int capacity) : base(capacity) { }

        public CodigosPostales(IEnumerable<CodigoPostal> list) : base(list) { }
    }
}
