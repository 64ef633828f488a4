/*
 * Holds a branch's cash registers, their till sessions, customers' credit balances and the
 * insurance policies of credit sales. Each comes with a list type that can be built empty, with a
 * capacity, or copied from a sequence.
 */
using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>A cash register of a branch.</summary>
    public class Caja
    {
        public uint Id { get; set; }
        public uint IdSucursal { get; set; }
        public string Nombre { get; set; }
        public string Serie { get; set; }
        public Status Status { get; set; }
    }

    public class Cajas : List<Caja>
    {
        public Cajas() { }

        public Cajas(int capacity) : base(capacity) { }

        public Cajas(IEnumerable<Caja> list) : base(list) { }
    }

    /// <summary>State of a till session; Todos means "any" in a filter.</summary>
    public enum StatusCaja
    {
        Todos = 0,
        Abierta = 1,
        Cerrada = 2
    }

    /// <summary>A till session: an employee's turn at a register, where the payments are taken.</summary>
    public class MovimientoCaja
    {
        public uint Id { get; set; }
        public uint IdCaja { get; set; }
        public uint IdSucursal { get; set; }
        public uint IdEmpleado { get; set; }
        public DateTime FechaApertura { get; set; }
        /// <summary>
        /// Nullable, unlike FechaApertura, so a session can carry no closing date.
        /// </summary>
        public DateTime? FechaCierre { get; set; }
        public decimal Importe { get; set; }
        public StatusCaja Status { get; set; }
    }

    public class MovimientosCaja : List<MovimientoCaja>
    {
        public MovimientosCaja() { }

        public MovimientosCaja(int capacity) : base(capacity) { }

        public MovimientosCaja(IEnumerable<MovimientoCaja> list) : base(list) { }
    }

    /// <summary>A customer's credit balance: Saldo left to spend, PorDevolver authorized to be paid back.</summary>
    public class SaldoAFavor
    {
        public uint Id { get; set; }
        public uint IdCliente { get; set; }
        public uint IdVenta { get; set; }
        public decimal Importe { get; set; }
        /// <summary>
        /// Decimal, like Importe and PorDevolver, so the amounts keep exact cents instead of binary
        /// rounding.
        /// </summary>
        public decimal Saldo { get; set; }
        public decimal PorDevolver { get; set; }
        public uint IdMovimiento { get; set; }
        public DateTime Fecha { get; set; }
        public Status Status { get; set; }
    }

    public class SaldosAFavor : List<SaldoAFavor>
    {
        public SaldosAFavor() { }

        public SaldosAFavor(int capacity) : base(capacity) { }

        public SaldosAFavor(IEnumerable<SaldoAFavor> list) : base(list) { }
    }

    /// <summary>The insurance policy of a credit sale.</summary>
    public class PolizaSeguro
    {
        public uint Id { get; set; }
        public uint IdVenta { get; set; }
        public uint IdFactura { get; set; }
        public string Beneficiario { get; set; }
        public decimal Importe { get; set; }
        public DateTime Fecha { get; set; }
        public Status Status { get; set; }
    }

    public class PolizasSeguro : List<PolizaSeguro>
    {
        public PolizasSeguro() { }

        public PolizasSeguro(int capacity) : base(capacity) { }

        public PolizasSeguro(IEnumerable<PolizaSeguro> list) : base(list) { }
    }
}
