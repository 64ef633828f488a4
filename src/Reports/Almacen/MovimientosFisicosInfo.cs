/*
 * A named list of MovimientoFisicoInfo items; each constructor passes its argument straight to
 * List<T>.
 */
using System.Collections.Generic;

namespace Nyx.Reports.Almacen
{
  public class MovimientosFisicosInfo : List<MovimientoFisicoInfo>
  {
    public MovimientosFisicosInfo() { }

    public MovimientosFisicosInfo(int capacity) : base(capacity) { }

    public MovimientosFisicosInfo(IEnumerable<MovimientoFisicoInfo> list) : base(list) { }
  }
}
