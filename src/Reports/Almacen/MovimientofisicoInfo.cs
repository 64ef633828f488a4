/*
 * Report row for a physical movement: origin and origin id, invoice, scheduled and applied dates,
 * and a purchases flag. Clave joins origin and id with no separator.
 */
using System;

namespace Nyx.Reports.Almacen
{
  public class MovimientoFisicoInfo
  {
    public uint Id { get; set; }

    public uint IdOrigen { get; set; }

    public string Clave
    {
      get => Origen.ToString() + IdOrigen.ToString();
    }

    public Entities.TipoOrigenFisico Origen { get; set; }

    public string Factura { get; set; }

    public DateTime FechaProgramada { get; set; }

    public DateTime FechaAplicada { get; set; }

    public bool TieneCompras { get; set; }
  }
}
