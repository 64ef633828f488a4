using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    public enum TipoComprobante
    {
        Ninguno = 0,
        Factura = 1,
        NotaCredito = 2,
        NominaTrabajo = 3,
        TICKET = 4
    }

    public enum StatusComprobante
    {
        Ninguno = 0,
        NoEspecificado = Ninguno,
        Timbrado = 1,
        TIMBRADO = Timbrado,
        Cancelado = 2,
        CANCELADO = Cancelado
    }

    public enum OrigenComprobante
    {
        Ninguno = 0,
        NoEspecificado = Ninguno,
        Sistema = 1,
        Ventas = Sistema,
        UltraCredito = 2
    }

    public class Comprobante
    {
        public uint Id { get; set; }
        public uint IdVenta { get; set; }
        public uint IdMovimiento { get; set; }
        public uint IdRazonSocial { get; set; }
        public uint IdDireccion { get; set; }
        public TipoComprobante Tipo { get; set; }
        public OrigenComprobante Origen { get; set; }
        public string Serie { get; set; }
        public uint Folio { get; set; }
        public string RFC { get; set; }
        public DateTime Fecha { get; set; }
        public decimal Importe { get; set; }
        public string NombreXML { get; set; }
        public StatusComprobante Status { get; set; }
        public Lugar Direccion { get; set; }
    }

    public class Comprobantes : List<Comprobante>
    {
        public Comprobantes() { }

        public Comprobantes(int capacity) : base(capacity) { }

        public Comprobantes(IEnumerable<Comprobante> list) : base(list) { }
    }

    public class Timbre
    {
        public uint Id { get; set; }
        public uint IdComprobante { get; set; }
        public string UUID { get; set; }
        public DateTime Fecha { get; set; }
        public Status Status { get; set; }
        public uint CanceladoPor { get; set; }
    }
}
