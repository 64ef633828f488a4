using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>The document a fiscal movement comes from (numbered as TipoOrigenFisico); Todos means "any".</summary>
    public enum TipoOrigenFiscal
    {
        Todos = 0,
        Compra = 1,
        Venta = 2
    }

    /// <summary>Why fiscal stock moved; Desconocido (not given) also means "any" in a filter.</summary>
    public enum MotivoFiscal
    {
        Desconocido = 0
    }

    /// <summary>State of a fiscal movement (numbered as StatusMovimientoFisico); only applied movements count.</summary>
    public enum StatusMovimiento
    {
        Todos = 0,
        Pendiente = 1,
        Aplicado = 3
    }

    /// <summary>A movement of the fiscal kardex: the stock of an article as invoices show it, for the whole company.</summary>
    public class ExistenciaFiscal
    {
        public uint Id { get; set; }
        public uint IdArticulo { get; set; }
        public TipoOrigenFiscal Origen { get; set; }
        public uint IdOrigen { get; set; }
        public TipoMovimiento Movimiento { get; set; }
        public MotivoFiscal Motivo { get; set; }
        public uint Cantidad { get; set; }
        public StatusMovimiento Status { get; set; }
        public DateTime Creado { get; set; }
    }

    public class ExistenciasFiscales : List<ExistenciaFiscal>
    {
        public ExistenciasFiscales() { }

        public ExistenciasFiscales(int capacity) : base(capacity) { }

        public ExistenciasFiscales(IEnumerable<ExistenciaFiscal> list) : base(list) { }
    }
}
