/*
 * Purchase entity extended with an applied date for reports. The copy constructor copies the
 * inherited backing fields one by one from an existing purchase. FechaAplicada keeps its default,
 * so the caller must set it afterwards, and any base field not listed here also stays at its
 * default.
 */
using System;

namespace Nyx.Reports.Almacen
{
  public class CompraInfo : Entities.Compra
  {
    public DateTime FechaAplicada { get; set; }

    public CompraInfo() { }

    public CompraInfo(Entities.Compra compra)
    {
      _idOrden          = compra.IdOrden;
      _idSucursal       = compra.IdSucursal;
      _idProveedor      = compra.IdProveedor;
      _idPolitica       = compra.IdPolitica;
      _factura          = compra.Factura;
      _fecha            = compra.Fecha;
      _fechaFactura     = compra.FechaFactura;
      _fechaEntrega     = compra.FechaEntrega;
      _descripcion      = compra.Descripcion;
      _politica         = compra.NombrePolitica;
      _proveedor        = compra.NombreProveedor;
      _porcentajeImpuesto = compra.PorcentajeImpuesto;
      _impuesto         = compra.Impuesto;
      _importe          = compra.Importe;
      _status           = compra.Status;
    }
  }
}
