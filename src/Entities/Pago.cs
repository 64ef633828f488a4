using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    public enum TipoPago
    {
        Todos = 0,
        ABONO_CUENTA = 1,
        Efectivo = ABONO_CUENTA,
        CREDITOREAL = 2,
        INTERESNORMAL = 3,
        INTERESMORA = 4,
        COMISION = 5,
        DescuentoNomina = 6
    }

    /// <summary>A payment is scheduled EnEspera and settled (paid, applied, collected) ACTIVO.</summary>
    public enum StatusPago
    {
        Todos = 0,
        ACTIVO = 1,
        Pagado = ACTIVO,
        Aplicado = ACTIVO,
        Cobrado = ACTIVO,
        Cancelado = 2,
        EnEspera = 3
    }

    /// <summary>An instalment of a sale, or a payment collected for a lender's credit (IdPagoCredito: the instalment it pays).</summary>
    public class Pago
    {
        public uint Id { get; set; }
        public uint IdVenta { get; set; }
        public uint IdCliente { get; set; }
        public uint IdMovimiento { get; set; }
        public TipoPago Tipo { get; set; }
        public uint IdMetodoPago { get; set; }
        public uint IdBanco { get; set; }
        public uint IdSaldoFavor { get; set; }
        public uint IdContrarecibo { get; set; }
        public uint IdComprobante { get; set; }
        public uint IdPagoCredito { get; set; }
        public decimal Importe { get; set; }
        public DateTime FechaPago { get; set; }
        public DateTime FechaProgramada { get; set; }
        public string Observaciones { get; set; }
        public StatusPago Status { get; set; }
        public uint ModificadoPor { get; set; }
    }

    public class Pagos : List<Pago>
    {
        public Pagos() { }

        public Pagos(int capacity) : base(capacity) { }

        public Pagos(IEnumerable<Pago> list) : base(list) { }
    }

    /// <summary>A payment with the names a counter-receipt prints: its method, branch, when and by whom it was applied.</summary>
    public class PagoEx : Pago
    {
        public DateTime Aplicado { get; set; }
        public string MetodoPago { get; set; }
        public string Sucursal { get; set; }
        public string NombreAplicado { get; set; }
    }

    public class PagosEx : List<PagoEx>
    {
        public PagosEx() { }

        public PagosEx(int capacity) : base(capacity) { }

        public PagosEx(IEnumerable<PagoEx> list) : base(list) { }
    }

    /// <summary>The payments a returned cheque had paid, unapplied.</summary>
    public class ChequesPagarDesaplicar
    {
        public string Folio { get; set; }
        public Pagos Pagos { get; set; }
    }
}
