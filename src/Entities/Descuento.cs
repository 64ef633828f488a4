using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>How the value of a discount applies; Todos means "any" in a filter.</summary>
    public enum TipoDescuento
    {
        Todos = 0,
        Porcentaje = 1,
        Importe = 2
    }

    /// <summary>What a discount covers; Todas means "any" in a filter.</summary>
    public enum ModalidadDescuento
    {
        Todas = 0,
        Articulo = 1,
        Paquete = 2
    }

    /// <summary>A discount is saved Pendiente and is in force once processed (Activo).</summary>
    public enum StatusDescuento
    {
        Todos = 0,
        Activo = 1,
        Cancelado = 2,
        Pendiente = 3
    }

    /// <summary>A discount on price type IdPrecio, in force from FechaInicio to FechaFinal.</summary>
    public class Descuento
    {
        public uint Id { get; set; }
        public string Descripcion { get; set; }
        public uint IdPrecio { get; set; }
        public TipoDescuento Tipo { get; set; }
        public ModalidadDescuento Modalidad { get; set; }
        public decimal Valor { get; set; }
        public DateTime FechaInicio { get; set; }
        public DateTime FechaFinal { get; set; }
        public StatusDescuento Status { get; set; }
    }

    public class Descuentos : List<Descuento>
    {
        public Descuentos() { }

        public Descuentos(int capacity) : base(capacity) { }

        public Descuentos(IEnumerable<Descuento> list) : base(list) { }
    }
}
