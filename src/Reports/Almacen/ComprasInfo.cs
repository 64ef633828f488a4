/*
 * A named list of CompraInfo items; each constructor passes its argument straight to List<T>.
 */
using System.Collections.Generic;

namespace Nyx.Reports.Almacen
{
  public class ComprasInfo : List<CompraInfo>
  {
    public ComprasInfo() { }

    public ComprasInfo(int capacity) : base(capacity) { }

    public ComprasInfo(IEnumerable<CompraInfo> list) : base(list) { }
  }
}
