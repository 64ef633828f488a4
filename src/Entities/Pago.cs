using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    public enum TipoPago
    {
        Todos = 0,
        ABONO_CUENTA = 1,
        CREDITOREAL = 2,
        INTERESNORMAL = 3,
        INTERESMORA = 4,
        COMISION = 5
    }

    public enum StatusPago
    {
        Todos = 0,
        ACTIVO = 1,
        Cancelado = 2
    }

    public class Pago
    {
        public uint Id { get; set; }
        public uint IdVenta { get; set; }
        public uint IdMovimiento { get; set; }
        public TipoPago Tipo { get; set; }
        public uint IdMetodoPago { get; set; }
        public decimal Importe { get; set; }
        public DateTime FechaPago { get; set; }
        public DateTime FechaProgramada { get; set; }
        public StatusPago Status { get; set; }
        public uint ModificadoPor { get; set; }
    }

    public class Pagos : List<Pago>
    {
        public Pagos() { }

        public Pagos(int capacity) : base(capacity) { }

        public Pagos(IEnumerable<Pago> list) : base(list) { }
    }
}
