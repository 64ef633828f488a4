/*
 * Physical stock entry for reports. The copy constructor copies each inherited value from an
 * existing entry, setting Id through its property and the rest through backing fields.
 */
namespace Nyx.Reports.Almacen
{
  public class ExistenciaFisicaInfo : Entities.ExistenciaFisica
  {
    public ExistenciaFisicaInfo() { }

    public ExistenciaFisicaInfo(Entities.ExistenciaFisica existencia)
    {
      Id             = existencia.Id;
      _idarticulo    = existencia.IdArticulo;
      _idorigen      = existencia.IdOrigen;
      _idsucursal    = existencia.IdSucursal;
      _idsucursalRef = existencia.IdReferencia;
      _tipoOrigen    = existencia.Origen;
      _tipoMovimiento= existencia.Movimiento;
      _motivo        = existencia.Motivo;
      _descripcion   = existencia.Descripcion;
      _procedencia   = existencia.Procedencia;
      _cantidad      = existencia.Cantidad;
      _anterior      = existencia.Anterior;
      _posterior     = existencia.Posterior;
      _status        = existencia.Status;
      _uaplicado     = existencia.AplicadoPor;
      _faplicado     = existencia.Aplicado;
    }

    /// <summary>
    /// Origin type text followed by the origin id with no separator, built the same way as
    /// MovimientoFisicoInfo.Clave, so both give equal strings for the same origin; for example,
    /// type text X with id 15 gives X15.
    /// </summary>
    public string Clave
    {
      get => _tipoOrigen.ToString() + _idorigen.ToString();
    }
  }
}
