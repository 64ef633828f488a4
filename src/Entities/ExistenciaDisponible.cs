using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>
    /// State of an available-stock movement (numbered as StatusMovimientoFisico); only applied movements count.
    /// </summary>
    public enum StatusMovimientoDisponible
    {
        Todos = 0,
        Pendiente = 1,
        Aplicado = 3
    }

    /// <summary>A movement of the available-stock kardex (the stock that can be sold) of an article in a branch.</summary>
    public class ExistenciaDisponible
    {
        public uint Id { get; set; }
        public uint IdArticulo { get; set; }
        public uint IdSucursal { get; set; }
        public TipoOrigenFisico Origen { get; set; }
        public uint IdOrigen { get; set; }
        public TipoMovimiento Movimiento { get; set; }
        public MotivoFisico Motivo { get; set; }
        public uint Cantidad { get; set; }
        public StatusMovimientoDisponible Status { get; set; }
        public DateTime Creado { get; set; }
    }

    public class ExistenciasDisponibles : List<ExistenciaDisponible>
    {
        public ExistenciasDisponibles() { }

        public ExistenciasDisponibles(int capacity) : base(capacity) { }

        public ExistenciasDisponibles(IEnumerable<ExistenciaDisponible> list) : base(list) { }
    }
}
