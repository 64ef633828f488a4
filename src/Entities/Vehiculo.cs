/*
 * Holds a vehicle's description and plates with its active state, and a list of vehicles.
 */
using System.Collections.Generic;

namespace Nyx.Entities
{
    public class Vehiculo
    {
        public uint Id { get; set; }
        public string Descripcion { get; set; }
        /// <summary>
        /// Plates are free text with no format check in this type.
        /// </summary>
        public string Placas { get; set; }
        public Status Status { get; set; }
    }

    public class Vehiculos : List<Vehiculo>
    {
        public Vehiculos() { }

        public Vehiculos(int capacity) : base(capacity) { }

        public Vehiculos(IEnumerable<Vehiculo> list) : base(list) { }
    }
}
