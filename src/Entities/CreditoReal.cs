using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>Where the paperwork of a lender credit stands; Todos means "any" in a filter.</summary>
    public enum StatusCreditoReal
    {
        Todos = 0,
        Facturado = 1,
        Recibido = 2,
        Rechazado = 3,
        Cedido = 4
    }

    /// <summary>
    /// The lender credit of a sale: its invoice (Serie-Folio), the lender's reference, its paperwork received (or rejected with remarks),
    /// handed over in a counter-receipt and kept in an envelope of the archive.
    /// </summary>
    public class CreditoRealVenta
    {
        public uint Id { get; set; }
        public uint IdVenta { get; set; }
        public uint IdSucursal { get; set; }
        public uint IdPolitica { get; set; }
        public string Serie { get; set; }
        public uint Folio { get; set; }
        public string Referencia { get; set; }
        public decimal Importe { get; set; }
        public DateTime? FechaRecepcion { get; set; }
        public string Observaciones { get; set; }
        public uint IdContrarecibo { get; set; }
        public uint IdSobre { get; set; }
        public StatusCreditoReal Status { get; set; }
    }

    public class CreditoRealVentas : List<CreditoRealVenta>
    {
        public CreditoRealVentas() { }

        public CreditoRealVentas(int capacity) : base(capacity) { }

        public CreditoRealVentas(IEnumerable<CreditoRealVenta> list) : base(list) { }
    }

    /// <summary>A counter-receipt Pendiente is one still to generate (no Id); Todos means "any" in a filter.</summary>
    public enum StatusContrarecibo
    {
        Todos = 0,
        Pendiente = 1,
        Generado = 2
    }

    /// <summary>A counter-receipt handing the lender of a policy the received paperwork of its credits.</summary>
    public class CreditoRealContrarecibo
    {
        public uint Id { get; set; }
        public uint IdPolitica { get; set; }
        public DateTime Fecha { get; set; }
        public decimal Importe { get; set; }
        public uint CreadoPor { get; set; }
        public StatusContrarecibo Status { get; set; }
        /// <summary>Not a column.</summary>
        public CreditoRealVentas Creditos { get; set; }
    }

    public class CreditoRealContrarecibos : List<CreditoRealContrarecibo>
    {
        public CreditoRealContrarecibos() { }

        public CreditoRealContrarecibos(int capacity) : base(capacity) { }

        public CreditoRealContrarecibos(IEnumerable<CreditoRealContrarecibo> list) : base(list) { }
    }

    /// <summary>A prospect's lender credit in the history kept from CrediErp.</summary>
    public class CreditoRealhistoriacredierp
    {
        public uint Id { get; set; }
        public uint Idprospecto { get; set; }
    }

    public enum CreditoRealOrigenSaldoAFavor
    {
        Todos = 0,
        Pago = 1,
        Cesion = 2
    }

    public enum StatusCreditoRealSaldoAFavor
    {
        Todos = 0,
        Activo = 1,
        Cancelado = 2,
        Aplicado = 3
    }

    /// <summary>A balance in favour of a lender-credit customer (RazonSocial); applied whole to a credit by a payment (IdCredito, IdPago).</summary>
    public class CreditoRealSaldoAFavor
    {
        public uint Id { get; set; }
        public CreditoRealOrigenSaldoAFavor Origen { get; set; }
        public uint IdOrigen { get; set; }
        public string RazonSocial { get; set; }
        public decimal Importe { get; set; }
        public DateTime Fecha { get; set; }
        public string Observaciones { get; set; }
        public uint IdCredito { get; set; }
        public uint IdPago { get; set; }
        public StatusCreditoRealSaldoAFavor Status { get; set; }
    }

    public class CreditoRealSaldosAFavor : List<CreditoRealSaldoAFavor>
    {
        public CreditoRealSaldosAFavor() { }

        public CreditoRealSaldosAFavor(int capacity) : base(capacity) { }

        public CreditoRealSaldosAFavor(IEnumerable<CreditoRealSaldoAFavor> list) : base(list) { }
    }

    /// <summary>The paper archive: warehouses hold shelves, shelves boxes, boxes envelopes with the credits' paperwork.</summary>
    public class CreditoRealAlmacen
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        public Status Status { get; set; }
    }

    public class CreditoRealAlmacenes : List<CreditoRealAlmacen>
    {
        public CreditoRealAlmacenes() { }

        public CreditoRealAlmacenes(int capacity) : base(capacity) { }

        public CreditoRealAlmacenes(IEnumerable<CreditoRealAlmacen> list) : base(list) { }
    }

    public class CreditoRealAnaquel
    {
        public uint Id { get; set; }
        public uint IdAlmacen { get; set; }
        public string Nombre { get; set; }
        public Status Status { get; set; }
    }

    public class CreditoRealAnaqueles : List<CreditoRealAnaquel>
    {
        public CreditoRealAnaqueles() { }

        public CreditoRealAnaqueles(int capacity) : base(capacity) { }

        public CreditoRealAnaqueles(IEnumerable<CreditoRealAnaquel> list) : base(list) { }
    }

    public class CreditoRealCaja
    {
        public uint Id { get; set; }
        public uint IdAnaquel { get; set; }
        public string Nombre { get; set; }
        public Status Status { get; set; }
    }

    public class CreditoRealCajas : List<CreditoRealCaja>
    {
        public CreditoRealCajas() { }

        public CreditoRealCajas(int capacity) : base(capacity) { }

        public CreditoRealCajas(IEnumerable<CreditoRealCaja> list) : base(list) { }
    }

    public class CreditoRealSobre
    {
        public uint Id { get; set; }
        public uint IdCaja { get; set; }
        public string Nombre { get; set; }
        public uint CreadoPor { get; set; }
        public Status Status { get; set; }
        /// <summary>The credits whose paperwork it holds (not a column).</summary>
        public CreditoRealVentas Documentos { get; set; }
    }

    public class CreditoRealSobres : List<CreditoRealSobre>
    {
        public CreditoRealSobres() { }

        public CreditoRealSobres(int capacity) : base(capacity) { }

        public CreditoRealSobres(IEnumerable<CreditoRealSobre> list) : base(list) { }
    }
}
