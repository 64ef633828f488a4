using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>
    /// A stock request is captured Pendiente (lines and the deliveries that supply them can change) and
    /// Procesada once its deliveries are firm, ready for transport orders. Todos means "any" in a filter.
    /// </summary>
    public enum StatusPeticion
    {
        Todos = 0,
        Pendiente = 1,
        Procesada = 2,
        Cancelada = 3
    }

    /// <summary>Goods that branch IdSucursal asks of other branches; each delivery says which branch supplies what.</summary>
    public class Peticion
    {
        public uint Id { get; set; }
        public uint IdSucursal { get; set; }
        public DateTime FechaSolicitud { get; set; }
        public DateTime FechaRequerida { get; set; }
        public StatusPeticion Status { get; set; }
        public DetallesPeticion Detalle { get; set; }
        public Entregas Entregas { get; set; }
    }

    public class Peticiones : List<Peticion>
    {
        public Peticiones() { }

        public Peticiones(int capacity) : base(capacity) { }

        public Peticiones(IEnumerable<Peticion> list) : base(list) { }
    }

    public class DetallePeticion
    {
        public uint Id { get; set; }
        public uint IdPeticion { get; set; }
        public uint IdArticulo { get; set; }
        public string Descripcion { get; set; }
        public uint Cantidad { get; set; }
    }

    public class DetallesPeticion : List<DetallePeticion>
    {
        public DetallesPeticion() { }

        public DetallesPeticion(int capacity) : base(capacity) { }

        public DetallesPeticion(IEnumerable<DetallePeticion> list) : base(list) { }
    }
}
