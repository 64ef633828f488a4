using System;

namespace Nyx.Entities
{
    /// <summary>Kind of journal: a branch's daily cash cut, the supplier payments of a bank account, a supplier credit note.</summary>
    public enum TipoPoliza
    {
        Corte = 1,
        Egresos = 2,
        NotaCredito = 3
    }

    public enum StatusPoliza
    {
        Pendiente = 1,
        Realizada = 2,
        Autorizada = 3
    }

    /// <summary>
    /// A journal: of a cash cut (IdSucursal, Fecha), of supplier payments (Fecha, Cuenta, Referencia) or of a credit note
    /// (IdSolicitud). Once authorized it no longer changes.
    /// </summary>
    public class Poliza
    {
        public uint Id { get; set; }
        public TipoPoliza Tipo { get; set; }
        public uint IdSucursal { get; set; }
        public DateTime? Fecha { get; set; }
        public string Cuenta { get; set; }
        public string Referencia { get; set; }
        public uint IdSolicitud { get; set; }
        public decimal Importe { get; set; }
        public StatusPoliza Status { get; set; }
        public uint RealizadoPor { get; set; }
        public uint AutorizadoPor { get; set; }
    }

    /// <summary>An entry added to a journal by hand; TipoAsiento: cargo or abono.</summary>
    public class PartidaPoliza
    {
        public uint Id { get; set; }
        public uint IdPoliza { get; set; }
        public string Cuenta { get; set; }
        public string Referencia { get; set; }
        public string Concepto { get; set; }
        public decimal Importe { get; set; }
        public string TipoAsiento { get; set; }
        public Status Status { get; set; }
    }

    /// <summary>A deposit slip (Voucher No) or card voucher (Voucher Si) of a cash cut.</summary>
    public class FichaCorte
    {
        public uint Id { get; set; }
        public uint IdPoliza { get; set; }
        public uint IdBanco { get; set; }
        public DateTime FechaDeposito { get; set; }
        public string Tipo { get; set; }
        public decimal Importe { get; set; }
        public decimal Importec { get; set; }
        public string Referencia { get; set; }
        public Logical Voucher { get; set; }
        public Status Status { get; set; }
    }
}
