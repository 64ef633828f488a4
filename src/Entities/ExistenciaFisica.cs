using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>The document a physical stock movement comes from; Todos means "any" in a filter.</summary>
    public enum TipoOrigenFisico
    {
        Todos = 0,
        Compra = 1,
        Venta = 2,
        Peticion = 3,
        OrdenServicio = 4,
        Importación = 5
    }

    /// <summary>Why stock moved; Desconocido (not given) also means "any" in a filter.</summary>
    public enum MotivoFisico
    {
        Desconocido = 0
    }

    /// <summary>
    /// State of a physical movement: only applied movements count in the stock. Todos means "any" in a filter.
    /// </summary>
    public enum StatusMovimientoFisico
    {
        Todos = 0,
        Pendiente = 1,
        Autorizado = 2,
        Aplicado = 3,
        Cancelado = 4
    }

    /// <summary>
    /// A movement of the physical kardex: a quantity of an article that enters or leaves a branch. Anterior and
    /// Posterior are the branch's stock before and after it was applied. The report copy (ExistenciaFisicaInfo)
    /// writes the protected fields behind the properties.
    /// </summary>
    public class ExistenciaFisica
    {
        protected uint _idarticulo, _idorigen, _idsucursal, _idsucursalRef, _cantidad, _anterior, _posterior, _uaplicado;
        protected TipoOrigenFisico _tipoOrigen;
        protected TipoMovimiento _tipoMovimiento;
        protected MotivoFisico _motivo;
        protected string _descripcion, _procedencia;
        protected StatusMovimientoFisico _status;
        protected DateTime _faplicado;

        public uint Id { get; set; }
        public uint IdArticulo { get => _idarticulo; set => _idarticulo = value; }
        public uint IdSucursal { get => _idsucursal; set => _idsucursal = value; }
        /// <summary>The other branch of a transfer.</summary>
        public uint IdReferencia { get => _idsucursalRef; set => _idsucursalRef = value; }
        public TipoOrigenFisico Origen { get => _tipoOrigen; set => _tipoOrigen = value; }
        public uint IdOrigen { get => _idorigen; set => _idorigen = value; }
        public TipoMovimiento Movimiento { get => _tipoMovimiento; set => _tipoMovimiento = value; }
        public MotivoFisico Motivo { get => _motivo; set => _motivo = value; }
        public string Descripcion { get => _descripcion; set => _descripcion = value; }
        public string Procedencia { get => _procedencia; set => _procedencia = value; }
        public uint Cantidad { get => _cantidad; set => _cantidad = value; }
        public uint Anterior { get => _anterior; set => _anterior = value; }
        public uint Posterior { get => _posterior; set => _posterior = value; }
        public StatusMovimientoFisico Status { get => _status; set => _status = value; }
        /// <summary>The employee who applied it, and when.</summary>
        public uint AplicadoPor { get => _uaplicado; set => _uaplicado = value; }
        public DateTime Aplicado { get => _faplicado; set => _faplicado = value; }
        public DateTime Creado { get; set; }
        /// <summary>The reason it was split off another movement (0: none).</summary>
        public uint IdMotivoCambioEntrada { get; set; }
        /// <summary>The credit-note request generated for it (0: none).</summary>
        public uint IdSolicitudNotaCredito { get; set; }
        public string Observaciones { get; set; }
        /// <summary>The serial numbers of the articles moved (not a column).</summary>
        public SeriesArticulos Series { get; set; }
    }

    public class ExistenciasFisicas : List<ExistenciaFisica>
    {
        public ExistenciasFisicas() { }

        public ExistenciasFisicas(int capacity) : base(capacity) { }

        public ExistenciasFisicas(IEnumerable<ExistenciaFisica> list) : base(list) { }
    }
}
