/*
 * Holds a sale cancellation with its type, state and returned lines, the per-article counts of
 * partly returned lines, and a holder for an order-list text, with list types where needed.
 */
using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>A return of goods of a processed sale, or goods taken back in payment of its credit (Dacion).</summary>
    public enum TipoCancelacion
    {
        Normal = 1,
        Dacion = 2
    }

    public enum StatusCancelacion
    {
        Todos = 0,
        PorProcesar = 1,
        Procesada = 2,
        Cancelada = 3
    }

    public class Cancelacion
    {
        public uint Id { get; set; }
        public uint IdVenta { get; set; }
        public TipoCancelacion Tipo { get; set; }
        public DateTime Fecha { get; set; }
        public StatusCancelacion Status { get; set; }
        public string mensaje { get; set; }
        /// <summary>
        /// Venta and Detalles stay null until set, so code reading a Cancelacion must check them
        /// before use.
        /// </summary>
        public Venta Venta { get; set; }
        public DetallesCancelacion Detalles { get; set; }
    }

    public class Cancelaciones : List<Cancelacion>
    {
        public Cancelaciones() { }

        public Cancelaciones(int capacity) : base(capacity) { }

        public Cancelaciones(IEnumerable<Cancelacion> list) : base(list) { }
    }

    public class DetalleCancelacion
    {
        public uint Id { get; set; }
        public uint IdCancelacion { get; set; }
        public uint IdArticulo { get; set; }
        /// <summary>
        /// A uint, so a line cannot carry a negative quantity.
        /// </summary>
        public uint Cantidad { get; set; }
        public decimal Precio_dacion { get; set; }
        public Status Status { get; set; }
    }

    public class DetallesCancelacion : List<DetalleCancelacion>
    {
        public DetallesCancelacion() { }

        public DetallesCancelacion(int capacity) : base(capacity) { }

        public DetallesCancelacion(IEnumerable<DetalleCancelacion> list) : base(list) { }
    }

    public class Cancelacionordenesverificar
    {
        /// <summary>
        /// A single string rather than a list, so any splitting into orders is left to the code
        /// that reads it.
        /// </summary>
        public string ordenes { get; set; }
    }

    /// <summary>A line of a sale that a cancellation returns only in part: Pendientes units are left, Cancelados returned.</summary>
    public class CancelacionTipodif
    {
        public uint IdArticulo { get; set; }
        public uint Pendientes { get; set; }
        public uint Cancelados { get; set; }
    }

    public class CancelacionTipodifs : List<CancelacionTipodif>
    {
        public CancelacionTipodifs() { }

        public CancelacionTipodifs(int capacity) : base(capacity) { }

        public CancelacionTipodifs(IEnumerable<CancelacionTipodif> list) : base(list) { }
    }
}
