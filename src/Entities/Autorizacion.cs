/*
 * Holds authorization records tied to a sale and an article, typed by TipoAutorizacion and tracked
 * through StatusAutorizacion. A list type and a dictionary from each type to its text go with
 * them.
 */
using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>
    /// Members start at 1, so a default TipoAutorizacion (0) matches no named type.
    /// </summary>
    public enum TipoAutorizacion
    {
        PrecioMenor = 1,
        SinExistencia = 2
    }

    public enum StatusAutorizacion
    {
        Todos = 0,
        Pendiente = 1,
        Autorizada = 2,
        Cancelada = 3
    }

    public class Autorizacion
    {
        public uint Id { get; set; }
        public uint IdVenta { get; set; }
        public uint IdArticulo { get; set; }
        public TipoAutorizacion Tipo { get; set; }
        public string Descripcion { get; set; }
        public DateTime Fecha { get; set; }
        public StatusAutorizacion Status { get; set; }
        public uint AutorizadoPor { get; set; }
        /// <summary>
        /// Nullable, unlike Fecha, so a record can exist without this date set.
        /// </summary>
        public DateTime? FechaAutorizacion { get; set; }
    }

    public class Autorizaciones : List<Autorizacion>
    {
        public Autorizaciones() { }

        public Autorizaciones(int capacity) : base(capacity) { }

        public Autorizaciones(IEnumerable<Autorizacion> list) : base(list) { }
    }

    public class DescripcionesTipoAutorizacion : Dictionary<TipoAutorizacion, string> { }
}
