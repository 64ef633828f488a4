/*
 * Describes installation work billed by a supplier invoice. Its detail lines each tie an installed
 * article to the sale it came from. A per-sale row counts how many units were sold, installed and
 * still available. An installation reaches the expenses through IdGasto, which matches the
 * Instalacion value of OrigenGasto and the GastoModel that carries both.
 */
using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    public class Instalacion
    {
        public uint Id { get; set; }
        public uint IdProveedor { get; set; }
        public string Factura { get; set; }
        public DateTime Fecha { get; set; }
        /// <summary>The expense that pays it (0: none).</summary>
        public uint IdGasto { get; set; }
        public Status Status { get; set; }
        /// <summary>
        /// Null until it is loaded; each line points back through IdInstalacion.
        /// </summary>
        public DetallesInstalacion Detalles { get; set; }
    }

    public class Instalaciones : List<Instalacion>
    {
        public Instalaciones() { }

        public Instalaciones(int capacity) : base(capacity) { }

        public Instalaciones(IEnumerable<Instalacion> list) : base(list) { }
    }

    public class DetalleInstalacion
    {
        public uint Id { get; set; }
        public uint IdInstalacion { get; set; }
        /// <summary>
        /// Ties the line to the sale whose article was installed, so the same sale can appear
        /// across several installations.
        /// </summary>
        public uint IdVenta { get; set; }
        public uint IdArticulo { get; set; }
        /// <summary>
        /// A uint, so a line cannot record a negative quantity.
        /// </summary>
        public uint Cantidad { get; set; }
        public decimal Costo { get; set; }
        public Status Status { get; set; }
        public string Descripcion { get; set; }
        public string NombreCliente { get; set; }
    }

    public class DetallesInstalacion : List<DetalleInstalacion>
    {
        public DetallesInstalacion() { }

        public DetallesInstalacion(int capacity) : base(capacity) { }

        public DetallesInstalacion(IEnumerable<DetalleInstalacion> list) : base(list) { }
    }

    /// <summary>
    /// Each of the three counts is a stored property, and none is computed from the others in this
    /// type.
    /// </summary>
    public class DetalleVentaInstalacion
    {
        public uint IdVenta { get; set; }
        public uint IdArticulo { get; set; }
        public uint Vendidos { get; set; }
        public uint Instalados { get; set; }
        public uint Disponibles { get; set; }
    }

    public class DetallesVentaInstalacion : List<DetalleVentaInstalacion>
    {
        public DetallesVentaInstalacion() { }

        public DetallesVentaInstalacion(int capacity) : base(capacity) { }

        public DetallesVentaInstalacion(IEnumerable<DetalleVentaInstalacion> list) : base(list) { }
    }
}
